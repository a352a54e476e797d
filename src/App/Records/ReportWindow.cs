/*
 * Shows a modeless WPF window that takes a start value and an end value, each checked against a
 * lookup query, plus a report date, and on save prints a table for the records checked in the
 * filter panel. The constructors set the page geometry in layout, then InitializeForm reads year
 * and unitName and registers three fields with a FormController whose load handler is LoadNames
 * and whose save handler is PrintReport. PrintReport runs one main query and draws one line per
 * row, with amounts from two per-row queries, then a totals row, and hands the result to a PDF or
 * XPS file, a preview and the printer. The ReportPrinter it creates receives PrintPageHeader as
 * its header callback, which shares layout and its page counter with PrintReport.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Shared;

namespace App.Records
{
    public sealed partial class ReportWindow : BaseWindow
    {
        readonly CommonHelpers helpers = new CommonHelpers();
        readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// Fetched from the shared value store and cast while the window is constructed, so a value
        /// of another type makes construction throw. Every query in PrintReport runs on this one
        /// connection.
        /// </summary>
        readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");
        /// <summary>
        /// id, userId and canEdit are filled only by the five-argument constructor; the
        /// window-parent constructor leaves them at empty string and zero.
        /// </summary>
        readonly string id = string.Empty;
        readonly string userId = string.Empty;
        readonly int canEdit;
        /// <summary>
        /// Created in InitializeForm; the validators and PrintReport read field values through it
        /// by field name.
        /// </summary>
        FormController form;
        /// <summary>
        /// Localizes every caption, heading and message text; its source is read from the shared
        /// value store under a key taken from StringTable.
        /// </summary>
        readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        /// <summary>
        /// Supplies the stored year, unit and font names through SaveEntry, the lookup names
        /// through ReadQueryValue and the joined ids through JoinCheckedIds.
        /// </summary>
        readonly ReportBuilder builder = new ReportBuilder();
        /// <summary>
        /// Each PrintReport run creates a new instance, and PrintPageHeader draws through whichever
        /// instance is current.
        /// </summary>
        ReportPrinter printer;
        /// <summary>
        /// The four styles are built in PrintReport after the printer exists, because their sizes
        /// and fonts come from printer.GetFontSize and printer.CreateFont.
        /// </summary>
        TextStyle titleStyle;
        TextStyle textStyle;
        TextStyle boldStyle;
        TextStyle smallStyle;
        /// <summary>
        /// Read once in InitializeForm and reused by every print: year feeds the main query, the 1
        /// January cut-off and the output name, and unitName feeds the file name and the header
        /// comment.
        /// </summary>
        string year;
        string unitName;
        /// <summary>
        /// Taken from the report-date field at each print and written into the header label.
        /// </summary>
        DateTime reportDate;
        /// <summary>
        /// Page geometry and the running drawing position, shared by PrintReport and
        /// PrintPageHeader. Row starts at 999, above the page-break limit of 196, so
        /// printer.NewPage is called before the first row is drawn.
        /// </summary>
        GridRow layout = new GridRow { Row = 999 };

        public ReportWindow(string ID, string IDUser, string ExportID, string StrankaName, int CanEdit)
        {
            // PrintReport reads these values back: 4 is added to Row for each line and is the cell
            // height, 280 is the printable width and the length of the rule, 200 minus 4 gives the
            // 196 break limit, and Bottom 0 is the page counter that PrintPageHeader counts up.
            layout.SetRight(4);
            layout.SetLeft(280);
            layout.SetTop(200);
            layout.SetBottom(0);
            // InitializeComponent must run before InitializeForm, which hands the generated boxes,
            // labels, buttons and filterPanel to the form controller.
            InitializeComponent();
            // Owned by the application's main window; this constructor also stores the caller's
            // record identifier, user identifier and edit flag.
            Owner = Application.Current.MainWindow;
            id = ID;
            userId = IDUser;
            canEdit = CanEdit;
            InitializeForm();
            // Show opens the window modelessly, so the constructor returns while the window stays
            // open.
            Show();
        }

        /// <summary>
        /// Same setup as the other constructor, but owned by the given window, with Owner assigned
        /// before InitializeComponent runs.
        /// </summary>
        public ReportWindow(Window windowParent)
        {
            layout.SetRight(4);
            layout.SetLeft(280);
            layout.SetTop(200);
            layout.SetBottom(0);
            Owner = windowParent;
            InitializeComponent();
            InitializeForm();
            Show();
        }

        /// <summary>
        /// Opens the window from a QueryView, owned by its active window. The window shows itself
        /// in its constructor, so the instance is not kept, and the empty string is always
        /// returned.
        /// </summary>
        public static string OpenFromArgs(QueryView view)
        {
            new ReportWindow(view.ActiveWindow);
            return string.Empty;
        }

        /// <summary>
        /// Reads year and unitName, then wires the three input fields into a FormController and
        /// starts it. Start is called only after all three fields are in form.Fields.
        /// </summary>
        private void InitializeForm()
        {
            //znovudohledava Rok_au_ins
            year = builder.SaveEntry(StringTable.Get(-598187662), null, null, null);
            // unitName later ends up in the output file name and the page header comment.
            unitName = builder.SaveEntry(StringTable.Get(-598180885), null, null, null);
            // Load fills the two name labels through LoadNames and save runs PrintReport; there is
            // no delete handler, and closing is bound to filterPanel.closeButton.
            form = new FormController
            {
                Caption = string.Empty,
                OwnerWindow = this,
                OnLoad = new LoadHandler(LoadNames),
                Mode = EditMode.Nie,
                OnSave = new SaveHandler(PrintReport),
                OnDelete = null,
                CloseButton = filterPanel.closeButton
            };
            // Start field with the length argument 2, which matches the 2 that ValidateStart
            // passes to ExecuteLookupValue. F1 or startDateButton opens ShowStartLookup.
            form.Fields.Add(form.CreateField(StringTable.Get(-598187763), StringTable.Get(-598180521), strings.Localize(StringTable.Get(-598196950)), StringTable.Get(-598187740), 2, 0,
                StringTable.Get(-598187716), new ValidationHandler(ValidateStart), startDateLabel,
                startDateBox,
                new List<ShortcutBinding2>{
                    new ShortcutBinding2{key = Key.F1, trigger = startDateButton, handler = new KeyHandler(ShowStartLookup)}},
                null));
            // End field, built the same way as the start field but bound to ValidateEnd,
            // endDateButton and ShowEndLookup.
            form.Fields.Add(form.CreateField(StringTable.Get(-598187573), StringTable.Get(-598196934), strings.Localize(StringTable.Get(-598196939)), StringTable.Get(-598187740), 2, 0,
                StringTable.Get(-598187716), new ValidationHandler(ValidateEnd), endDateLabel,
                endDateBox,
                new List<ShortcutBinding2>{
                    new ShortcutBinding2{key = Key.F1, trigger = endDateButton, handler = new KeyHandler(ShowEndLookup)}},
                null));
            // Report date field: it defaults to the current date and uses the controller's own
            // ValidateDate and PickDate, and its F1 binding has no trigger button.
            form.Fields.Add(form.CreateField(StringTable.Get(-598188918), DateTime.Now, strings.Localize(StringTable.Get(-598181696)), StringTable.Get(-598181677), 10, 0,
                StringTable.Get(-598181653), new ValidationHandler(form.ValidateDate), reportDateLabel, reportDateBox,
                new List<ShortcutBinding2>{
                    new ShortcutBinding2{key = Key.F1, handler = new KeyHandler(form.PickDate)}},
                null));
            form.Start();
        }

        /// <summary>
        /// Opens a modal selection list over the same columns that LoadNames and ValidateStart use:
        /// the key column goes into startDateBox and the name column into startDateResult. Returns
        /// true whether or not a row was picked.
        /// </summary>
        private bool ShowStartLookup()
        {
            LookupDialog frmMMG = new LookupDialog(StringTable.Get(-598187538), new List<DialogField> { new DialogField { Column = StringTable.Get(-598187528), Target = startDateBox },
                new DialogField { Column = StringTable.Get(-598187530), Target = startDateResult }
            }, DialogMode.Select) { Owner = this };
            frmMMG.ShowDialog();
            return true;
        }

        /// <summary>
        /// Checks the start value against the lookup source and shows the matching name. The single
        /// parameter carries an empty value under the key column's name, and the boolean from
        /// ExecuteLookupValue goes back to the form controller unchanged.
        /// </summary>
        private bool ValidateStart()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598187528), Value = string.Empty });
            bool blockChange = lookup.ExecuteLookupValue(form, StringTable.Get(-598187763), form.GetValue(StringTable.Get(-598187763)), 2, ValidationMode.AkceMessage, StringTable.Get(-598187644), parameters, StringTable.Get(-598187530), out string sName);
            // The label is overwritten on every check with whatever sName holds, including after a
            // failed lookup.
            startDateResult.Text = sName;
            return blockChange;
        }

        /// <summary>
        /// Mirror of ShowStartLookup for the end field; only the target controls differ.
        /// </summary>
        private bool ShowEndLookup()
        {
            LookupDialog frmMMG = new LookupDialog(StringTable.Get(-598187538), new List<DialogField> { new DialogField { Column = StringTable.Get(-598187528), Target = endDateBox },
                new DialogField { Column = StringTable.Get(-598187530), Target = endDateResult }
            }, DialogMode.Select) { Owner = this };
            frmMMG.ShowDialog();
            return true;
        }

        /// <summary>
        /// Mirror of ValidateStart for the end field, writing the found name into endDateResult.
        /// </summary>
        private bool ValidateEnd()
        {
            List<QueryParameter> parameters = new List<QueryParameter>();
            parameters.Add(new QueryParameter { Name = StringTable.Get(-598187528), Value = string.Empty });
            bool blockChange = lookup.ExecuteLookupValue(form, StringTable.Get(-598187573), form.GetValue(StringTable.Get(-598187573)), 2, ValidationMode.AkceMessage, StringTable.Get(-598187644), parameters, StringTable.Get(-598187530), out string sName);
            endDateResult.Text = sName;
            return blockChange;
        }

        /// <summary>
        /// Refreshes both name labels from the current box texts, using the same source, key and
        /// name columns as the validators, so loaded values show their names without validation
        /// running. Always returns true.
        /// </summary>
        private bool LoadNames()
        {
            startDateResult.Text = builder.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), startDateBox.Text, StringTable.Get(-598187530), null);
            endDateResult.Text = builder.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), endDateBox.Text, StringTable.Get(-598187530), null);
            return true;
        }

        /// <summary>
        /// Save handler that builds the whole report in one pass. Nothing is printed when no filter
        /// item is checked or the main query returns no row. Any exception is shown in an error
        /// dialog, and false is returned in every case.
        /// </summary>
        private bool PrintReport()
        {
            try
            {
                MyQuery Exp;
                MyQuery pom;
                double IncomeItem;
                double IncomeSum;
                string TableName;
                DateTime dateFrom;
                MyQuery Six;
                // The checked filter items are joined into one id string; an empty string skips
                // printing without any message.
                string ids = builder.JoinCheckedIds(filterPanel.GetItems());
                if (ids != string.Empty)
                {
                    // The output file goes beside the running executable and is named from
                    // unitName after ConvertSymbols, so repeated runs for the same unit use the
                    // same path.
                    string testFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format("Ozivovani_{0}.pdf", helpers.ConvertSymbols(unitName)));
                    reportDate = form.GetDate(StringTable.Get(-598188918));
                    // TableName is used as the font family name of every style below.
                    TableName = builder.SaveEntry(StringTable.Get(-598196744), null, null, null);
                    // Row is put back above the break limit and the page counter reset to 0, so a
                    // repeated print starts on a new first page and the first header counts up to
                    // 1.
                    layout.Row = 999;
                    layout.SetBottom(0);
                    // Both per-row query texts are fetched once here and reused on every pass of
                    // the loop.
                    string exposureSql = StringTable.Get(-598196855);
                    string ratesSql = StringTable.Get(-598197396);
                    // Main query: the id string is inserted into the query text with string.Format
                    // and year is bound as a parameter. The loop below runs while Status is true
                    // and calls Skip after each row.
                    pom = connection.AddQuery(string.Format(StringTable.Get(-598189666), ids)
                        , new List<QueryParameter> {
                            new QueryParameter { Name = StringTable.Get(-598192930), Value = year }
                        }, true);
                    if (pom.Status)
                    {
                        //datum od do
                        DateTime d_from = new DateTime(helpers.ParseIntOrZero(year), 1, 1);
                        // The printer gets the page width 280 from layout.GetLeft(),
                        // PrintPageHeader as its header callback, and testFile. One source-box
                        // value picks XPS and any other picks PDF. The same choice picks the last
                        // part of the document name, which is built from year and the two month
                        // names.
                        printer = new ReportPrinter(this, strings.Localize(StringTable.Get(-598197457)), PageOrientation3.Portrait, PageOrientation2.Landscape, PrintPageHeader, Alignment.Left, (string)filterPanel.sourceBox.SelectedValue == StringTable.Get(-598183685) ? Orientation2.Xps : Orientation2.Pdf, layout.GetLeft(), testFile,
                            StringTable.Get(-598197447) + year + StringTable.Get(-598180956) + helpers.ConvertSymbols(helpers.GetMonthName(helpers.ParseIntOrZero(startDateBox.Text))) +
                            StringTable.Get(-598180956) + helpers.ConvertSymbols(helpers.GetMonthName(helpers.ParseIntOrZero(endDateBox.Text))) + ((string)filterPanel.sourceBox.SelectedValue == StringTable.Get(-598183685) ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
                        // The title style is 14 point bold. The text, bold and small styles are
                        // all 7 point, and only the bold one is bold. CreateFont's third argument
                        // follows each style's Bold flag.
                        titleStyle = new TextStyle() { Name = TableName,
                                    Family = new FontFamily(TableName), Bold = true, Italic = false, Underline = false, Size = printer.GetFontSize(14), Font = printer.CreateFont(TableName, false, true, false) };
                        textStyle = new TextStyle() { Name = TableName, Family = new FontFamily(TableName), Bold = false, Italic = false, Underline = false, Size = printer.GetFontSize(7), Font = printer.CreateFont(TableName, false, false, false) };
                        boldStyle = new TextStyle() { Name = TableName, Family = new FontFamily(TableName), Bold = true, Italic = false, Underline = false, Size = printer.GetFontSize(7), Font = printer.CreateFont(TableName, false, true, false) };
                        smallStyle = new TextStyle() { Name = TableName, Family = new FontFamily(TableName), Bold = false, Italic = false, Underline = false, Size = printer.GetFontSize(7), Font = printer.CreateFont(TableName, false, false, false) };
                        // Header block: report name, year as title, a comment ending in unitName,
                        // and the report date as label. The code starts empty and PrintPageHeader
                        // fills it with the page number.
                        layout.Row = 999;
                        layout.SetName(strings.Localize(StringTable.Get(-598197457)));
                        layout.SetTitle(year);
                        layout.SetComment(strings.Localize(StringTable.Get(-598189146)) + StringTable.Get(-598181267) + unitName);
                        layout.SetLabel(helpers.FormatDate(reportDate));
                        layout.SetCode(string.Empty);
                        layout.primary = titleStyle;
                        layout.secondary = boldStyle;
                        layout.tertiary = smallStyle;
                        // Eighteen column headings. Left and Top hold a column's left and right x,
                        // and each Top equals the next Left, giving 1–40, then sixteen 14-wide
                        // columns from 40 to 264, then 264–279. Every cell drawn below reuses
                        // these edges.
                        layout.SetEntries(new List<LabelInfo2>());
                        // The first heading is left-aligned like the text under it, the 250–264
                        // heading is centered like its marker cell, and the rest are right-aligned
                        // over numbers.
                        layout.GetItems().Add(new LabelInfo2 { Left = 1, Top = 40, Desc = strings.Localize(StringTable.Get(-598197308)), Alignment = System.Windows.TextAlignment.Left, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 40, Top = 54, Desc = strings.Localize(StringTable.Get(-598197294)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 54, Top = 68, Desc = strings.Localize(StringTable.Get(-598197275)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 68, Top = 82, Desc = strings.Localize(StringTable.Get(-598197258)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 82, Top = 96, Desc = strings.Localize(StringTable.Get(-598197349)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 96, Top = 110, Desc = strings.Localize(StringTable.Get(-598197333)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 110, Top = 124, Desc = strings.Localize(StringTable.Get(-598197315)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 124, Top = 138, Desc = strings.Localize(StringTable.Get(-598197696)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 138, Top = 152, Desc = strings.Localize(StringTable.Get(-598197680)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 152, Top = 166, Desc = strings.Localize(StringTable.Get(-598197659)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 166, Top = 180, Desc = strings.Localize(StringTable.Get(-598197751)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 180, Top = 194, Desc = strings.Localize(StringTable.Get(-598197753)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 194, Top = 208, Desc = strings.Localize(StringTable.Get(-598197737)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 208, Top = 222, Desc = strings.Localize(StringTable.Get(-598197721)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 222, Top = 236, Desc = strings.Localize(StringTable.Get(-598197559)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 236, Top = 250, Desc = strings.Localize(StringTable.Get(-598197537)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 250, Top = 264, Desc = strings.Localize(StringTable.Get(-598197534)), Alignment = System.Windows.TextAlignment.Center, owner = textStyle });
                        layout.GetItems().Add(new LabelInfo2 { Left = 264, Top = 279, Desc = strings.Localize(StringTable.Get(-598197517)), Alignment = System.Windows.TextAlignment.Right, owner = textStyle });
                        // Priority restarts at 0 and the heading list is replaced by a detail
                        // column list. That list holds one centered entry with the month range,
                        // spanning 1 to 279.
                        layout.SetPriority(0);
                        layout.SetEntries(new List<DetailColumn>());
                        DetailColumn periodColumn = new DetailColumn
                        {
                            Desc = helpers.GetMonthName(helpers.ParseIntOrZero(startDateBox.Text)) + StringTable.Get(-598180956) + helpers.GetMonthName(helpers.ParseIntOrZero(endDateBox.Text)),
                            Alignment = System.Windows.TextAlignment.Center,
                            Left = 1d,
                            Width = layout.GetLeft() - 1,
                            Style = textStyle
                        };
                        // The column takes the current priority as its Order, 0 on a fresh run,
                        // and the counter moves on to 1.
                        int priority = layout.GetPriority();
                        layout.SetPriority(priority + 1);
                        periodColumn.Order = priority;
                        layout.GetEntries().Add(periodColumn);
                        // Running totals, one per amount column. IncomeSum collects gross amounts,
                        // sumNet collects amounts after expenses, and each other total sums the
                        // expense field drawn in its column.
                        double sumNet = 0d;
                        double sumKuz = 0d;
                        double sumDovoz = 0d;
                        IncomeSum = 0d;
                        double sumOstatni = 0d;
                        double sumSocVztah = 0d;
                        double sumHotel = 0d;
                        double sumJine = 0d;
                        double sumCestovni = 0d;
                        double sumMobil = 0d;
                        double sumInternet = 0d;
                        double sumChytrytelefon = 0d;
                        double sumTarif = 0d;
                        double sumPaus = 0d;
                        double sumAirtime = 0d;
                        // One printed line per main-query row; Row moves down one row height after
                        // each line and Skip advances the query.
                        while (pom.Status)
                        {
                            // Before each line, a Row past Top minus the row height (200 - 4 =
                            // 196) starts a new page. With Row at 999 this fires for the first row
                            // of every run.
                            if (layout.Row > layout.GetTop() - layout.GetRight()) printer.NewPage();
                            //dopocital
                            IncomeItem = pom.FieldGetDouble(StringTable.Get(-598192788)) +
                                         pom.FieldGetDouble(StringTable.Get(-598192687)) +
                                         pom.FieldGetDouble(StringTable.Get(-598192711)) +
                                         pom.FieldGetDouble(StringTable.Get(-598192774)) +
                                         pom.FieldGetDouble(StringTable.Get(-598201168)) +
                                         pom.FieldGetDouble(StringTable.Get(-598201522)) +
                                         pom.FieldGetDouble(StringTable.Get(-598201508));
                            // IncomeItem is the sum of seven main-query amount fields and is added
                            // to the gross total before any expense is taken off. For example,
                            // fields summing to 1000 add 1000 to IncomeSum even when the expense
                            // query lowers this row's net.
                            IncomeSum = IncomeSum + IncomeItem;
                            // First cell: a text field, left-aligned in 1–40. Width and Height are
                            // given the cell's right edge and the row's bottom (Row + 4), matching
                            // the heading edges.
                            printer.DrawText(new Bounds { Left = 1, Top = layout.Row, Width = 40, Height = layout.Row + layout.GetRight() }, pom.FieldGet(StringTable.Get(-598180562)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                            // The second cell recomputes the same seven-field sum and formats it
                            // with the shared number format, so it shows the gross figure.
                            printer.DrawText(new Bounds { Left = 40, Top = layout.Row, Width = 54, Height = layout.Row + layout.GetRight() }, (pom.FieldGetDouble(StringTable.Get(-598192788)) +
                                         pom.FieldGetDouble(StringTable.Get(-598192687)) +
                                         pom.FieldGetDouble(StringTable.Get(-598192711)) +
                                         pom.FieldGetDouble(StringTable.Get(-598192774)) +
                                         pom.FieldGetDouble(StringTable.Get(-598201168)) +
                                         pom.FieldGetDouble(StringTable.Get(-598201522)) +
                                         pom.FieldGetDouble(StringTable.Get(-598201508))).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);

                            //dotaz na exp (pokud uzivatel ma exp)
                            if (pom.FieldGetDate(StringTable.Get(-598192418)).Year != 1)
                            {
                                // Runs only when the row's date does not have Year 1, the year of
                                // a default DateTime. It binds the row's id field, year, both box
                                // texts and that date in slashed form.
                                Exp = connection.AddQuery(exposureSql
                                    , new List<QueryParameter> {
                                    new QueryParameter { Name = StringTable.Get(-598192244), Value = pom.FieldGet(StringTable.Get(-598192960)) },
                                    new QueryParameter { Name = StringTable.Get(-598192216), Value = year },
                                    new QueryParameter { Name = StringTable.Get(-598193138), Value = startDateBox.Text },
                                    new QueryParameter { Name = StringTable.Get(-598193138), Value = endDateBox.Text },
                                    new QueryParameter { Name = StringTable.Get(-598200361), Value = helpers.FormatDateSlashed(pom.FieldGetDate(StringTable.Get(-598192418))) }
                                    }, true);

                                // If the expense query returns no row, the net and expense cells
                                // stay blank for this line and nothing is added to sumNet or the
                                // expense totals.
                                if (Exp.Status)
                                {
                                    // Net equals gross minus eight of the expense fields; e.g.
                                    // gross 1000 with those eight summing 300 gives 700 for sumNet
                                    // and the 54–68 cell. The other five expense columns are shown
                                    // and totalled without being subtracted.
                                    IncomeItem = IncomeItem - Exp.FieldGetDouble(StringTable.Get(-598197629)) - Exp.FieldGetDouble(StringTable.Get(-598197615)) - Exp.FieldGetDouble(StringTable.Get(-598197598)) - Exp.FieldGetDouble(StringTable.Get(-598197579)) - Exp.FieldGetDouble(StringTable.Get(-598197952)) - Exp.FieldGetDouble(StringTable.Get(-598197936)) - Exp.FieldGetDouble(StringTable.Get(-598197917)) - Exp.FieldGetDouble(StringTable.Get(-598197899));
                                    sumNet = sumNet + IncomeItem;
                                    // Each expense total sums the same field that is drawn in its
                                    // column below and again in the totals row.
                                    sumOstatni = sumOstatni + Exp.FieldGetDouble(StringTable.Get(-598197629));
                                    sumSocVztah = sumSocVztah + Exp.FieldGetDouble(StringTable.Get(-598198012));
                                    sumHotel = sumHotel + Exp.FieldGetDouble(StringTable.Get(-598197998));
                                    sumJine = sumJine + Exp.FieldGetDouble(StringTable.Get(-598197984));
                                    sumCestovni = sumCestovni + Exp.FieldGetDouble(StringTable.Get(-598197961));
                                    sumMobil = sumMobil + Exp.FieldGetDouble(StringTable.Get(-598197598));
                                    sumInternet = sumInternet + Exp.FieldGetDouble(StringTable.Get(-598197579));
                                    sumChytrytelefon = sumChytrytelefon + Exp.FieldGetDouble(StringTable.Get(-598197615));
                                    sumTarif = sumTarif + Exp.FieldGetDouble(StringTable.Get(-598197952));
                                    sumPaus = sumPaus + Exp.FieldGetDouble(StringTable.Get(-598197936));
                                    sumAirtime = sumAirtime + Exp.FieldGetDouble(StringTable.Get(-598197818));
                                    sumKuz = sumKuz + Exp.FieldGetDouble(StringTable.Get(-598197917));
                                    sumDovoz = sumDovoz + Exp.FieldGetDouble(StringTable.Get(-598197899));

                                    // Net cell in 54–68, followed by thirteen 14-wide expense
                                    // cells from 68 to 250.
                                    printer.DrawText(new Bounds { Left = 54, Top = layout.Row, Width = 68, Height = layout.Row + layout.GetRight() }, IncomeItem.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);

                                    printer.DrawText(new Bounds { Left = 68, Top = layout.Row, Width = 82, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197629)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 82, Top = layout.Row, Width = 96, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598198012)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 96, Top = layout.Row, Width = 110, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197998)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 110, Top = layout.Row, Width = 124, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197961)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 124, Top = layout.Row, Width = 138, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197598)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 138, Top = layout.Row, Width = 152, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197984)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 152, Top = layout.Row, Width = 166, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197579)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 166, Top = layout.Row, Width = 180, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197615)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 180, Top = layout.Row, Width = 194, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197952)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 194, Top = layout.Row, Width = 208, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197936)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 208, Top = layout.Row, Width = 222, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197818)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 222, Top = layout.Row, Width = 236, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197917)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                    printer.DrawText(new Bounds { Left = 236, Top = layout.Row, Width = 250, Height = layout.Row + layout.GetRight() }, Exp.FieldGetDouble(StringTable.Get(-598197899)).ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                }
                                // Freed whether or not a row came back; it exists only when the
                                // date check above let the query run.
                                Exp.FreeQuery();
                            }
                            // Centered marker cell in 250–264: one string when the field equals a
                            // fixed value, otherwise the same string that joins the two month
                            // names.
                            printer.DrawText(new Bounds { Left = 250, Top = layout.Row, Width = 264, Height = layout.Row + layout.GetRight() }, pom.FieldGet(StringTable.Get(-598197804)) == StringTable.Get(-598193807) ? StringTable.Get(-598197790) : StringTable.Get(-598180956), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Center);
                            // dateFrom and dDoNull bound the span of days that the last column
                            // prorates over.
                            dateFrom = pom.FieldGetDate(StringTable.Get(-598192418));
                            DateTime dDoNull = pom.FieldGetDate(StringTable.Get(-598192877));

                            // A start before 1 January of the report year is moved to that day, so
                            // only days inside the year count.
                            if (d_from > dateFrom) dateFrom = d_from;

                            // Proration needs an end date whose Year is not 1 and that falls
                            // strictly after the clamped start; otherwise the last cell stays
                            // blank, which includes ends before the year begins.
                            if (dDoNull.Year != 1 && dDoNull > dateFrom)
                            {
                                DateTime dOdNull = pom.FieldGetDate(StringTable.Get(-598192612));

                                // pocet_roku is the report year minus the year of a third date
                                // field; a field year five years earlier gives 5, and a default
                                // date with Year 1 gives the report year minus 1.
                                long pocet_roku = d_from.Year - dOdNull.Year;

                                // The rate query binds pocet_roku to both parameters, formatted
                                // with the shared number format.
                                Six = connection.AddQuery(ratesSql
                                       , new List<QueryParameter> {
                                        new QueryParameter { Name = StringTable.Get(-598197766), Value = pocet_roku.ToString(StringTable.Get(-598192888)) },
                                        new QueryParameter { Name = StringTable.Get(-598197880), Value = pocet_roku.ToString(StringTable.Get(-598192888)) }
                                       }, true);

                                if (Six.Status)
                                {
                                    // Amount = (days from dateFrom to dDoNull, inclusive) / 365 ×
                                    // (rate field + 20 + three main-query amount fields). For
                                    // example, dates 89 days apart count 90 days, a factor of
                                    // about 0.2466, which turns a bracket of 1000 into 246.58. A
                                    // full non-leap year gives factor 1 and a full leap year
                                    // 366/365.
                                    double proratedAmount = ((dDoNull - dateFrom).TotalDays + 1) / 365 * (Six.FieldGetDouble(StringTable.Get(-598197882)) + 20d + pom.FieldGetDouble(StringTable.Get(-598192711)) + pom.FieldGetDouble(StringTable.Get(-598201168)) + pom.FieldGetDouble(StringTable.Get(-598192774)));
                                    // Rounded to whole units with midpoints away from zero, so
                                    // 246.5 becomes 247 instead of the banker's 246.
                                    proratedAmount = Math.Round(proratedAmount, 0, MidpointRounding.AwayFromZero);

                                    printer.DrawText(new Bounds { Left = 264, Top = layout.Row, Width = 279, Height = layout.Row + layout.GetRight() }, proratedAmount.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                }
                                // Freed whether or not the rate query returned a row.
                                Six.FreeQuery();
                            }
                            // The next line sits one row height (4) lower.
                            layout.Row += layout.GetRight();
                            pom.Skip();
                        }
                        // A one-unit gap, a rule across the full width from 0 to 280, another
                        // unit, then a page check so the totals row starts on a new page when past
                        // the limit.
                        layout.Row += 1;
                        printer.DrawLine(0, layout.Row, layout.GetLeft(), layout.Row, Color.FromRgb(0, 0, 0), 1);
                        layout.Row += 1;
                        if (layout.Row > layout.GetTop() - layout.GetRight()) printer.NewPage();

                        // Totals row: a label, the gross total, the net total, then the thirteen
                        // expense totals in the same columns as their per-row cells; the marker
                        // and prorated columns get no total.
                        printer.DrawText(new Bounds { Left = 1, Top = layout.Row, Width = 40, Height = layout.Row + layout.GetRight() }, strings.Localize(StringTable.Get(-598197868)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 40, Top = layout.Row, Width = 54, Height = layout.Row + layout.GetRight() }, IncomeSum.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 54, Top = layout.Row, Width = 68, Height = layout.Row + layout.GetRight() }, sumNet.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 68, Top = layout.Row, Width = 82, Height = layout.Row + layout.GetRight() }, sumOstatni.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 82, Top = layout.Row, Width = 96, Height = layout.Row + layout.GetRight() }, sumSocVztah.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 96, Top = layout.Row, Width = 110, Height = layout.Row + layout.GetRight() }, sumHotel.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 110, Top = layout.Row, Width = 124, Height = layout.Row + layout.GetRight() }, sumCestovni.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 124, Top = layout.Row, Width = 138, Height = layout.Row + layout.GetRight() }, sumMobil.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 138, Top = layout.Row, Width = 152, Height = layout.Row + layout.GetRight() }, sumJine.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 152, Top = layout.Row, Width = 166, Height = layout.Row + layout.GetRight() }, sumInternet.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 166, Top = layout.Row, Width = 180, Height = layout.Row + layout.GetRight() }, sumChytrytelefon.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 180, Top = layout.Row, Width = 194, Height = layout.Row + layout.GetRight() }, sumTarif.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 194, Top = layout.Row, Width = 208, Height = layout.Row + layout.GetRight() }, sumPaus.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 208, Top = layout.Row, Width = 222, Height = layout.Row + layout.GetRight() }, sumAirtime.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 222, Top = layout.Row, Width = 236, Height = layout.Row + layout.GetRight() }, sumKuz.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 236, Top = layout.Row, Width = 250, Height = layout.Row + layout.GetRight() }, sumDovoz.ToString(StringTable.Get(-598192888)), textStyle, Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);

                        // The document is ended before the preview, and it is sent to the printer
                        // only when the printer reports at least one page.
                        printer.EndPage();
                        printer.EndDocument();
                        printer.ShowPreview();
                        if (printer.GetPageCount() > 0) printer.Print();
                    }
                }
            }
            catch (Exception ex)
            {
                // Covers the whole run, so a failing query, date or print step skips the remaining
                // drawing and shows the exception's message instead.
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Chyba);
            }
            return false;
        }

        /// <summary>
        /// Header callback handed to ReportPrinter. Each call counts up the page counter kept in
        /// layout's Bottom, writes it into the header code with a fixed string and a localized
        /// word, then draws the header from layout. PrintReport resets the counter to 0, so the
        /// first call yields 1.
        /// </summary>
        private void PrintPageHeader()
        {
            layout.SetBottom(layout.GetBottom() + 1);
            layout.SetCode(layout.GetBottom().ToString() + StringTable.Get(-598184861) + strings.Localize(StringTable.Get(-598181168)));
            printer.DrawHeader(layout);
        }
    }
}
