/*
 * Builds and prints a multi-column report from database rows. The window's form has a single date
 * field; on save it calls PrintReport. PrintReport takes the ticked ids from the options panel,
 * runs one parameterised query and walks its rows in groups that share a key column. For each
 * group it draws one page: a block of header cells, up to three side-by-side columns of detail
 * lines, then totals, a footer and two signature captions. Layout state lives in the shared
 * PageSettings instance `page`, and OnNewPage is the writer's callback that advances a page
 * counter held in that same object. ReportNode is a separate plain tree node with no logic.
 */
namespace App.Records
{
    /// <summary>
    /// Plain data holder for a tree of nodes. Every member just stores or returns a value, with no
    /// checks.
    /// </summary>
    public sealed class ReportNode
    {
        private string id;
        private string name;
        private string note;
        /// <summary>
        /// Public field, not a property, so callers can assign or read it directly without any
        /// accessor running.
        /// </summary>
        public PreDefinedFunc Handler;
        private string caption;
        /// <summary>
        /// The empty constructor never creates this collection, so Children is null until a caller
        /// assigns one.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ReportNode> children;
        public ReportNode()
        {
        }

        public string Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// The note is reached through a method pair rather than a property, so data binding by
        /// property name will not see it.
        /// </summary>
        public string GetNote()
        {
            return this.note;
        }

        public void SetNote(string value)
        {
            this.note = value;
        }

