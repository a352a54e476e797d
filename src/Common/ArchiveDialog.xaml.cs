using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows;

namespace App.Records
{
    /// <summary>
    /// Archives the records of a view: writes every row of its grid, with the column names as the
    /// first line, to a text file (fields separated by ';', quoted).
    /// </summary>
    public sealed partial class ArchiveDialog : BaseWindow
    {
        private readonly QueryView view;

        public ArchiveDialog(QueryView view)
        {
            InitializeComponent();
            this.view = view;
            PathBox.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), view.GetTitle() + "_" + DateTime.Now.ToString("yyyyMMdd") + ".csv");
        }

        private static string Quote(string value)
        {
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private int WriteArchive(string path)
        {
            StringBuilder text = new StringBuilder();
            List<string> columns = new List<string>();
            for (int row = 0; row < view.GetRowCount(); row++)
            {
                IDataRecord record = (IDataRecord)view.Grid.Items[row];
                if (columns.Count == 0)
                {
                    for (int i = 0; i < record.FieldCount; i++)
                    {
                        columns.Add(record.GetName(i));
                    }
                    text.AppendLine(string.Join(";", columns.ConvertAll(Quote)));
                }
                text.AppendLine(string.Join(";", columns.ConvertAll(column => Quote(view.GetRecordValue(record, column)))));
            }
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
            return view.GetRowCount();
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { FileName = PathBox.Text, DefaultExt = ".csv" };
            if (dialog.ShowDialog(this) == true)
            {
                PathBox.Text = dialog.FileName;
            }
        }

        private void ArchiveButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StatusText.Text = string.Format("Записів в архіві: {0}", WriteArchive(PathBox.Text));
            }
            catch (Exception ex)
            {
                DialogService.ShowMessage(this, Title, ex.Message, MessageIcon.Error);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
