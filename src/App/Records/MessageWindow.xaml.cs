/*
 * Shows a message with a caller-supplied title and an icon picked by kind. The two buttons store
 * different Tag strings before closing, so a caller can tell afterwards which button closed the
 * window. Right-clicking the text copies it to the clipboard.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

#pragma warning disable 1591    

namespace App.Records
{
    public sealed partial class MessageWindow : Window
    {
        /// <summary>
        /// The three checks are independent. A kind other than Information, Error or Question
        /// leaves the image source untouched.
        /// </summary>
        public MessageWindow(string next, string message, MessageKind icon)
        {
            InitializeComponent();

            Title = next;
            messageText.Text = message;

            if (icon == MessageKind.Information)
            {
                image.Source = new BitmapImage(new System.Uri("images/Ok-Icon.png", System.UriKind.Relative));
            }

            if (icon == MessageKind.Error)
            {
                image.Source = new BitmapImage(new System.Uri("images/Error.png", System.UriKind.Relative));
            }

            if (icon == MessageKind.Question)
            {
                image.Source = new BitmapImage(new System.Uri("images/Yesno.png", System.UriKind.Relative));
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        { // Ok
            // An empty Tag marks the Ok path. Callers compare it with the value set by the Cancel
            // handler.
            this.Tag = ("");
            this.Close();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        { // Cancel
            // A non-empty Tag marks the Cancel path, in contrast to the empty string set by Ok.
            this.Tag = ("ou");
            this.Close();
        }

        private void MessageText_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Copies the whole message as plain text, not only a selection.
            System.Windows.Clipboard.SetText(messageText.Text, TextDataFormat.Text);
        }
    }
}
