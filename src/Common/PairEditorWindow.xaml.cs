using System.Windows;

namespace App.Records
{
    /// <summary>
    /// Edits one name/value pair of the settings: it opens with the name and the value that the
    /// calling window holds (a folder, chosen with the browse button), and Save stores the value
    /// under the name; the calling grid, if any, is read again.
    /// </summary>
    public sealed partial class PairEditorWindow : BaseWindow
    {
        private readonly ReportBuilder reports = new ReportBuilder();
        private readonly QueryView view;

        public PairEditorWindow(QueryView view, string name, string value)
        {
            InitializeComponent();
            this.view = view;
            NameEdit.Text = name;
            ValueEdit.Text = value;
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            string folder = MessageDialog.PromptText(this, ValueEdit.Text);
            if (!string.IsNullOrEmpty(folder))
                ValueEdit.Text = folder;
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            reports.SaveEntry(NameEdit.Text.Trim(), null, ValueEdit.Text, null);
            if (view != null)
                view.RefreshGrid();
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
