using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;

namespace App.Records
{
    /// <summary>The notice shown at start when the update server offers a newer version.</summary>
    public sealed partial class StartupWindow : BaseWindow
    {
        public StartupWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Asks the update server (path <paramref name="path"/>) for the notice of the new version and puts it,
        /// after <paramref name="message"/>, in the window. False when the server gives no notice.
        /// </summary>
        public async Task<bool> ValidateKeyAsync(string message, string path)
        {
            SessionClient client = new SessionClient();
            client.SetCredentials(StringTable.Get(-598088545), StringTable.Get(-598088519));
            string notice = await client.PostEntriesAsync(path, new List<ItemIdentity>());
            if (notice.Length == 0)
            {
                return false;
            }

            MessageText.Text = message.Length == 0 ? notice : message + Environment.NewLine + notice;
            return true;
        }

        private void OnCloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
