/*
 * Lets the user pick a file path and import records from it. The constructor stores the given
 * values, parents the window to the application's main window and shows it modeless. Browsing
 * prompts for a file starting in the user's Downloads folder. Validating passes the path box text
 * to DataImporter and reports success or failure in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for PathPickerWindow4.xaml
    /// </summary>
    public sealed partial class PathPickerWindow4 : BaseWindow
    {
        private string firstValue;
        private string secondValue;
        private string thirdValue;
        private int countValue;

        private readonly Localizer localizer;

        public PathPickerWindow4(string first, string second, string third, string fourth, int count)
        {
            // Owner is set before InitializeComponent and Show, so the window opens attached to
            // the main window.
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            localizer = new Localizer((string)DataHelper.GetSharedValue("Language"));
            firstValue = first;
            secondValue = second;
            thirdValue = third;
            countValue = count;
            Show();
        }
        
        private void OnBrowseClick(object sender, RoutedEventArgs e)
        {
            var file = MessageDialog.PromptInput(this,
                              Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Downloads\\",
                              "open_field_caption", localizer.Localize("file_caption"), true);

            // An empty string from the prompt is treated as a cancel and leaves the current path
            // unchanged.
            if (file != string.Empty)
            {
                pathTextBox.Text = file;
            }
        }

        private void OnValidateClick(object sender, RoutedEventArgs e)
        {
            var importer = new DataImporter();
            
            if (importer.ImportRecords(pathTextBox.Text))
            {
                MessageDialog.ShowMessage(this, localizer.Localize("file_success"), localizer.Localize("forms_user_string_value"), MessageKind.Information);
            }
            else
            {
                MessageDialog.ShowMessage(this, localizer.Localize("file_not_found"), localizer.Localize("open_source_caption"), MessageKind.Error);
            }
        }
    }
}
