using System.Collections.Generic;
using System.Data;
using System.Windows;

namespace App.Records
{
    /// <summary>
    /// The change history of the record chosen in the view, oldest first.
    /// </summary>
    public sealed partial class HistoryDialog : BaseWindow
    {
        public HistoryDialog(QueryView view)
        {
            InitializeComponent();
            string person = view.GetSelectedValue("fldESAE");
            Title = Title + " " + person;
            DataTable rows = new DataTable();
            Shared.MyQuery query = view.Connection.AddQuery(StringTable.Get(-598123430), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598163177), Value = person } }, true);
            for (int i = 0; i < query.FieldCount; i++)
            {
                rows.Columns.Add(query.FieldName(i));
            }
            while (query.Status)
            {
                DataRow row = rows.NewRow();
                for (int i = 0; i < query.FieldCount; i++)
                {
                    row[i] = query.FieldGet(i);
                }
                rows.Rows.Add(row);
                query.Skip();
            }
            query.FreeQuery();
            HistoryGrid.ItemsSource = rows.DefaultView;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
