/*
 * Builds a printable report from a chosen date, an item choice and a set of checked ids, and can
 * also write one text export file per document. SetupForm sets up a FormController: its load
 * callback fills the item selector and its save callback, PrintReport, runs every query and does
 * all the drawing. PrintReport walks headerQuery one document at a time. For each document it
 * prints a fixed block of labelled rows, then one line per item built from consecutive header
 * rows, then an optional multi-column detail block. The shared ReportLayout holds the current row,
 * page index and line height, which DrawPageHeader and the page-break checks read and reset.
 * Styles must be created after the printer, and selectedItem must be set before any filter or
 * header label is built.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Shared;

namespace App.Records
{
    public sealed partial class ReportWindow8 : BaseWindow
    {
        private CommonHelpers helpers = new CommonHelpers();
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Database connection read from the shared value store; every query in PrintReport is
        /// opened through it and released with FreeQuery.
        /// </summary>
        private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(Str(-598187671));
        /// <summary>
        /// Set only by the five-argument constructor; the owner-window constructor leaves these
        /// empty and mode at 0.
        /// </summary>
        private string firstArgument = string.Empty;
        private string secondArgument = string.Empty;
        private string thirdArgument = string.Empty;
        private int mode;
        private FormController form;
        private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue(Str(-598187655)));
        /// <summary>
        /// Source for ItemSelector; index 0 is a placeholder entry with an empty Item, which
        /// AddItemFilter treats separately.
        /// </summary>
        private List<LookupItem> items;
        private readonly ReportBuilder builder = new ReportBuilder();
        /// <summary>
        /// Created anew on each PrintReport run; CreateStyle and DrawCell both call it, so neither
        /// may run before it exists.
        /// </summary>
        private ReportPrinter printer;
        /// <summary>
        /// Built from the printer on each run: titleStyle at size 14, the other three at size 7;
        /// boldStyle is used for every numeric cell.
        /// </summary>
        private TextStyle titleStyle;
        private TextStyle normalStyle;
        private TextStyle boldStyle;
        private TextStyle plainStyle;
        /// <summary>
        /// Both are read once in SetupForm. reportKey goes into the queries, the export file names
        /// and the printer file name; reportName goes into the subtitle, the output path and the
        /// export title line.
        /// </summary>
        private string reportKey;
        private string reportName;
        /// <summary>
        /// Taken from the form's date field when printing starts; it appears in the page date text
        /// and in the export title line.
        /// </summary>
        private DateTime fromDate;
        /// <summary>
        /// One cursor over document, item, row-key and type rows. Several nested loops in
        /// PrintReport advance it with Skip, so they all share its position.
        /// </summary>
        private MyQuery headerQuery;
        /// <summary>
        /// Opened once per document; its first row decides whether that document is printed.
        /// </summary>
        private MyQuery checkQuery;
        private MyQuery rowQuery;
        private MyQuery detailQuery;
        private MyQuery flagQuery;
        /// <summary>
        /// Row starts at 999, above the break threshold of 192 (page height 195 minus line height
        /// 3), so the first row drawn forces a new page.
        /// </summary>
        private ReportLayout layout = CreateLayout();
        /// <summary>
        /// Captured from ItemSelector at the start of each print run and read by AddItemFilter and
        /// AddHeaderLabels.
        /// </summary>
        private LookupItem selectedItem;

        public ReportWindow8(string first, string second, string third, string fourth, int value)
        {
            // InitializeComponent must run before SetupForm, which refers to named controls such
            // as TitleBlock, SearchBox and OptionsPanel. Show opens the window without blocking
            // the caller.
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            firstArgument = first;
            secondArgument = second;
            mode = value;
            SetupForm();
            Show();
        }

        public ReportWindow8(Window b)
        {
            // Here Owner is set before InitializeComponent, and the constructor arguments stay at
            // their defaults.
            Owner = b;
            InitializeComponent();
            SetupForm();
            Show();
        }

        /// <summary>
        /// Opens a window owned by the view's active window and discards the reference; Show keeps
        /// the window open. The method returns an empty string.
        /// </summary>
        public static string OpenFromArgs(QueryView b)
        {
            _ = new ReportWindow8(b.ActiveWindow);

            return string.Empty;
        }

        /// <summary>
        /// Row 999 is the sentinel that forces a first page break. Line height 3 and a 270 by 195
        /// page are the units behind every hard-coded position; for example, month 12 ends at 255
        /// and the total column 255–269 fits within 270.
        /// </summary>
        private static ReportLayout CreateLayout()
        {
            ReportLayout reportLayout = new ReportLayout()
            {
                Row = 999
            };

            reportLayout.SetLineHeight(3);
            reportLayout.SetPageWidth(270);
            reportLayout.SetPageHeight(195);
            reportLayout.SetPageIndex(0);

            return reportLayout;
        }

        private static string Str(int id)
        {
            // Resolves a numeric id through StringTable; Loc below also passes the text through
            // localizer, so only Loc results are translated.
            return StringTable.Get(id);
        }

        private string Loc(int id)
        {
            return localizer.Localize(Str(id));
        }

        private void SetupForm()
        {
            // These entries are read once per window, so a change to them takes effect only in a
            // new window.
            reportKey = builder.SaveEntry(Str(-598187662), null, null, null);
            reportName = builder.SaveEntry(Str(-598180885), null, null, null);
            // The form calls LoadItems to fill the selector and PrintReport when saved; a null
            // DeleteCallback leaves no delete action.
            form = new FormController()
            {
                Caption = string.Empty,
                Owner = this,
                LoadCallback = new LoadHandler(LoadItems),
                Mode = EditMode.InitHandlerAfter,
                SaveCallback = new SaveHandler(PrintReport),
                DeleteCallback = null,
                CloseButton = OptionsPanel.closeButton
            };
            // One date field that defaults to today and is checked by the form's own
            // ValidateField. PrintReport reads it back by the same Str id, so both ids must match.
            // F1 on the field opens the date picker.
            form.Fields.Add(form.CreateField(Str(-598181833), DateTime.Now, Loc(-598181696), Str(-598181677), 10, 0, Str(-598181653), new ValidationHandler(form.ValidateField), TitleBlock, SearchBox, new List<ShortcutBinding2>(1)
            {
                new ShortcutBinding2()
                {
                    key = Key.F1,
                    handler = new KeyHandler(form.OnDatePickerKey)
                }
            }, null));
            // Initialize runs last, so the field list and callbacks are complete before the form
            // uses them.
            form.Initialize();
        }

        private bool LoadItems()
        {
            items = builder.BuildChoiceOptions(true);
            // The placeholder goes in at index 0, so the SelectedIndex of 0 below makes it the
            // default choice.
            items.Insert(0, new LookupItem()
            {
                Item = string.Empty,
                Desc = Loc(-598181662)
            });
            ItemSelector.ItemsSource = items;
            ItemSelector.SelectedIndex = 0;

            // Returns true unconditionally once the selector is filled.
            return true;
        }

        private static void AddParameter(List<QueryParameter> parameters, string name, string value)
        {
            parameters.Add(new QueryParameter()
            {
                Name = name,
                Value = value
            });
        }

        private void AddItemFilter(List<QueryParameter> parameters, string name)
        {
            // Adds exactly four parameters with the same name in both cases, so the query receives
            // four values for it. The placeholder adds four fixed values; otherwise the chosen
            // Item is repeated four times. selectedItem must already be assigned.
            if (selectedItem.Item == string.Empty)
            {
                AddParameter(parameters, name, Str(-598183900));
                AddParameter(parameters, name, Str(-598183876));
                AddParameter(parameters, name, Str(-598183884));
                AddParameter(parameters, name, Str(-598183732));
            }
            else
            {
                AddParameter(parameters, name, selectedItem.Item);
                AddParameter(parameters, name, selectedItem.Item);
                AddParameter(parameters, name, selectedItem.Item);
                AddParameter(parameters, name, selectedItem.Item);
            }
        }

        /// <summary>
        /// The size goes through printer.GetFontSize and the font is loaded with the bold flag,
        /// with italic and underline off. Because of this, it must run after the printer is
        /// created.
        /// </summary>
        private TextStyle CreateStyle(string fontName, bool bold, int size)
        {
            TextStyle style = new TextStyle()
            {
                Name = fontName,
                Family = new FontFamily(fontName)
            };

            style.SetBold(bold);
            style.SetItalic(false);
            style.SetUnderline(false);
            style.Size = printer.GetFontSize(size);
            style.Font = printer.LoadFont(fontName, false, bold, false);

            return style;
        }

        /// <summary>
        /// Callers pass each column's left and right edges, which land in Left and Top. Every
        /// heading uses normalStyle, so styles must exist first.
        /// </summary>
        private void AddColumn(List<LabelInfo2> columns, double left, double top, string caption, TextAlignment alignment)
        {
            LabelInfo2 column = new LabelInfo2()
            {
                Left = left
            };

            column.Top = top;
            column.Desc = caption;
            column.Alignment = alignment;
            column.owner = normalStyle;
            columns.Add(column);
        }

        /// <summary>
        /// The caption bounds go to SetWidth and SetHeight, the value bounds to SetOffsetX and
        /// SetOffsetY, and valueAlignment to SetVerticalAlignment. row is the header line, from 0
        /// to 4. The label is appended to the layout's current list, so PrintReport replaces that
        /// list before each rebuild.
        /// </summary>
        private void AddHeaderLabel(string caption, double captionLeft, double captionRight, string value, TextAlignment valueAlignment, double valueLeft, double valueRight, int row)
        {
            LabelLayout label = new LabelLayout()
            {
                Desc = caption
            };

            label.SetHorizontalAlignment(TextAlignment.Left);
            label.SetWidth(captionLeft);
            label.SetHeight(captionRight);
            label.PrimaryStyle = normalStyle;
            label.SetLabel(value);
            label.SetVerticalAlignment(valueAlignment);
            label.SetOffsetX(valueLeft);
            label.SetOffsetY(valueRight);
            label.SecondaryStyle = boldStyle;
            label.SetRowIndex(row);
            layout.GetHeaderLabels().Add(label);
        }

        /// <summary>
        /// Fills a grid of five rows and three caption/value pairs from the current headerQuery
        /// row, so it must run while the cursor is on the document being printed. The pairs sit at
        /// 1–30/33–110, 115–145/148–194 and 195–220/223–269.
        /// </summary>
        private void AddHeaderLabels()
        {
            // 270 − 1 = 269 keeps the right-most values inside the page width.
            double lastColumn = layout.GetPageWidth() - 1;
            string separator = Str(-598193052);
            string amountFormat = Str(-598192888);
            DateTime deliveryDate;

            AddHeaderLabel(Loc(-598192533), 1d, 30d, headerQuery.FieldGet(Str(-598180562)), TextAlignment.Left, 33d, 110d, 0);
            AddHeaderLabel(Loc(-598192527), 115d, 145d, headerQuery.FieldGet(Str(-598192626)), TextAlignment.Left, 148d, 194d, 0);
            AddHeaderLabel(Loc(-598193067), 195d, 220d, headerQuery.FieldGet(Str(-598181636)), TextAlignment.Left, 223d, lastColumn, 0);
            AddHeaderLabel(Loc(-598192584), 1d, 30d, helpers.FormatDate(headerQuery.FieldGetDate(Str(-598192612))) + separator + headerQuery.FieldGet(Str(-598192598)), TextAlignment.Left, 33d, 110d, 1);
            AddHeaderLabel(Loc(-598192436), 115d, 145d, helpers.FormatDate(headerQuery.FieldGetDate(Str(-598192418))), TextAlignment.Left, 148d, 194d, 1);
            AddHeaderLabel(Loc(-598192404), 195d, 220d, headerQuery.FieldGet(Str(-598192388)), TextAlignment.Left, 223d, lastColumn, 1);
            AddHeaderLabel(Loc(-598193028), 1d, 30d, headerQuery.FieldGet(Str(-598192484)) + separator + headerQuery.FieldGet(Str(-598192470)) + separator + headerQuery.FieldGet(Str(-598192456)), TextAlignment.Left, 33d, 110d, 2);
            // Two amount fields are added together before formatting; amounts are right-aligned in
            // the narrow 148–155 slot.
            AddHeaderLabel(Loc(-598192805), 115d, 145d, (headerQuery.FieldGetDouble(Str(-598192788)) + headerQuery.FieldGetDouble(Str(-598192774))).ToString(amountFormat), TextAlignment.Right, 148d, 155d, 2);

            // Year 1 is the year of default(DateTime), so such a date prints as blank instead of
            // as a real date.
            deliveryDate = headerQuery.FieldGetDate(Str(-598192877));

            AddHeaderLabel(Loc(-598192893), 195d, 220d, deliveryDate.Year != 1 ? helpers.FormatDate(headerQuery.FieldGetDate(Str(-598192877))) : string.Empty, TextAlignment.Left, 223d, lastColumn, 2);
            AddHeaderLabel(Loc(-598192863), 1d, 30d, headerQuery.FieldGet(Str(-598192843)), TextAlignment.Left, 33d, 110d, 3);
            AddHeaderLabel(Loc(-598192701), 115d, 145d, headerQuery.FieldGetDouble(Str(-598192687)).ToString(amountFormat), TextAlignment.Right, 148d, 155d, 3);
            AddHeaderLabel(Loc(-598192657), 195d, 220d, headerQuery.FieldGet(Str(-598192643)), TextAlignment.Left, 223d, lastColumn, 3);
            AddHeaderLabel(Loc(-598192757), 1d, 30d, headerQuery.FieldGetDouble(Str(-598192743)).ToString(amountFormat), TextAlignment.Left, 33d, 110d, 4);
            AddHeaderLabel(Loc(-598192745), 115d, 145d, headerQuery.FieldGetDouble(Str(-598192711)).ToString(amountFormat), TextAlignment.Right, 148d, 155d, 4);
            AddHeaderLabel(Loc(-598192713), 195d, 220d, headerQuery.FieldGet(Str(-598193081)), TextAlignment.Left, 223d, 245d, 4);
            // A caption-less label in row 4 at 246–269, beside the value that ends at 245, shows
            // the selected item's description.
            AddHeaderLabel(string.Empty, 195d, 210d, selectedItem.Desc, TextAlignment.Left, 246d, lastColumn, 4);
        }

        private void DrawCell(double left, double right, string text, TextStyle style, TextAlignment alignment)
        {
            // The right edge goes into Width and the bottom edge (Row plus line height) into
            // Height, so each cell covers one line at layout.Row. Text is always black.
            printer.DrawText(new Bounds()
            {
                Left = left,
                Top = layout.Row,
                Width = right,
                Height = (double)(layout.Row + layout.GetLineHeight())
            }, text, style, Color.FromRgb(0, 0, 0), alignment);
        }

        private static void WriteText(FileWriter writer, string text)
        {
            writer.Write(text, 0, text.Length);
        }

        /// <summary>
        /// Fills template slots {0} to {15}: the caption, then the 15 totals, with zero totals
        /// written as blank. For example, totals[0] = 0 and totals[1] = 12.5 give slot 1 = blank
        /// and slot 2 = 12.5 in the Str format. totals must hold at least 15 entries.
        /// </summary>
        private static void WriteTotalsLine(FileWriter writer, string template, string caption, double[] totals, string blank)
        {
            object[] values = new object[16];

            values[0] = caption;

            for (int index = 0; index < 15; index++)
            {
                values[index + 1] = totals[index] != 0d ? totals[index].ToString(Str(-598193106)) : blank;
            }

            WriteText(writer, string.Format(template, values));
        }

        /// <summary>
        /// Runs the whole report. It returns false on every path, so the form gets the same result
        /// whether printing worked or not.
        /// </summary>
        private bool PrintReport()
        {
            try
            {
                // The checked ids joined into one string; it is put into the header and row SQL
                // templates through string.Format, so those templates hold a {0} slot. An empty
                // string ends the run with a message.
                string source = builder.JoinCheckedIds(OptionsPanel.GetItems());

                if (source != string.Empty)
                {
                    _ = (string)CommonHelpers.GetSharedValue(Str(-598187931));

                    selectedItem = (LookupItem)ItemSelector.SelectedItem;

                    fromDate = form.GetFieldDate(Str(-598181833));

                    bool showDetails = DetailCheckBox.IsChecked.GetValueOrDefault();

                    bool exportFile = BreakdownCheckBox.IsChecked.GetValueOrDefault();

                    // The two arrays are paired by index, 22 entries each. Entry 0 reads column
                    // captions instead of amounts; the rest are numeric rows.
                    string[] rowFields = new string[]
                    {
                        Str(-598181636), Str(-598181750), Str(-598181736), Str(-598181738), Str(-598181724), Str(-598181710),
                        Str(-598182080), Str(-598182050), Str(-598182036), Str(-598182022), Str(-598182136), Str(-598182138),
                        Str(-598182124), Str(-598182110), Str(-598182096), Str(-598181938), Str(-598181924), Str(-598181910),
                        Str(-598181896), Str(-598181898), Str(-598182012), Str(-598181998)
                    };

                    string[] rowCaptions = new string[]
                    {
                        Str(-598181984), Str(-598181963), Str(-598182278), Str(-598182365), Str(-598182199), Str(-598182177),
                        Str(-598182170), Str(-598182267), Str(-598182239), Str(-598182580), Str(-598182575), Str(-598182556),
                        Str(-598182645), Str(-598182631), Str(-598182612), Str(-598182455), Str(-598182446), Str(-598182411),
                        Str(-598182496), Str(-598182474), Str(-598182806), Str(-598182797)
                    };

                    // The header and row templates are formatted with source; the flag and detail
                    // templates are used as they are.
                    string headerSql = Str(-598182893);

                    string rowSql = Str(-598183364);

                    string flagSql = Str(-598183564);

                    string detailSql = Str(-598183435);

                    List<QueryParameter> parameters = new List<QueryParameter>();

                    string sql;

                    // Resets these for a repeat run in the same window, so page numbering restarts
                    // and the first row again forces a page break.
                    layout.Row = 999;
                    layout.SetPageIndex(0);

                    // Header query parameters, in order: the four item-filter values, then the
                    // report key.
                    AddItemFilter(parameters, Str(-598183914));
                    AddParameter(parameters, Str(-598179845), reportKey);
                    sql = string.Format(headerSql, source);

                    headerQuery = connection.AddQuery(sql, parameters, true);

                    // Status reports whether the query is on a row; false here means there is
                    // nothing to print.
                    if (headerQuery.Status)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;

                        // A path next to the running executable. The printer receives it, and it
                        // is also the directory for the per-document export files.
                        string outputPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(Str(-598183740), helpers.ConvertSymbols(reportName)));

                        // DrawPageHeader is handed to the printer as the page-header action. The
                        // output is XPS when sourceBox holds one specific value and PDF otherwise,
                        // and the same test picks the file-name suffix.
                        printer = new ReportPrinter(this, Loc(-598183711), PageOrientation3.Portrait, PageOrientation2.Left, new Action(DrawPageHeader), global::Alignment.Left, ((string)OptionsPanel.sourceBox.SelectedValue == Str(-598183685)) ? Orientation2.Xps : Orientation2.Pdf, layout.GetPageWidth(), outputPath, Str(-598183691) + reportKey + (((string)OptionsPanel.sourceBox.SelectedValue == Str(-598183685)) ? Str(-598183804) : Str(-598180932)));

                        // The printer's row height is kept equal to the layout line height of 3.
                        printer.SetRowHeight((double)layout.GetLineHeight());

                        string fontName = builder.SaveEntry(Str(-598183791), null, null, null);

                        string[] templateKeys = new string[]
                        {
                            Str(-598183762), Str(-598183748), Str(-598192310), Str(-598192296), Str(-598192298),
                            Str(-598192284), Str(-598192270), Str(-598192384), Str(-598192354), string.Empty
                        };

                        // Stays empty when export is off; templates are only read under
                        // exportFile.
                        string[] templates = new string[0];

                        string blank = Str(-598192340);

                        string amountFormat = Str(-598192888);

                        string colon = Str(-598192519);

                        // Totals slots: 0 for the first type code, 1 for the second, 2–13 for
                        // months 1–12 (month n in slot n+1), and 14 for the running sum without
                        // slot 0.
                        double[] totals = new double[15];

                        string[] captions = new string[15];

                        FileWriter writer = null;

                        double rowTotal;

                        double left, right;

                        if (exportFile)
                        {
                            templates = new string[9];

                            // templateKeys ends with an empty string that stops the loop after
                            // templates[0] to templates[8], matching the nine-slot array.
                            for (int index = 0; templateKeys[index].Length != 0 & exportFile; index++)
                            {
                                lookup.FetchField(templateKeys[index], out templates[index]);
                            }
                        }

                        // Created here because CreateStyle needs the printer built just above.
                        titleStyle = CreateStyle(fontName, true, 14);
                        normalStyle = CreateStyle(fontName, false, 7);
                        boldStyle = CreateStyle(fontName, true, 7);
                        plainStyle = CreateStyle(fontName, false, 7);

                        layout.SetTitle(Loc(-598183711));
                        layout.SetCode(reportKey);
                        layout.SetSubtitle(Loc(-598192325) + Str(-598181267) + reportName);
                        layout.SetDateText(helpers.FormatDate(fromDate));
                        layout.SetPageText(string.Empty);
                        layout.TitleStyle = titleStyle;
                        layout.HeaderStyle = boldStyle;
                        layout.BodyStyle = plainStyle;

                        List<LabelInfo2> columns = new List<LabelInfo2>();

                        // Column headings: caption at 1–45, two fixed columns at 45–60 and 60–75,
                        // then month m at 60+15m to 75+15m (month 1 at 75–90, month 12 at
                        // 240–255), and the total at 255–269.
                        AddColumn(columns, 1d, 45d, Loc(-598192180), TextAlignment.Left);
                        AddColumn(columns, 45d, 60d, Loc(-598192161), TextAlignment.Right);
                        AddColumn(columns, 60d, 75d, Loc(-598192148), TextAlignment.Right);

                        for (int month = 1; month <= 12; month++)
                        {
                            AddColumn(columns, 60d + month * 15, 75d + month * 15, helpers.GetMonthName(month), TextAlignment.Right);
                        }

                        AddColumn(columns, 255d, 269d, Loc(-598192132), TextAlignment.Right);

                        layout.SetColumns(columns);

                        // Each pass handles one document. The pass moves headerQuery either
                        // through all of that document's rows in the item loop, or by one row in
                        // the else branch.
                        while (headerQuery.Status)
                        {
                            // The list is reused, so it is cleared first. Order: document key,
                            // report key, then the four item-filter values.
                            parameters.Clear();
                            AddParameter(parameters, Str(-598192244), headerQuery.FieldGet(Str(-598192230)));
                            AddParameter(parameters, Str(-598192216), reportKey);
                            AddItemFilter(parameters, Str(-598192218));
                            sql = string.Format(rowSql, source);

                            checkQuery = connection.AddQuery(sql, parameters, true);

                            // A document is printed only when the check query returns a row and
                            // one of its fields differs from a fixed value. Otherwise only one
                            // header row is skipped, and the next row of the same document is
                            // checked again.
                            if (checkQuery.Status && checkQuery.FieldGet(Str(-598180498)) != Str(-598180484))
                            {
                                if (exportFile)
                                {
                                    // One file per document, named from a prefix, the report key
                                    // and the converted document key.
                                    string fileName = Str(-598183691) + reportKey + helpers.ConvertSymbols(headerQuery.FieldGet(Str(-598192230))) + Str(-598192204);

                                    writer = new FileWriter(Path.Combine(outputPath, fileName), 512);

                                    // The result of Open replaces exportFile. A failed open turns
                                    // export off for this and every later document in the run,
                                    // because creating a writer is itself guarded by exportFile.
                                    exportFile = writer.Open(FileMode.Create);
                                }

                                if (exportFile)
                                {
                                    string line;
                                    string text;
                                    DateTime deliveryDate;

                                    // The file header repeats the fields of AddHeaderLabels.
                                    // templates[3] takes three caption/value pairs plus a trailing
                                    // slot: blank on every line except the last, which carries the
                                    // selected item's description.
                                    WriteText(writer, templates[0]);

                                    line = string.Format(templates[1], reportName, helpers.FormatDate(fromDate), layout.GetPageInfo());
                                    WriteText(writer, line);

                                    line = string.Format(templates[3], Loc(-598192533) + colon, headerQuery.FieldGet(Str(-598180562)), Loc(-598192527) + colon, headerQuery.FieldGet(Str(-598192626)), string.Empty, string.Empty, blank);
                                    WriteText(writer, line);

                                    text = string.Format(Str(-598184870), helpers.FormatDate(headerQuery.FieldGetDate(Str(-598192612))), headerQuery.FieldGet(Str(-598192598)));
                                    line = string.Format(templates[3], Loc(-598192584) + colon, text, Loc(-598192436), helpers.FormatDate(headerQuery.FieldGetDate(Str(-598192418))), Loc(-598192404) + colon, headerQuery.FieldGet(Str(-598192388)), blank);
                                    WriteText(writer, line);

                                    text = string.Format(Str(-598192502), headerQuery.FieldGet(Str(-598192484)), headerQuery.FieldGet(Str(-598192470)), headerQuery.FieldGet(Str(-598192456)));
                                    deliveryDate = headerQuery.FieldGetDate(Str(-598192877));
                                    line = string.Format(templates[3], Loc(-598192458) + colon, text, Loc(-598192805) + colon, (headerQuery.FieldGetDouble(Str(-598192788)) + headerQuery.FieldGetDouble(Str(-598192774))).ToString(amountFormat), Loc(-598192893) + colon, deliveryDate.Year != 1 ? helpers.FormatDate(headerQuery.FieldGetDate(Str(-598192877))) : blank, blank);
                                    WriteText(writer, line);

                                    line = string.Format(templates[3], Loc(-598192863) + colon, headerQuery.FieldGet(Str(-598192843)), Loc(-598192701) + colon, headerQuery.FieldGetDouble(Str(-598192687)).ToString(amountFormat), Loc(-598192657) + colon, headerQuery.FieldGet(Str(-598192643)), blank);
                                    WriteText(writer, line);

                                    line = string.Format(templates[3], Loc(-598192757) + colon, headerQuery.FieldGetDouble(Str(-598192743)).ToString(amountFormat), Loc(-598192745) + colon, headerQuery.FieldGetDouble(Str(-598192711)).ToString(amountFormat), Loc(-598192713) + colon, headerQuery.FieldGet(Str(-598193081)), selectedItem.Desc);
                                    WriteText(writer, line);

                                    WriteText(writer, templates[2]);
                                    WriteText(writer, templates[4]);
                                }

                                for (int rowIndex = 0; rowIndex < rowFields.Length; rowIndex++)
                                {
                                    // Slots are cleared for every fixed row; captions are only
                                    // filled and drawn for row 0.
                                    for (int index = 0; index < 15; index++)
                                    {
                                        totals[index] = 0d;

                                        captions[index] = string.Empty;
                                    }

                                    // Breaks when the next line would not fit. At the start of
                                    // each document Row is 999, which is more than 192, so every
                                    // document starts a new page with header labels rebuilt from
                                    // its first header row.
                                    if (layout.Row > layout.GetPageHeight() - layout.GetLineHeight())
                                    {
                                        layout.SetHeaderRows(5);

                                        // The list is replaced rather than cleared in place,
                                        // because AddHeaderLabel appends to whatever list is
                                        // current.
                                        layout.SetHeaderLabels(new List<LabelLayout>());

                                        AddHeaderLabels();

                                        printer.NewPage();
                                    }

                                    DrawCell(1d, 45d, rowCaptions[rowIndex], normalStyle, TextAlignment.Left);

                                    rowTotal = 0d;

                                    string field = rowFields[rowIndex];

                                    // Two specific fields are reset rows: their month cells keep
                                    // the last value seen instead of a sum, and they are left out
                                    // of slot 14 and rowTotal.
                                    bool resetRow = field == Str(-598181750) || field == Str(-598181736);

                                    // Runs the same SQL and parameters as checkQuery, so every
                                    // fixed row reads the same result set and picks out its own
                                    // field.
                                    rowQuery = connection.AddQuery(sql, parameters, true);

                                    while (rowQuery.Status)
                                    {
                                        string type = rowQuery.FieldGet(Str(-598193138));

                                        if (type == Str(-598193124))
                                        {
                                            // Row 0 ignores the first two type codes; only month
                                            // rows fill captions.
                                            if (rowIndex > 0)
                                            {
                                                totals[0] += rowQuery.FieldGetDouble(field);
                                            }
                                        }
                                        else if (type == Str(-598193129))
                                        {
                                            if (rowIndex > 0)
                                            {
                                                totals[1] += rowQuery.FieldGetDouble(field);

                                                totals[14] += rowQuery.FieldGetDouble(field);
                                            }
                                        }
                                        else
                                        {
                                            // Month type n lands in slot n+1. For example, type 3
                                            // goes to totals[4], which is drawn at 105–120, the
                                            // month-3 column.
                                            int column = helpers.ParseIntOrZero(type);

                                            if (rowIndex > 0)
                                            {
                                                if (resetRow)
                                                {
                                                    totals[column + 1] = rowQuery.FieldGetDouble(field);
                                                }
                                                else
                                                {
                                                    totals[column + 1] += rowQuery.FieldGetDouble(field);

                                                    totals[14] += rowQuery.FieldGetDouble(field);
                                                }
                                            }
                                            else
                                            {
                                                captions[column + 1] = rowQuery.FieldGet(field);
                                            }
                                        }

                                        // Adds the same values as slot 14, so rowTotal matches
                                        // totals[14].
                                        if (type != Str(-598193124) && rowIndex > 0 && !resetRow)
                                        {
                                            rowTotal += rowQuery.FieldGetDouble(field);
                                        }

                                        rowQuery.Skip();
                                    }

                                    // Each fixed row opens and releases its own query before
                                    // drawing its cells.
                                    rowQuery.FreeQuery();

                                    // Draws slots 0 to 13; slot 14 reaches only the export line,
                                    // and the total column uses rowTotal. Index 0 is at 45–60,
                                    // index 1 at 60–75, and any other index i at 45+15i to 60+15i.
                                    // For example, index 2 is at 75–90 (month 1) and index 13 at
                                    // 240–255 (month 12).
                                    for (int index = 0; index < 14; index++)
                                    {
                                        if (index == 0)
                                        {
                                            left = 45;

                                            right = 60;
                                        }
                                        else if (index == 1)
                                        {
                                            left = 60;

                                            right = 75;
                                        }
                                        else
                                        {
                                            left = 45 + index * 15;

                                            right = 45 + index * 15 + 15;
                                        }

                                        if (right >= layout.GetPageWidth())
                                        {
                                            right = layout.GetPageWidth() - 1;
                                        }

                                        // Data rows leave zero cells empty; the caption row draws
                                        // every slot, empty or not.
                                        if (rowIndex > 0)
                                        {
                                            if (totals[index] != 0d)
                                            {
                                                DrawCell(left, right, totals[index].ToString(Str(-598193106)), boldStyle, TextAlignment.Right);
                                            }
                                        }
                                        else
                                        {
                                            DrawCell(left, right, captions[index], boldStyle, TextAlignment.Right);
                                        }
                                    }

                                    // 270 is not less than the page width of 270, so the total
                                    // column is clamped to 255–269.
                                    left = 255;

                                    right = 270;

                                    if (right >= layout.GetPageWidth())
                                    {
                                        right = layout.GetPageWidth() - 1;
                                    }

                                    // A zero row total is left blank.
                                    if (rowTotal != 0d)
                                    {
                                        DrawCell(left, right, rowTotal.ToString(amountFormat), boldStyle, TextAlignment.Right);
                                    }

                                    if (exportFile)
                                    {
                                        WriteTotalsLine(writer, templates[5], rowCaptions[rowIndex], totals, blank);
                                    }

                                    layout.Row += layout.GetLineHeight();
                                }

                                // A separator half a unit below the last fixed row.
                                printer.DrawLine(0d, layout.Row + 0.5, (double)layout.GetPageWidth(), layout.Row + 0.5, Color.FromRgb(0, 0, 0), 1);

                                // The document key is captured so the item loop stops at the first
                                // row of another document.
                                string documentKey = headerQuery.FieldGet(Str(-598192230));

                                // Consecutive header rows that share the document and item keys
                                // become one printed line. Only adjacent rows are merged, so
                                // grouping depends on the query's row order.
                                while (headerQuery.Status && documentKey == headerQuery.FieldGet(Str(-598192230)))
                                {
                                    // This check uses Row >= page height, and the header labels
                                    // are not rebuilt here.
                                    if (layout.Row >= layout.GetPageHeight())
                                    {
                                        printer.NewPage();
                                    }

                                    string itemKey = headerQuery.FieldGet(Str(-598180127));

                                    string itemName = headerQuery.FieldGet(Str(-598180097));

                                    DrawCell(1d, 45d, headerQuery.FieldGet(Str(-598180097)), normalStyle, TextAlignment.Left);

                                    for (int index = 0; index < 15; index++)
                                    {
                                        totals[index] = 0d;
                                    }

                                    rowTotal = 0d;

                                    // Each pass covers one run of rows that share row key and
                                    // type, and adds it up into a single cell.
                                    while (headerQuery.Status && documentKey == headerQuery.FieldGet(Str(-598192230)) && itemKey == headerQuery.FieldGet(Str(-598180127)))
                                    {
                                        string rowKey = headerQuery.FieldGet(Str(-598179845));

                                        string type = headerQuery.FieldGet(Str(-598179959));

                                        // The cell comes from the type: the first code at 45–60,
                                        // the second at 60–75, and month n at 60+15n to 75+15n
                                        // (month 5 at 135–150).
                                        if (headerQuery.FieldGet(Str(-598179959)) == Str(-598193124))
                                        {
                                            left = 45;

                                            right = 60;
                                        }
                                        else if (headerQuery.FieldGet(Str(-598179959)) == Str(-598193129))
                                        {
                                            left = 60;

                                            right = 75;
                                        }
                                        else
                                        {
                                            left = 60 + helpers.ParseIntOrZero(headerQuery.FieldGet(Str(-598179959))) * 15;

                                            right = 60 + helpers.ParseIntOrZero(headerQuery.FieldGet(Str(-598179959))) * 15 + 15;
                                        }

                                        if (right >= layout.GetPageWidth())
                                        {
                                            right = layout.GetPageWidth() - 1;
                                        }

                                        double amount = 0d;

                                        // Advances headerQuery until any of the four keys changes
                                        // or the rows run out; on printed documents this Skip is
                                        // what moves the header cursor.
                                        while (headerQuery.Status && documentKey == headerQuery.FieldGet(Str(-598192230)) && itemKey == headerQuery.FieldGet(Str(-598180127)) && rowKey == headerQuery.FieldGet(Str(-598179845)) && type == headerQuery.FieldGet(Str(-598179959)))
                                        {
                                            // Each row adds one field minus another; one specific
                                            // item key also adds a third field.
                                            amount += headerQuery.FieldGetDouble(Str(-598180492)) - headerQuery.FieldGetDouble(Str(-598180606));

                                            if (itemKey == Str(-598193095))
                                            {
                                                amount += headerQuery.FieldGetDouble(Str(-598193102));
                                            }

                                            headerQuery.Skip();
                                        }

                                        // Uses the same slot scheme as the fixed rows; slot 14
                                        // excludes the first type code.
                                        if (type == Str(-598193124))
                                        {
                                            totals[0] += amount;
                                        }
                                        else if (type == Str(-598193129))
                                        {
                                            totals[1] += amount;

                                            totals[14] += amount;
                                        }
                                        else
                                        {
                                            totals[helpers.ParseIntOrZero(type) + 1] += amount;

                                            totals[14] += amount;
                                        }

                                        // Every group is drawn, even when it is zero; groups with
                                        // the same type but different row keys draw into the same
                                        // cell area.
                                        DrawCell(left, right, amount.ToString(amountFormat), boldStyle, TextAlignment.Right);

                                        // Left is 45 only for the first type code, so rowTotal
                                        // leaves it out and matches slot 14.
                                        if (left != 45)
                                        {
                                            rowTotal += amount;
                                        }
                                    }

                                    left = 255;

                                    right = 270;

                                    if (right >= layout.GetPageWidth())
                                    {
                                        right = layout.GetPageWidth() - 1;
                                    }

                                    // Unlike the fixed rows, the item total is drawn even when it
                                    // is zero.
                                    DrawCell(left, right, rowTotal.ToString(amountFormat), boldStyle, TextAlignment.Right);

                                    if (exportFile)
                                    {
                                        WriteTotalsLine(writer, templates[5], itemName, totals, blank);
                                    }

                                    layout.Row += layout.GetLineHeight();
                                }

                                if (showDetails)
                                {
                                    // Flag query parameters are the document key and the report
                                    // key; the detail block runs only if that query returns a row.
                                    parameters.Clear();
                                    AddParameter(parameters, Str(-598192960), documentKey);
                                    AddParameter(parameters, Str(-598192930), reportKey);

                                    flagQuery = connection.AddQuery(flagSql, parameters, true);

                                    if (flagQuery.Status)
                                    {
                                        parameters.Clear();
                                        // Detail parameters, in order: the four item-filter
                                        // values, then the document key.
                                        AddItemFilter(parameters, Str(-598192916));
                                        AddParameter(parameters, Str(-598192902), documentKey);

                                        detailQuery = connection.AddQuery(detailSql, parameters, true);

                                        if (detailQuery.Status)
                                        {
                                            // Up to four columns across the page, each 60 units
                                            // wide: label at 1+60c to 40+60c and value at 40+60c
                                            // to 60+60c. For example, column 2 uses 121–160 and
                                            // 160–180. startRow lets every column begin at the
                                            // same height.
                                            int column = 0;

                                            double startRow = layout.Row;

                                            if (exportFile)
                                            {
                                                WriteText(writer, templates[2]);
                                                WriteText(writer, templates[6]);
                                            }

                                            printer.DrawLine(0d, (double)layout.Row, (double)layout.GetPageWidth(), (double)layout.Row, Color.FromRgb(0, 0, 0), 1);

                                            while (detailQuery.Status)
                                            {
                                                if (layout.Row >= layout.GetPageHeight())
                                                {
                                                    printer.NewPage();
                                                }

                                                DrawCell(1 + column * 60, 40 + column * 60, Loc(-598193016), normalStyle, TextAlignment.Left);

                                                DrawCell(40 + column * 60, 60 + column * 60, Loc(-598192995), normalStyle, TextAlignment.Left);

                                                layout.Row += layout.GetLineHeight();

                                                printer.DrawLine(0d, (double)layout.Row, (double)layout.GetPageWidth(), (double)layout.Row, Color.FromRgb(0, 0, 0), 1);

                                                // Fills the current column until the rows run out or
                                                // Row + 2 reaches the page height.
                                                while (detailQuery.Status && column < 4 && layout.Row + 2 < layout.GetPageHeight())
                                                {
                                                    DrawCell(1 + column * 60, 40 + column * 60, detailQuery.FieldGet(Str(-598192977)), normalStyle, TextAlignment.Left);

                                                    // The value cell joins four detail fields into one
                                                    // string using a Str format.
                                                    DrawCell(40 + column * 60, 60 + column * 60, string.Format(Str(-598192963), detailQuery.FieldGet(Str(-598193341)), detailQuery.FieldGet(Str(-598193327)), detailQuery.FieldGet(Str(-598193297)), detailQuery.FieldGet(Str(-598193283))), normalStyle, TextAlignment.Left);

                                                    if (exportFile)
                                                    {
                                                        string line = string.Format(templates[7], detailQuery.FieldGet(Str(-598192977)), detailQuery.FieldGet(Str(-598193341)), detailQuery.FieldGet(Str(-598193327)), detailQuery.FieldGet(Str(-598193297)), detailQuery.FieldGet(Str(-598193283)));

                                                        WriteText(writer, line);
                                                    }

                                                    detailQuery.Skip();

                                                    layout.Row += layout.GetLineHeight();
                                                }

                                                column++;

                                                // Row returns to startRow so the next column starts
                                                // at the top of the block; Row is left there when
                                                // the block ends.
                                                layout.Row = startRow;

                                                // Once four columns are full and rows remain, a new
                                                // page starts and the columns restart at the page's
                                                // first row.
                                                if (column >= 4 && detailQuery.Status)
                                                {
                                                    printer.NewPage();

                                                    column = 0;

                                                    startRow = layout.Row;
                                                }
                                            }
                                        }

                                        detailQuery.FreeQuery();
                                    }

                                    flagQuery.FreeQuery();
                                }

                                // Closes the document's file with templates[8] and clears the
                                // writer, so the next document opens a new one.
                                if (exportFile)
                                {
                                    WriteText(writer, templates[8]);

                                    writer.Close();

                                    writer = null;
                                }
                            }
                            else
                            {
                                headerQuery.Skip();
                            }

                            // Row is set back to 999 so the next document starts on a new page.
                            layout.Row = 999;

                            // The check query is released once per document, whether or not it was
                            // printed.
                            checkQuery.FreeQuery();
                        }

                        // The printer is finished in this order, EndPage, EndDocument, Save,
                        // before the preview is shown.
                        printer.EndPage();

                        printer.EndDocument();

                        printer.Save();

                        Mouse.OverrideCursor = Cursors.Arrow;

                        // The preview opens only if at least one page was drawn; a run where no
                        // document passed the check ends with a message instead.
                        if (printer.GetPageCount() > 0)
                        {
                            printer.ShowPreview();
                        }
                        else
                        {
                            DialogService.ShowMessage(this, Loc(-598193397), Loc(-598193384), MessageIcon.Error);
                        }
                    }
                    else
                    {
                        DialogService.ShowMessage(this, Loc(-598193397), Loc(-598193385), MessageIcon.Error);
                    }

                    // Released whether or not the header query returned rows.
                    headerQuery.FreeQuery();
                }
                else
                {
                    DialogService.ShowMessage(this, Loc(-598193397), Loc(-598193352), MessageIcon.Error);
                }
            }
            catch (Exception obj)
            {
                // The cursor is restored because the exception may come after the wait cursor was
                // set; the message shows the exception text.
                Mouse.OverrideCursor = Cursors.Arrow;

                DialogService.ShowMessage(this, Loc(-598180830), obj.Message, MessageIcon.Stop);
            }

            return false;
        }

        /// <summary>
        /// Page-header action handed to ReportPrinter. It puts Row back at 0 and increments the
        /// page index, so the first page is 1 after the reset to 0. It draws the header with line
        /// height 4, then restores 3, because every row advance and break check in PrintReport
        /// assumes 3.
        /// </summary>
        private void DrawPageHeader()
        {
            layout.Row = 0;
            layout.SetPageIndex(layout.GetPageIndex() + 1);
            layout.SetLineHeight(4);
            // The page text is the page number, then a fixed separator, then a localized word.
            layout.SetPageText(layout.GetPageIndex().ToString() + Str(-598184861) + Loc(-598181168));
            printer.DrawHeader(layout);
            layout.SetLineHeight(3);
        }
    }
}
