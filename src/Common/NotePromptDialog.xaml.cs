using System.Windows;

namespace App.Records
{
    /// <summary>
    /// Asks for a note (DialogService.PromptComment): the typed text is in Tag after OK, empty after Cancel.
    /// </summary>
    public sealed partial class NotePromptDialog : BaseWindow
    {
        public NotePromptDialog()
        {
            InitializeComponent();
            Tag = string.Empty;
            NoteTextBox.Focus();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            Tag = NoteTextBox.Text;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Tag = string.Empty;
            Close();
        }
    }
}
