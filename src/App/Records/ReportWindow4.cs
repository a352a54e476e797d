/*
 * Builds a landscape A4 PDF report from records chosen in a filter panel and opens it once it is
 * saved. A `RecordForm` in print mode collects a report date, and its save action runs
 * `PrintReport`. `PrintReport` walks three nested queries: a main query over the checked ids, an
 * item query per main row, and a detail query per item. For each item it prints a block of monthly
 * amounts and running balances, plus per-main-row totals. `PrintPageHeader` is handed to the
 * `PageWriter` as its header callback and reads the current `mainQuery` row, so it depends on
 * `PrintReport` having positioned that query first.
 */
namespace App.Records
{
    using Shared;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using KeyBinding = global::ShortcutBinding2;
    
    
    public sealed partial class ReportWindow4 : BaseWindow {
        
        /// <summary>
        /// Shared helper for symbol conversion, month names, date formatting and integer parsing in
        /// both the body and the header code.
        /// </summary>
        private DataHelper helper = new DataHelper();
        
        private readonly LookupService lookupService = new LookupService();
        
        /// <summary>
        /// Shared database connection read from application-wide shared values; every query in the
        /// report is opened on it.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)DataHelper.GetSharedValue(StringTable.Get(-598187671));
        
        private string reportName = string.Empty;
        
        private string tableName = string.Empty;
        
        /// <summary>
        /// Stored by the first constructor only; nothing in this class reads it back.
        /// </summary>
        private int eqNumber;
        
        /// <summary>
        /// Print-mode form that owns the date input and routes its refresh and save actions back
        /// into this window.
        /// </summary>
        private RecordForm form;
        
        private readonly Localizer localizer = new Localizer((string)DataHelper.GetSharedValue(StringTable.Get(-598187655)));
        
        private readonly QueryService queryService = new QueryService();
        
        /// <summary>
        /// Created anew on each `PrintReport` run and shared with `PrintPageHeader`, which draws
        /// into the same document.
        /// </summary>
        private PageWriter writer;
        
        private TextStyle titleStyle;
        
        private TextStyle normalStyle;
        
        private TextStyle boldStyle;
        
        private TextStyle plainStyle;
        
        /// <summary>
        /// Filled in `InitializeForm`. Used as a query parameter, as the layout reference and in
        /// the writer's last constructor argument.
        /// </summary>
        private string recordKey;
        
        /// <summary>
        /// Also filled in `InitializeForm`. Appears in the header subtitle and, after
        /// `ConvertSymbols`, in the PDF file name.
        /// </summary>
        private string documentNumber;

        private DateTime reportDate;

        /// <summary>
        /// Kept as a field rather than a local so `PrintPageHeader` can read header values from the
        /// main query's current row.
        /// </summary>
        private MyQuery mainQuery;

        private MyQuery itemQuery;

        private MyQuery detailQuery;

        /// <summary>
        /// Row starts at 999, well above the 170 page-break threshold in `PrintReport`. Line height
        /// 3 is the body spacing; the header temporarily raises it to 4.
        /// </summary>
        private ReportLayout layout = new ReportLayout() {Row = 999, LineHeight = 3, PageWidth = 270, PageHeight = 195, PageNumber = 0};

        /// <summary>
        /// Owner is set to the application's main window. The name, table and equipment values are
        /// stored, the form is built, and the window is shown non-modally right away.
        /// </summary>
        public ReportWindow4(string pName, string pTable, string PKeyName, string PKeyVal, int pEq)
        {
            InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            this.reportName = pName;
            this.tableName = pTable;
            this.eqNumber = pEq;
            this.InitializeForm();
            this.Show();
        }
        
        /// <summary>
        /// Here the owner is set before `InitializeComponent`, unlike the other constructor, and no
        /// name, table or number is stored.
        /// </summary>
        public ReportWindow4(Window owner)
        {
            this.Owner = owner;
            InitializeComponent();
            this.InitializeForm();
            this.Show();
        }
        
