/*
 * Drives a record grid whose Tag holds the QueryView it controls, and each handler does nothing
 * while that Tag is null. Mouse handlers open the view's filter dialog in either orientation,
 * clear or apply filters, and move between pages while updating the shown row range. On load it
 * enables width tracking, hides unsupported controls and restores the earlier selection. On unload
 * it writes changed column widths in one transaction on the shared connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Records
{
    public sealed partial class RecordNavigatorControl : UserControl
    {
        public CardView Settings = new CardView();

        public RecordNavigatorControl() => InitializeComponent();

        /// <summary>
        /// Sets horizontal orientation before opening the filter dialog; the next handler does the
        /// same with vertical.
        /// </summary>
        private void OnModeZeroMouseDown(object sender, MouseButtonEventArgs e)
        {
            QueryView view = (QueryView)RecordGrid.Tag;
            if (view is not null)
            {
                view.Options = Orientation2.Horizontal;
                view.ShowFilterDialog();
            }
        }

        private void OnModeOneMouseDown(object sender, MouseButtonEventArgs e)
        {
            QueryView view = (QueryView)RecordGrid.Tag;
            if (view is not null)
            {
                view.Options = Orientation2.Vertical;
                view.ShowFilterDialog();
            }
        }

        private void OnClearFiltersMouseDown(object sender, MouseButtonEventArgs e)
        {
            QueryView view = (QueryView)RecordGrid.Tag;
            if (view is not null)
            {
                view.ClearFilters();
            }
        }

        private void OnApplyFiltersMouseDown(object sender, MouseButtonEventArgs e)
        {
            QueryView view = (QueryView)RecordGrid.Tag;
            if (view is not null)
            {
                view.ApplyFilters();
            }
        }

        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            QueryView view = (QueryView)RecordGrid.Tag;
            // Writes only when the view reports changed widths and has a non-empty config path,
            // which is passed with each saved width.
            if (view is not null && view.ColumnWidthsChanged && view.ConfigPath is not null && view.ConfigPath != "")
            {
                Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
                // Starts false, so an empty column list leads to rollback rather than commit.
                bool saved = false;
                DbTransaction transaction = connection.BeginTransaction();
                int count = 0;
                // Stops at the first failed write, and the rollback below undoes widths already
                // written in this transaction.
                foreach (ChoiceEntry column in view.ColumnDefinitions)
                {
                    saved = SaveColumnWidth(view.ConfigPath, column.Text, column.Value, connection, transaction);
                    if (!saved)
                    {
                        break;
                    }

                    count++;
                }

                if (saved)
                {
                    _ = connection.Commit(transaction);
                }
                else
                {
                    _ = connection.Rollback(transaction);
                }
            }
        }

        /// <summary>
        /// Runs one parameterised statement with width, config path and column name; any result of
        /// zero or more, including zero rows, counts as success.
        /// </summary>
        private bool SaveColumnWidth(string configPath, string columnName, long width, Shared.MyConnect connection, DbTransaction transaction)
        {
            string sql = StringTable.Get(-598026414);
            List<QueryParameter> parameters = [];
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598059068), Value = width.ToString() });
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598058872), Value = configPath });
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598062161), Value = columnName });
            return connection.Execute(sql, parameters, transaction) >= 0;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            QueryView view = (QueryView)RecordGrid.Tag;
            if (view is not null)
            {
                // Enabled on every load; OnUnloaded only writes when the view then reports changed
                // widths.
                view.TrackColumnWidths = true;
                // The mode buttons stay visible only when the fourth character of QueryCode is
                // 'I'; a QueryCode shorter than four characters throws here.
                if (view.QueryCode[3] != 'I')
                {
                    ModeZeroButton.Visibility = System.Windows.Visibility.Hidden;
                    ModeOneButton.Visibility = System.Windows.Visibility.Hidden;
                }

                if (view.PagingInfo is null)
                {
                    PagerPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    PagerPanel.Visibility = System.Windows.Visibility.Visible;
                    // The shown range is 1-based: page index 2 with page size 50 and 50 loaded
                    // rows gives 101 to 150.
                    RangeStartBox.Text = ((view.PagingInfo.PageIndex * view.PagingInfo.PageSize) + 1).ToString();
                    RangeEndBox.Text = ((view.PagingInfo.PageIndex * view.PagingInfo.PageSize) + view.Grid.Items.Count).ToString();
                }

                // Restores the earlier selection only if PreviousIndex is set and still inside the
                // loaded rows; for example, index 5 needs at least 6 items.
                if (view.PreviousIndex != -1 && view.Grid.Items.Count >= 0 && view.Grid.Items.Count > view.PreviousIndex)
                {
                    IDataRecord record = (IDataRecord)view.Grid.Items[view.PreviousIndex];
                    view.Grid.ScrollIntoView(record);
                    view.Grid.SelectRow(view.PreviousIndex);
                }
            }
        }

        private void OnPreviousPageMouseDown(object sender, MouseButtonEventArgs e)
        {
            QueryView view = (QueryView)RecordGrid.Tag;
            if (view is not null)
            {
                if (view.PagingInfo is not null)
                {
                    view.GetFullQuery();
                    // The index never goes below zero, so on the first page the range is
                    // recomputed unchanged.
                    if (view.PagingInfo.PageIndex > 0)
                    {
                        view.PagingInfo.PageIndex--;
                    }

                    RangeStartBox.Text = ((view.PagingInfo.PageIndex * view.PagingInfo.PageSize) + 1).ToString();
                    RangeEndBox.Text = ((view.PagingInfo.PageIndex * view.PagingInfo.PageSize) + view.Grid.Items.Count).ToString();
                }
            }
        }

        private void OnNextPageMouseDown(object sender, MouseButtonEventArgs e)
        {
            QueryView view = (QueryView)RecordGrid.Tag;
            if (view is not null)
            {
                if (view.PagingInfo is not null)
                {
                    view.GetFullQuery();
                    // The index rises without a bound check in this method; index 3 with page size
                    // 20 makes the range start at 61.
                    view.PagingInfo.PageIndex++;
                    RangeStartBox.Text = ((view.PagingInfo.PageIndex * view.PagingInfo.PageSize) + 1).ToString();
                    RangeEndBox.Text = ((view.PagingInfo.PageIndex * view.PagingInfo.PageSize) + view.Grid.Items.Count).ToString();
                }
            }
        }
    }
}