        public string Caption
        {
            get
            {
                return this.caption;
            }

            set
            {
                this.caption = value;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ReportNode> Children
        {
            get
            {
                return this.children;
            }

            set
            {
                this.children = value;
            }
        }
    }

    public sealed partial class ReportWindow9 : BaseWindow
    {
        private readonly DataHelper helper;
        private readonly LookupService lookup;
        /// <summary>
        /// Taken from a shared value when the window is built; PrintReport runs its query through
        /// this connection.
        /// </summary>
        private readonly Shared.MyConnect connection;
        private readonly string code;
        private readonly string title;
        private readonly string filter;
        private readonly int mode;
        private RecordForm form;
        private readonly Localizer localizer;
        private readonly QueryService queries;
        /// <summary>
        /// Created anew on each PrintReport run whose query succeeds. OnNewPage uses it, so it must
        /// not run before that point.
        /// </summary>
        private PageWriter writer;
        private TextStyle titleStyle;
        private TextStyle normalStyle;
        private TextStyle boldStyle;
        private TextStyle smallStyle;
        /// <summary>
        /// These three strings are filled once in SetupForm and then reused by every print run:
        /// headerValue becomes the query parameter and page title, placeValue goes into the file
        /// name and comment, and footerValue is printed above the signature lines.
        /// </summary>
        private string headerValue;
        private string placeValue;
        private string footerValue;
        /// <summary>
        /// Read from the form's date field at the start of each print and shown through FormatDate
        /// as the page label.
        /// </summary>
        private System.DateTime reportDate;
        /// <summary>
        /// Layout state shared by every drawing step. Going by how the code uses it, GetRight() (5)
        /// is the height of one printed line, GetLeft() (195) is the right-hand x limit, GetTop()
        /// (270) is the bottom y limit, and GetBottom() is the page counter that OnNewPage raises.
        /// </summary>
        private PageSettings page;
        /// <summary>
        /// Opens the window as a child of the application's main window. It shows itself at once,
        /// so callers need not call Show.
        /// </summary>
        public ReportWindow9(string code, string title, string filter, string option, int mode)
        {
            this.helper = new DataHelper();
            this.lookup = new LookupService();
            this.connection = ((Shared.MyConnect)(DataHelper.GetSharedValue(StringTable.akd(-598187671))));
            this.code = string.Empty;
            this.title = string.Empty;
            this.filter = string.Empty;
            this.localizer = new Localizer(((string)(DataHelper.GetSharedValue(StringTable.akd(-598187655)))));
            this.queries = new QueryService();
            // Both constructors build the same settings object. Row starts at 999, and the counter
            // set with SetBottom starts at 0, so the first page that OnNewPage numbers becomes 1.
            PageSettings settings = new PageSettings() { Row = 999 };
            settings.SetRight(5);
            settings.SetLeft(195);
            settings.SetTop(270);
            settings.SetBottom(0);
            this.page = settings;
            // InitializeComponent comes before SetupForm because SetupForm reads controls such as
            // OptionsPanel, queryLabel and QueryBox, which only exist after it runs.
            this.InitializeComponent();
            this.Owner = System.Windows.Application.Current.MainWindow;
            // code and title were set to empty just above; they are overwritten here with the
            // arguments.
            this.code = code;
            this.title = title;
            this.mode = mode;
            this.SetupForm();
            this.Show();
        }

        /// <summary>
        /// Variant used by OpenFromArgs. Unlike the other constructor it sets Owner to the passed
        /// window before InitializeComponent, and it leaves code and title empty.
        /// </summary>
        public ReportWindow9(System.Windows.Window owner)
        {
            this.helper = new DataHelper();
            this.lookup = new LookupService();
            this.connection = ((Shared.MyConnect)(DataHelper.GetSharedValue(StringTable.akd(-598187671))));
            this.code = string.Empty;
            this.title = string.Empty;
            this.filter = string.Empty;
            this.localizer = new Localizer(((string)(DataHelper.GetSharedValue(StringTable.akd(-598187655)))));
            this.queries = new QueryService();
            PageSettings settings = new PageSettings() { Row = 999 };
            settings.SetRight(5);
            settings.SetLeft(195);
            settings.SetTop(270);
            settings.SetBottom(0);
            this.page = settings;
            // The owner here is whatever the caller passes, not the application's main window.
            this.Owner = owner;
            this.InitializeComponent();
            this.SetupForm();
            this.Show();
        }

        /// <summary>
        /// The constructor shows the window itself, so the new instance needs no variable. The
        /// method always returns an empty string.
        /// </summary>
        public static string OpenFromArgs(RecordContext context)
        {
            new ReportWindow9(context.ActiveWindow);
            return string.Empty;
        }

        /// <summary>
        /// Loads the three stored strings and wires the form to this window: RefreshOptions is its
        /// refresh handler and PrintReport its save handler.
        /// </summary>
        private void SetupForm()
        {
            // SaveEntry is called with a key and three nulls, and its returned string is kept for
            // later print runs.
            this.headerValue = this.queries.SaveEntry(StringTable.akd(-598187662), null, null, null);
            this.placeValue = this.queries.SaveEntry(StringTable.akd(-598180885), null, null, null);
            this.footerValue = this.queries.SaveEntry(StringTable.akd(-598188806), null, null, null);
            // The form is handed this window, the Report edit mode and the options panel's close
            // button alongside the two handlers.
            this.form = new RecordForm { btn = string.Empty, btw = this, bua = new RefreshHandler(this.RefreshOptions), buf = EditMode.Report, btz = new SaveHandler(this.PrintReport), bub = null, buc = this.OptionsPanel.closeButton };
            // Adds the single date field, defaulting to the current date and checked by the form's
            // ValidateDate. Pressing F1 in it runs PickDateForCurrent. PrintReport later reads
            // this value through GetDate with the same key.
            this.form.bud.Add(this.form.CreateField(StringTable.akd(-598188918), System.DateTime.Now, this.localizer.Localize(StringTable.akd(-598181696)), StringTable.akd(-598181677), 10, 0, StringTable.akd(-598181653), new ActionHandler(this.form.ValidateDate), this.queryLabel, this.QueryBox, new System.Collections.Generic.List<KeyBinding>() { new KeyBinding() { key = System.Windows.Input.Key.F1, handler = new KeyHandler(this.form.PickDateForCurrent) } }, null));
            this.form.Initialize();
        }

        /// <summary>
        /// Selects one fixed category in the options panel and always reports success.
        /// </summary>
        private bool RefreshOptions()
        {
            this.OptionsPanel.SelectCategory(StringTable.akd(-598180484));
            return true;
        }

        /// <summary>
        /// Adds one column heading to the page's GetItems list in the normal style. The end
        /// position passed in is stored in Top.
        /// </summary>
        private void AddColumn(double left, double end, string caption, System.Windows.TextAlignment alignment)
        {
            LabelInfo2 column = new LabelInfo2 { Left = left };
            column.Top = end;
            column.Desc = caption;
            column.Alignment = alignment;
            column.owner = this.normalStyle;
            this.page.GetItems().Add(column);
        }

        /// <summary>
        /// Adds one text cell to the page's GetEntries list. The cell takes the page's current
        /// priority at the moment of the call, so PrintReport's SetPriority increments place each
        /// label, colon and value triple in its own group.
        /// </summary>
        private void AddCell(string text, System.Windows.TextAlignment alignment, double left, double end, TextStyle style)
        {
            DataCell cell = new DataCell { Desc = text };
            cell.bzk(alignment);
            cell.Left = left;
            cell.bzk(end);
            cell.bzj = style;
            // Priority is read here, not passed in, so calls between two SetPriority changes all
            // share one value.
            cell.bzk(this.page.GetPriority());
            this.page.GetEntries().Add(cell);
        }

        /// <summary>
        /// Callers pass end coordinates as width and height, for example 16 + column*65 and Row +
        /// GetRight(), and they are stored unchanged.
        /// </summary>
        private CellRect CreateRect(double left, int top, double width, double height)
        {
            CellRect rect = new CellRect { Left = left, Top = top };
            rect.Width = width;
            rect.Height = height;
            return rect;
        }

        /// <summary>
        /// Always returns false, whether printing succeeds, nothing is ticked, or an exception is
        /// caught and shown in a dialog.
        /// </summary>
        private bool PrintReport()
        {
            try
            {
                Shared.MyQuery query;
                int column;
                string fontName;
                bool? showDetails;
                // Builds an id list from the ticked items. An empty result skips the whole report
                // silently.
                string ids = this.queries.JoinCheckedIds(this.OptionsPanel.GetItems());
                if (ids != string.Empty)
                {
                    int count;
                    double firstAmount;
                    double secondAmount;
                    double firstTotal;
                    double secondTotal;
                    // The output file sits next to the running executable, and its name is built
                    // from placeValue after ConvertSymbols.
                    string filePath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.akd(-598188902), this.helper.ConvertSymbols(this.placeValue)));
                    // The date is read once per run, so every page of this run carries the same
                    // date label.
                    this.reportDate = this.form.GetDate(StringTable.akd(-598188918));
                    fontName = this.queries.SaveEntry(StringTable.akd(-598189237), null, null, null);
                    // Row and the page counter are reset on every run. Without this, a second
                    // print from the same window would carry on numbering from the first.
                    this.page.Row = 999;
                    this.page.SetBottom(0);
                    Shared.MyConnect database = this.connection;
                    // The ticked ids go straight into the SQL text; headerValue goes in as a named
                    // parameter.
                    string sql = string.Format(StringTable.akd(-598189224), ids);
                    System.Collections.Generic.List<QueryParameter> parameters = new System.Collections.Generic.List<QueryParameter>();
                    QueryParameter parameter = new QueryParameter();
                    parameter.Name = StringTable.akd(-598195187);
                    parameter.Value = this.headerValue;
                    parameters.Add(parameter);
                    // Passing true to AddQuery appears to leave the query on its first row: the
                    // loops below test Status and call Skip to move forward.
                    query = database.AddQuery(sql, parameters, true);
                    // When the query fails, no writer is created and nothing is drawn, but the
                    // query is still freed below.
                    if (query.Status)
                    {
                        // One comparison on the sourceBox selection picks both the Alignment
                        // passed to the writer and the suffix added to the last string argument.
                        // OnNewPage is registered here as the writer's callback.
                        this.writer = new PageWriter(this, this.localizer.Localize(StringTable.akd(-598189177)), PageFormat.Default, PageOrientation2.Portrait, new System.Action(this.OnNewPage), PaperSize.A4, ((string)(this.OptionsPanel.sourceBox.SelectedValue) == StringTable.akd(-598183685)) ? Alignment.Landscape : Alignment.Portrait, this.page.GetLeft(), filePath, StringTable.akd(-598189168) + this.headerValue + (((string)(this.OptionsPanel.sourceBox.SelectedValue) == StringTable.akd(-598183685)) ? StringTable.akd(-598183804) : StringTable.akd(-598180932)));
                        // Four styles share one font name read from a stored entry. They differ in
                        // the sizes passed to the writer (14, 9, 9 and 7) and in the bold flag;
                        // only title and bold are bold.
                        this.titleStyle = new TextStyle { Name = fontName, ccr = new System.Windows.Media.FontFamily(fontName) };
                        this.titleStyle.SetBold(true);
                        this.titleStyle.SetItalic(false);
                        this.titleStyle.SetUnderline(false);
                        this.titleStyle.Size = this.writer.sj(14);
                        this.titleStyle.ccs = this.writer.sj(fontName, false, true, false);
                        this.normalStyle = new TextStyle { Name = fontName, ccr = new System.Windows.Media.FontFamily(fontName) };
                        this.normalStyle.SetBold(false);
                        this.normalStyle.SetItalic(false);
                        this.normalStyle.SetUnderline(false);
                        this.normalStyle.Size = this.writer.sj(9);
                        this.normalStyle.ccs = this.writer.sj(fontName, false, false, false);
                        this.boldStyle = new TextStyle { Name = fontName, ccr = new System.Windows.Media.FontFamily(fontName) };
                        this.boldStyle.SetBold(true);
                        this.boldStyle.SetItalic(false);
                        this.boldStyle.SetUnderline(false);
                        this.boldStyle.Size = this.writer.sj(9);
                        this.boldStyle.ccs = this.writer.sj(fontName, false, true, false);
                        this.smallStyle = new TextStyle { Name = fontName, ccr = new System.Windows.Media.FontFamily(fontName) };
                        this.smallStyle.SetBold(false);
                        this.smallStyle.SetItalic(false);
                        this.smallStyle.SetUnderline(false);
                        this.smallStyle.Size = this.writer.sj(7);
                        this.smallStyle.ccs = this.writer.sj(fontName, false, false, false);
                        // Page-wide texts are set here: the localized name, headerValue as title,
                        // a comment made from a localized label and placeValue, and the report
                        // date.
                        this.page.Row = 999;
                        this.page.SetName(this.localizer.Localize(StringTable.akd(-598189177)));
                        this.page.SetTitle(this.headerValue);
                        this.page.SetComment(this.localizer.Localize(StringTable.akd(-598189146)) + StringTable.akd(-598181267) + this.placeValue);
                        this.page.SetLabel(this.helper.FormatDate(this.reportDate));
                        this.page.SetCode(string.Empty);
                        this.page.primary = this.titleStyle;
                        this.page.secondary = this.boldStyle;
                        this.page.tertiary = this.smallStyle;
                        // A fresh heading list is set before any AddColumn call, so headings from
                        // an earlier run do not pile up.
                        this.page.SetEntries(new System.Collections.Generic.List<LabelInfo2>());
                        // Headings repeat in three blocks 65 units apart (1, 66, 131). These match
                        // the x offsets the detail loop uses for columns 0, 1 and 2.
                        this.AddColumn(1.0, 16.0, this.localizer.Localize(StringTable.akd(-598189493)), System.Windows.TextAlignment.Left);
                        // IsChecked is a nullable bool; GetValueOrDefault treats the unset state
                        // as unchecked, so the detail heading is left out.
                        showDetails = this.ShowDetails.IsChecked;
                        if (showDetails.GetValueOrDefault())
                        {
                            this.AddColumn(17.0, 34.0, this.localizer.Localize(StringTable.akd(-598189478)), System.Windows.TextAlignment.Left);
                        }

                        this.AddColumn(35.0, 50.0, this.localizer.Localize(StringTable.akd(-598189461)), System.Windows.TextAlignment.Right);
                        this.AddColumn(50.0, 64.0, this.localizer.Localize(StringTable.akd(-598189448)), System.Windows.TextAlignment.Right);
                        this.AddColumn(66.0, 81.0, this.localizer.Localize(StringTable.akd(-598189493)), System.Windows.TextAlignment.Left);
                        showDetails = this.ShowDetails.IsChecked;
                        if (showDetails.GetValueOrDefault())
                        {
                            this.AddColumn(82.0, 99.0, this.localizer.Localize(StringTable.akd(-598189478)), System.Windows.TextAlignment.Left);
                        }

                        this.AddColumn(100.0, 115.0, this.localizer.Localize(StringTable.akd(-598189461)), System.Windows.TextAlignment.Right);
                        this.AddColumn(115.0, 129.0, this.localizer.Localize(StringTable.akd(-598189448)), System.Windows.TextAlignment.Right);
                        this.AddColumn(131.0, 146.0, this.localizer.Localize(StringTable.akd(-598189493)), System.Windows.TextAlignment.Left);
                        showDetails = this.ShowDetails.IsChecked;
                        if (showDetails.GetValueOrDefault())
                        {
                            this.AddColumn(147.0, 164.0, this.localizer.Localize(StringTable.akd(-598189478)), System.Windows.TextAlignment.Left);
                        }

                        this.AddColumn(165.0, 180.0, this.localizer.Localize(StringTable.akd(-598189461)), System.Windows.TextAlignment.Right);
                        this.AddColumn(180.0, 194.0, this.localizer.Localize(StringTable.akd(-598189448)), System.Windows.TextAlignment.Right);
                        // A fresh cell list is set before the group loop; AddCell writes into it.
                        this.page.SetEntries(new System.Collections.Generic.List<DataCell>());
                        // Each pass of this loop uses up one group of rows with the same key and
                        // produces one page. The loop ends when the query has no rows left.
                        while (query.Status)
                        {
                            column = 0;
                            firstAmount = 0;
                            secondAmount = 0;
                            firstTotal = 0;
                            secondTotal = 0;
                            count = 0;
                            // Per-page state is reset: cells are cleared, priority goes back to 0,
                            // and counters and totals go back to zero, so nothing carries over
                            // from the previous group.
                            this.page.GetEntries().Clear();
                            this.page.SetPriority(0);
                            // Seven header rows follow, each a localized label, a separator string
                            // and a bold value from the current row (the first row of the group).
                            // The priority is raised after each row.
                            this.AddCell(this.localizer.Localize(StringTable.akd(-598189559)), System.Windows.TextAlignment.Left, 1.0, 39.0, this.normalStyle);
                            this.AddCell(StringTable.akd(-598192519), System.Windows.TextAlignment.Center, 39.0, 42.0, this.normalStyle);
                            this.AddCell(query.FieldGet(StringTable.akd(-598180562)), System.Windows.TextAlignment.Left, 42.0, 110.0, this.boldStyle);
                            this.page.SetPriority(this.page.GetPriority() + 1);
                            this.AddCell(this.localizer.Localize(StringTable.akd(-598189561)), System.Windows.TextAlignment.Left, 1.0, 39.0, this.normalStyle);
                            this.AddCell(StringTable.akd(-598192519), System.Windows.TextAlignment.Center, 39.0, 42.0, this.normalStyle);
                            this.AddCell(query.FieldGet(StringTable.akd(-598192388)), System.Windows.TextAlignment.Left, 42.0, 110.0, this.boldStyle);
                            this.page.SetPriority(this.page.GetPriority() + 1);
                            this.AddCell(this.localizer.Localize(StringTable.akd(-598189546)), System.Windows.TextAlignment.Left, 1.0, 39.0, this.normalStyle);
                            this.AddCell(StringTable.akd(-598192519), System.Windows.TextAlignment.Center, 39.0, 42.0, this.normalStyle);
                            this.AddCell(query.FieldGet(StringTable.akd(-598192598)), System.Windows.TextAlignment.Left, 42.0, 110.0, this.boldStyle);
                            this.page.SetPriority(this.page.GetPriority() + 1);
                            this.AddCell(this.localizer.Localize(StringTable.akd(-598189509)), System.Windows.TextAlignment.Left, 1.0, 39.0, this.normalStyle);
                            this.AddCell(StringTable.akd(-598192519), System.Windows.TextAlignment.Center, 39.0, 42.0, this.normalStyle);
                            this.AddCell(query.FieldGetDate(StringTable.akd(-598192612)).ToShortDateString(), System.Windows.TextAlignment.Left, 42.0, 110.0, this.boldStyle);
                            this.page.SetPriority(this.page.GetPriority() + 1);
                            this.AddCell(this.localizer.Localize(StringTable.akd(-598189363)), System.Windows.TextAlignment.Left, 1.0, 39.0, this.normalStyle);
                            this.AddCell(StringTable.akd(-598192519), System.Windows.TextAlignment.Center, 39.0, 42.0, this.normalStyle);
                            this.AddCell(query.FieldGet(StringTable.akd(-598192484)) + StringTable.akd(-598193052) + query.FieldGet(StringTable.akd(-598192470)) + StringTable.akd(-598184856) + query.FieldGet(StringTable.akd(-598192456)), System.Windows.TextAlignment.Left, 42.0, 110.0, this.boldStyle);
                            this.page.SetPriority(this.page.GetPriority() + 1);
                            this.AddCell(this.localizer.Localize(StringTable.akd(-598189345)), System.Windows.TextAlignment.Left, 1.0, 39.0, this.normalStyle);
                            this.AddCell(StringTable.akd(-598192519), System.Windows.TextAlignment.Center, 39.0, 42.0, this.normalStyle);
                            this.AddCell(query.FieldGet(StringTable.akd(-598192643)), System.Windows.TextAlignment.Left, 42.0, 110.0, this.boldStyle);
                            this.page.SetPriority(this.page.GetPriority() + 1);
                            this.AddCell(this.localizer.Localize(StringTable.akd(-598189331)), System.Windows.TextAlignment.Left, 1.0, 39.0, this.normalStyle);
                            this.AddCell(StringTable.akd(-598192519), System.Windows.TextAlignment.Center, 39.0, 42.0, this.normalStyle);
                            this.AddCell(query.FieldGet(StringTable.akd(-598193081)), System.Windows.TextAlignment.Left, 42.0, 110.0, this.boldStyle);
                            this.page.SetPriority(this.page.GetPriority() + 1);
                            // The page is begun only after its header cells are in place.
                            this.writer.BeginPage();
                            // Vertical lines at x 65 and 130 separate the three detail columns.
                            // They run from the current Row down to GetTop() - 30, which is 240.
                            this.writer.DrawLine(65, this.page.Row, 65, this.page.GetTop() - 30, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                            this.writer.DrawLine(130, this.page.Row, 130, this.page.GetTop() - 30, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                            string groupKey;
                            // Each detail column begins at this row, so a new column lines up with
                            // the first.
                            int startRow = this.page.Row;
                            groupKey = query.FieldGet(StringTable.akd(-598195073));
                            // The group ends when the key changes or the query runs out. The first
                            // row is always taken, because groupKey was just read from it.
                            while (query.Status && groupKey == query.FieldGet(StringTable.akd(-598195073)))
                            {
                                if ((this.page.GetTop() - 35) < this.page.Row)
                                {
                                    column++;
                                    this.page.Row = startRow;
                                }

                                count++;
                                // x positions shift by column * 65. For column 1 the date spans 66
                                // to 81 and the amounts span 100 to 115 and 115 to 129, matching
                                // the second heading block.
                                this.writer.sj(this.CreateRect(1 + (column * 65), this.page.Row, 16 + (column * 65), this.page.Row + this.page.GetRight()), this.helper.FormatDate(query.FieldGetDate(StringTable.akd(-598195187))), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                                showDetails = this.ShowDetails.IsChecked;
                                if (showDetails.GetValueOrDefault())
                                {
                                    this.writer.sj(this.CreateRect(17 + (column * 65), this.page.Row, 34 + (column * 65), this.page.Row + this.page.GetRight()), query.FieldGet(StringTable.akd(-598189315)) + StringTable.akd(-598180956) + query.FieldGet(StringTable.akd(-598189429)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                                }

                                // Both amounts are added to the group totals before they are
                                // drawn, so the totals cover every line of the group.
                                firstAmount = query.FieldGetDouble(StringTable.akd(-598189415));
                                secondAmount = query.FieldGetDouble(StringTable.akd(-598189417));
                                firstTotal += firstAmount;
                                secondTotal += secondAmount;
                                this.writer.sj(this.CreateRect(35 + (column * 65), this.page.Row, 50 + (column * 65), this.page.Row + this.page.GetRight()), firstAmount.ToString(StringTable.akd(-598192888)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                this.writer.sj(this.CreateRect(50 + (column * 65), this.page.Row, 64 + (column * 65), this.page.Row + this.page.GetRight()), secondAmount.ToString(StringTable.akd(-598192888)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                                // Move down one line height (5).
                                this.page.Row += this.page.GetRight();
                                // Skip moves to the next row. The loop condition then reads the
                                // key from that row to tell whether the group has ended.
                                query.Skip();
                            }

                            // The totals block always starts at a fixed row, 240, however many
                            // lines the group used.
                            this.page.Row = this.page.GetTop() - 30;
                            this.writer.DrawLine(0, this.page.Row, this.page.GetLeft(), this.page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                            // The line count goes at the left. The two totals are drawn under the
                            // amount columns of the last column used; if the group wrapped once,
                            // that is x 100 to 129.
                            this.writer.sj(this.CreateRect(1, this.page.Row, 20, this.page.Row + this.page.GetRight()), count.ToString(StringTable.akd(-598192888)) + StringTable.akd(-598193052) + this.localizer.Localize(StringTable.akd(-598189403)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                            this.writer.sj(this.CreateRect(35 + (column * 65), this.page.Row, 50 + (column * 65), this.page.Row + this.page.GetRight()), firstTotal.ToString(StringTable.akd(-598192888)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                            this.writer.sj(this.CreateRect(50 + (column * 65), this.page.Row, 64 + (column * 65), this.page.Row + this.page.GetRight()), secondTotal.ToString(StringTable.akd(-598192888)), this.boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                            // Two line heights (10) of space, a rule, another 10, then the footer
                            // text, which joins footerValue with the text currently in QueryBox.
                            this.page.Row += this.page.GetRight() * 2;
                            this.writer.DrawLine(0, this.page.Row, this.page.GetLeft(), this.page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                            this.page.Row += this.page.GetRight() * 2;
                            // QueryBox is read at print time, so whatever is typed in it then
                            // appears on every page.
                            this.writer.sj(this.CreateRect(1, this.page.Row, this.page.GetLeft(), this.page.Row + this.page.GetRight()), this.footerValue + StringTable.akd(-598184856) + this.QueryBox.Text, this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                            this.page.Row += this.page.GetRight() * 4;
                            // Two short rules, from 0 to 35 and from 150 to 195, with a centred
                            // localized caption under each, placed 20 below the footer.
                            this.writer.DrawLine(0, this.page.Row, 35, this.page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                            this.writer.DrawLine(150, this.page.Row, this.page.GetLeft(), this.page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                            this.writer.sj(this.CreateRect(1, this.page.Row, 35, this.page.Row + this.page.GetRight()), this.localizer.Localize(StringTable.akd(-598189377)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Center);
                            this.writer.sj(this.CreateRect(150, this.page.Row, this.page.GetLeft(), this.page.Row + this.page.GetRight()), this.localizer.Localize(StringTable.akd(-598189755)), this.normalStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Center);
                            // A small right-aligned localized line is drawn just below the
                            // GetTop() limit, at 271.
                            this.writer.sj(this.CreateRect(0, this.page.GetTop() + 1, this.page.GetLeft() - 1, this.page.GetTop() + 1 + this.page.GetRight()), this.localizer.Localize(StringTable.akd(-598195034)), this.smallStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                            this.writer.EndPage();
                        }

                        // The document is written and closed after every group has been drawn. It
                        // is only shown if at least one page was produced.
                        this.writer.WriteDocument();
                        this.writer.CloseDocument();
                        if (this.writer.GetPageCount() > 0)
                        {
                            this.writer.ShowDocument();
                        }
                    }

                    // Reached whether or not the first Status check passed. An exception thrown
                    // earlier goes straight to the catch instead.
                    query.FreeQuery();
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, from the query or from drawing, is shown as an error dialog with
                // its message and stops the rest of the run.
                MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.akd(-598180830)), ex.Message, MessageKind.Error);
            }

            return false;
        }

        /// <summary>
        /// Called by the writer through the Action passed in PrintReport. It raises the page
        /// counter and builds the code text from it, so the first page gets 1 after the reset to 0.
        /// </summary>
        private void OnNewPage()
        {
            this.page.SetBottom(this.page.GetBottom() + 1);
            this.page.SetCode(this.page.GetBottom().ToString() + StringTable.akd(-598184861) + this.localizer.Localize(StringTable.akd(-598181168)));
            // The updated page settings are handed back to the writer after the counter text
            // changes.
            this.writer.sj(this.page);
        }
    }
}
