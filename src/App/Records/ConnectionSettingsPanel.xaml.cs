/*
 * Shows and edits connection settings through one ReportBuilder, whose SaveEntry does both jobs:
 * it reads when the value and label arguments are null and writes otherwise. The constructor loads
 * once, fills the controls and then sets which fields are editable. Nothing is written until the
 * save button is clicked. A local mode radio and a custom mode radio decide whether the
 * login-memory option or the server connection fields can be edited.
 */
using System;
using System.Collections.Generic;
using System.Windows; // RoutedEventArgs
using System.Windows.Controls;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for ConnectionSettingsPanel.xaml
    /// </summary>
    public sealed partial class ConnectionSettingsPanel : System.Windows.Controls.UserControl
    {
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly ReportBuilder settings = new ReportBuilder();
        public ConnectionSettingsPanel()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent because it writes to the named controls created
            // there.
            this.LoadSettings();
        }

        private void LoadSettings()
        {
            // A flag counts as set only when the stored value equals its own key string. Any other
            // value, including null, leaves the box unchecked.
            LocalModeRadio.IsChecked = new System.Nullable<bool>((this.settings.SaveEntry("2BlckJfUYtHsbVB", null, null, null) == "2BlckJfUYtHsbVB"));
            this.RememberLoginCheck.IsChecked = new System.Nullable<bool>((this.settings.SaveEntry("2BlckJfUYsscCIi", null, null, null) == "2BlckJfUYsscCIi"));
            // Keeps the two mode radios opposite right after load. The negation cannot give null
            // here because the line above always sets true or false.
            this.CustomModeRadio.IsChecked = !this.LocalModeRadio.IsChecked;
            this.ServerTextBox.Text = this.settings.SaveEntry("2BlckJfSgUFWwyEa", null, null, null);
            this.DatabaseTextBox.Text = this.settings.SaveEntry("2BlckJfUYsyfx", null, null, null);
            this.UserTextBox.Text = this.settings.SaveEntry("2BlckJfUYsYqGuR", null, null, null);
            this.PasswordBox.Password = this.settings.SaveEntry("2BlckJfUYtKQSrS", null, null, null);
            this.PortTextBox.Text = this.settings.SaveEntry("2BlckJfUYsyKQGf", null, null, null);
            this.TimeoutTextBox.Text = this.settings.SaveEntry("2BlckJfSgUFGpOL", null, null, null);
            this.EncryptCheck.IsChecked = new System.Nullable<bool>((this.settings.SaveEntry("2BlckJfUYsCVetn", null, null, null) == "2BlckJfUYsCVetn"));
            // Runs last so the enabled states match the values just loaded.
            this.UpdateEnabledState();
        }

        private void SaveButton_Click(object b, System.Windows.RoutedEventArgs e)
        {
            // The shared value is cast to string. The localizer built from it supplies the label
            // passed as the last argument of each text entry below.
            LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("2BhyyJgUFBtrHoeB"));
            // A checked flag is written as the key string itself and an unchecked one as a
            // different string, which matches the equality test in LoadSettings. These two flags
            // get no label.
            this.settings.SaveEntry("2BlckJfUYtHsbVB", "2ByxyHi", this.LocalModeRadio.IsChecked.GetValueOrDefault() ? "2BlckJfUYtHsbVB" : "2BlckJfUYsscCI", null);
            this.settings.SaveEntry("2BlckJfUYsscCIi", "2ByxyHi", this.RememberLoginCheck.IsChecked.GetValueOrDefault() ? "2BlckJfUYsscCIi" : "2BlckJfUYsscCI", null);
            // Text fields are stored exactly as typed; port and timeout are not parsed here.
            this.settings.SaveEntry("2BlckJfSgUFWwyEa", "2ByxyHi", this.ServerTextBox.Text, strings.Localize("2BlckJfSgUFWwyEa"));
            this.settings.SaveEntry("2BlckJfUYsyfx", "2ByxyHi", this.DatabaseTextBox.Text, strings.Localize("2BlckJfUYsyfx"));
            this.settings.SaveEntry("2BlckJfUYsYqGuR", "2ByxyHi", this.UserTextBox.Text, strings.Localize("2BlckJfUYsYqGuR"));
            this.settings.SaveEntry("2BlckJfUYtKQSrS", "2ByxyHi", this.PasswordBox.Password, strings.Localize("2BlckJfUYtKQSrS"));
            this.settings.SaveEntry("2BlckJfUYsyKQGf", "2ByxyHi", this.PortTextBox.Text, strings.Localize("2BlckJfUYsyKQGf"));
            this.settings.SaveEntry("2BlckJfSgUFGpOL", "2ByxyHi", this.TimeoutTextBox.Text, strings.Localize("2BlckJfSgUFGpOL"));
            this.settings.SaveEntry("2BlckJfUYsCVetn", "2ByxyHi", this.EncryptCheck.IsChecked.GetValueOrDefault() ? "2BlckJfUYsCVetn" : "2BlckJfUYsCVetnO5R", strings.Localize("2BlckJfUYsCVetn"));
        }

        private void LocalModeRadio_Click(object b, System.Windows.RoutedEventArgs e)
        {
            this.UpdateEnabledState();
        }

        private void CustomModeRadio_Click(object b, System.Windows.RoutedEventArgs e)
        {
            this.UpdateEnabledState();
        }

        private void UpdateEnabledState()
        {
            // GetValueOrDefault treats an unset radio as false, so if neither radio is checked
            // every control here is disabled. For example, local mode enables only the
            // login-memory box, while custom mode enables the seven connection controls and
            // disables that box.
            this.RememberLoginCheck.IsEnabled = (this.LocalModeRadio.IsChecked.GetValueOrDefault());
            this.ServerTextBox.IsEnabled = (this.CustomModeRadio.IsChecked.GetValueOrDefault());
            this.DatabaseTextBox.IsEnabled = (this.CustomModeRadio.IsChecked.GetValueOrDefault());
            this.UserTextBox.IsEnabled = (this.CustomModeRadio.IsChecked.GetValueOrDefault());
            this.PasswordBox.IsEnabled = (this.CustomModeRadio.IsChecked.GetValueOrDefault());
            this.PortTextBox.IsEnabled = (this.CustomModeRadio.IsChecked.GetValueOrDefault());
            this.TimeoutTextBox.IsEnabled = (this.CustomModeRadio.IsChecked.GetValueOrDefault());
            this.EncryptCheck.IsEnabled = (this.CustomModeRadio.IsChecked.GetValueOrDefault());
        }
    }
}
