using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Runs an export window's export: the rows of the grid in the window that opened it are written
/// to a text file, one line a row, with the columns whose boxes are checked (box N stands for the
/// grid's column N) and their names as the first line; fields are quoted and separated by ';'.
/// </summary>
public static class ExportRunner
{
    public static int Export(Window owner, string path, List<CheckBox> columns)
    {
        try
        {
            DataGrid grid = FindGrid(owner.Owner);
            if (grid == null)
                return 0;
            List<int> chosen = Enumerable.Range(0, columns.Count).Where(i => columns[i].IsChecked == true).ToList();
            StringBuilder text = new StringBuilder();
            int rows = 0;
            foreach (object item in grid.Items)
            {
                if (!(item is IDataRecord record))
                    continue;
                List<int> fields = chosen.Where(i => i < record.FieldCount).ToList();
                if (rows == 0)
                    text.AppendLine(string.Join(";", fields.Select(i => Quote(record.GetName(i)))));
                text.AppendLine(string.Join(";", fields.Select(i => Quote(Convert.ToString(record.GetValue(i))))));
                rows++;
            }
            File.WriteAllText(path, text.ToString(), Encoding.UTF8);
            MessageBox.Show(owner, path + Environment.NewLine + rows, owner.Title, MessageBoxButton.OK, MessageBoxImage.Information);
            return rows;
        }
        catch (Exception ex)
        {
            MessageBox.Show(owner, ex.Message, owner.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            return -1;
        }
    }

    private static string Quote(string value)
    {
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    private static DataGrid FindGrid(DependencyObject parent)
    {
        if (parent == null)
            return null;
        foreach (object child in LogicalTreeHelper.GetChildren(parent))
        {
            if (child is DataGrid grid)
                return grid;
            if (child is DependencyObject node && FindGrid(node) is DataGrid found)
                return found;
        }
        return null;
    }
}
