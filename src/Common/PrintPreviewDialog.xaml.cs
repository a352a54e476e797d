using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace App.Records
{
    /// <summary>
    /// Print preview of the record chosen in the view: the view's title, then a line for each
    /// column (name and value); Print sends the page to a printer the user picks.
    /// </summary>
    public sealed partial class PrintPreviewDialog : BaseWindow
    {
        private readonly FlowDocument document = new FlowDocument { PagePadding = new Thickness(48), ColumnWidth = double.MaxValue };

        public PrintPreviewDialog(QueryView view)
        {
            InitializeComponent();
            document.Blocks.Add(new Paragraph(new Bold(new Run(view.GetTitle()))) { FontSize = 18 });
            IDataRecord record = view.GetSelectedRecord();
            if (record != null)
            {
                Table table = new Table();
                table.Columns.Add(new TableColumn { Width = new GridLength(1, GridUnitType.Star) });
                table.Columns.Add(new TableColumn { Width = new GridLength(2, GridUnitType.Star) });
                TableRowGroup rows = new TableRowGroup();
                for (int i = 0; i < record.FieldCount; i++)
                {
                    TableRow row = new TableRow();
                    row.Cells.Add(new TableCell(new Paragraph(new Run(record.GetName(i)))));
                    row.Cells.Add(new TableCell(new Paragraph(new Run(view.GetRecordValue(record, record.GetName(i))))));
                    rows.Rows.Add(row);
                }
                table.RowGroups.Add(rows);
                document.Blocks.Add(table);
            }
            PreviewViewer.Document = document;
        }

        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            PrintDialog dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                document.PageHeight = dialog.PrintableAreaHeight;
                document.PageWidth = dialog.PrintableAreaWidth;
                dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, Title);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
