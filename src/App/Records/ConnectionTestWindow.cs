/*
 * Opens a window owned by the main window, prefilled with a shared connection string, whose test
 * button tries to register with that string through LoginController and shows an error message on
 * failure.
 */
using Shared;
using System;
using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    public sealed partial class ConnectionTestWindow : BaseWindow
    {
        private readonly LocalizedStrings localizer = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        private ReportBuilder reports = new();

        public ConnectionTestWindow(string arg1, string arg2, string arg3, string arg4, int arg5)
        {
            Owner = Application.Current.MainWindow;
            InitializeComponent();
            ConnectionStringBox.Text = (string)CommonHelpers.GetSharedValue(StringTable.Get(-598180885));
            // The constructor shows the window itself, without a modal loop.
            Show();
        }

        private async void OnTestClick(object sender, RoutedEventArgs e)
        {
            // The report entry is saved before registration starts, and the window closes
            // afterwards whether or not registration succeeded.
            if (!await new LoginController(this).TryRegisterAsync(ConnectionStringBox.Text, reports.SaveEntry(StringTable.Get(-598127941), null, null, null)))
            {
                DialogService.ShowMessage(this, localizer.Localize(StringTable.Get(-598180830)), localizer.Localize(StringTable.Get(-598085029)), MessageIcon.Error);
            }

            Close();
        }
    }
}
