using System.Windows;

namespace App.Records
{
    /// <summary>
    /// The two prompts of a grid's context menu: the first asks for a text of the grid's query and
    /// the text to put in its place and shows the grid with the changed query (QueryView.ApplyReplacement);
    /// the second shows the grid's full query, to read or copy.
    /// </summary>
    public sealed partial class PromptWindow : BaseWindow
    {
        private readonly QueryView view;

        private readonly bool replace;

        public PromptWindow(QueryView view, bool replace)
        {
            InitializeComponent();
            this.view = view;
            this.replace = replace;
            Title = view.GetTitle();
            if (replace)
            {
                FromBox.Text = view.ReplaceFrom;
                ToBox.Text = view.ReplaceTo;
                FromBox.Focus();
            }
            else
            {
                ReplacePanel.Visibility = Visibility.Collapsed;
                QueryBox.Visibility = Visibility.Visible;
                QueryBox.Text = view.GetFullQuery();
                CancelButton.Visibility = Visibility.Collapsed;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (replace && FromBox.Text != string.Empty)
            {
                view.ApplyReplacement(FromBox.Text, ToBox.Text);
            }
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public static string OpenFirst(QueryView view)
        {
            new PromptWindow(view, true) { Owner = view.OwnerWindow }.ShowDialog();
            return string.Empty;
        }

        public static string OpenSecond(QueryView view)
        {
            new PromptWindow(view, false) { Owner = view.OwnerWindow }.ShowDialog();
            return string.Empty;
        }
    }
}
