using System.Windows;
using System.Windows.Controls;

namespace App.Records
{
    /// <summary>
    /// Chooses which columns of the view's grid are shown: a check box a column; OK shows the
    /// checked columns and hides the others.
    /// </summary>
    public sealed partial class ColumnSelectDialog : BaseWindow
    {
        public ColumnSelectDialog(QueryView view)
        {
            InitializeComponent();
            foreach (DataGridColumn column in view.Grid.Columns)
            {
                ColumnList.Items.Add(new CheckBox { Content = column.Header, IsChecked = column.Visibility == Visibility.Visible, Tag = column });
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            foreach (CheckBox box in ColumnList.Items)
            {
                ((DataGridColumn)box.Tag).Visibility = box.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            }
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
