/*
 * SQL console: on open it loads stored query text into the editor, runs only the selected part on
 * demand and binds the result to a grid, and saves the full text back in a transaction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Shared;

namespace App.Records;

public sealed partial class SqlConsoleWindow : BaseWindow
{
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    public SqlConsoleWindow()
    {
        Owner = Application.Current.MainWindow;
        InitializeComponent();
        MyQuery db = this.connection.AddQuery(StringTable.Get(-598057362), [], true);
        // The editor text is replaced only when the stored-text query succeeds; otherwise it is
        // left as is.
        if (db.Status)
        {
            this.QueryTextBox.Text = db.FieldGet(StringTable.Get(-598188690));
        }
        db.FreeQuery();
    }
    private void RunButton_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Only selected text is run; with nothing selected the click does nothing.
            if (this.QueryTextBox.SelectionLength > 0)
            {
                string groupFILTER = this.QueryTextBox.Text.Substring(this.QueryTextBox.SelectionStart, this.QueryTextBox.SelectionLength);
                MyQuery reportQUERY = this.connection.AddQuery(groupFILTER, [], false);
                // Errors, including exceptions, are appended to the editor text itself, so they
                // become part of any text saved afterwards.
                if (reportQUERY.LastError != string.Empty)
                {
                    this.QueryTextBox.Text += StringTable.Get(-598057431) + reportQUERY.LastError;
                }
                else
                {
                    this.ResultGrid.ItemsSource = reportQUERY.OleReader;
                    this.ResultGrid.UpdateLayout();
                }
            }
        }
        catch (Exception err)
        {
            this.QueryTextBox.Text += StringTable.Get(-598057431) + err.Message;
        }
    }
    private void SaveQueryText(object sender, RoutedEventArgs e)
    {
        // The whole editor text is saved, not the selection; a non-negative result commits,
        // anything else rolls back.
        DbTransaction groupTRANSACTION = this.connection.BeginTransaction();
        if (this.connection.Execute(StringTable.Get(-598057438), [
            new()
                    {
                        Name = StringTable.Get(-598188690),
                        Value = this.QueryTextBox.Text
                    },
                    new()
                    {
                        Name = StringTable.Get(-598142214),
                        Value = StringTable.Get(-598057233)
                    }
        ], groupTRANSACTION) >= 0)
        {
            this.connection.Commit(groupTRANSACTION);
        }
        else
        {
            this.connection.Rollback(groupTRANSACTION);
        }
    }
}
