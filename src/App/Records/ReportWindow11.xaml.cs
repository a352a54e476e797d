/*
 * Shows a window where the user picks one stored record, edits some of its fields and prints a
 * two-page report about it. Construction calls LoadForm, which loads the record list and picks the
 * first entry. If that record can be queried, LoadForm registers eight input fields with a
 * FormController whose load handler is FillLists and whose save handler is PrintReport. Choosing a
 * record refills the edit boxes from its row, while the type combo and the yes/no radios write
 * their state back at once. PrintReport writes the edits through SaveSettings, re-reads the record
 * and draws both pages, pulling totals, balances and dates from single-value query helpers.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Records
{
    public sealed partial class ReportWindow11 : BaseWindow
    {
        /// <summary>
        /// One CommonHelpers instance handles all formatting, integer parsing, list-index lookup
        /// and date checks in this window. The connection and the language string are read through
        /// its static GetSharedValue instead.
        /// </summary>
        readonly CommonHelpers helpers = new CommonHelpers();
        /// <summary>
        /// Read from the shared value store when the window object is constructed, so the
        /// connection must be registered there before any ReportWindow11 is created. The cast
        /// throws InvalidCastException if the stored object has another type. It serves the helper
        /// queries, the radio-button write and the SaveSettings transaction.
        /// </summary>
        readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
        /// <summary>
        /// Built from a string read from the shared value store at construction. Every caption,
        /// heading and message below passes through strings.Localize before it is shown or printed.
        /// </summary>
        readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        /// <summary>
        /// Created only in LoadForm, and only when the first record's query reports a status.
        /// Otherwise it stays null and both buttons are disabled, so LookupName, LookupCode,
        /// SaveSettings and PrintReport rely on that branch having run.
        /// </summary>
        FormController form;
        readonly DataLookup lookup = new DataLookup();
        readonly ReportBuilder reports = new ReportBuilder();
        /// <summary>
        /// Item key of the record to preselect: the first loaded record's Item, or an empty string
        /// when the list is empty. FillLists turns it into SelectionBox's index.
        /// </summary>
        string selectedCode;
        /// <summary>
        /// Options from reports.GetUnitOptions, bound to TypeComboBox in FillLists. The selected
        /// value later decides page orientation and the output name suffix in PrintReport.
        /// </summary>
        List<LookupItem> typeOptions;
        /// <summary>
        /// Replaced on every PrintReport call. The four styles below must be built after it,
        /// because their sizes and fonts come from its ScaleSize and LoadFont methods.
        /// </summary>
        ReportPrinter printer;
        /// <summary>
        /// Rebuilt on each print in the font named by a stored entry: title at scaled size 14 bold,
        /// text at 9 regular, bold at 9 bold and small at 7 regular.
        /// </summary>
        TextStyle titleStyle;
        TextStyle smallStyle;
        TextStyle textStyle;
        TextStyle boldStyle;
        /// <summary>
        /// Layout cursor shared by the whole print. Row is the current vertical position. GetLeft()
        /// (195, set in the constructors) is used as the full line width and right edge, and
        /// GetRight() (5) as the height of one printed row. Row starts at 999, and PrintReport
        /// parks it at 999 again before setting it to 0 to begin drawing.
        /// </summary>
        GridRow page = new GridRow() { Row = 999 };
        /// <summary>
        /// Holds the string returned by reports.SaveEntry for a fixed key at load time. LoadForm
        /// repeats the same call when it builds the record filter.
        /// </summary>
        string defaultCode;
        /// <summary>
        /// Records shown in SelectionBox, loaded once in LoadForm. Element 0 becomes the default
        /// selection.
        /// </summary>
        List<LookupItem> records;
        /// <summary>
        /// Sets up the layout cursor, makes the application's main window the owner, builds the
        /// XAML controls, loads the form and shows the window without blocking. InitializeComponent
        /// must run before LoadForm, because LoadForm and the handlers it registers refer to named
        /// controls such as StartDateBox, which are null until the XAML is loaded.
        /// </summary>
        public ReportWindow11(string key, string name, string from, string to, int mode)
        {
            // Row step of 5 and right edge of 195. Every row advance in PrintReport adds
            // GetRight() and every full-width cell ends at GetLeft(), so changing these values
            // shifts the whole report layout.
            page.SetRight(5);
            page.SetLeft(195);
            page.SetTop(270);
            page.SetBottom(0);
            // Owner is set before Show. WPF then keeps this window above its owner, and minimizes
            // and closes it together with the owner.
            this.Owner = Application.Current.MainWindow;
            InitializeComponent();

            LoadForm();
            // Show returns immediately, so the constructor finishes with the window open and
            // modeless, and the caller regains control while it stays on screen.
            this.Show();
        }

        /// <summary>
        /// Same setup as the other constructor, except that the caller supplies the owner instead
        /// of the application's main window.
        /// </summary>
        public ReportWindow11(Window owner)
        {
            page.SetRight(5);
            page.SetLeft(195);
            page.SetTop(270);
            page.SetBottom(0);
            this.Owner = owner;
            InitializeComponent();

            LoadForm();
            this.Show();
        }
        /// <summary>
        /// Opens the window owned by the view's ActiveWindow. The constructor has already shown it,
        /// and WPF keeps shown windows in Application.Windows, so the window stays open after this
        /// method returns. The method returns an empty string in every case.
        /// </summary>
        public static string ShowForRequest(QueryView view)
        {
            ReportWindow11 window = new ReportWindow11(view.ActiveWindow);
            return string.Empty;
        }

        /// <summary>
        /// Loads the record list and takes the first record as the default. Only if that record can
        /// be queried does it build the FormController and its eight fields. The probe query is
        /// freed on both branches.
        /// </summary>
        private void LoadForm()
        {
            // SaveEntry called with three nulls returns a string that is kept as defaultCode. The
            // identical call appears again below as the filter value.
            defaultCode = reports.SaveEntry(StringTable.Get(-598187662), null, null, null);
            // Loads the selectable records through one named filter parameter whose value comes
            // from the same SaveEntry call. The second name in the column array is the column
            // PrintReport later prints at the top of the record section.
            records = reports.LoadFilteredItems(StringTable.Get(-598204883), StringTable.Get(-598180562), StringTable.Get(-598204868), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192930), Value = reports.SaveEntry(StringTable.Get(-598187662), null, null, null) } }, new string[] { StringTable.Get(-598192960), StringTable.Get(-598180562) }, false);
            // An empty list leaves selectedCode empty, so the CreateByCodeQuery below runs with an
            // empty code. If that query reports no status, the fields are never built and both
            // buttons are disabled.
            if (records.Count > 0)
                selectedCode = records[0].Item;
            else
                selectedCode = string.Empty;
            MyQuery query = reports.CreateByCodeQuery(selectedCode, null);
            // Status decides whether the window is usable at all. True builds the controller and
            // its fields; false disables both buttons and leaves form null.
            if (query.Status)
            {
                // TableName is the same table that SaveSettings updates. PrintReport is registered
                // as the save handler, SecondaryButton as the save button and FillLists as the
                // load handler, so the combo boxes are only filled if the controller calls OnLoad.
                form = new FormController()
                {
                    TableName = StringTable.Get(-598204694),
                    Host = this,
                    OnLoad = new LoadHandler(FillLists),
                    Mode = EditMode.Report,
                    OnSave = new SaveHandler(PrintReport),
                    PreviewControl = Preview,
                    SaveButton = SecondaryButton
                };
                // Start date field, 10 characters wide, where F1 opens the controller's calendar.
                // Its validator is FillDefaults rather than the generic ValidateField, so
                // validating it hands the selected record plus the start, amount, rate and end
                // boxes to reports.TryFillDefaultDates. SaveSettings reads this field's key with
                // form.GetDate.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204697), string.Empty, strings.Localize(StringTable.Get(-598204687)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(FillDefaults), StartDateLabel, StartDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(form.ShowCalendar) } }, null));
                // End date field with the same width, format and F1 calendar as the start date,
                // but checked by the generic ValidateField. SaveSettings reads it with
                // form.GetDate.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204799), string.Empty, strings.Localize(StringTable.Get(-598204783)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(form.ValidateField), EndDateLabel, EndDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(form.ShowCalendar) } }, null));
                // Amount field, 11 wide, sharing its type and format entries with the count field.
                // SaveSettings reads it with form.GetDouble.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204763), string.Empty, strings.Localize(StringTable.Get(-598204745)), StringTable.Get(-598201720), 11, 0, StringTable.Get(-598205091), new ValidationHandler(form.ValidateField), AmountLabel, AmountBox, null, null));
                // Rate field, 5 wide, of the same type as amount but with a different format
                // entry. SaveSettings reads it with form.GetDouble.
                form.Fields.Add(form.CreateField(StringTable.Get(-598205088), string.Empty, strings.Localize(StringTable.Get(-598205058)), StringTable.Get(-598201720), 5, 0, StringTable.Get(-598205184), new ValidationHandler(form.ValidateField), RateLabel, RateBox, null, null));
                // Code field, 4 wide. Its validator LookupCode passes the same width of 4 to
                // ExecuteLookupValue. F1 or CodeLookupButton opens ShowCodeDialog, which fills
                // CodeBox and ReferenceBox.
                form.Fields.Add(form.CreateField(StringTable.Get(-598205167), string.Empty, strings.Localize(StringTable.Get(-598205137)), StringTable.Get(-598187740), 4, 0, StringTable.Get(-598203863), new ValidationHandler(LookupCode), CodeLabel, CodeBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(ShowCodeDialog), trigger = CodeLookupButton } }, null));
                // Name field, 2 wide, paired with LookupName, which also uses width 2. F1 or
                // NameLookupButton opens ShowNameDialog, which fills NameBox and ResultBox.
                form.Fields.Add(form.CreateField(StringTable.Get(-598205135), string.Empty, strings.Localize(StringTable.Get(-598204977)), StringTable.Get(-598187740), 2, 0, StringTable.Get(-598187716), new ValidationHandler(LookupName), NameLabel, NameBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(ShowNameDialog), trigger = NameLookupButton } }, null));
                // Count field, 11 wide like amount and with the same format entry.
                // SelectionBox_SelectionChanged fills CountBox from the record's count column.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204975), string.Empty, strings.Localize(StringTable.Get(-598204948)), StringTable.Get(-598201720), 11, 0, StringTable.Get(-598205091), new ValidationHandler(form.ValidateField), CountLabel, CountBox, null, null));
                // Print date field, the only field with a non-empty default: DateTime.Now at the
                // moment LoadForm runs.
                form.Fields.Add(form.CreateField(StringTable.Get(-598204929), DateTime.Now, strings.Localize(StringTable.Get(-598205048)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), new ValidationHandler(form.ValidateField), PrintDateLabel, PrintDateBox, new List<ShortcutBinding2> { new ShortcutBinding2 { key = System.Windows.Input.Key.F1, handler = new KeyHandler(form.ShowCalendar) } }, null));
                // Called after all eight fields are added, so the controller sees the complete set
                // in form.Fields.
                form.Initialize();
            }
            else
            {
                // Without a queryable first record the window stays open, but both actions are
                // disabled and form remains null.
                PrimaryButton.IsEnabled = false;
                SecondaryButton.IsEnabled = false;
            }
            // The query is needed here only for its Status, so it is freed whichever branch ran.
            query.FreeQuery();
        }

        /// <summary>
        /// Validator for the start date field. It passes the selected record's code and four boxes
        /// to TryFillDefaultDates and returns that result as the field's validation outcome.
        /// SelectedValue is cast straight to string, so a non-string value would throw
        /// InvalidCastException.
        /// </summary>
        private bool FillDefaults()
        {
            return reports.TryFillDefaultDates((string)SelectionBox.SelectedValue, StartDateBox, AmountBox, RateBox, EndDateBox);
        }

        /// <summary>
        /// Opens a modal lookup whose two result columns are written into NameBox and ResultBox. It
        /// returns true in every case, including when the dialog closes without a choice.
        /// </summary>
        private bool ShowNameDialog()
        {
            // The first field name is the parameter name LookupName sends. The second is the
            // column LookupName copies into ResultBox, so the dialog and typed validation fill the
            // same pair of boxes.
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598205031), new List<DialogField> {
                new DialogField { FieldName = StringTable.Get(-598205037), Target = NameBox },
                new DialogField { FieldName = StringTable.Get(-598205374), Target = ResultBox }
                },
                DialogMode.Lookup);
            // Owner keeps the dialog above this window, and ShowDialog blocks until the dialog is
            // closed.
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Code counterpart of ShowNameDialog. It fills CodeBox and ReferenceBox using the
        /// parameter and result column names that LookupCode uses, and it also returns true in
        /// every case.
        /// </summary>
        private bool ShowCodeDialog()
        {
            LookupDialog dialog = new LookupDialog(StringTable.Get(-598205023), new List<DialogField> {
                new DialogField { FieldName = StringTable.Get(-598204997), Target = CodeBox },
                new DialogField { FieldName = StringTable.Get(-598205331), Target = ReferenceBox }
                },
                DialogMode.Lookup);
            // As in ShowNameDialog, the window must be the owner before ShowDialog blocks.
            dialog.Owner = this;
            dialog.ShowDialog();
            return true;
        }

        /// <summary>
        /// Validator for the name field. It runs a lookup on the field's current text and copies
        /// the looked-up column into ResultBox, then returns the found flag as the field's
        /// validation result.
        /// </summary>
        private bool LookupName()
        {
            string value;
            // The single query parameter is sent with an empty value. The text the user typed
            // travels separately as the third argument.
            List<QueryParameter> parameters = new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598205037), Value = string.Empty } };
            // Width 2 matches the width given to this field in CreateField, and the result column
            // is the one ShowNameDialog maps to ResultBox.
            bool found = lookup.ExecuteLookupValue(form, StringTable.Get(-598205135), form.GetFieldValue(StringTable.Get(-598205135)), 2, ValidationMode.Default, StringTable.Get(-598205367), parameters, StringTable.Get(-598205374), out value);
            // ResultBox is overwritten even when nothing was found, with whatever the out value
            // holds in that case.
            ResultBox.Text = value;
            return found;
        }

        /// <summary>
        /// Validator for the code field. It follows the same steps as LookupName, but with width 4,
        /// a different lookup query and ReferenceBox as the target.
        /// </summary>
        private bool LookupCode()
        {
            string value;
            List<QueryParameter> parameters = new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598204997), Value = string.Empty } };
            bool found = lookup.ExecuteLookupValue(form, StringTable.Get(-598205167), form.GetFieldValue(StringTable.Get(-598205167)), 4, ValidationMode.Default, StringTable.Get(-598205360), parameters, StringTable.Get(-598205331), out value);
            // As with ResultBox, ReferenceBox is overwritten whether or not a match was found.
            ReferenceBox.Text = value;
            return found;
        }

        /// <summary>
        /// Load handler of the controller. It binds both combo boxes, restores their stored
        /// selections and sets the radio pair from a stored value, then returns true
        /// unconditionally.
        /// </summary>
        private bool FillLists()
        {
            // The list is bound before the index is set, because SelectedIndex can only point into
            // the bound items. Changing SelectedIndex raises the box's SelectionChanged event.
            SelectionBox.ItemsSource = records;
            SelectionBox.SelectedIndex = helpers.FindItemIndex(selectedCode, records, MatchMode.Exact);
            // The preselected type is the value stored under the key that
            // TypeComboBox_SelectionChanged writes, so the last choice is restored each time the
            // form loads.
            typeOptions = reports.GetUnitOptions();
            TypeComboBox.ItemsSource = typeOptions;
            TypeComboBox.SelectedIndex = helpers.FindItemIndex(reports.SaveEntry(StringTable.Get(-598199988), null, null, null), typeOptions, MatchMode.Exact);
            // Yes is checked only when the stored option equals the exact constant that
            // OptionChanged writes for yes. Any other stored value, including an empty one,
            // selects No.
            if (reports.SaveEntry(StringTable.Get(-598205704), null, null, null) == StringTable.Get(-598183900))
                OptionYesRadio.IsChecked = true;
            else
                OptionNoRadio.IsChecked = true;

            return true;
        }

        /// <summary>
        /// Copies the newly selected record's columns into the edit boxes. These are the columns
        /// SaveSettings writes back, so editing and printing act on one row.
        /// </summary>
        private void SelectionBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // CreateByCodeQuery is called outside the try block, so only failures while reading
            // fields are caught below.
            MyQuery query = reports.CreateByCodeQuery((string)SelectionBox.SelectedValue, null);
            try
            {
                if (query.Status)
                {
                    // A date whose year is 1, such as DateTime.MinValue, shows as an empty box.
                    // Any other date is formatted by helpers.FormatDate.
                    StartDateBox.Text = query.FieldGetDate(StringTable.Get(-598192877)).Year == 1 ? string.Empty : helpers.FormatDate(query.FieldGetDate(StringTable.Get(-598192877)));
                    EndDateBox.Text = query.FieldGetDate(StringTable.Get(-598205431)).Year == 1 ? string.Empty : helpers.FormatDate(query.FieldGetDate(StringTable.Get(-598205431)));
                    // A stored zero shows as an empty box, and any other value is formatted with
                    // zero decimals. Rate follows the same rule.
                    AmountBox.Text = query.FieldGetDouble(StringTable.Get(-598205433)) == 0 ? string.Empty : helpers.FormatFixed(query.FieldGetDouble(StringTable.Get(-598205433)), 0);
                    RateBox.Text = query.FieldGetDouble(StringTable.Get(-598205419)) == 0 ? string.Empty : helpers.FormatFixed(query.FieldGetDouble(StringTable.Get(-598205419)), 0);
                    // Shows the first code column unless it parses to 0, for example a stored "0",
                    // in which case the second column is shown instead.
                    CodeBox.Text = helpers.ParseIntOrZero(query.FieldGet(StringTable.Get(-598205405))) == 0 ? query.FieldGet(StringTable.Get(-598192626)) : query.FieldGet(StringTable.Get(-598205405));
                    NameBox.Text = query.FieldGet(StringTable.Get(-598197804));
                    // Unlike amount and rate, the count is always formatted, so a zero appears as
                    // 0 rather than as an empty box.
                    CountBox.Text = helpers.FormatFixed(query.FieldGetDouble(StringTable.Get(-598192743)), 0);
                    NotesBox.Text = query.FieldGet(StringTable.Get(-598205706));
                    // The box is ticked only on exact equality with the constant SaveSettings
                    // writes for a ticked box, which PrintReport also tests when printing the
                    // status.
                    ActiveCheck.IsChecked = query.FieldGet(StringTable.Get(-598205820)) == StringTable.Get(-598180542);
                }
            }
            catch (Exception)
            {
            }
            // Runs after the try block whether or not filling succeeded, because every exception
            // is caught. Boxes assigned before a failure keep their new text.
            query.FreeQuery();
        }

        /// <summary>
        /// Writes the selected type under the key FillLists reads, so the choice is restored next
        /// time. Any programmatic change of SelectedIndex raises the same event.
        /// </summary>
        private void TypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            reports.SaveEntry(StringTable.Get(-598199988), StringTable.Get(-598195472), (string)TypeComboBox.SelectedValue, null);
        }

        /// <summary>
        /// Writes the yes or no constant for the radio pair inside a transaction on the shared
        /// connection and commits it at once. PrintReport passes OptionYesRadio's state to
        /// QueryRecords, so this choice changes which price records are printed.
        /// </summary>
        private void OptionChanged(object sender, RoutedEventArgs e)
        {
            DbTransaction transaction = connection.BeginTransaction();
            // The yes constant written here is the value FillLists compares against when it
            // restores the radios.
            reports.QueryTrimmedField(transaction, StringTable.Get(-598205704), OptionYesRadio.IsChecked == true ? StringTable.Get(-598183900) : StringTable.Get(-598194948));
            connection.Commit(transaction);
        }

        /// <summary>
        /// Save handler. It does nothing unless a record is selected. Otherwise it saves the edits,
        /// re-reads the record and draws a two-page document, which is saved beside the executable
        /// and then shown. Any exception is reported in an error box, and the method returns false
        /// on every path.
        /// </summary>
        private bool PrintReport()
        {
            try
            {
                if (SelectionBox.SelectedIndex != -1)
                {
                    // Saving first means the query below reads the values just edited, not the row
                    // as it was when loaded.
                    SaveSettings();
                    LookupItem item = (LookupItem)SelectionBox.SelectedItem;
                    // The selected LookupItem's Item is the code used for this query and for every
                    // helper query below.
                    MyQuery query = reports.CreateByCodeQuery(item.Item, null);
                    // With no status nothing is drawn and no printer is created, but the query is
                    // still freed below.
                    if (query.Status)
                    {
                        List<PriceRecord> prices = new List<PriceRecord>();
                        // The company text is used twice: in the output file name after
                        // ConvertSymbols, and printed in the first section.
                        string company = reports.SaveEntry(StringTable.Get(-598180885), null, null, null);
                        form.GetDate(StringTable.Get(-598188918));
                        string fontName = reports.SaveEntry(StringTable.Get(-598205806), null, null, null);
                        // The output path combines the directory of the running executable with a
                        // file name formatted from the company text. ConvertSymbols is applied
                        // before formatting.
                        string[] parts = new string[] {
                        System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName),
                        string.Format(StringTable.Get(-598205789), helpers.ConvertSymbols(company))
                        };
                        // The styles are cleared before the printer is created and rebuilt after
                        // it, because their sizes and fonts depend on the new printer.
                        titleStyle = smallStyle = textStyle = boldStyle = null;
                        int pageIndex = 1;
                        // Row is parked at 999 and the cursor's bottom value reset to 0 before
                        // layout. Drawing begins once Row is set to 0 further down.
                        page.Row = 999;
                        page.SetBottom(0);
                        string path = System.IO.Path.Combine(parts);
                        // Orientation and the name suffix follow the same test on TypeComboBox's
                        // value: one table entry chooses landscape and its suffix, and any other
                        // value, including no selection, chooses portrait and the other suffix.
                        // The document name joins a prefix, the record's converted description, a
                        // separator, the current date-time and that suffix.
                        printer = new ReportPrinter(this, strings.Localize(StringTable.Get(-598206115)), PageOrientation3.Default, PageOrientation2.Portrait, null, Alignment.Left, (string)TypeComboBox.SelectedValue == StringTable.Get(-598183685) ? Orientation2.Landscape : Orientation2.Portrait, page.GetLeft(), path, StringTable.Get(-598206122) + helpers.ConvertSymbols(item.Desc) + StringTable.Get(-598180956) + helpers.FormatDateTimeSeparated(DateTime.Now) + ((string)TypeComboBox.SelectedValue == StringTable.Get(-598183685) ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
                        // LoadFont's third argument is true exactly for the two bold styles,
                        // matching their SetBold(true).
                        titleStyle = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        titleStyle.SetBold(true);
                        titleStyle.SetItalic(false);
                        titleStyle.SetUnderline(false);
                        titleStyle.Size = printer.ScaleSize(14);
                        titleStyle.Font = printer.LoadFont(fontName, false, true, false);
                        textStyle = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        textStyle.SetBold(false);
                        textStyle.SetItalic(false);
                        textStyle.SetUnderline(false);
                        // Body text at scaled size 9. It is used for captions, values and the page
                        // number.
                        textStyle.Size = printer.ScaleSize(9);
                        textStyle.Font = printer.LoadFont(fontName, false, false, false);
                        boldStyle = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        boldStyle.SetBold(true);
                        boldStyle.SetItalic(false);
                        boldStyle.SetUnderline(false);
                        // Same size as the body text but bold. It is used for markers and section
                        // headings.
                        boldStyle.Size = printer.ScaleSize(9);
                        boldStyle.Font = printer.LoadFont(fontName, false, true, false);
                        smallStyle = new TextStyle() { Name = fontName, Family = new FontFamily(fontName) };
                        smallStyle.SetBold(false);
                        smallStyle.SetItalic(false);
                        smallStyle.SetUnderline(false);
                        // Smallest style at scaled size 7. It is handed to the cursor as its
                        // tertiary style.
                        smallStyle.Size = printer.ScaleSize(7);
                        smallStyle.Font = printer.LoadFont(fontName, false, false, false);
                        // Page 1 starts at Row 0. The title is formatted with a fixed total of 2
                        // and the running page number, and pageIndex++ leaves 2 for the second
                        // page.
                        page.Row = 0;
                        page.SetName(strings.Localize(StringTable.Get(-598206115)));
                        page.SetTitle(string.Format(strings.Localize(StringTable.Get(-598206090)), 2, pageIndex++));
                        page.SetComment(string.Empty);
                        page.SetLabel(string.Empty);
                        page.SetCode(string.Empty);
                        // The cursor also holds the title, bold and small styles and an empty
                        // entry list for this print.
                        page.primary = titleStyle;
                        page.secondary = boldStyle;
                        page.tertiary = smallStyle;
                        page.SetEntries(new List<LabelInfo2>());

                        printer.NewPage();
                        // Page header: the name in the title style spans two rows from Row 0, and
                        // the page number is right-aligned in the same top row. Every Bounds fills
                        // Width and Height as right and bottom edges: Height is always Row plus a
                        // row step, and the cells run from 0 to 8, 10 to 49 and 50 to GetLeft().
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + (page.GetRight() * 2) }, page.GetName(), titleStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, page.GetTitle(), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);

                        // Rule under the header at Row 10, then one unit down. With a step of 5,
                        // the first heading sits at 11 and the following rows at 16, 21, 26 and so
                        // on.
                        page.Row = 10;
                        printer.DrawLine(0, page.Row, page.GetLeft(), page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        page.Row += 1;

                        // Section heading in bold across the full width. The label rows follow
                        // below it.
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206201)), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        // Each label row has three cells: a bold marker from 0 to 8, a localized
                        // caption from 10 to 49, and the value from 50 to the right edge. After
                        // each row, Row advances by one step.
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206167), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206176)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, company, textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206158), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206003)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // The value joins three stored entries with two separators.
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, reports.SaveEntry(StringTable.Get(-598192009), null, null, null) + StringTable.Get(-598193052) + reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598184856) + reports.SaveEntry(StringTable.Get(-598192124), null, null, null), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598205997), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598205974)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, reports.SaveEntry(StringTable.Get(-598188247), null, null, null), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598205967), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206072)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, reports.SaveEntry(StringTable.Get(-598205294), null, null, null), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206051), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // This caption spans the full width, and the row has no value cell.
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206060)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206041), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206032)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // The value cell is drawn with an empty string, so this row prints only
                        // its marker and caption.
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, string.Empty, textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206394), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206381)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, string.Empty, textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206339), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206346)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, string.Empty, textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206447), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206422)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, string.Empty, textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206414), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206257)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, string.Empty, textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        // Second section heading. The rows after it print columns of the freshly
                        // re-read record.
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206249)), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);

                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206215), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206224)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Prints the second column requested for LoadForm's record list.
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598180562)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206334), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206307)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598212024)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206290), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206279)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598192388)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206646), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206651)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // The value is one column, a separator, and then a date column formatted
                        // by helpers.FormatDate.
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598192598)) + StringTable.Get(-598184856) + helpers.FormatDate(query.FieldGetDate(StringTable.Get(-598192612))), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206633), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206623)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598192643)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206608), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206710)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598193081)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206690)), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206686), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // This row's caption cell runs to 69 and its value starts at 70, wider
                        // than the usual 49/50 split. The value is one of two localized texts,
                        // chosen by an exact match on one column.
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 69, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206660)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 70, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598206527)) == StringTable.Get(-598206497) ? strings.Localize(StringTable.Get(-598206490)) : strings.Localize(StringTable.Get(-598206505)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206583), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206589)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Prints the two columns that ShowCodeDialog maps into CodeBox and
                        // ReferenceBox, joined by a separator.
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598204997)) + StringTable.Get(-598194988) + query.FieldGet(StringTable.Get(-598205331)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206571), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206545)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // A date row draws its value only when helpers.HasDate accepts the date.
                        // Otherwise the caption stands alone, but the row is still used up.
                        if (helpers.HasDate(query.FieldGetDate(StringTable.Get(-598192418))))
                            printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, helpers.FormatDate(query.FieldGetDate(StringTable.Get(-598192418))), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206543), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206901)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // This is the start-date column, which is shown in StartDateBox and
                        // written by SaveSettings.
                        if (helpers.HasDate(query.FieldGetDate(StringTable.Get(-598192877))))
                            printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, helpers.FormatDate(query.FieldGetDate(StringTable.Get(-598192877))), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206883), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206889)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Duration between the two dates, shown only when both pass HasDate. The
                        // split uses fixed 365-day years and 30-day months: 800 days gives 800/365
                        // = 2 years, and the remainder of 70 gives 70/30 = 2 months and 70%30 = 10
                        // days. If the start-date column is earlier than the other date, every
                        // part comes out zero or negative, because integer division truncates
                        // toward zero.
                        if (helpers.HasDate(query.FieldGetDate(StringTable.Get(-598192418))) && helpers.HasDate(query.FieldGetDate(StringTable.Get(-598192877))))
                        {
                            TimeSpan span = query.FieldGetDate(StringTable.Get(-598192877)) - query.FieldGetDate(StringTable.Get(-598192418));
                            // TotalDays is cast to int before dividing, so any fraction of a day
                            // is dropped first.
                            int years = (int)span.TotalDays / 365;
                            int months = (int)span.TotalDays % 365 / 30;
                            int days = (int)span.TotalDays % 365 % 30;
                            printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, string.Format(strings.Localize(StringTable.Get(-598206874)), years, months, days), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        }
                        page.Row += page.GetRight();

                        // This marker is right-aligned, unlike the left-aligned markers elsewhere.
                        // The caption spans the full width, and the indented row below carries the
                        // value.
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206963), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206969)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 49, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206932)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // End-date column, the same one shown in EndDateBox.
                        if (helpers.HasDate(query.FieldGetDate(StringTable.Get(-598205431))))
                            printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, helpers.FormatDate(query.FieldGetDate(StringTable.Get(-598205431))), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206923), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206769)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        // Amount line: caption, separator, the amount formatted with the shared
                        // numeric format entry, separator and a unit caption. Every number in the
                        // report uses the same format entry.
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206768)) + StringTable.Get(-598193052) + query.FieldGetDouble(StringTable.Get(-598205433)).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598193052) + strings.Localize(StringTable.Get(-598200831)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206747), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Rate line, with the same separator and numeric format as the amount but
                        // no unit caption.
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206721)) + StringTable.Get(-598193052) + query.FieldGetDouble(StringTable.Get(-598205419)).ToString(StringTable.Get(-598192888)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206843), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Count line. The caption after the count is the first localized text when
                        // the tested column equals either of two constants, and the second text
                        // otherwise.
                        if (query.FieldGet(StringTable.Get(-598200428)) == StringTable.Get(-598201556) || query.FieldGet(StringTable.Get(-598200428)) == StringTable.Get(-598201737))
                            printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206817)) + StringTable.Get(-598193052) + query.FieldGetDouble(StringTable.Get(-598192743)).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598206802) + strings.Localize(StringTable.Get(-598200506)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        else
                            printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206817)) + StringTable.Get(-598193052) + query.FieldGetDouble(StringTable.Get(-598192743)).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598206802) + strings.Localize(StringTable.Get(-598181139)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598206792), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // A zero average prints only the caption. GetAverageValue also returns 0
                        // when its query reports no status, so both cases print the same way.
                        double average = GetAverageValue(item.Item);
                        if (average != 0)
                            printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206798)) + StringTable.Get(-598193052) + average.ToString(StringTable.Get(-598192888)) + StringTable.Get(-598193052) + strings.Localize(StringTable.Get(-598200831)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        else
                            printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598206798)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207163), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207137)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        // Status text chosen by the same constant comparison that sets
                        // ActiveCheck.
                        printer.DrawText(new Bounds { Left = 50, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, query.FieldGet(StringTable.Get(-598205820)) == StringTable.Get(-598180542) ? strings.Localize(StringTable.Get(-598207113)) : strings.Localize(StringTable.Get(-598207133)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207207), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207213)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // printed counts the price records drawn on page 1. The loop stops after
                        // 3, and page 2 resumes at index printed.
                        int printed = 0;
                        // The yes radio selects which records QueryRecords returns. A null
                        // IsChecked counts as false.
                        prices = reports.QueryRecords(item.Item, OptionYesRadio.IsChecked == true);
                        if (prices.Count > 0)
                        {
                            // Each record takes a label line, a header row, a value row and a note
                            // line, followed by half a row step of spacing. With 5 records,
                            // records 0 to 2 go on this page and records 3 and 4 on page 2.
                            foreach (PriceRecord price in prices)
                            {
                                printed++;
                                page.Row += page.GetRight();
                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207193)) + StringTable.Get(-598193052) + price.GetLabel(), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                page.Row += page.GetRight();

                                // The four header cells span 10–44, 45–79, 80–114 and 115–149. The
                                // last three are right-aligned so they line up with the numbers
                                // beneath them.
                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 44, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207029)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                printer.DrawText(new Bounds { Left = 45, Top = page.Row, Width = 79, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207024)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                printer.DrawText(new Bounds { Left = 80, Top = page.Row, Width = 114, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207002)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                printer.DrawText(new Bounds { Left = 115, Top = page.Row, Width = 149, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207091)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                page.Row += page.GetRight();

                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 44, Height = page.Row + page.GetRight() }, price.GetUnit(), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                // Minimum and maximum take the same suffix entry, and the scale
                                // takes a different one.
                                printer.DrawText(new Bounds { Left = 45, Top = page.Row, Width = 79, Height = page.Row + page.GetRight() }, price.GetMinimum().ToString(StringTable.Get(-598192888)) + StringTable.Get(-598203059), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                printer.DrawText(new Bounds { Left = 80, Top = page.Row, Width = 114, Height = page.Row + page.GetRight() }, price.GetMaximum().ToString(StringTable.Get(-598192888)) + StringTable.Get(-598203059), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                printer.DrawText(new Bounds { Left = 115, Top = page.Row, Width = 149, Height = page.Row + page.GetRight() }, price.GetScale().ToString(StringTable.Get(-598192888)) + StringTable.Get(-598203126), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                page.Row += page.GetRight();
                                // Note, source and category are trimmed and joined with their
                                // captions. A null from any of them would throw
                                // NullReferenceException, which the outer catch reports.
                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207073)) + StringTable.Get(-598193052) + price.GetNote().Trim() + StringTable.Get(-598194988) + strings.Localize(StringTable.Get(-598207071)) + StringTable.Get(-598193052) + price.GetSource().Trim() + StringTable.Get(-598194988) + strings.Localize(StringTable.Get(-598207049)) + StringTable.Get(-598193052) + price.GetCategory().Trim(), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);

                                // Half a step of spacing between records on this page. The page 2
                                // loop uses a full step instead.
                                page.Row += page.GetRight() / 2;
                                if (printed >= 3)
                                    break;
                            }
                            page.Row -= page.GetRight();
                        }
                        // Page 1 footer at fixed positions, whatever Row the price block ended on:
                        // a print-date line at Row 250 with a stored entry and today's date, then
                        // two signature lines at Row 265.
                        page.Row = 250;
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598205048)) + StringTable.Get(-598207396) + reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598184856) + helpers.FormatDate(DateTime.Now), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row = 265;
                        // The two lines leave a 20-unit gap around the centre: one runs from 0 to
                        // half the width minus 10, the other from half the width plus 10 to the
                        // full width of 195.
                        printer.DrawLine(0, page.Row, page.GetLeft() / 2 - 10, page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        printer.DrawLine(page.GetLeft() / 2 + 10, page.Row, page.GetLeft(), page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        // Each caption is centred in the same span as the line above it.
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = (page.GetLeft() / 2) - 10, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207401)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Center);
                        printer.DrawText(new Bounds { Left = page.GetLeft() / 2 + 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207390)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Center);
                        // Page 2 starts with the same header. pageIndex is 2 here and becomes 3.
                        printer.NewPage();
                        page.Row = 0;
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + (page.GetRight() * 2) }, page.GetName(), titleStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, string.Format(strings.Localize(StringTable.Get(-598206090)), 2, pageIndex++), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        page.Row = 10;
                        printer.DrawLine(0, page.Row, page.GetLeft(), page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        page.Row += 1;
                        // Only records after the first three are printed here. With three or fewer
                        // records this block is skipped, and the next section follows directly
                        // under the header.
                        if (printed < prices.Count)
                        {
                            // Same layout as the page 1 loop, but indexed from printed and with a
                            // full row step after each note line.
                            for (int index = printed; index < prices.Count; index++)
                            {
                                page.Row += page.GetRight();
                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207193)) + StringTable.Get(-598193052) + prices[index].GetLabel(), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                page.Row += page.GetRight();

                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 44, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207029)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                printer.DrawText(new Bounds { Left = 45, Top = page.Row, Width = 79, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207024)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                printer.DrawText(new Bounds { Left = 80, Top = page.Row, Width = 114, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207002)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                printer.DrawText(new Bounds { Left = 115, Top = page.Row, Width = 149, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207091)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                page.Row += page.GetRight();

                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = 44, Height = page.Row + page.GetRight() }, prices[index].GetUnit(), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                printer.DrawText(new Bounds { Left = 45, Top = page.Row, Width = 79, Height = page.Row + page.GetRight() }, prices[index].GetMinimum().ToString(StringTable.Get(-598192888)) + StringTable.Get(-598203059), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                printer.DrawText(new Bounds { Left = 80, Top = page.Row, Width = 114, Height = page.Row + page.GetRight() }, prices[index].GetMaximum().ToString(StringTable.Get(-598192888)) + StringTable.Get(-598203059), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                printer.DrawText(new Bounds { Left = 115, Top = page.Row, Width = 149, Height = page.Row + page.GetRight() }, prices[index].GetScale().ToString(StringTable.Get(-598192888)) + StringTable.Get(-598203126), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Right);
                                page.Row += page.GetRight();
                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207073)) + StringTable.Get(-598193052) + prices[index].GetNote().Trim() + StringTable.Get(-598194988) + strings.Localize(StringTable.Get(-598207071)) + StringTable.Get(-598193052) + prices[index].GetSource().Trim() + StringTable.Get(-598194988) + strings.Localize(StringTable.Get(-598207049)) + StringTable.Get(-598193052) + prices[index].GetCategory().Trim(), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                page.Row += page.GetRight();
                            }
                            page.Row += page.GetRight();
                        }
                        // The value after this caption is the column that ShowNameDialog and
                        // LookupName put into ResultBox.
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207375), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207477)) + StringTable.Get(-598193052) + query.FieldGet(StringTable.Get(-598205374)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();

                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207472), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207446)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207437)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        // Current and previous balances come from two separate single-value
                        // queries and share one unit caption.
                        double currentBalance = GetBalanceA(item.Item);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207272)) + StringTable.Get(-598193052) + currentBalance.ToString(StringTable.Get(-598192888)) + StringTable.Get(-598193052) + strings.Localize(StringTable.Get(-598189403)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        double previousBalance = GetBalanceB(item.Item);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207263)) + StringTable.Get(-598193052) + previousBalance.ToString(StringTable.Get(-598192888)) + StringTable.Get(-598193052) + strings.Localize(StringTable.Get(-598189403)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207242), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // First and last dates come from separate queries. When a query reports no
                        // status, the helper returns DateTime.MinValue, and that value is
                        // formatted like any other date.
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207360)) + StringTable.Get(-598193052) + helpers.FormatDate(GetFirstDate(item.Item)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207320), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207326)) + StringTable.Get(-598193052) + helpers.FormatDate(GetLastDate(item.Item)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207672), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Four totals, each from its own query, printed with the numeric format
                        // and the same unit caption as the amount line.
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207678)) + StringTable.Get(-598193052) + this.GetTotalA(item.Item).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598193052) + strings.Localize(StringTable.Get(-598200831)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207659), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207633)) + StringTable.Get(-598193052) + this.GetTotalB(item.Item).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598193052) + strings.Localize(StringTable.Get(-598200831)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207627), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207729)) + StringTable.Get(-598193052) + this.GetTotalC(item.Item).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598193052) + strings.Localize(StringTable.Get(-598200831)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207723), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207697)) + StringTable.Get(-598193052) + this.GetTotalD(item.Item).ToString(StringTable.Get(-598192888)) + StringTable.Get(-598193052) + strings.Localize(StringTable.Get(-598200831)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207694), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207540)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207535)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row += page.GetRight();
                        printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207518)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Notes block, drawn only when the notes column is not blank. The text is
                        // trimmed, one table entry is removed throughout, and the rest is split on
                        // line feeds, printing one row per piece.
                        if (query.FieldGet(StringTable.Get(-598205706)).Trim() != string.Empty)
                        {
                            string[] lines = query.FieldGet(StringTable.Get(-598205706)).Trim().Replace(StringTable.Get(-598207497), string.Empty).Split('\n');
                            // Split returns at least one element, so the heading is drawn whenever
                            // the outer branch is entered.
                            if (lines.Length > 0)
                            {
                                page.Row += page.GetRight();
                                printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = 8, Height = page.Row + page.GetRight() }, StringTable.Get(-598207601), boldStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207591)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                // Each notes line moves down one step before it is drawn. There is
                                // no page break, so the footer below is still placed at its fixed
                                // rows.
                                foreach (string line in lines)
                                {
                                    page.Row += page.GetRight();
                                    printer.DrawText(new Bounds { Left = 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, line, textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                }
                            }
                        }
                        // The page 2 footer starts at 245, five units higher than page 1's 250.
                        // The signature lines stay at 265.
                        page.Row = 245;
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598205048)) + StringTable.Get(-598207396) + reports.SaveEntry(StringTable.Get(-598188806), null, null, null) + StringTable.Get(-598184856) + helpers.FormatDate(DateTime.Now), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        page.Row = 265;
                        printer.DrawLine(0, page.Row, page.GetLeft() / 2 - 10, page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        printer.DrawLine(page.GetLeft() / 2 + 10, page.Row, page.GetLeft(), page.Row, System.Windows.Media.Color.FromRgb(0, 0, 0), 1);
                        printer.DrawText(new Bounds { Left = 0, Top = page.Row, Width = (page.GetLeft() / 2) - 10, Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207401)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Center);
                        printer.DrawText(new Bounds { Left = page.GetLeft() / 2 + 10, Top = page.Row, Width = page.GetLeft(), Height = page.Row + page.GetRight() }, strings.Localize(StringTable.Get(-598207390)), textStyle, System.Windows.Media.Color.FromRgb(0, 0, 0), TextAlignment.Center);
                        // The order matters: finish the document, write it to the path given at
                        // construction, display it, then release it.
                        printer.EndDocument();
                        printer.SaveDocument();
                        printer.ShowDocument();
                        printer.CloseDocument();
                    }
                    // Freed only after both pages are drawn, because the drawing code reads this
                    // query's columns throughout.
                    query.FreeQuery();
                }
            }
            catch (Exception ex)
            {
                // Any exception from saving, querying or drawing ends up here. The message shows
                // ex.Message under a localized caption, and the method then returns false.
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
            }
            return false;
        }

        /// <summary>
        /// Single-value query helper. It runs a stored query with the record code as its one
        /// parameter and returns one column as a double, or 0 when the query reports no status. The
        /// query is freed before returning in both cases.
        /// </summary>
        private double GetTotalA(string code)
        {
            double result = 0;
            MyQuery query = connection.AddQuery(StringTable.Get(-598207572), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192230), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDouble(StringTable.Get(-598207767));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Same steps as GetTotalA, with a different query but the same parameter and result column
        /// names.
        /// </summary>
        private double GetTotalB(string code)
        {
            double result = 0;
            MyQuery query = connection.AddQuery(StringTable.Get(-598207773), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192230), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDouble(StringTable.Get(-598207767));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Same steps again. This helper's query and result column both differ from those of A and
        /// B.
        /// </summary>
        private double GetTotalC(string code)
        {
            double result = 0;
            MyQuery query = connection.AddQuery(StringTable.Get(-598208210), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192230), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDouble(StringTable.Get(-598208387));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Same steps as GetTotalC, with its own query and result column.
        /// </summary>
        private double GetTotalD(string code)
        {
            double result = 0;
            MyQuery query = connection.AddQuery(StringTable.Get(-598208501), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192230), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDouble(StringTable.Get(-598208329));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Returns DateTime.MinValue when the query reports no status. Its parameter name is shared
        /// with GetLastDate and the balance helpers, not with the totals and average helpers.
        /// </summary>
        private DateTime GetFirstDate(string code)
        {
            DateTime result = DateTime.MinValue;
            MyQuery query = connection.AddQuery(StringTable.Get(-598151359), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192244), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDate(StringTable.Get(-598200361));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Counterpart of GetFirstDate with a different query and result column, and the same
        /// DateTime.MinValue fallback.
        /// </summary>
        private DateTime GetLastDate(string code)
        {
            DateTime result = DateTime.MinValue;
            MyQuery query = connection.AddQuery(StringTable.Get(-598151197), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192244), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDate(StringTable.Get(-598200347));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Falls back to 0 when the query reports no status. GetBalanceB reads the same result
        /// column from another query.
        /// </summary>
        private double GetBalanceA(string code)
        {
            double result = 0;
            MyQuery query = connection.AddQuery(StringTable.Get(-598151656), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192244), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDouble(StringTable.Get(-598151846));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Same steps and result column as GetBalanceA, run against another stored query.
        /// </summary>
        private double GetBalanceB(string code)
        {
            double result = 0;
            MyQuery query = connection.AddQuery(StringTable.Get(-598151849), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192244), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDouble(StringTable.Get(-598151846));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Returns 0 both when the query reports no status and when the stored average is zero.
        /// PrintReport prints only the caption in either case.
        /// </summary>
        private double GetAverageValue(string code)
        {
            double result = 0;
            MyQuery query = connection.AddQuery(StringTable.Get(-598151802), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192230), Value = code } }, true);
            if (query.Status)
                result = query.FieldGetDouble(StringTable.Get(-598180492));
            query.FreeQuery();
            return result;
        }

        /// <summary>
        /// Writes the edited fields back into the selected record's row inside one transaction. It
        /// commits when Update returns a non-negative value and rolls back otherwise. PrintReport
        /// calls it before re-reading the record, so the report reflects the edits.
        /// </summary>
        private void SaveSettings()
        {
            // The query starts with no parameters. Its field list is cleared after the transaction
            // begins and before the values are put.
            MyQuery query = connection.AddQuery(StringTable.Get(-598205827), new List<QueryParameter>(), true);
            DbTransaction transaction = connection.BeginTransaction();
            query.ClearFieldsInfo();
            // Dates and numbers come from the form controller, keyed by the same field names used
            // in LoadForm, rather than from the text boxes directly.
            query.FieldPutDate(StringTable.Get(-598192877), form.GetDate(StringTable.Get(-598204697)));
            query.FieldPutDate(StringTable.Get(-598205431), form.GetDate(StringTable.Get(-598204799)));
            query.FieldPut(StringTable.Get(-598205433), form.GetDouble(StringTable.Get(-598204763)), 0, false);
            query.FieldPut(StringTable.Get(-598205419), form.GetDouble(StringTable.Get(-598205088)), 0, false);
            query.FieldPut(StringTable.Get(-598205405), form.GetText(StringTable.Get(-598205167)));
            query.FieldPut(StringTable.Get(-598197804), form.GetText(StringTable.Get(-598205135)));
            // Notes are taken straight from NotesBox. This is the column
            // SelectionBox_SelectionChanged fills it from and PrintReport splits into lines.
            query.FieldPut(StringTable.Get(-598205706), NotesBox.Text, true);
            // A ticked ActiveCheck stores the constant that SelectionBox_SelectionChanged and
            // PrintReport compare against. An unticked or indeterminate box stores a different
            // constant.
            query.FieldPut(StringTable.Get(-598205820), ActiveCheck.IsChecked == true ? StringTable.Get(-598180542) : StringTable.Get(-598201720));
            // Update targets the table named in the controller and filters on the selected
            // record's code. A negative result rolls back, so none of the values put above are
            // kept.
            if (query.Update(StringTable.Get(-598204694), StringTable.Get(-598205907), new List<QueryParameter> { new QueryParameter { Name = StringTable.Get(-598192960), Value = (string)SelectionBox.SelectedValue } }, transaction) >= 0)
                connection.Commit(transaction);
            else
                connection.Rollback(transaction);
        }
    }
}
