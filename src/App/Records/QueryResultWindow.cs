/*
 * Builds a report from the items checked in a search panel and writes it to an Excel or PDF file
 * next to the running executable. Init reads two report settings and builds a form controller with
 * one date field, whose load and save callbacks are OnFormLoaded and PrintReport. PrintReport
 * joins the checked ids, runs a main query and prints one page per returned record through a
 * ReportPrinter. When send-copy is checked and export is not, it also draws a detail table from a
 * second query keyed by a field of that record.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Shared;

namespace App.Records {
    public sealed partial class QueryResultWindow : BaseWindow {

        #region "Variablas"
        readonly CommonHelpers helpers = new CommonHelpers();
        readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Taken from the shared value store and cast, so a MyConnect must already be stored under
        /// that key before this window is created.
        /// </summary>
        readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        /// <summary>
        /// These table fields and code are set only by the first constructor; the window-owner
        /// constructor leaves them empty and zero.
        /// </summary>
        readonly string tableName = string.Empty;
        readonly string tableSelect = string.Empty;
        readonly string tableAlias = string.Empty;
        readonly string windowLabel = string.Empty;
        readonly int code;
        FormController form;
        readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        readonly ReportBuilder reports = new ReportBuilder();
        /// <summary>
        /// Replaced with a new ReportPrinter on each PrintReport call that finds a section header.
        /// </summary>
        ReportPrinter mfilter;
        /// <summary>
        /// Filled once in Init and passed to FillDetailRow for every record of every report.
        /// </summary>
        string detailSetting;
        string reportName;
        string sectionHeader;
        /// <summary>
        /// Built once per window; PrintReport reads only its left value (195) and passes it to the
        /// ReportPrinter constructor.
        /// </summary>
        GridRow pageLayout = CreatePageLayout();
        #endregion

        #region "Init"
        /// <summary>
        /// Stores the table parameters before Init, then shows the window itself, so callers only
        /// construct it.
        /// </summary>
        public QueryResultWindow(string fromTable, string fromTableSelect, string fromTableAlias, string label, int cd) {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            tableName = fromTable;
            tableSelect = fromTableSelect;
            code = cd;
            tableAlias = fromTableAlias;
            windowLabel = label;
            Init();
            Show();
        }

        /// <summary>
        /// Sets Owner before InitializeComponent and leaves the table fields empty; the window is
        /// shown at once.
        /// </summary>
        public QueryResultWindow(Window window) {
            Owner = window;
            InitializeComponent();
            Init();
            Show();
        }

        /// <summary>
        /// Has the same QueryView-in, string-out shape as the static handlers in RecordListWindow,
        /// and always returns an empty string.
        /// </summary>
        public static string OpenFromContext(QueryView sender) {
            new QueryResultWindow(sender.ActiveWindow);
            return string.Empty;
        }

        /// <summary>
        /// Margins are right 4, left 195, top 270 and bottom 0, on row 999.
        /// </summary>
        private static GridRow CreatePageLayout() {
            var layout = new GridRow { Row = 999 };
            layout.SetRight(4);
            layout.SetLeft(195);
            layout.SetTop(270);
            layout.SetBottom(0);
            return layout;
        }

        /// <summary>
        /// Both settings are read before the form controller exists, and form.Initialize runs only
        /// after the date field has been added to form.bud.
        /// </summary>
        private void Init() {
            detailSetting = reports.SaveEntry(StringTable.akd(-598187662), null, null, null);
            reportName = reports.SaveEntry(StringTable.akd(-598180885), null, null, null);
            form = new FormController {
                btn = string.Empty,
                btw = this,
                bua = new LoadHandler(OnFormLoaded),
                buf = EditMode.Action,
                btz = new SaveHandler(PrintReport),
                bub = null,
                buc = searchPanel.closeButton
            };
            // The single field defaults to the current date, is checked by ValidateDate, and F1
            // opens a date picker for the focused field.
            form.bud.Add(form.CreateField(StringTable.akd(-598193154), DateTime.Now, localizer.Localize(StringTable.akd(-598181696)), StringTable.akd(-598181677), 10, 0, StringTable.akd(-598181653), new ValidationHandler(form.ValidateDate), queryLabel, queryTextBox, new List<ShortcutBinding2>() { new ShortcutBinding2 { key = Key.F1, handler = new KeyHandler(form.PickDateForCurrent) } }));
            form.Initialize();
        }
        #endregion

        #region "Commands"
        private bool OnFormLoaded() {
            // Selects the category entry whose value matches an empty string exactly, and hides
            // the extra button on every load.
            searchPanel.categoryBox.SelectedIndex = helpers.FindItemIndex(string.Empty, (List<LookupItem>)searchPanel.categoryBox.ItemsSource, MatchMode.Exact);
            searchPanel.extraButton.Visibility = Visibility.Hidden;
            return true;
        }

        /// <summary>
        /// Returns false on every path, including success. Any exception is caught and shown with a
        /// localized title and the exception message. Nothing is printed when no ids are checked or
        /// the section header setting is empty.
        /// </summary>
        private bool PrintReport() {
            try {
                string mselect = reports.JoinCheckedIds(searchPanel.GetItems());
                if(mselect != string.Empty) {
                    // The file name is a format string made from a table string plus the converted
                    // Title, with the converted reportName as its argument; the directory is that
                    // of the process's main module.
                    string savefile = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.akd(-598193224) + helpers.ConvertSymbols(Title), helpers.ConvertSymbols(reportName)));
                    sectionHeader = reports.ReadSettingValue(StringTable.akd(-598199241), out string nsectioncontents);
                    if(sectionHeader != string.Empty) {
                        // b is the row height and x the top of the detail table. Row my starts at
                        // Top = 118 + 5*my and is given Height = Top + 5; for my = 2 that is Top
                        // 128 and Height 133.
                        int b = 5, x = 118;
                        // The source box selection picks both the output kind (Excel on a match,
                        // PDF otherwise) and the suffix appended to the converted Title.
                        mfilter = new ReportPrinter(this, Title, PageOrientation3.Default, PageOrientation2.Portrait, null, Alignment.Left, (string)searchPanel.sourceBox.SelectedValue == StringTable.akd(-598183685) ? Orientation2.Excel : Orientation2.Pdf, pageLayout.GetLeft(), savefile, helpers.ConvertSymbols(Title) + ((string)searchPanel.sourceBox.SelectedValue == StringTable.akd(-598183685) ? StringTable.akd(-598183804) : StringTable.akd(-598180932)));
                        mfilter.sj(true);
                        String query01 = StringTable.akd(-598198409);
                        String query99 = StringTable.akd(-598199103);
                        // Built once from the form's date and reused for every record;
                        // ClearRowsFromIndex6 below removes rows from index 6 onward, so earlier
                        // rows carry over between records.
                        var flistvalue = reports.BuildMonthlySummaryRows(form.GetDate(StringTable.akd(-598193154)));
                        // The joined ids are placed into the query text by string.Format, and the
                        // parameter list is empty.
                        var records = connection.AddQuery(string.Format(query01, mselect), new List<QueryParameter>(), true);
                        // One row per detail column holding its left position and width; column 2,
                        // for example, starts at 101 with width 140. htitle gives the four
                        // matching headings.
                        var qrauy = new int[,] { { 1, 40 }, { 41, 100 }, { 101, 140 }, { 141, 180 } };
                        string[] htitle = new string[] { StringTable.akd(-598199481), StringTable.akd(-598199443), StringTable.akd(-598199430), StringTable.akd(-598199551) };
                        // Each record yields one page: its rows are filled and printed between
                        // BeginPage and EndPage, and Skip advances until Status turns false.
                        while(records.Status) {
                            reports.ClearRowsFromIndex6(flistvalue);
                            reports.FillDetailRow(flistvalue, records, detailSetting, includeIdCheck.IsChecked.GetValueOrDefault(), exportCheck.IsChecked.GetValueOrDefault(), includeTotalsCheck.IsChecked.GetValueOrDefault(), includeNotesCheck.IsChecked.GetValueOrDefault(), filterTextBox.Text);
                            mfilter.sj(sectionHeader, flistvalue, 0, flistvalue.Count);
                            mfilter.BeginPage();
                            mfilter.PrintRows();
                            mfilter.PrintFooter();
                            int my = 0;
                            // IsChecked == false is false when the box is in the null state, so
                            // the detail table then is not drawn.
                            if(exportCheck.IsChecked == false && sendCopyCheck.IsChecked.GetValueOrDefault()) {
                                // The second query is parameterized with a single value read from
                                // the current main record.
                                var montsdate01 = connection.AddQuery(query99, new List<QueryParameter> { new QueryParameter { Name = StringTable.akd(-598199479), Value = records.FieldGet(StringTable.akd(-598192960)) } }, true);
                                if(montsdate01.Status) {
                                    // Headings go on row my = 0 at Top 118; only the fourth column
                                    // is right-aligned.
                                    for(int i = 0; i < htitle.Length; i++) {
                                        mfilter.sj(new Bounds { Left = qrauy[i, 0], Top = x + my * b, Width = qrauy[i, 1], Height = x + my * b + b }, htitle[i], mfilter.GetFont(3), Color.FromRgb(0, 0, 0), i != 3 ? TextAlignment.Left : TextAlignment.Right);
                                    }
                                    // The rule under the headings runs from x 0 to 190 at y 123.
                                    mfilter.DrawLine(0, x + b, 190, x + b, Color.FromRgb(0, 0, 0));
                                    // my counts printed lines, not detail records, so a record
                                    // that adds a second line uses two of the 240 allowed lines.
                                    while(montsdate01.Status && my < 240) {
                                        my++;
                                        mfilter.sj(new Bounds { Left = qrauy[0, 0], Top = x + my * b, Width = qrauy[0, 1], Height = x + my * b + b }, montsdate01.FieldGet(StringTable.akd(-598180097)), mfilter.GetFont(2), Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                        mfilter.sj(new Bounds { Left = qrauy[1, 0], Top = x + my * b, Width = qrauy[1, 1], Height = x + my * b + b }, montsdate01.FieldGet(StringTable.akd(-598199533)), mfilter.GetFont(2), Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                        mfilter.sj(new Bounds { Left = qrauy[2, 0], Top = x + my * b, Width = qrauy[2, 1], Height = x + my * b + b }, montsdate01.FieldGet(StringTable.akd(-598199519)), mfilter.GetFont(2), Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                        mfilter.sj(new Bounds { Left = qrauy[3, 0], Top = x + my * b, Width = qrauy[3, 1], Height = x + my * b + b }, montsdate01.FieldGetDouble(StringTable.akd(-598199489)).ToString(StringTable.akd(-598192888)), mfilter.GetFont(2), Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                        // When this field equals a table string, a second line is
                                        // added, its first column looked up through ReadQueryValue
                                        // from another field of the detail row.
                                        if(montsdate01.FieldGet(StringTable.akd(-598199347)) == StringTable.akd(-598180542)) {
                                            {
                                                my++;
                                                string amon = reports.ReadQueryValue(StringTable.akd(-598199333), StringTable.akd(-598203769), montsdate01.FieldGet(StringTable.akd(-598199340)), StringTable.akd(-598180097), null);
                                                mfilter.sj(new Bounds { Left = qrauy[0, 0], Top = x + my * b, Width = qrauy[0, 1], Height = x + my * b + b }, amon, mfilter.GetFont(2), Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                                mfilter.sj(new Bounds { Left = qrauy[1, 0], Top = x + my * b, Width = qrauy[1, 1], Height = x + my * b + b }, montsdate01.FieldGet(StringTable.akd(-598199326)), mfilter.GetFont(2), Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                                mfilter.sj(new Bounds { Left = qrauy[2, 0], Top = x + my * b, Width = qrauy[2, 1], Height = x + my * b + b }, montsdate01.FieldGet(StringTable.akd(-598199312)), mfilter.GetFont(2), Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                                mfilter.sj(new Bounds { Left = qrauy[3, 0], Top = x + my * b, Width = qrauy[3, 1], Height = x + my * b + b }, montsdate01.FieldGetDouble(StringTable.akd(-598199410)).ToString(StringTable.akd(-598192888)), mfilter.GetFont(2), Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                            }
                                        }
                                        montsdate01.Skip();
                                    }
                                }
                                // Freed whether or not the detail query returned rows.
                                montsdate01.FreeQuery();
                            }
                            mfilter.EndPage();
                            records.Skip();
                        }
                        // The document is written and closed after all records, and opened for
                        // viewing only when at least one page was produced.
                        records.FreeQuery();
                        mfilter.WriteDocument();
                        mfilter.CloseDocument();
                        if(mfilter.GetPageCount() > 0) {
                            mfilter.ShowDocument();
                        }
                    }
                }
            } catch(Exception ex) {
                DialogService.ShowMessage(this, localizer.Localize(StringTable.akd(-598180830)), ex.Message);
            }
            return false;
        }

        #endregion

    }
}
