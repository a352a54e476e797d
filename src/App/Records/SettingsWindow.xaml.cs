using System.Windows;

namespace App.Records
{
    /// <summary>
    /// First-start settings: the company name and the licence code that the licence check sends.
    /// Saving them marks the product's settings as confirmed, so the main window opens this window
    /// only until then (or from the menu).
    /// </summary>
    public sealed partial class SettingsWindow : BaseWindow
    {
        private readonly ReportBuilder reports = new ReportBuilder();

        public SettingsWindow(string user, string caption, string argument, string tag, int mode)
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            CompanyBox.Text = reports.SaveEntry(StringTable.Get(-598180885), null, null, null);
            LicenceCodeBox.Text = reports.SaveEntry(StringTable.Get(-598127941), null, null, null);
            Show();
        }

        private void OnSaveClick(object sender, RoutedEventArgs e)
        {
            reports.SaveEntry(StringTable.Get(-598180885), null, CompanyBox.Text.Trim(), null);
            reports.SaveEntry(StringTable.Get(-598127941), null, LicenceCodeBox.Text.Trim(), null);
            reports.SaveEntry("ProductStatusSure", null, "1", null);
            CommonHelpers.SetSharedValue(StringTable.Get(-598180885), CompanyBox.Text.Trim());
            Close();
        }

        private void OnCancelClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