        /// <summary>
        /// Opens the window over the context's active window and always returns an empty string;
        /// the caller gets no result from the report.
        /// </summary>
        public static string ShowForContext(RecordContext context) {
            new ReportWindow4(context.ActiveWindow);
            return string.Empty;
        }
        
        /// <summary>
        /// Both keys are fetched through `SaveEntry` before the form is built, so they are set
        /// before any print can run.
        /// </summary>
        private void InitializeForm() {
            recordKey = queryService.SaveEntry(StringTable.Get(-598187662), null, null, null);
            documentNumber = queryService.SaveEntry(StringTable.Get(-598180885), null, null, null);
            // Print mode with no delete button: the form's save action is the print trigger, and
            // its close button is the filter panel's.
            form = new RecordForm() {SettingsName = string.Empty, OwnerWindow = this, OnRefresh = new RefreshHandler(RefreshData), Mode = EditMode.Print, OnSave = new SaveHandler(PrintReport), DeleteButton = null, CloseButton = filterPanel.closeButton};
            // Single date field defaulting to now, validated by the form, with F1 bound to the
            // form's date picker. `PrintReport` reads it back by the same key.
            form.Fields.Add(form.CreateField(StringTable.Get(-598181833), DateTime.Now, localizer.Localize(StringTable.Get(-598181696)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ActionHandler(form.ValidateInput), statusText, inputBox, new List<KeyBinding>() {new KeyBinding() {key = Key.F1, handler = new KeyHandler(form.PickDate)}, }, null));
            form.Build();
        }
        
        /// <summary>
        /// The refresh action has nothing to reload and just reports success.
        /// </summary>
        private bool RefreshData() {
            return true;
        }
        
        /// <summary>
        /// Always returns false, whether the PDF was produced, nothing matched, or an exception was
        /// shown.
        /// </summary>
        private bool PrintReport() {
            Color black = Color.FromRgb(0, 0, 0);

            // Draws one text cell on the current layout row with the normal 7-point style in
            // black. The right edge is passed as the rect's Width and the row bottom as its
            // Height.
            void DrawCell(double cellLeft, double cellRight, string text, TextAlignment alignment) {
                writer.DrawText(new CellRect() {Left = cellLeft, Top = layout.Row, Width = cellRight, Height = layout.Row + layout.LineHeight}, text, normalStyle, black, alignment);
            }

            try {
                // Joins the ids checked in the filter panel. An empty result skips all querying
                // and shows an information message instead.
                string checkedIds = queryService.JoinCheckedIds(filterPanel.GetItems());
                if (checkedIds != string.Empty) {
                    // The main query text is formatted with the joined ids and gets `recordKey` as
                    // its one parameter. Its Status is the loop condition that `Skip` advances.
                    mainQuery = connection.AddQuery(string.Format(StringTable.Get(-598202141), checkedIds), new List<QueryParameter>() {new QueryParameter() {Name = StringTable.Get(-598192930), Value = recordKey}, }, true);
                    if (mainQuery.Status) {
                        reportDate = form.GetDate(StringTable.Get(-598181833));
                        Mouse.OverrideCursor = Cursors.Wait;
                        // The PDF goes next to the running executable, named from `documentNumber`
                        // after `ConvertSymbols`.
                        string pdfPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-598202595), helper.ConvertSymbols(documentNumber)));
                        // Text direction is right-to-left only when the source box's selected
                        // value equals one table string. That choice also picks the suffix
                        // appended to the writer's last argument.
                        bool rightToLeft = (string)filterPanel.sourceBox.SelectedValue == StringTable.Get(-598183685);
                        // `PrintPageHeader` is passed as the writer's header callback, tying page
                        // headers to the current main-query row.
                        writer = new PageWriter(this, localizer.Localize(StringTable.Get(-598202567)), PageFormat.Pdf, PageOrientation2.Landscape, new Action(PrintPageHeader), PaperSize.A4, rightToLeft ? Alignment.RightToLeft : Alignment.LeftToRight, layout.PageWidth, pdfPath, StringTable.Get(-598202573) + recordKey + (rightToLeft ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
                        writer.SetLineSpacing((double)layout.LineHeight);
                        string fontName = queryService.SaveEntry(StringTable.Get(-598202427), null, null, null);
                        // Fourteen 15-wide month columns start at 59, so the last one ends at 59 +
                        // 14 × 15 = 269, just inside the page width of 270.
                        const int firstColumn = 59;
                        const int columnWidth = 15;
                        int left;
                        string numberFormat = StringTable.Get(-598192888);
                        // Index 0 is an opening column, 1 to 12 are calendar months, and 13 is a
                        // closing column, matching the 14 entries in `headers`.
                        double[] amounts = new double[14];
                        double[] balances = new double[14];
                        double[] totalAmounts = new double[14];
                        double[] totalBalances = new double[14];
                        string[] headers = {localizer.Localize(StringTable.Get(-598202414)), helper.GetMonthName(1), helper.GetMonthName(2), helper.GetMonthName(3), helper.GetMonthName(4), helper.GetMonthName(5), helper.GetMonthName(6), helper.GetMonthName(7), helper.GetMonthName(8), helper.GetMonthName(9), helper.GetMonthName(10), helper.GetMonthName(11), helper.GetMonthName(12), localizer.Localize(StringTable.Get(-598202398)), };
                        titleStyle = new TextStyle() {Name = fontName, Family = new FontFamily(fontName), Bold = true, Italic = false, Underline = false, Size = writer.ScaleFontSize(14), Font = writer.LoadFont(fontName, false, true, false)};
                        // `normalStyle` and `plainStyle` are built with identical settings.
                        // `normalStyle` is used for body cells, while `plainStyle` becomes the
                        // layout's value style.
                        normalStyle = new TextStyle() {Name = fontName, Family = new FontFamily(fontName), Bold = false, Italic = false, Underline = false, Size = writer.ScaleFontSize(7), Font = writer.LoadFont(fontName, false, false, false)};
                        boldStyle = new TextStyle() {Name = fontName, Family = new FontFamily(fontName), Bold = true, Italic = false, Underline = false, Size = writer.ScaleFontSize(7), Font = writer.LoadFont(fontName, false, true, false)};
                        plainStyle = new TextStyle() {Name = fontName, Family = new FontFamily(fontName), Bold = false, Italic = false, Underline = false, Size = writer.ScaleFontSize(7), Font = writer.LoadFont(fontName, false, false, false)};
                        layout.Title = localizer.Localize(StringTable.Get(-598202567));
                        layout.Reference = recordKey;
                        layout.Subtitle = localizer.Localize(StringTable.Get(-598192325)) + StringTable.Get(-598181267) + documentNumber;
                        layout.DateText = helper.FormatDate(reportDate);
                        layout.PageText = string.Empty;
                        layout.TitleStyle = titleStyle;
                        layout.LabelStyle = boldStyle;
                        layout.ValueStyle = plainStyle;
                        layout.Columns = new List<LabelInfo2>();
                        // One pass per main row. Row and page number are reset before each new
                        // page, so page numbering restarts at 1 for every main record.
                        while (mainQuery.Status) {
                            layout.Row = 999;
                            layout.PageNumber = 0;
                            writer.NewPage();
                            // Items belong to the current main row, keyed by the same main-query
                            // field that is later passed to `QueryRecord` and the detail query.
                            itemQuery = connection.AddQuery(StringTable.Get(-598202381), new List<QueryParameter>() {new QueryParameter() {Name = StringTable.Get(-598192230), Value = mainQuery.FieldGet(StringTable.Get(-598192960))}, }, true);
                            if (itemQuery.Status) {
                                // Totals are cleared per main row, so each total line covers only
                                // that row's items.
                                for (int i = 0; i < 14; i++) {
                                    totalBalances[i] = 0d;
                                    totalAmounts[i] = 0d;
                                }
                                int printedCount = 0;
                                while (itemQuery.Status) {
                                    // A new page starts only before an item block. A block that
                                    // begins below row 170 could still run past the page bottom,
                                    // since nothing is checked while it is drawn.
                                    if (layout.Row > 170) {
                                        writer.NewPage();
                                    }
                                    // Cleared for every item, so a null record adds only zeros to
                                    // the totals below.
                                    for (int i = 0; i < 14; i++) {
                                        balances[i] = 0d;
                                        amounts[i] = 0d;
                                    }
                                    // A null record skips printing but still counts as a processed
                                    // item; `printedCount` counts only records actually printed.
                                    ReportRecord record = queryService.QueryRecord(mainQuery.FieldGet(StringTable.Get(-598192960)), itemQuery.FieldGet(StringTable.Get(-598180127)), itemQuery.FieldGet(StringTable.Get(-598180097)));
                                    if (record != null) {
                                        printedCount++;
                                        // Four label/value rows in two halves. The left label sits
                                        // at 1–40 and its value at 33 up to the half width (270 /
                                        // 2 = 135). The right label sits at 136–175 and its value
                                        // at 176–270.
                                        DrawCell(1d, 40d, localizer.Localize(StringTable.Get(-598202685)), TextAlignment.Left);
                                        DrawCell(33d, layout.PageWidth / 2, record.GetLabel(), TextAlignment.Left);
                                        DrawCell(layout.PageWidth / 2 + 1, layout.PageWidth / 2 + 40, localizer.Localize(StringTable.Get(-598202670)), TextAlignment.Left);
                                        DrawCell(layout.PageWidth / 2 + 41, layout.PageWidth, record.GetNote(), TextAlignment.Left);
                                        layout.Row += layout.LineHeight;
                                        DrawCell(1d, 40d, localizer.Localize(StringTable.Get(-598202640)), TextAlignment.Left);
                                        DrawCell(33d, layout.PageWidth / 2, record.GetUnit(), TextAlignment.Left);
                                        DrawCell(layout.PageWidth / 2 + 1, layout.PageWidth / 2 + 40, localizer.Localize(StringTable.Get(-598202726)), TextAlignment.Left);
                                        DrawCell(layout.PageWidth / 2 + 41, layout.PageWidth, record.GetSource(), TextAlignment.Left);
                                        layout.Row += layout.LineHeight;
                                        DrawCell(1d, 40d, localizer.Localize(StringTable.Get(-598202696)), TextAlignment.Left);
                                        DrawCell(33d, layout.PageWidth / 2, record.GetMinimum().ToString(numberFormat) + StringTable.Get(-598203059), TextAlignment.Left);
                                        DrawCell(layout.PageWidth / 2 + 1, layout.PageWidth / 2 + 40, localizer.Localize(StringTable.Get(-598203065)), TextAlignment.Left);
                                        DrawCell(layout.PageWidth / 2 + 41, layout.PageWidth, record.GetCategory(), TextAlignment.Left);
                                        layout.Row += layout.LineHeight;
                                        DrawCell(1d, 40d, localizer.Localize(StringTable.Get(-598203035)), TextAlignment.Left);
                                        DrawCell(33d, layout.PageWidth / 2, record.GetScale().ToString(numberFormat) + StringTable.Get(-598203126), TextAlignment.Left);
                                        layout.Row += layout.LineHeight;
                                        left = firstColumn;
                                        // Header row: column i spans left to left + 15, so the
                                        // last header, index 13, spans 254–269.
                                        for (int i = 0; i < headers.Length; i++) {
                                            DrawCell(left, left + columnWidth, headers[i], TextAlignment.Right);
                                            left += columnWidth;
                                        }
                                        layout.Row += layout.LineHeight;
                                        // Rule under the header row covers only the month-column
                                        // area, from x = 59 to the page width.
                                        writer.DrawLine(59d, layout.Row, layout.PageWidth, layout.Row, black, 1);
                                        // The record's offset becomes the opening balance that the
                                        // monthly amounts are subtracted from.
                                        balances[0] = record.GetOffset();
                                        detailQuery = connection.AddQuery(StringTable.Get(-598203134), new List<QueryParameter>() {
                                            new QueryParameter() {Name = StringTable.Get(-598192230), Value = mainQuery.FieldGet(StringTable.Get(-598192960))},
                                            new QueryParameter() {Name = StringTable.Get(-598179845), Value = recordKey},
                                            new QueryParameter() {Name = StringTable.Get(-598180127), Value = itemQuery.FieldGet(StringTable.Get(-598180127))}, }, true);
                                        // Each detail row sets the amount for its month index,
                                        // which is parsed to 0 when unreadable. A later row for
                                        // the same month overwrites the earlier one instead of
                                        // adding to it.
                                        while (detailQuery.Status) {
                                            int month = helper.ParseIntOrZero(detailQuery.FieldGet(StringTable.Get(-598179959)));
                                            amounts[month] = detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                                            detailQuery.Skip();
                                        }
                                        detailQuery.FreeQuery();
                                        // Running balance, for example with offset 100, month 1 =
                                        // 10 and month 2 = 5: balances[1] = 90 and balances[2]
                                        // through [12] = 85. balances[13] then repeats the final
                                        // 85.
                                        double remaining = balances[0];
                                        for (int i = 1; i <= 12; i++) {
                                            remaining -= amounts[i];
                                            balances[i] = remaining;
                                        }
                                        balances[13] = remaining;
                                        left = firstColumn;
                                        DrawCell(1d, 40d, localizer.Localize(StringTable.Get(-598202959)), TextAlignment.Left);
                                        for (int i = 0; i < 14; i++) {
                                            // Zero cells are left blank rather than printed as 0,
                                            // though `left` still advances so the columns stay
                                            // aligned.
                                            if (amounts[i] != 0d) {
                                                DrawCell(left, left + columnWidth, amounts[i].ToString(numberFormat), TextAlignment.Right);
                                            }
                                            left += columnWidth;
                                        }
                                        layout.Row += layout.LineHeight;
                                        left = firstColumn;
                                        DrawCell(1d, 40d, localizer.Localize(StringTable.Get(-598203313)), TextAlignment.Left);
                                        for (int i = 0; i < 14; i++) {
                                            if (balances[i] != 0d) {
                                                DrawCell(left, left + columnWidth, balances[i].ToString(numberFormat), TextAlignment.Right);
                                            }
                                            left += columnWidth;
                                        }
                                        // Two extra units of space above and below the full-width
                                        // rule separate one item block from the next.
                                        layout.Row += layout.LineHeight + 2;
                                        writer.DrawLine(0d, layout.Row, layout.PageWidth, layout.Row, black, 1);
                                        layout.Row += 2;
                                    }
                                    // Totals add every item's arrays, including the opening and
                                    // closing balance columns.
                                    for (int i = 0; i < 14; i++) {
                                        totalBalances[i] += balances[i];
                                        totalAmounts[i] += amounts[i];
                                    }
                                    itemQuery.Skip();
                                }
                                // A totals block appears only when at least two records were
                                // printed for this main row; a single record's block already shows
                                // the same figures.
                                if (printedCount > 1) {
                                    left = firstColumn;
                                    DrawCell(1d, 40d, localizer.Localize(StringTable.Get(-598203312)), TextAlignment.Left);
                                    for (int i = 0; i < 14; i++) {
                                        if (totalAmounts[i] != 0d) {
                                            DrawCell(left, left + columnWidth, totalAmounts[i].ToString(numberFormat), TextAlignment.Right);
                                        }
                                        left += columnWidth;
                                    }
                                    layout.Row += layout.LineHeight;
                                    left = firstColumn;
                                    DrawCell(1d, 40d, localizer.Localize(StringTable.Get(-598203291)), TextAlignment.Left);
                                    for (int i = 0; i < 14; i++) {
                                        if (totalBalances[i] != 0d) {
                                            DrawCell(left, left + columnWidth, totalBalances[i].ToString(numberFormat), TextAlignment.Right);
                                        }
                                        left += columnWidth;
                                    }
                                    layout.Row += layout.LineHeight + 2;
                                    writer.DrawLine(0d, layout.Row, layout.PageWidth, layout.Row, black, 1);
                                }
                            }
                            // The item query is freed before the main query advances, so the next
                            // pass opens a fresh one.
                            itemQuery.FreeQuery();
                            mainQuery.Skip();
                        }
                        // The document is closed, finished and saved before the page count is
                        // checked. With no pages, an information message is shown instead of
                        // opening the file.
                        writer.EndPage();
                        writer.Finish();
                        writer.Save();
                        Mouse.OverrideCursor = Cursors.Arrow;
                        if (writer.GetPageCount() > 0) {
                            writer.Open();
                        } else {
                            Mouse.OverrideCursor = Cursors.Arrow;
                            MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598193397)), localizer.Localize(StringTable.Get(-598193384)), MessageKind.Information);
                        }
                    }
                    mainQuery.FreeQuery();
                } else {
                    MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598193397)), localizer.Localize(StringTable.Get(-598193352)), MessageKind.Information);
                }
            } catch (Exception ex) {
                Mouse.OverrideCursor = Cursors.Arrow;
                MessageDialog.ShowMessage(this, localizer.Localize(StringTable.Get(-598180830)), ex.Message, MessageKind.Error);
            }
            return false;
        }
        
        /// <summary>
        /// Runs as the writer's header callback. It numbers the page, draws five header rows from
        /// the current main-query row in a taller line height, then restores the body height of 3.
        /// </summary>
        private void PrintPageHeader() {
            // Row is reset to 0 here, which is what brings the 999 set before `NewPage` back to
            // the top of the page.
            layout.Row = 0;
            layout.PageNumber = layout.PageNumber + 1;
            layout.LineHeight = 4;
            layout.PageText = layout.PageNumber.ToString() + StringTable.Get(-598184861) + localizer.Localize(StringTable.Get(-598181168));
            layout.HeaderRows = 5;
            string numberFormat = StringTable.Get(-598192888);
            string separator = StringTable.Get(-598193052);
            List<ReportColumn> fields = new List<ReportColumn>();

            // Packs one label/value pair into a `ReportColumn`. The arguments go into the
            // `SetWidth`, `SetHeight`, `SetOffsetX` and `SetOffsetY` setters in that order, with
            // normal style for the label and bold for the value.
            void AddField(string label, double labelLeft, double labelRight, string value, TextAlignment valueAlignment, double valueLeft, double valueRight, int row) {
                ReportColumn field = new ReportColumn() {Desc = label};
                field.SetHorizontalAlignment(TextAlignment.Left);
                field.SetWidth(labelLeft);
                field.SetHeight(labelRight);
                field.PrimaryStyle = normalStyle;
                field.SetLabel(value);
                field.SetVerticalAlignment(valueAlignment);
                field.SetOffsetX(valueLeft);
                field.SetOffsetY(valueRight);
                field.SecondaryStyle = boldStyle;
                field.SetRowIndex(row);
                fields.Add(field);
            }

            // Each header row holds up to three pairs, with labels at 1–30, 115–145 and 195–220
            // and values beginning at 33, 148 and 223.
            AddField(localizer.Localize(StringTable.Get(-598192533)), 1d, 30d, mainQuery.FieldGet(StringTable.Get(-598180562)), TextAlignment.Left, 33d, 110d, 0);
            AddField(localizer.Localize(StringTable.Get(-598192527)), 115d, 145d, mainQuery.FieldGet(StringTable.Get(-598192626)), TextAlignment.Left, 148d, 194d, 0);
            AddField(localizer.Localize(StringTable.Get(-598193067)), 195d, 220d, mainQuery.FieldGet(StringTable.Get(-598181636)), TextAlignment.Left, 223d, (double)(layout.PageWidth - 1), 0);
            AddField(localizer.Localize(StringTable.Get(-598192584)), 1d, 30d, helper.FormatDate(mainQuery.FieldGetDate(StringTable.Get(-598192612))) + separator + mainQuery.FieldGet(StringTable.Get(-598192598)), TextAlignment.Left, 33d, 110d, 1);
            AddField(localizer.Localize(StringTable.Get(-598192436)), 115d, 145d, helper.FormatDate(mainQuery.FieldGetDate(StringTable.Get(-598192418))), TextAlignment.Left, 148d, 194d, 1);
            AddField(localizer.Localize(StringTable.Get(-598192404)), 195d, 220d, mainQuery.FieldGet(StringTable.Get(-598192388)), TextAlignment.Left, 223d, (double)(layout.PageWidth - 1), 1);
            AddField(localizer.Localize(StringTable.Get(-598193028)), 1d, 30d, mainQuery.FieldGet(StringTable.Get(-598192484)) + separator + mainQuery.FieldGet(StringTable.Get(-598192470)) + separator + mainQuery.FieldGet(StringTable.Get(-598192456)), TextAlignment.Left, 33d, 110d, 2);
            // The middle value is the sum of two numeric main-query fields, right-aligned in the
            // narrow 148–155 slot used by the other numeric middle values.
            AddField(localizer.Localize(StringTable.Get(-598192805)), 115d, 145d, (mainQuery.FieldGetDouble(StringTable.Get(-598192788)) + mainQuery.FieldGetDouble(StringTable.Get(-598192774))).ToString(numberFormat), TextAlignment.Right, 148d, 155d, 2);
            string dateLabel = localizer.Localize(StringTable.Get(-598192893));
            DateTime optionalDate = mainQuery.FieldGetDate(StringTable.Get(-598192877));
            // A date whose year is 1 (`DateTime.MinValue`) is treated as no date and shown blank,
            // rather than printed as 01/01/0001.
            AddField(dateLabel, 195d, 220d, optionalDate.Year != 1 ? helper.FormatDate(optionalDate) : string.Empty, TextAlignment.Left, 223d, (double)(layout.PageWidth - 1), 2);
            AddField(localizer.Localize(StringTable.Get(-598192863)), 1d, 30d, mainQuery.FieldGet(StringTable.Get(-598192843)), TextAlignment.Left, 33d, 110d, 3);
            AddField(localizer.Localize(StringTable.Get(-598192701)), 115d, 145d, mainQuery.FieldGetDouble(StringTable.Get(-598192687)).ToString(numberFormat), TextAlignment.Right, 148d, 155d, 3);
            AddField(localizer.Localize(StringTable.Get(-598192657)), 195d, 220d, mainQuery.FieldGet(StringTable.Get(-598192643)), TextAlignment.Left, 223d, (double)(layout.PageWidth - 1), 3);
            AddField(localizer.Localize(StringTable.Get(-598192757)), 1d, 30d, mainQuery.FieldGetDouble(StringTable.Get(-598192743)).ToString(numberFormat), TextAlignment.Left, 33d, 110d, 4);
            AddField(localizer.Localize(StringTable.Get(-598192745)), 115d, 145d, mainQuery.FieldGetDouble(StringTable.Get(-598192711)).ToString(numberFormat), TextAlignment.Right, 148d, 155d, 4);
            AddField(localizer.Localize(StringTable.Get(-598192713)), 195d, 220d, mainQuery.FieldGet(StringTable.Get(-598193081)), TextAlignment.Left, 223d, 245d, 4);
            layout.HeaderFields = fields;
            // The header is drawn from `layout`, so the title, date, page text and fields set here
            // and in `PrintReport` must all be in place before this call.
            writer.DrawHeader(layout);
            // Restores the body line height so that item rows after the header keep their 3-unit
            // spacing.
            layout.LineHeight = 3;
        }
    }
}
