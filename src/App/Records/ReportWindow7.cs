/*
 * Builds a printable document with one page per record picked in the window's parameter panel. The
 * constructors set up the shared GridRow layout and call SetupForm, which registers one date
 * parameter and gives PrintReport to the FormController as its save handler. PrintReport runs a
 * range query over the checked ids, creates a ReportPrinter and five text styles, and then draws a
 * fixed series of labelled rows for each result row. For each page it also runs a nested query and
 * calls LoadDateRanges to get a list of date pairs. The layout, style and printer fields are
 * shared state that PrintReport resets and rebuilds on each run that finds data.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Records {
    public sealed partial class ReportWindow7 : BaseWindow {
        /// <summary>
        /// Supplies symbol conversion for the file name, date formatting for printed dates and
        /// integer parsing for LoadDateRanges.
        /// </summary>
        private CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// Read from the shared value store and cast when the window is constructed; a value of
        /// another type throws InvalidCastException before any constructor body runs. Both nested
        /// queries go through this connection.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));//Модель соединения

        /// <summary>
        /// Set only by the first constructor; the owner-based constructor leaves it empty.
        /// </summary>
        private string caption = string.Empty;

        /// <summary>
        /// Set only by the first constructor, like caption and pageIndex.
        /// </summary>
        private string storeCode = string.Empty;

        private string paymentKind = string.Empty;

        /// <summary>
        /// Stays 0 when the window is opened through the owner-based constructor.
        /// </summary>
        private int pageIndex = 0;

        /// <summary>
        /// Created in SetupForm. PrintReport reads the printed date through it, so SetupForm must
        /// have run before any save.
        /// </summary>
        private FormController form = null;

        /// <summary>
        /// Localizes every user-visible label and caption drawn on the page, using a language value
        /// taken from the shared store.
        /// </summary>
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// Its SaveEntry calls provide the values held in reportKey, dbName and fontName and
        /// several header texts. JoinCheckedIds and CreateRangeQuery drive the main query.
        /// </summary>
        private readonly ReportBuilder reports = new ReportBuilder();

        /// <summary>
        /// Assigned once per window in SetupForm, so every print from the same window uses the same
        /// key. It goes into the document title and into both nested query parameter lists.
        /// </summary>
        private string reportKey = string.Empty;

        /// <summary>
        /// Replaced on each PrintReport run that finds data. The styles below take their size and
        /// font from it, so it must exist before they are built.
        /// </summary>
        private ReportPrinter printer = null;

        /// <summary>
        /// Each of the five style fields is cleared and rebuilt per run: title is bold 14, normal
        /// 12, bold 12 bold, italic 10 italic and small 7, all passed through printer.ScaleFont.
        /// </summary>
        private TextStyle titleStyle = null;

        private TextStyle smallStyle = null;

        private TextStyle normalStyle = null;

        private TextStyle boldStyle = null;

        private TextStyle italicStyle = null;

        /// <summary>
        /// Works as the vertical cursor through Row. In the drawing code GetLeft() acts as the full
        /// text width and the right end of rules (195), and GetRight() acts as the height of one
        /// text line (6). Row starts at 999 and is reset to 999 before each print.
        /// </summary>
        private GridRow layout = new GridRow() { Row = 999 };

        /// <summary>
        /// Stores name, code and index, makes the main window the owner and shows the window
        /// without blocking. Callers therefore need no reference to it.
        /// </summary>
        public ReportWindow7(string name, string code, string arg3, string arg4, int index) {
            // The same four margin values are set in the other constructor; keep them in step,
            // because the page geometry in PrintReport depends on 195 and 6.
            layout.SetRight(6);
            layout.SetLeft(195);
            layout.SetTop(270);
            layout.SetBottom(0);

            InitializeComponent();

            // Here Owner is set after InitializeComponent; the other constructor sets it before.
            Owner = System.Windows.Application.Current.MainWindow;

            caption = name;
            storeCode = code;
            pageIndex = index;

            // Wires the form controller and its date field before Show, so the window appears with
            // its parameter in place.
            this.SetupForm();

            Show();
        }

        /// <summary>
        /// Leaves caption, storeCode and pageIndex at their defaults and uses the given window as
        /// owner.
        /// </summary>
        public ReportWindow7(Window owner) {
            layout.SetRight(6);
            layout.SetLeft(195);
            layout.SetTop(270);
            layout.SetBottom(0);

            Owner = owner;

            InitializeComponent();

            this.SetupForm();

            Show();
        }

        /// <summary>
        /// Entry point taking a QueryView. It opens a window owned by the view's active window and
        /// always returns an empty string. WPF keeps the shown window alive through
        /// Application.Windows, so dropping the reference here does not close it.
        /// </summary>
        public static string OpenFromArgs(QueryView view) {
            new ReportWindow7(view.ActiveWindow);
            return string.Empty;
        }

        private void SetupForm() {
            // Computed once per window. Every print from this window shares the key.
            reportKey = reports.SaveEntry(StringTable.Get(-598187662), null, null, null);
            // LoadData handles loading and PrintReport handles saving. No cancel handler is set,
            // and the parameter panel's close button is handed to the controller.
            form = new FormController() {
                Caption = string.Empty,
                Window = this,
                OnLoad = new LoadHandler(LoadData),
                Mode = EditMode.WareOst_Form,
                OnSave = new SaveHandler(PrintReport),
                OnCancel = null,
                CloseButton = parameterPanel.closeButton
            };

            // The date field's key is the same table entry that PrintReport passes to
            // form.GetDate, so the two must stay equal. It defaults to now, is checked by
            // form.ValidateDate, reports through statusText, is bound to dateBox, and routes F1 to
            // form.HandleKey.
            form.Parameters.Add(form.CreateDateField(StringTable.Get(-598188918), DateTime.Now, strings.Localize(StringTable.Get(-598181696)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(form.ValidateDate), statusText, dateBox, new List<ShortcutBinding2>() { new ShortcutBinding2() { key = Key.F1, handler = new KeyHandler(form.HandleKey) } }, null));

            form.Initialize();
        }

        /// <summary>
        /// Returns true without loading anything, so the form opens with no data step.
        /// </summary>
        private bool LoadData() { return true; }

        /// <summary>
        /// Fills one page per row of the range query and draws a nested list of date ranges per
        /// page. It then saves, shows and closes the document. Any exception shows a message dialog
        /// with the exception text. Returns false on every path, including success.
        /// </summary>
        private bool PrintReport() {
            try {
                string fontName;
                Shared.MyQuery query;
                // With no checked items the ids string is empty; nothing is queried or printed and
                // no message is shown.
                string ids = reports.JoinCheckedIds(parameterPanel.GetItems());
                if (ids != string.Empty) {
                    // Resolved once outside the page loop and reused for each page's nested query.
                    string sqlKey = StringTable.Get(-598211146);
                    // A null selection casts to a null string, which is not equal to string.Empty,
                    // so null is passed through as both bounds.
                    string selected = (string)parameterPanel.typeBox.SelectedValue;
                    // An empty selection gives two fixed table bounds. Any other value is used as
                    // both from and to, so the range narrows to that single value.
                    string from = selected == string.Empty ? StringTable.Get(-598187976) : selected;
                    string to = selected == string.Empty ? StringTable.Get(-598187979) : selected;
                    // Status is checked here and again as the loop condition after each Skip. A
                    // query with no rows therefore creates no printer and writes no file.
                    query = reports.CreateRangeQuery(ids, from, to, null);
                    if (query.Status) {
                        string dbName = reports.SaveEntry(StringTable.Get(-598180885), null, null, null);
                        // Read with the same key registered in SetupForm; printed in the closing
                        // line of every page.
                        DateTime date = form.GetDate(StringTable.Get(-598188918));
                        fontName = reports.SaveEntry(StringTable.Get(-598211774), null, null, null);
                        int pageCount = 0;
                        // Places the output file in the executable's directory. The name is a
                        // formatted string built from dbName after ConvertSymbols.
                        string fileName = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-598211757), helpers.ConvertSymbols(dbName)));
                        // Clears the styles and the cursor before the new printer is built, so a
                        // repeated print starts from the same state.
                        titleStyle = null;
                        smallStyle = null;
                        normalStyle = null;
                        boldStyle = null;
                        italicStyle = null;
                        layout.Row = 999;
                        layout.SetBottom(0);

                        // One comparison of sourceBox against a table value picks both the page
                        // orientation and the title suffix. Page width comes from
                        // layout.GetLeft(). The title joins reportKey with a separated timestamp.
                        printer = new ReportPrinter(this, strings.Localize(StringTable.Get(-598211826)), PageOrientation3.Portrait, PageOrientation2.Landscape, null, global::Alignment.Left, (string)parameterPanel.sourceBox.SelectedValue == StringTable.Get(-598183685) ? Orientation2.Landscape : Orientation2.Portrait, layout.GetLeft(), fileName, StringTable.Get(-598211813) + reportKey + StringTable.Get(-598180956) +
                            helpers.FormatDateTimeSeparated(DateTime.Now) + ((string)parameterPanel.sourceBox.SelectedValue == StringTable.Get(-598183685) ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));

                        // The LoadFont booleans match the SetBold and SetItalic calls: the third
                        // argument is true for the bold styles and the fourth for the italic one.
                        TextStyle style = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        style.SetBold(true);
                        style.SetItalic(false);
                        style.SetUnderline(false);
                        style.Size = printer.ScaleFont(14);
                        style.Font = printer.LoadFont(fontName, false, true, false);
                        titleStyle = style;

                        style = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        style.SetBold(false);
                        style.SetItalic(false);
                        style.SetUnderline(false);
                        style.Size = printer.ScaleFont(12);
                        style.Font = printer.LoadFont(fontName, false, false, false);
                        normalStyle = style;

                        style = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        style.SetBold(true);
                        style.SetItalic(false);
                        style.SetUnderline(false);
                        style.Size = printer.ScaleFont(12);
                        style.Font = printer.LoadFont(fontName, false, true, false);
                        boldStyle = style;

                        style = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        style.SetBold(false);
                        style.SetItalic(true);
                        style.SetUnderline(false);
                        style.Size = printer.ScaleFont(10);
                        style.Font = printer.LoadFont(fontName, false, false, true);
                        italicStyle = style;

                        style = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        style.SetBold(false);
                        style.SetItalic(false);
                        style.SetUnderline(false);
                        style.Size = printer.ScaleFont(7);
                        style.Font = printer.LoadFont(fontName, false, false, false);
                        smallStyle = style;

                        // Header state shared by all pages. The name holds the localized report
                        // title drawn at the top. Primary, secondary and tertiary hold the title,
                        // bold and small styles, and tertiary is used for the footer.
                        layout.Row = 0;
                        layout.SetName(strings.Localize(StringTable.Get(-598211826)));
                        layout.SetTitle(string.Empty);
                        layout.SetComment(string.Empty);
                        layout.SetLabel(string.Empty);
                        layout.SetCode(string.Empty);
                        layout.primary = titleStyle;
                        layout.secondary = boldStyle;
                        layout.tertiary = smallStyle;
                        layout.SetEntries(new List<LabelInfo2>());
                        // Draws one page per query row. The cursor moves by GetRight() (6) or
                        // twice that. Trace for one page: title at 0, rule at 10, heading at 11,
                        // then label rows at 17, 23, 29, a bold heading at 35, and rows at 41
                        // through 65.
                        while (query.Status) {
                            pageCount++;
                            printer.NewPage();
                            layout.Row = 0;
                            // The title box is given two line heights, where the other rows get
                            // one.
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() * 2 }, layout.GetName(), titleStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            layout.Row = 10;
                            // Rule across the full width at row 10; the cursor then moves one unit
                            // below it.
                            printer.DrawLine(0, layout.Row, layout.GetLeft(), layout.Row, Color.FromRgb(0, 0, 0), 1);
                            layout.Row += 1;
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211780)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            layout.Row += layout.GetRight();
                            // Label and value pairs share this layout: the label sits in the first
                            // 49 units and the value starts at x 50.
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = 49, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211638)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            printer.DrawText(new Bounds() { Left = 50, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, dbName, normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = 49, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211617)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            // Built only from SaveEntry values and separators, so it prints the
                            // same on every page, whatever the current row.
                            printer.DrawText(new Bounds() { Left = 50, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, reports.SaveEntry(StringTable.Get(-598192009), null, null, null) + StringTable.Get(-598193052) + reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598184856) + reports.SaveEntry(StringTable.Get(-598192124), null, null, null), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = 49, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211612)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            printer.DrawText(new Bounds() { Left = 50, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, reports.SaveEntry(StringTable.Get(-598188247), null, null, null), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            //Строка Классификатор
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211702)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            //Строка Категория
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = 49, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211688)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            // Values from here down to the sum come from the current row of the
                            // range query.
                            printer.DrawText(new Bounds() { Left = 50, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, query.FieldGet(StringTable.Get(-598180562)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            //Строка Цена
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = 49, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211667)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            printer.DrawText(new Bounds() { Left = 50, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, query.FieldGet(StringTable.Get(-598212024)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            //Выбрана цена
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = 49, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212026)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            printer.DrawText(new Bounds() { Left = 50, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, query.FieldGet(StringTable.Get(-598192388)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            //Остаток
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = 49, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211999)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            // Joins one field, a separator and a formatted date taken from another
                            // field of the same row.
                            printer.DrawText(new Bounds() { Left = 50, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, query.FieldGet(StringTable.Get(-598192598)) + StringTable.Get(-598184856) + helpers.FormatDate(query.FieldGetDate(StringTable.Get(-598192612))), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            //Сумма остатка
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = 49, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211982)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            printer.DrawText(new Bounds() { Left = 50, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, query.FieldGet(StringTable.Get(-598192643)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            //Нормативы
                            layout.Row += layout.GetRight() * 2;
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212092)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212078)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight() * 2;
                            // The second column starts at half the width plus 10. The range rows
                            // below use the same two x positions, so their values line up under
                            // these headers.
                            printer.DrawText(new Bounds() { Left = 10, Top = layout.Row, Width = layout.GetLeft() / 2, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212064)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            printer.DrawText(new Bounds() { Left = layout.GetLeft() / 2 + 10, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212034)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            // Four entries share one name with different values; then come
                            // reportKey and the current row's id field. The nested query is
                            // therefore rebuilt for each page.
                            List<QueryParameter> parameters = new List<QueryParameter>() {
                                new QueryParameter() { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183900) },
                                new QueryParameter() { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183876) },
                                new QueryParameter() { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183884) },
                                new QueryParameter() { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183732) },
                                new QueryParameter() { Name = StringTable.Get(-598192216), Value = reportKey },
                                new QueryParameter() { Name = StringTable.Get(-598192902), Value = query.FieldGet(StringTable.Get(-598192960)) }
                            };
                            // Runs once per page. Only the current row's field is read for
                            // LoadDateRanges, and the query is freed without being advanced.
                            Shared.MyQuery rangeQuery = connection.AddQuery(sqlKey, parameters, true);
                            if (rangeQuery.Status) {
                                List<DateRecord> ranges = this.LoadDateRanges(rangeQuery.FieldGet(StringTable.Get(-598192902)), reportKey);
                                // Each range takes one line, with its start date in the left
                                // column and its end date in the right.
                                if (ranges.Count > 0) {
                                    foreach (DateRecord range in ranges) {
                                        layout.Row += layout.GetRight();
                                        printer.DrawText(new Bounds() { Left = 10, Top = layout.Row, Width = layout.GetLeft() / 2, Height = layout.Row + layout.GetRight() }, helpers.FormatDate(range.StartDate), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                        printer.DrawText(new Bounds() { Left = layout.GetLeft() / 2 + 10, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, helpers.FormatDate(range.EndDate), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                    }
                                }
                            } else {
                                // When the nested query has no row, two blank lines are skipped
                                // instead of ranges. The cursor then matches the case of two
                                // printed ranges (95 + 12 = 107).
                                layout.Row += layout.GetRight() * 2;
                            }

                            // Freed on both branches before the cursor moves on.
                            rangeQuery.FreeQuery();

                            layout.Row += layout.GetRight() * 2;
                            // Closing line combining localized text, a SaveEntry value and the
                            // date from the form parameter. With two ranges it sits at 119.
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211892)) + StringTable.Get(-598193052) + reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598184856) + helpers.FormatDate(date), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight() * 2;
                            // Rule over the right half, with its caption centred on the same row
                            // beneath it.
                            printer.DrawLine(layout.GetLeft() / 2, layout.Row, layout.GetLeft(), layout.Row, Color.FromRgb(0, 0, 0), 1);
                            printer.DrawText(new Bounds() { Left = layout.GetLeft() / 2, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211878)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Center);

                            layout.Row += layout.GetRight() * 2;
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211864)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211866)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211852)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211966)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211952)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 5, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211922)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 5, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598211908)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 5, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212278)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212264)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212266)), normalStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight() * 2;
                            // The two italic lines end the body. With n ranges the last one lands
                            // at 203 + 6n; for example 215 with two ranges.
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212252)), italicStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            layout.Row += layout.GetRight();
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row, Width = layout.GetLeft(), Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598212238)), italicStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);

                            // The footer rule is always at 265, whatever the body height, and
                            // spans the full width.
                            layout.Row = 265;
                            printer.DrawLine(0, layout.Row, layout.GetLeft(), layout.Row, Color.FromRgb(0, 0, 0), 1);
                            // Footer text one unit below the rule, right-aligned in the small
                            // tertiary style, one unit short of the full width.
                            printer.DrawText(new Bounds() { Left = 0, Top = layout.Row + 1, Width = layout.GetLeft() - 1, Height = layout.Row + 1 + layout.GetRight() }, strings.Localize(StringTable.Get(-598195034)), layout.tertiary, Color.FromRgb(0, 0, 0), TextAlignment.Right);

                            // Moves to the next row; the loop ends once Status turns false.
                            query.Skip();
                        }

                        // After the final page the document is ended, saved, shown and closed,
                        // each once and in this order.
                        printer.EndPage();
                        printer.SaveDocument();
                        printer.ShowDocument();
                        printer.CloseDocument();
                    }
                    // Freed whether or not rows were found. When ids is empty no query exists and
                    // this line is not reached.
                    query.FreeQuery();
                }
            } catch (Exception ex) {
                // Any failure in the query, printer, fonts or a DateTime built in LoadDateRanges
                // stops the whole document and shows the exception message under a localized
                // caption.
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.OkErr);
            }
            // The save handler always reports false, even after a document was produced.
            return false;
        }

        /// <summary>
        /// Runs a second query with the same parameter layout as the per-page query, with id in the
        /// last slot. It returns one DateRecord per row and an empty list when there are none.
        /// </summary>
        private List<DateRecord> LoadDateRanges(string id, string key) {
            List<DateRecord> ranges = new List<DateRecord>();
            List<QueryParameter> parameters = new List<QueryParameter>() {
                new QueryParameter() { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183900) },
                new QueryParameter() { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183876) },
                new QueryParameter() { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183884) },
                new QueryParameter() { Name = StringTable.Get(-598192218), Value = StringTable.Get(-598183732) },
                new QueryParameter() { Name = StringTable.Get(-598192216), Value = key },
                new QueryParameter() { Name = StringTable.Get(-598192902), Value = id }
            };
            Shared.MyQuery query = connection.AddQuery(StringTable.Get(-598212352), parameters, true);
            while (query.Status) {
                DateRecord record = new DateRecord();
                // Both dates share the first two fields as year and month of the DateTime
                // constructor and differ only in the day field. A year, month or day out of range,
                // such as 0, makes DateTime throw ArgumentOutOfRangeException, which reaches the
                // handler in PrintReport.
                record.StartDate = new DateTime(helpers.ParseIntOrZero(query.FieldGet(StringTable.Get(-598193341))), helpers.ParseIntOrZero(query.FieldGet(StringTable.Get(-598193327))), helpers.ParseIntOrZero(query.FieldGet(StringTable.Get(-598193297))));
                record.EndDate = new DateTime(helpers.ParseIntOrZero(query.FieldGet(StringTable.Get(-598193341))), helpers.ParseIntOrZero(query.FieldGet(StringTable.Get(-598193327))), helpers.ParseIntOrZero(query.FieldGet(StringTable.Get(-598193283))));
                ranges.Add(record);
                query.Skip();
            }
            // Freed after the last row, before the collected list is returned.
            query.FreeQuery();
            return ranges;
        }
    }
}
