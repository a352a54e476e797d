/*
 * Prints a report with one page per selected item over a date range, from a non-modal window. Both
 * constructors call LoadForm, which reads a year and a report name from ReportBuilder and
 * registers three date fields with a FormController in report mode, then show the window.
 * LoadOptions fills the option combo and picks a grid category. PrintReport joins the checked grid
 * ids into a query and builds summary rows once. For each query record it clears and refills those
 * rows and prints them as a page. Finally it writes the document, and shows it only if at least
 * one page was printed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.IO;
using System.Diagnostics;
using Shared;

namespace App.Records
{
    /// <summary>
    /// Interaction logic for YearlyReportWindow.xaml
    /// </summary>
    public sealed partial class YearlyReportWindow : BaseWindow
    {
        #region Atribut
        readonly CommonHelpers helpers = new CommonHelpers();
        readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Shared value fetched by a string-table key and cast to MyConnect. PrintReport opens its
        /// query on it.
        /// </summary>
        readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        /// <summary>
        /// Set only by the five-argument constructor.
        /// </summary>
        String firstValue = string.Empty,
            secondValue = string.Empty,
            thirdValue = string.Empty,
            fourthValue = string.Empty;
        Int32 indexValue;
        FormController form;
        List<LookupItem> items;
        readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        readonly ReportBuilder reportBuilder = new ReportBuilder();
        ReportPrinter printer;
        /// <summary>
        /// Both are read from ReportBuilder in LoadForm. yearText is passed again to
        /// FillSummaryRows, and reportName becomes part of the output file name.
        /// </summary>
        String yearText, reportName;
        DateTime printTime;
        String templatePath;
        /// <summary>
        /// Built once per window. PrintReport takes only its left value for the printer.
        /// </summary>
        readonly GridRow pageRow = CreatePageRow();
        #endregion

        #region Delegate


        /// <summary>
        /// Owned by the application's main window. LoadForm runs before Show, so the fields exist
        /// when the window appears. Show is non-modal, so the constructor returns while the window
        /// stays open.
        /// </summary>
        public YearlyReportWindow(String firstValue, String secondValue, String thirdValue, String fourthValue, Int32 indexValue)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            this.firstValue = firstValue;
            this.secondValue = secondValue;
            this.indexValue = indexValue;
            this.thirdValue = thirdValue;
            this.fourthValue = fourthValue;
            LoadForm();
            Show();
        }

        public YearlyReportWindow(Window owner)
        {
            // Owner is set before InitializeComponent here, and Show again follows LoadForm.
            Owner = owner;
            InitializeComponent();
            LoadForm();
            Show();
        }

        /// <summary>
        /// Row 999 with margins of 4 right, 195 left, 270 top and 0 bottom.
        /// </summary>
        private static GridRow CreatePageRow()
        {
            GridRow row = new GridRow() { Row = 999 };
            row.SetRight(4);
            row.SetLeft(195);
            row.SetTop(270);
            row.SetBottom(0);
            return row;
        }

        /// <summary>
        /// Creating the window is enough to display it, because the constructor calls Show. The
        /// method always returns an empty string.
        /// </summary>
        public static String OpenReport(QueryView view)
        {
            YearlyReportWindow reportWindow = new YearlyReportWindow(view.ActiveWindow);
            return String.Empty;
        }
        /// <summary>
        /// Reads the year and report name, then sets up three date fields. A year that parses to 0
        /// or less, for example unreadable text, falls back to the current year.
        /// </summary>
        private void LoadForm()
        {
            yearText = reportBuilder.SaveEntry(StringTable.akd(-598187662), null, null, null);

            reportName = reportBuilder.SaveEntry(StringTable.akd(-598180885), null, null, null);

            int reportYear = helpers.ParseIntOrZero(yearText) > 0 ? helpers.ParseIntOrZero(yearText) : DateTime.Now.Year;
            // The default range spans the whole chosen year, from January 1 to December 31.
            DateTime firstDay = new DateTime(reportYear, 1, 01);
            DateTime lastDay = new DateTime(reportYear, 12, 31);

            // Report mode with an empty table name and no grid. PrintReport is registered as the
            // save handler and LoadOptions as the load handler.
            form = new FormController()
            {
                btn = String.Empty,//table name
                btw = this,
                bua = new LoadHandler(LoadOptions),
                buf = EditMode.ReportOper,
                btz = new SaveHandler(PrintReport),
                bub = null,
                buc = reportGrid.closeButton
            };
            // From-date field. Each of the three dates is checked by form.ValidateDate and offers
            // F1 through form.PickDateForCurrent.
            form.bud.Add(form.CreateField(StringTable.akd(-598193270)
            , firstDay
            , localizer.Localize(StringTable.akd(-598153180))
                , StringTable.akd(-598181677)
                , 10
                , 0
                , StringTable.akd(-598181653)
                , new ValidationHandler(form.ValidateDate)
                , fromYearLabel
                , fromYearTextBox
                , new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(form.PickDateForCurrent) } }
                , null));
            // To-date field. It shares fromYearLabel with the from-date field.
            form.bud.Add(form.CreateField(StringTable.akd(-598193235)
            , lastDay
            , localizer.Localize(StringTable.akd(-598153180))
                , StringTable.akd(-598181677)
                , 10
                , 0
                , StringTable.akd(-598181653)
                , new ValidationHandler(form.ValidateDate)
                , fromYearLabel
                , toYearTextBox
                , new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(form.PickDateForCurrent) } }
                , null));
            // The third date defaults to now and is passed to BuildSummaryRows together with the
            // range.
            form.bud.Add(form.CreateField(StringTable.akd(-598188918)
            , DateTime.Now
            , localizer.Localize(StringTable.akd(-598181696))
                , StringTable.akd(-598181677)
                , 10
                , 0
                , StringTable.akd(-598181653)
                , new ValidationHandler(form.ValidateDate)
                , dateLabel
                , dateTextBox
                , new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(form.PickDateForCurrent) } }
                , null));
            form.Initialize();
        }





        /// <summary>
        /// Binds the level options and selects the first, so optionComboBox.SelectedItem is set
        /// before PrintReport casts it. It also selects a category in reportGrid and always returns
        /// true.
        /// </summary>
        private bool LoadOptions()
        {
            items = reportBuilder.GetLevelOptions();
            optionComboBox.ItemsSource = items;
            optionComboBox.SelectedIndex = 0;
            reportGrid.SelectCategory(StringTable.akd(-598180484));

            return true;
        }

        /// <summary>
        /// Nothing is printed when no grid item is checked or when the template setting comes back
        /// empty. Both checks must pass before the printer is created.
        /// </summary>
        private bool PrintReport()
        {
            try
            {
                Shared.MyQuery query;
                List<ReportRow2> rows;
                String selection = reportBuilder.JoinCheckedIds(reportGrid.GetItems());

                if (selection != string.Empty)
                {
                    LookupItem option;
                    // Output path: the directory of the running executable, combined with a
                    // formatted name built from the symbol-converted report name.
                    String reportPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), String.Format(StringTable.akd(-598188902), helpers.ConvertSymbols(reportName)));
                    printTime = DateTime.Now;
                    String settingValue;
                    templatePath = reportBuilder.ReadSettingValue(StringTable.akd(-598148018), out settingValue);
                    if (templatePath != string.Empty)
                    {
                        option = (LookupItem)optionComboBox.SelectedItem;
                        // Orientation is landscape when the grid source box holds one specific
                        // value, otherwise portrait. The same test also picks the suffix of the
                        // document name, which otherwise combines the option description and the
                        // current date and time.
                        printer = new ReportPrinter(this
                            , Title
                            , PageOrientation3.A4
                            , PageOrientation2.Left
                            , null
                            , Alignment.Portrait
                            , (reportGrid.sourceBox.SelectedValue as String == StringTable.akd(-598183685) ? Orientation2.Landscape : Orientation2.Portrait)
                            , pageRow.GetLeft()
                            , reportPath, helpers.ConvertSymbols(option.Desc) + StringTable.akd(-598180956) + helpers.FormatDateTimeSeparated(DateTime.Now) + (reportGrid.sourceBox.SelectedValue as String == StringTable.akd(-598183685) ? StringTable.akd(-598183804) : StringTable.akd(-598180932)));
                        printer.sj(true);

                        // The joined ids are formatted into the query text, with no parameters.
                        query = connection.AddQuery(String.Format(StringTable.akd(-598148003), selection), new List<QueryParameter>(), true);
                        if (query.Status)
                        {
                            // Rows are built once, from the print date and the from and to dates,
                            // and then reused for every record.
                            rows = reportBuilder.BuildSummaryRows(form.GetDate(StringTable.akd(-598188918)), form.GetDate(StringTable.akd(-598193270)), form.GetDate(StringTable.akd(-598193235)));
                            while (query.Status)
                            {
                                // Each pass clears the rows from index 9 onward and refills them
                                // from the current record, so every page gets fresh values in the
                                // same row layout.
                                reportBuilder.ClearRowsFromIndex9(rows);
                                reportBuilder.FillSummaryRows(rows, query, yearText, form.GetDate(StringTable.akd(-598193270)), form.GetDate(StringTable.akd(-598193235)), option.Item);
                                printer.sj(templatePath, rows, 0, rows.Count);
                                // One page is produced per query record: begin, rows, footer, end.
                                printer.BeginPage();
                                printer.PrintRows();
                                printer.PrintFooter();
                                printer.EndPage();

                                // Advances to the next record. The loop stops once Status turns
                                // false.
                                query.Skip();
                            }
                        }
                        // The query is freed before the document is written and closed, whether or
                        // not it returned records.
                        query.FreeQuery();
                        printer.WriteDocument();
                        printer.CloseDocument();
                        // The document is shown only when at least one page was produced.
                        if (printer.GetPageCount() > 0) printer.ShowDocument();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during printing is reported in an error message box and not
                // rethrown.
                DialogService.ShowMessage(this, localizer.Localize(StringTable.akd(-598180830)), ex.Message, MessageIcon.Error);
            }
            // Returns false on every path, including after a successful print.
            return false;
        }
        #endregion
    }
}
