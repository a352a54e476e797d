/*
 * Shows a message window whose constructor sets the title, the message text and an icon image
 * chosen from the icon argument. The OK button closes the window, and a right click on the message
 * copies its text to the clipboard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace App.Records
{
    public sealed partial class MessageDialog2 : Window
    {
        public MessageDialog2(String title, String message, MessageIcon icon = MessageIcon.Message)
        {
            InitializeComponent();

            Title = title;
            MessageText.Text = message;

            // Each of the three checks is separate and loads its image from an absolute URI taken
            // from StringTable. An icon value matching none of them leaves IconImage.Source as the
            // XAML sets it.
            if (icon == MessageIcon.Message)
            {
                IconImage.Source = new BitmapImage(new Uri(StringTable.Get(-598031864), UriKind.Absolute));
            }

            if (icon == MessageIcon.Information)
            {
                IconImage.Source = new BitmapImage(new Uri(StringTable.Get(-598031816), UriKind.Absolute));
            }

            if (icon == MessageIcon.Alert)
            {
                IconImage.Source = new BitmapImage(new Uri(StringTable.Get(-598031640), UriKind.Absolute));
            }
        }

        /// <summary>
        /// Button_Click closes the dialog
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// TextBlock_MouseRightButtonDown
        /// </summary>
        private void MessageText_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clipboard
            Clipboard.SetText(MessageText.Text, TextDataFormat.Text);
        }
    }
}
