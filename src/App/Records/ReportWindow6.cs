/*
 * Builds and prints a monthly landscape report, then optionally previews and exports it.
 * InitializeForm wires two input fields to a FormController, which calls LoadData to fill the
 * filter and group pickers and PrintReport to produce the output. PrintReport reads a main query
 * grouped by a key. For each row it runs a detail query, sorts its amounts into categories and
 * prints one line, with a subtotal per group. It then prints a summary page over all groups and a
 * per-person section with a day-by-day grid. DrawPageHeader is given to the printer as the page
 * callback and shares printer, currentTop, pageKind and pageNumber with PrintReport, so pageKind
 * must be set before each NewPage.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Shared;
namespace App.Records;

public sealed partial class ReportWindow6 : BaseWindow
{
    /// <summary>
    /// Stored only by the five-argument constructor.
    /// </summary>
    private int numberArgument;

    /// <summary>
    /// Owns the two input fields and routes load and save to LoadData and PrintReport.
    /// </summary>
    private FormController form;

    /// <summary>
    /// Tells DrawPageHeader which layout to draw: 1 for group rows, 2 for the group summary page,
    /// anything else (3 is set) for the per-person day grid.
    /// </summary>
    private int pageKind;

    /// <summary>
    /// Created fresh on each PrintReport run and used by DrawPageHeader, so the header must only
    /// run while a print is in progress.
    /// </summary>
    private ReportPrinter printer;

    /// <summary>
    /// Reset to 0 at the start of each print and incremented once per header drawn, so it equals
    /// the page being drawn.
    /// </summary>
    private int pageNumber;

    /// <summary>
    /// Vertical drawing position in page units. DrawPageHeader resets it, and row code advances it
    /// by multiples of lineHeight.
    /// </summary>
    private int currentTop;

    private TextStyle titleStyle;

    private TextStyle headerStyle;

    private TextStyle boldStyle;

    private TextStyle footerStyle;

    /// <summary>
    /// Read once in InitializeForm and used as the year for the month range, the query parameters
    /// and the header text.
    /// </summary>
    private string reportYear;

    /// <summary>
    /// Reused for each per-row detail query and later for the per-person list query; each use is
    /// freed before the next assignment.
    /// </summary>
    private MyQuery detailQuery;

    /// <summary>
    /// Rows must arrive ordered by the group key field, since groups are formed from runs of
    /// consecutive equal keys.
    /// </summary>
    private MyQuery mainQuery;

    /// <summary>
    /// Shown in the page header and used to build the output file name.
    /// </summary>
    private string headerName;

    private CommonHelpers helpers = new CommonHelpers();

    private readonly DataLookup lookup = new DataLookup();

    /// <summary>
    /// Shared connection that creates every query in PrintReport and frees the per-person list and
    /// day queries.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

    private string firstArgument = string.Empty;

    private string secondArgument = string.Empty;

    private string thirdArgument = string.Empty;

    /// <summary>
    /// Localizer built from a shared value; every visible label passes through it.
    /// </summary>
    private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

    private List<LookupItem> filterItems = new List<LookupItem>();

    private List<LookupItem> groupItems = new List<LookupItem>();

    private readonly ReportBuilder reportBuilder = new ReportBuilder();

    /// <summary>
    /// With pageHeight 200, the row break threshold is 200 - 5*5 = 175 and each group row moves
    /// down 3*5 = 15 units.
    /// </summary>
    private int lineHeight = 5;

    /// <summary>
    /// Right edge for frames, rules and the last column; also passed to the printer constructor.
    /// </summary>
    private int pageWidth = 280;

    /// <summary>
    /// Bottom of the printable area; the footer text is drawn at pageHeight - 9 and the frame ends
    /// at pageHeight - 10.
    /// </summary>
    private int pageHeight = 200;

    /// <summary>
    /// One entry is added per group in the main query; only groups that printed at least one row
    /// get their totals written into their entry.
    /// </summary>
    private List<LayoutMetrics> summaries = new List<LayoutMetrics>();

    private string groupName;

    /// <summary>
    /// First holds the type box selection used for the range bounds, then is overwritten with each
    /// group's key while grouping.
    /// </summary>
    private string groupKey;

    /// <summary>
    /// Lower bound of the main and list query range: a fixed table value when no type is selected,
    /// otherwise the selected type itself, so from and to become equal.
    /// </summary>
    private string rangeFrom;

    private string rangeTo;

    /// <summary>
    /// Selected filter; an empty value makes AddFilterParameters supply its four default values
    /// instead.
    /// </summary>
    private string filterValue;

    /// <summary>
    /// Initial value of the first form field; empty for the five-argument constructor, or the
    /// caller's value otherwise.
    /// </summary>
    private string initialValue = string.Empty;

    /// <summary>
    /// Opens as a child of the application's main window and shows itself immediately, so creating
    /// the object is enough to display it.
    /// </summary>
    public ReportWindow6(string first, string second, string third, string fourth, int number)
    {
        InitializeComponent();
        // Owner is set after InitializeComponent here, but before it in the other constructor;
        // both are set before Show.
        base.Owner = Application.Current.MainWindow;
        initialValue = string.Empty;
        firstArgument = first;
        secondArgument = second;
        thirdArgument = third;
        numberArgument = number;
        // Must run before Show so the form fields and shortcuts exist when the window appears.
        this.InitializeForm();
        Show();
    }

    /// <summary>
    /// Second entry point, used by OpenFromRequest: the owner and the first field's starting value
    /// come from the caller.
    /// </summary>
    public ReportWindow6(Window owner, string value)
    {
        base.Owner = owner;
        initialValue = value;
        InitializeComponent();
        this.InitializeForm();
        Show();
    }

    /// <summary>
    /// Creates the window (its constructor shows it) from the active window and a value taken from
    /// the request's parent view selection, and always returns an empty string.
    /// </summary>
    public static string OpenFromRequest(QueryView request)
    {
        new ReportWindow6(request.ActiveWindow, request.ParentView.GetSelectedValue(StringTable.Get(-598187528)));
        return string.Empty;
    }

    private void InitializeForm()
    {
        // Both values are read through SaveEntry with null extra arguments; reportYear must parse
        // as a number later or the month dates in PrintReport cannot be built.
        reportYear = reportBuilder.SaveEntry(StringTable.Get(-598187662), null, null, null);
        headerName = reportBuilder.SaveEntry(StringTable.Get(-598180885), null, null, null);
        // LoadData runs as the load step and PrintReport as the save step; delete is disabled, and
        // the close button comes from the selector panel.
        form = new FormController
        {
            Caption = string.Empty,
            Window = this,
            OnLoad = LoadData,
            Mode = EditMode.Report,
            OnSave = PrintReport,
            OnDelete = null,
            CloseButton = selectorPanel.closeButton
        };
        // First field: two characters wide, validated by ValidateInput, with F1 on helpButton
        // opening the lookup dialog. Its text is later read as the month number.
        form.Fields.Add(form.CreateField(StringTable.Get(-598193830), initialValue, strings.Localize(StringTable.Get(-598181139)), StringTable.Get(-598187740), 2, 0, StringTable.Get(-598187716), ValidateInput, titleLabel, yearInput, new List<ShortcutBinding2>
        {
            new ShortcutBinding2
            {
                key = Key.F1,
                trigger = helpButton,
                handler = OpenLookup
            }
        }, null));
        // Second field: a date starting at the current time, validated by the form's date check,
        // with F1 opening the form's date picker. Its text appears in every page header.
        form.Fields.Add(form.CreateField(StringTable.Get(-598193154), DateTime.Now, strings.Localize(StringTable.Get(-598181696)), StringTable.Get(-598181677), 10, 0, StringTable.Get(-598181653), form.ValidateDate, dateLabel, periodTextBox, new List<ShortcutBinding2>
        {
            new ShortcutBinding2
            {
                key = Key.F1,
                handler = form.PickDate
            }
        }, null));
        // Called last so activation sees both fields already added.
        form.Activate();
    }

    /// <summary>
    /// Opens a modal lookup that writes the chosen key into yearInput and a second value into
    /// resultTextBox. It always returns true, so the F1 shortcut is treated as handled whether or
    /// not something was picked.
    /// </summary>
    private bool OpenLookup()
    {
        // Each DialogField pairs a result column key with the control that receives it.
        LookupDialog dialog = new LookupDialog(StringTable.Get(-598187538), new List<DialogField>
        {
            new DialogField
            {
                Key = StringTable.Get(-598187528),
                Target = yearInput
            },
            new DialogField
            {
                Key = StringTable.Get(-598187530),
                Target = resultTextBox
            }
        }, DialogMode.Lookup);
        dialog.Owner = this;
        dialog.ShowDialog();
        return true;
    }

    /// <summary>
    /// Checks the first field against a lookup query with a single parameter of empty value. The
    /// looked-up text goes into resultTextBox even when the check fails, so the box is overwritten
    /// on every validation.
    /// </summary>
    private bool ValidateInput()
    {
        List<QueryParameter> list = new List<QueryParameter>();
        list.Add(Parameter(StringTable.Get(-598187528), string.Empty));
        List<QueryParameter> parameters = list;
        // Width 2 and ValidationMode.None are passed with the field's current value; the out value
        // is the lookup's second column.
        bool valid = lookup.ExecuteLookupValue(form, StringTable.Get(-598193830), form.GetFieldValue(StringTable.Get(-598193830)), 2, ValidationMode.None, StringTable.Get(-598187644), parameters, StringTable.Get(-598187530), out string value);
        resultTextBox.Text = value;
        return valid;
    }

    /// <summary>
    /// Fills the description box and both pickers. It always returns true, so loading never blocks
    /// the form.
    /// </summary>
    private bool LoadData()
    {
        resultTextBox.Text = reportBuilder.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), yearInput.Text, StringTable.Get(-598187530), null);
        filterItems = reportBuilder.BuildChoiceOptions(true);
        // Inserts a blank-keyed entry at the front so that index 0 means no filter; with that
        // selected, filterValue is empty and AddFilterParameters falls back to its defaults.
        filterItems.Insert(0, new LookupItem
        {
            Item = string.Empty,
            Desc = strings.Localize(StringTable.Get(-598181662))
        });
        filterComboBox.ItemsSource = filterItems;
        filterComboBox.SelectedIndex = 0;
        // Group options come from a filtered item query with no parameters, showing two columns.
        groupItems = reportBuilder.LoadFilteredItems(StringTable.Get(-598193834), StringTable.Get(-598193821), string.Empty, new List<QueryParameter>(), new string[2]
        {
            StringTable.Get(-598193821),
            StringTable.Get(-598181636)
        }, true);
        groupComboBox.ItemsSource = groupItems;
        // Selects the first group option; PrintReport treats an empty selected value as all
        // groups.
        groupComboBox.SelectedIndex = 0;
        return true;
    }

    /// <summary>
    /// Runs the whole report in three passes on one printer: group rows with subtotals, a summary
    /// page per group, then the per-person day grid. It returns false in every path, and mainQuery
    /// is freed whether or not it had rows.
    /// </summary>
    private bool PrintReport()
    {
        List<QueryParameter> parameters = new List<QueryParameter>();
        // The first field's text is used as the month number for queries, dates and headers.
        string monthText = yearInput.Text;
        string group = (string)groupComboBox.SelectedValue;
        // An empty group selection widens the detail range to two fixed table bounds; otherwise
        // from and to both equal the group, restricting the detail query to it.
        string groupFrom = (group == string.Empty) ? StringTable.Get(-598193807) : group;
        string groupTo = (group == string.Empty) ? StringTable.Get(-598193912) : group;
        // Refreshes the date field before printing, so its current text is what the header shows.
        form.RefreshField(StringTable.Get(-598193154));
        string selection = (string)CommonHelpers.GetSharedValue(StringTable.Get(-598187931));
        // Counts printed rows across all groups; it decides whether the summary page is drawn and
        // is then reused as the grand count.
        int totalCount = 0;
        string detailQueryText = StringTable.Get(-598193917);
        string listQueryText = StringTable.Get(-598194074);
        string sumQueryText = StringTable.Get(-598194347);
        string dayQueryText = StringTable.Get(-598194577);
        // ParseIntOrZero turns bad text into 0, and DateTime throws for a month or year of 0, so
        // both inputs must hold valid numbers. For month 2 of a leap year, monthEnd lands on day
        // 29.
        DateTime monthStart = new DateTime(helpers.ParseIntOrZero(reportYear), helpers.ParseIntOrZero(monthText), 1);
        DateTime monthEnd = new DateTime(monthStart.Year, monthStart.Month, DateTime.DaysInMonth(monthStart.Year, monthStart.Month));
        groupKey = (string)selectorPanel.typeBox.SelectedValue;
        rangeFrom = ((groupKey == string.Empty) ? StringTable.Get(-598187976) : groupKey);
        rangeTo = ((groupKey == string.Empty) ? StringTable.Get(-598187979) : groupKey);
        filterValue = (string)filterComboBox.SelectedValue;
        pageNumber = 0;
        selectorPanel.GetItems();
        // The checked selector items are joined into one string. It filters the main range query
        // and is later formatted into the list query text.
        selection = reportBuilder.JoinCheckedIds(selectorPanel.GetItems());
        mainQuery = reportBuilder.CreateRangeQuery(selection, rangeFrom, rangeTo, null);
        // Everything after this needs at least one main row; with none, nothing is printed and
        // only the final FreeQuery and return run.
        if (mainQuery.Status)
        {
            // The wait cursor is restored only after the printer closes inside this branch.
            Mouse.OverrideCursor = Cursors.Wait;
            // The output file goes into the executable's folder, named from a format string filled
            // with headerName after symbol conversion.
            string outputPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-598194553), helpers.ConvertSymbols(headerName)));
            // DrawPageHeader is passed as the page callback. The sourceBox value chooses between
            // landscape and portrait for one orientation argument and picks one of two suffixes
            // for the document title.
            printer = new ReportPrinter(this, strings.Localize(StringTable.Get(-598194525)), PageOrientation3.Default, PageOrientation2.Landscape, DrawPageHeader, Alignment.Landscape, ((string)selectorPanel.sourceBox.SelectedValue == StringTable.Get(-598183685)) ? Orientation2.Landscape : Orientation2.Portrait, pageWidth, outputPath, StringTable.Get(-598194499) + reportYear + StringTable.Get(-598180956) + monthText + (((string)selectorPanel.sourceBox.SelectedValue == StringTable.Get(-598183685)) ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
            printer.SetClipToPage(true);
            printer.SetLineHeight(lineHeight);
            // One font name, read from a saved entry, is shared by all four styles.
            string fontName = reportBuilder.SaveEntry(StringTable.Get(-598194865), null, null, null);
            // Title style: bold, size scaled from 14.
            titleStyle = new TextStyle
            {
                Name = fontName,
                Family = new FontFamily(fontName)
            };
            titleStyle.SetBold(true);
            titleStyle.SetItalic(false);
            titleStyle.SetUnderline(false);
            titleStyle.Size = printer.ScaleFont(14);
            titleStyle.Font = printer.CreateTypeface(fontName, false, true, false);
            // Header style: regular, size scaled from 8, used for column labels.
            headerStyle = new TextStyle
            {
                Name = fontName,
                Family = new FontFamily(fontName)
            };
            headerStyle.SetBold(false);
            headerStyle.SetItalic(false);
            headerStyle.SetUnderline(false);
            headerStyle.Size = printer.ScaleFont(8);
            headerStyle.Font = printer.CreateTypeface(fontName, false, false, false);
            // Bold style, size scaled from 8, used for all data and total rows.
            boldStyle = new TextStyle
            {
                Name = fontName,
                Family = new FontFamily(fontName)
            };
            boldStyle.SetBold(true);
            boldStyle.SetItalic(false);
            boldStyle.SetUnderline(false);
            boldStyle.Size = printer.ScaleFont(8);
            boldStyle.Font = printer.CreateTypeface(fontName, false, true, false);
            // Footer style: regular, size scaled from 7, used only for the shared footer text.
            footerStyle = new TextStyle
            {
                Name = fontName,
                Family = new FontFamily(fontName)
            };
            footerStyle.SetBold(false);
            footerStyle.SetItalic(false);
            footerStyle.SetUnderline(false);
            footerStyle.Size = printer.ScaleFont(7);
            footerStyle.Font = printer.CreateTypeface(fontName, false, false, false);
            // Cleared so a second print from the same window starts with an empty summary list.
            summaries.Clear();
            int groupIndex = 0;
            double sumGross = 0.0;
            double sumDeductions = 0.0;
            double sumAdjustments = 0.0;
            double sumOtherIncome = 0.0;
            double sumOtherDeductions = 0.0;
            double sumWithholdings = 0.0;
            double sumNet = 0.0;
            double sumAllowances = 0.0;
            double sumAdvances = 0.0;
            double sumAdditions = 0.0;
            double sumPayable = 0.0;
            double sumTotal = 0.0;
            // Outer loop: each pass consumes one run of rows that share the group key, since the
            // inner loop only stops when the key changes or rows run out.
            while (mainQuery.Status)
            {
                // An entry is added even for groups that end up printing nothing, so groupIndex
                // always matches this entry's position.
                summaries.Add(new LayoutMetrics());
                sumGross = 0.0;
                sumDeductions = 0.0;
                sumAdjustments = 0.0;
                sumOtherIncome = 0.0;
                sumOtherDeductions = 0.0;
                sumWithholdings = 0.0;
                sumNet = 0.0;
                sumAllowances = 0.0;
                sumAdvances = 0.0;
                sumAdditions = 0.0;
                sumPayable = 0.0;
                sumTotal = 0.0;
                int groupCount = 0;
                // A value far above the 175 threshold forces a page break before the group's first
                // row. This relies on DrawPageHeader resetting currentTop when the page starts.
                currentTop = 9999;
                groupKey = mainQuery.FieldGet(StringTable.Get(-598179859));
                // groupName is read here so DrawPageHeader can show it on the group's pages.
                groupName = mainQuery.FieldGet(StringTable.Get(-598187592));
                while (mainQuery.Status && groupKey == mainQuery.FieldGet(StringTable.Get(-598179859)))
                {
                    double gross = 0.0;
                    double deductions = 0.0;
                    double adjustments = 0.0;
                    double withholdings = 0.0;
                    double net = 0.0;
                    double allowances = 0.0;
                    double advances = 0.0;
                    double additions = 0.0;
                    double special = 0.0;
                    double total = 0.0;
                    // Parameters are rebuilt for each main row. The filter values come first, then
                    // the row's key, year, month and the group range bounds.
                    parameters.Clear();
                    AddFilterParameters(parameters);
                    parameters.Add(Parameter(StringTable.Get(-598192230), mainQuery.FieldGet(StringTable.Get(-598192960))));
                    parameters.Add(Parameter(StringTable.Get(-598179845), reportYear));
                    parameters.Add(Parameter(StringTable.Get(-598179959), monthText));
                    parameters.Add(Parameter(StringTable.Get(-598180211), groupFrom));
                    parameters.Add(Parameter(StringTable.Get(-598180211), groupTo));
                    // Runs one detail query per main row; a row whose detail query returns nothing
                    // is neither counted nor printed.
                    detailQuery = connection.AddQuery(detailQueryText, parameters, true);
                    if (detailQuery.Status)
                    {
                        // kind is taken from the first detail row only and decides the layout of
                        // the special and payable columns for the whole line.
                        string kind = detailQuery.FieldGet(StringTable.Get(-598180211));
                        while (detailQuery.Status)
                        {
                            // Else-if chain on one category field: the first matching value wins.
                            // Seven values add only the first amount to gross, four add it to
                            // deductions, and later branches add the first amount minus the
                            // second. Rows that match nothing are ignored.
                            if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194852))
                            {
                                gross += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194839))
                            {
                                gross += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194846))
                            {
                                gross += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194817))
                            {
                                gross += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194936))
                            {
                                gross += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194939))
                            {
                                gross += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194914))
                            {
                                gross += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194901))
                            {
                                deductions += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194908))
                            {
                                deductions += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194895))
                            {
                                deductions += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194742))
                            {
                                deductions += detailQuery.FieldGetDouble(StringTable.Get(-598180492));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194745))
                            {
                                // From here on, each category adds the difference of the two
                                // amount fields, not the first amount alone.
                                adjustments += detailQuery.FieldGetDouble(StringTable.Get(-598180492)) - detailQuery.FieldGetDouble(StringTable.Get(-598180606));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194736) || detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194707) || detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194714))
                            {
                                withholdings += detailQuery.FieldGetDouble(StringTable.Get(-598180492)) - detailQuery.FieldGetDouble(StringTable.Get(-598180606));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194701))
                            {
                                special += detailQuery.FieldGetDouble(StringTable.Get(-598180492)) - detailQuery.FieldGetDouble(StringTable.Get(-598180606));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598194804))
                            {
                                allowances += detailQuery.FieldGetDouble(StringTable.Get(-598180492)) - detailQuery.FieldGetDouble(StringTable.Get(-598180606));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598194791)) == StringTable.Get(-598194793))
                            {
                                // Subtracted, so advances builds up as a negative figure and is
                                // later added to total. For example, two rows with differences 20
                                // and 30 give -50.
                                advances -= detailQuery.FieldGetDouble(StringTable.Get(-598180492)) - detailQuery.FieldGetDouble(StringTable.Get(-598180606));
                            }
                            else if (detailQuery.FieldGet(StringTable.Get(-598194791)) == StringTable.Get(-598194769))
                            {
                                additions += detailQuery.FieldGetDouble(StringTable.Get(-598180492)) - detailQuery.FieldGetDouble(StringTable.Get(-598180606));
                            }
                            detailQuery.Skip();
                        }
                        // groupCount controls whether a subtotal is printed; totalCount controls
                        // whether the summary page is printed.
                        groupCount++;
                        totalCount++;
                        // net = gross - deductions - adjustments - withholdings, and total = net +
                        // allowances + advances + additions. For example, 1000 - 100 - 50 - 30 =
                        // 820, then 820 + 40 - 20 + 10 = 850.
                        net = gross;
                        net -= deductions;
                        net -= adjustments;
                        net -= withholdings;
                        total = net;
                        total += allowances;
                        total += advances;
                        total += additions;
                        // Checks before moving down: a new row needs 5 lines of room. With
                        // currentTop 170 the row fits at 185, while at 176 a new page begins.
                        if (currentTop > pageHeight - lineHeight * 5)
                        {
                            pageKind = 1;
                            printer.NewPage();
                        }
                        // Each row sits three lines (15 units) below the last, so on a group page
                        // the first row lands at 26 + 15 = 41.
                        currentTop += lineHeight * 3;
                        // Columns are 15 units wide from x=40 to x=190; the first 39 units hold
                        // the name from the main row.
                        printer.DrawText(Cell(1.0, currentTop, 40.0, currentTop + lineHeight), mainQuery.FieldGet(StringTable.Get(-598180562)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        printer.DrawText(Cell(40.0, currentTop, 55.0, currentTop + lineHeight), gross.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), deductions.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(70.0, currentTop, 85.0, currentTop + lineHeight), adjustments.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(85.0, currentTop, 100.0, currentTop + lineHeight), withholdings.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(100.0, currentTop, 115.0, currentTop + lineHeight), net.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        // For the matching kind, this column shows the special amount; for every
                        // other kind it shows total.
                        if (kind == StringTable.Get(-598180521))
                        {
                            printer.DrawText(Cell(115.0, currentTop, 130.0, currentTop + lineHeight), special.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        }
                        else
                        {
                            printer.DrawText(Cell(115.0, currentTop, 130.0, currentTop + lineHeight), total.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        }
                        printer.DrawText(Cell(130.0, currentTop, 145.0, currentTop + lineHeight), allowances.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(145.0, currentTop, 160.0, currentTop + lineHeight), additions.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(160.0, currentTop, 175.0, currentTop + lineHeight), advances.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        // The payable amount is only computed and printed for the matching kind.
                        if (kind == StringTable.Get(-598180521))
                        {
                            // If total lies above the value RoundToNearestFive returns, five is
                            // added to that value, so payable is never based on less than total.
                            // For example, a return of 120 for 123.4 gives 125.
                            long rounded = helpers.RoundToNearestFive(total);
                            if (total > (double)rounded)
                            {
                                total = rounded + 5;
                            }
                            else
                            {
                                total = rounded;
                            }
                            double payable = total;
                            payable -= special;
                            printer.DrawText(Cell(175.0, currentTop, 190.0, currentTop + lineHeight), payable.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        }
                        // Horizontal rule under the row from x=191 to the right edge, 4 units
                        // below the row's top.
                        printer.DrawLine(191.0, currentTop + 4, pageWidth, currentTop + 4, Color.FromRgb(0, 0, 0), 1);
                        sumGross += gross;
                        sumDeductions += deductions;
                        sumAdjustments += adjustments;
                        sumWithholdings += withholdings;
                        sumNet += net;
                        sumAllowances += allowances;
                        sumAdvances += advances;
                        sumAdditions += additions;
                        // Group totals follow the row columns: for the matching kind, the 115-130
                        // column sums special and payable sums rounded total minus special;
                        // otherwise the column sums total.
                        if (kind == StringTable.Get(-598180521))
                        {
                            sumPayable += total;
                            sumPayable -= special;
                            sumTotal += special;
                        }
                        else
                        {
                            sumTotal += total;
                        }
                    }
                    // Freed after every main row, including rows whose detail query was empty,
                    // before the main query moves on.
                    detailQuery.FreeQuery();
                    mainQuery.Skip();
                }
                // Groups with no printed rows get no subtotal and leave their summary entry unset.
                if (groupCount > 0)
                {
                    // Unlike rows, the subtotal moves down first and then checks for room.
                    currentTop += lineHeight * 3;
                    if (currentTop > pageHeight - lineHeight * 5)
                    {
                        pageKind = 1;
                        printer.NewPage();
                    }
                    printer.DrawText(Cell(1.0, currentTop, 40.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598194777)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                    printer.DrawText(Cell(40.0, currentTop, 55.0, currentTop + lineHeight), sumGross.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), sumDeductions.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(70.0, currentTop, 85.0, currentTop + lineHeight), sumAdjustments.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(85.0, currentTop, 100.0, currentTop + lineHeight), sumWithholdings.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(100.0, currentTop, 115.0, currentTop + lineHeight), sumNet.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(115.0, currentTop, 130.0, currentTop + lineHeight), sumTotal.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(130.0, currentTop, 145.0, currentTop + lineHeight), sumAllowances.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(145.0, currentTop, 160.0, currentTop + lineHeight), sumAdditions.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(160.0, currentTop, 175.0, currentTop + lineHeight), sumAdvances.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    // Payable appears only when positive, so groups without the matching kind show
                    // a blank in that column.
                    if (sumPayable > 0.0)
                    {
                        printer.DrawText(Cell(175.0, currentTop, 190.0, currentTop + lineHeight), sumPayable.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    }
                    // Copies the group's totals into its entry for the summary page; groupIndex
                    // equals the position added at the top of this pass.
                    summaries[groupIndex].Name(groupName);
                    summaries[groupIndex].Count(groupCount);
                    summaries[groupIndex].Gross(sumGross);
                    summaries[groupIndex].Deductions(sumDeductions);
                    summaries[groupIndex].Adjustments(sumAdjustments);
                    summaries[groupIndex].OtherIncome(sumOtherIncome);
                    summaries[groupIndex].OtherDeductions(sumOtherDeductions);
                    summaries[groupIndex].Withholdings(sumWithholdings);
                    summaries[groupIndex].Net(sumNet);
                    summaries[groupIndex].Allowances(sumAllowances);
                    summaries[groupIndex].Advances(sumAdvances);
                    summaries[groupIndex].Additions(sumAdditions);
                    summaries[groupIndex].Payable(sumPayable);
                    summaries[groupIndex].Total(sumTotal);
                }
                groupIndex++;
            }
            // The summary page is drawn only if some group printed at least one row.
            if (totalCount > 0)
            {
                // The same accumulators are reused for the grand totals across all groups.
                sumGross = 0.0;
                sumDeductions = 0.0;
                sumAdjustments = 0.0;
                sumOtherIncome = 0.0;
                sumOtherDeductions = 0.0;
                sumWithholdings = 0.0;
                sumNet = 0.0;
                sumAllowances = 0.0;
                sumAdvances = 0.0;
                sumAdditions = 0.0;
                sumPayable = 0.0;
                sumTotal = 0.0;
                totalCount = 0;
                // Forces the first summary line onto a new page with the summary layout.
                currentTop = 9999;
                foreach (LayoutMetrics summary in summaries)
                {
                    // Entries whose Name() returns null are skipped and add nothing to the grand
                    // totals.
                    if (summary.Name() != null)
                    {
                        summary.Count();
                        // The summary uses a looser check: a break occurs when currentTop reaches
                        // 200 - 20 = 180, and each line moves down only one line.
                        if (currentTop >= pageHeight - lineHeight * 4)
                        {
                            pageKind = 2;
                            printer.NewPage();
                        }
                        currentTop += lineHeight;
                        printer.DrawText(Cell(1.0, currentTop, 25.0, currentTop + lineHeight), summary.Name(), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                        // Summary columns start at x=26 with the group's row count; the amounts
                        // follow in the same 15-unit columns as the group rows.
                        printer.DrawText(Cell(26.0, currentTop, 40.0, currentTop + lineHeight), summary.Count().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(40.0, currentTop, 55.0, currentTop + lineHeight), summary.Gross().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), summary.Deductions().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(70.0, currentTop, 85.0, currentTop + lineHeight), summary.Adjustments().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(85.0, currentTop, 100.0, currentTop + lineHeight), summary.Withholdings().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(100.0, currentTop, 115.0, currentTop + lineHeight), summary.Net().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(115.0, currentTop, 130.0, currentTop + lineHeight), summary.Total().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(130.0, currentTop, 145.0, currentTop + lineHeight), summary.Allowances().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(145.0, currentTop, 160.0, currentTop + lineHeight), summary.Additions().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        printer.DrawText(Cell(160.0, currentTop, 175.0, currentTop + lineHeight), summary.Advances().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        // For a positive payable, the amount in words plus a suffix is
                        // right-aligned in the area from 191 to just inside the right edge.
                        if (summary.Payable() > 0.0)
                        {
                            printer.DrawText(Cell(175.0, currentTop, 190.0, currentTop + lineHeight), summary.Payable().ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            printer.DrawText(Cell(191.0, currentTop, pageWidth - 1, currentTop + lineHeight), helpers.NumberToWordsRounded(summary.Payable()) + StringTable.Get(-598194761), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                        }
                        totalCount += summary.Count();
                        sumGross += summary.Gross();
                        sumDeductions += summary.Deductions();
                        sumAdjustments += summary.Adjustments();
                        sumOtherIncome += summary.OtherIncome();
                        sumOtherDeductions += summary.OtherDeductions();
                        sumWithholdings += summary.Withholdings();
                        sumNet += summary.Net();
                        sumAllowances += summary.Allowances();
                        sumAdvances += summary.Advances();
                        sumAdditions += summary.Additions();
                        sumPayable += summary.Payable();
                        sumTotal += summary.Total();
                    }
                }
                // The grand total line goes two lines below the last summary line, with no page
                // check first.
                currentTop += lineHeight * 2;
                printer.DrawText(Cell(1.0, currentTop, 25.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598194777)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                printer.DrawText(Cell(26.0, currentTop, 40.0, currentTop + lineHeight), totalCount.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(40.0, currentTop, 55.0, currentTop + lineHeight), sumGross.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), sumDeductions.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(70.0, currentTop, 85.0, currentTop + lineHeight), sumAdjustments.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(85.0, currentTop, 100.0, currentTop + lineHeight), sumWithholdings.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(100.0, currentTop, 115.0, currentTop + lineHeight), sumNet.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(115.0, currentTop, 130.0, currentTop + lineHeight), sumTotal.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(130.0, currentTop, 145.0, currentTop + lineHeight), sumAllowances.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(145.0, currentTop, 160.0, currentTop + lineHeight), sumAdditions.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(160.0, currentTop, 175.0, currentTop + lineHeight), sumAdvances.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                if (sumPayable > 0.0)
                {
                    printer.DrawText(Cell(175.0, currentTop, 190.0, currentTop + lineHeight), sumPayable.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                }
            }
            // Third pass: the same filter parameters, with month and year and the type range
            // bounds, feed the per-person list query.
            parameters.Clear();
            AddFilterParameters(parameters);
            parameters.Add(Parameter(StringTable.Get(-598179845), reportYear));
            parameters.Add(Parameter(StringTable.Get(-598179959), monthText));
            parameters.Add(Parameter(StringTable.Get(-598195122), rangeFrom));
            parameters.Add(Parameter(StringTable.Get(-598195122), rangeTo));
            // selection is inserted into the list query text with string.Format, so the query text
            // must contain a {0} placeholder.
            detailQuery = connection.AddQuery(string.Format(listQueryText, selection), parameters, true);
            if (detailQuery.Status)
            {
                double totalFirst = 0.0;
                double totalAdded = 0.0;
                // 999 is above the 175 threshold, so the first person opens a new page, drawn in
                // the day-grid layout because pageKind is set to 3.
                currentTop = 999;
                while (detailQuery.Status)
                {
                    double firstAmount = 0.0;
                    double secondAmount = 0.0;
                    double addedAmount = 0.0;
                    parameters.Clear();
                    parameters.Add(Parameter(StringTable.Get(-598192244), detailQuery.FieldGet(StringTable.Get(-598192230))));
                    parameters.Add(Parameter(StringTable.Get(-598192216), reportYear));
                    parameters.Add(Parameter(StringTable.Get(-598193138), monthText));
                    AddFilterParameters(parameters);
                    // Adds both amount fields of every row from a separate query for this person,
                    // year and month.
                    MyQuery sumQuery = connection.AddQuery(sumQueryText, parameters, true);
                    while (sumQuery.Status)
                    {
                        addedAmount += sumQuery.FieldGetDouble(StringTable.Get(-598180492)) + sumQuery.FieldGetDouble(StringTable.Get(-598193102));
                        sumQuery.Skip();
                    }
                    sumQuery.FreeQuery();
                    string personKey = detailQuery.FieldGet(StringTable.Get(-598192230));
                    string personName = detailQuery.FieldGet(StringTable.Get(-598180562));
                    // Consumes the run of consecutive list rows for one person, so the list query
                    // must be ordered by the person key.
                    while (detailQuery.Status && personKey == detailQuery.FieldGet(StringTable.Get(-598192230)))
                    {
                        if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598195108) || detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598195095))
                        {
                            firstAmount += detailQuery.FieldGetDouble(StringTable.Get(-598180492)) - detailQuery.FieldGetDouble(StringTable.Get(-598180606));
                        }
                        else if (detailQuery.FieldGet(StringTable.Get(-598180127)) == StringTable.Get(-598195102))
                        {
                            secondAmount += detailQuery.FieldGetDouble(StringTable.Get(-598180492)) - detailQuery.FieldGetDouble(StringTable.Get(-598180606));
                        }
                        detailQuery.Skip();
                    }
                    // Needs 5 lines of room, then moves down 15 units. On a day-grid page the
                    // first person lands at 15 + 15 = 30.
                    if (currentTop >= pageHeight - lineHeight * 5)
                    {
                        pageKind = 3;
                        printer.NewPage();
                    }
                    currentTop += lineHeight * 3;
                    printer.DrawText(Cell(1.0, currentTop, 40.0, currentTop + lineHeight), personName, boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                    printer.DrawText(Cell(40.0, currentTop, 55.0, currentTop + lineHeight), firstAmount.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), addedAmount.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    printer.DrawText(Cell(70.0, currentTop, 85.0, currentTop + lineHeight), (firstAmount + addedAmount).ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                    totalFirst += firstAmount;
                    totalAdded += addedAmount;
                    parameters.Clear();
                    parameters.Add(Parameter(StringTable.Get(-598195073), personKey));
                    // The date range covers the whole month as slashed date strings, from day 1 to
                    // the last day computed earlier.
                    parameters.Add(Parameter(StringTable.Get(-598179845), helpers.FormatDateSlashed(monthStart)));
                    parameters.Add(Parameter(StringTable.Get(-598192216), helpers.FormatDateSlashed(monthEnd)));
                    AddFilterParameters(parameters);
                    MyQuery dayQuery = connection.AddQuery(dayQueryText, parameters, true);
                    while (dayQuery.Status)
                    {
                        DateTime day = dayQuery.FieldGetDate(StringTable.Get(-598195187));
                        // Marks each returned day in its own 5-unit cell at x = 80 + day*5: day 1
                        // spans 85-90 and day 31 spans 235-240, matching the header's day numbers.
                        printer.DrawText(Cell(80 + day.Day * 5, currentTop, 80 + day.Day * 5 + 5, currentTop + lineHeight), StringTable.Get(-598195173), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Center);
                        dayQuery.Skip();
                    }
                    connection.FreeQuery(dayQuery);
                    // The rule starts at x=241, just past the cell of day 31.
                    printer.DrawLine(241.0, currentTop + 4, pageWidth, currentTop + 4, Color.FromRgb(0, 0, 0), 1);
                }
                connection.FreeQuery(detailQuery);
                // The totals line is drawn three lines below the last person, with no page check
                // first.
                currentTop += lineHeight * 3;
                printer.DrawText(Cell(1.0, currentTop, 40.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598194777)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                printer.DrawText(Cell(40.0, currentTop, 55.0, currentTop + lineHeight), totalFirst.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), totalAdded.ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
                printer.DrawText(Cell(70.0, currentTop, 85.0, currentTop + lineHeight), (totalFirst + totalAdded).ToString(StringTable.Get(-598192888)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            }
            // Closes the last page, then the document and the output, before checking the page
            // count.
            printer.FinishPage();
            printer.Finish();
            printer.Close();
            Mouse.OverrideCursor = Cursors.Arrow;
            // With no pages, nothing is previewed and a message box is shown instead.
            if (printer.PageCount() > 0)
            {
                printer.ShowPreview();
                if (exportCheckBox.IsChecked.GetValueOrDefault())
                {
                    // The export dialog takes many saved settings, a title built from the
                    // localized report name, year and month name, and the printer's single output
                    // file. One flag is true when a saved setting equals a fixed table value.
                    ExportDialog exportDialog = new ExportDialog(this, reportBuilder.SaveEntry(StringTable.Get(-598195181), null, null, null), reportBuilder.SaveEntry(StringTable.Get(-598195154), null, null, null), reportBuilder.SaveEntry(StringTable.Get(-598195140), null, null, null), reportBuilder.SaveEntry(StringTable.Get(-598194997), null, null, null), reportBuilder.SaveEntry(StringTable.Get(-598194981), null, null, null), strings.Localize(StringTable.Get(-598194525)) + StringTable.Get(-598194988) + reportYear + StringTable.Get(-598184861) + helpers.GetMonthName(helpers.ParseIntOrZero(monthText)), string.Empty, new string[1]
                    {
                        printer.GetOutputFile()
                    }, reportBuilder.SaveEntry(StringTable.Get(-598194962), null, null, null) == StringTable.Get(-598194948), reportBuilder.SaveEntry(StringTable.Get(-598194956), null, null, null), reportBuilder.SaveEntry(StringTable.Get(-598195069), null, null, null), reportBuilder.SaveEntry(StringTable.Get(-598195042), null, null, null), reportBuilder.SaveEntry(StringTable.Get(-598195030), null, null, null));
                    exportDialog.Run();
                }
            }
            else
            {
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598193397)), strings.Localize(StringTable.Get(-598193384)), MessageIcon.Information);
            }
        }
        mainQuery.FreeQuery();
        return false;
    }

    /// <summary>
    /// Page callback that draws the frame, title, header band and column headings for the layout
    /// chosen by pageKind. It leaves currentTop where the first data row's offset is added.
    /// </summary>
    private void DrawPageHeader()
    {
        // Title text is drawn from y=0 before currentTop moves below the headings.
        currentTop = 0;
        pageNumber++;
        // Group row pages and summary pages share a two-row heading band from y=15 to y=25.
        if (pageKind == 1 || pageKind == 2)
        {
            printer.DrawRectangle(0.0, 10.0, pageWidth, pageHeight - 10, Color.FromRgb(0, 0, 0), 1);
            printer.DrawText(Cell(0.0, pageHeight - 9, pageWidth, pageHeight), (string)CommonHelpers.GetSharedValue(StringTable.Get(-598195034)), footerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(0.0, currentTop, 100.0, currentTop + lineHeight * 2), strings.Localize(StringTable.Get(-598194525)), titleStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            // The right-hand title ends with the group's name on group pages and a fixed localized
            // label on summary pages.
            printer.DrawText(Cell(110.0, currentTop, pageWidth, currentTop + lineHeight * 2), reportYear + StringTable.Get(-598184861) + yearInput.Text + StringTable.Get(-598195018) + strings.Localize(StringTable.Get(-598181139)) + StringTable.Get(-598194988) + ((pageKind != 1) ? strings.Localize(StringTable.Get(-598195391)) : groupName), titleStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawRectangle(0.0, 10.0, pageWidth, 15.0, Color.FromRgb(0, 0, 0), 1);
            printer.DrawText(Cell(1.0, 11.0, pageWidth, 15.0), strings.Localize(StringTable.Get(-598195371)) + StringTable.Get(-598181267) + headerName, boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            printer.DrawText(Cell(1.0, 11.0, pageWidth, 15.0), periodTextBox.Text, boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Center);
            // Page number with a localized word, right-aligned in the last 30 units of the header
            // band.
            printer.DrawText(Cell(pageWidth - 30, 11.0, pageWidth - 1, 15.0), pageNumber.ToString() + StringTable.Get(-598184861) + strings.Localize(StringTable.Get(-598181168)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawRectangle(0.0, 15.0, pageWidth, 25.0, Color.FromRgb(0, 0, 0), 1);
            // First heading row at y=16, second at y=21; after adding 5, the headers end at
            // currentTop 26.
            currentTop = 16;
            printer.DrawText(Cell(1.0, currentTop, 40.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195354)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            printer.DrawText(Cell(40.0, currentTop, 55.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195340)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195454)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(70.0, currentTop, 85.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195437)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(85.0, currentTop, 100.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195419)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(100.0, currentTop, 115.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195406)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(115.0, currentTop, 130.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195262)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(130.0, currentTop, 145.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195241)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(145.0, currentTop, 160.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195226)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(160.0, currentTop, 175.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195226)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(175.0, currentTop, 190.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195210)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            // The column above the rule area from x=191 gets a heading only on group row pages.
            if (pageKind == 1)
            {
                printer.DrawText(Cell(191.0, currentTop, pageWidth, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195322)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Center);
            }
            currentTop = 21;
            printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195288)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(85.0, currentTop, 100.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195266)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(100.0, currentTop, 115.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195648)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(130.0, currentTop, 145.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195630)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(145.0, currentTop, 160.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195610)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(160.0, currentTop, 175.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195701)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            currentTop += 5;
        }
        else
        {
            // The day-grid layout has a single heading row, from y=15 to y=20.
            printer.DrawRectangle(0.0, 10.0, pageWidth, pageHeight - 10, Color.FromRgb(0, 0, 0), 1);
            printer.DrawText(Cell(0.0, pageHeight - 9, pageWidth, pageHeight), (string)CommonHelpers.GetSharedValue(StringTable.Get(-598195034)), footerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(0.0, currentTop, 100.0, currentTop + lineHeight * 2), strings.Localize(StringTable.Get(-598194525)), titleStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            printer.DrawText(Cell(110.0, currentTop, pageWidth, currentTop + lineHeight * 2), reportYear + StringTable.Get(-598184861) + yearInput.Text + StringTable.Get(-598195018) + strings.Localize(StringTable.Get(-598181139)) + StringTable.Get(-598194988) + strings.Localize(StringTable.Get(-598195683)), titleStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawRectangle(0.0, 10.0, pageWidth, 15.0, Color.FromRgb(0, 0, 0), 1);
            printer.DrawText(Cell(1.0, 11.0, pageWidth, 15.0), strings.Localize(StringTable.Get(-598195371)) + StringTable.Get(-598181267) + headerName, boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            printer.DrawText(Cell(1.0, 11.0, pageWidth, 15.0), periodTextBox.Text, boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Center);
            printer.DrawText(Cell(pageWidth - 30, 11.0, pageWidth - 1, 15.0), pageNumber.ToString() + StringTable.Get(-598184861) + strings.Localize(StringTable.Get(-598181168)), boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawRectangle(0.0, 15.0, pageWidth, 20.0, Color.FromRgb(0, 0, 0), 1);
            // currentTop stays at 15 after this layout, so the first person's row goes to 30.
            currentTop = 15;
            printer.DrawText(Cell(1.0, currentTop, 40.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195354)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
            printer.DrawText(Cell(40.0, currentTop, 55.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195340)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(55.0, currentTop, 70.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195666)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            printer.DrawText(Cell(70.0, currentTop, 85.0, currentTop + lineHeight), strings.Localize(StringTable.Get(-598194777)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
            // Uses the same year and month parsing as monthStart in PrintReport, so the header and
            // the marks from the day query agree on the month length.
            int daysInMonth = DateTime.DaysInMonth(helpers.ParseIntOrZero(reportYear), helpers.ParseIntOrZero(yearInput.Text));
            for (int i = 1; i <= daysInMonth; i++)
            {
                // Day numbers are padded to two digits and placed at x = 80 + i*5, for example day
                // 10 spans 130-135.
                printer.DrawText(Cell(80 + i * 5, currentTop, 80 + i * 5 + 5, currentTop + lineHeight), helpers.PadNumber(i, 2), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Center);
            }
            printer.DrawText(Cell(226.0, currentTop, pageWidth - 1, currentTop + lineHeight), strings.Localize(StringTable.Get(-598195322)), headerStyle, Color.FromRgb(0, 0, 0), TextAlignment.Center);
        }
    }

    /// <summary>
    /// Always appends exactly four parameters with the same name: four fixed table values when no
    /// filter is selected, otherwise the selected value four times. The query text must expect four
    /// values for this name in this position.
    /// </summary>
    private void AddFilterParameters(List<QueryParameter> parameters)
    {
        if (filterValue == string.Empty)
        {
            parameters.Add(Parameter(StringTable.Get(-598183914), StringTable.Get(-598183900)));
            parameters.Add(Parameter(StringTable.Get(-598183914), StringTable.Get(-598183876)));
            parameters.Add(Parameter(StringTable.Get(-598183914), StringTable.Get(-598183884)));
            parameters.Add(Parameter(StringTable.Get(-598183914), StringTable.Get(-598183732)));
        }
        else
        {
            parameters.Add(Parameter(StringTable.Get(-598183914), filterValue));
            parameters.Add(Parameter(StringTable.Get(-598183914), filterValue));
            parameters.Add(Parameter(StringTable.Get(-598183914), filterValue));
            parameters.Add(Parameter(StringTable.Get(-598183914), filterValue));
        }
    }

    /// <summary>
    /// Builds a named query parameter from a name and a value.
    /// </summary>
    private static QueryParameter Parameter(string name, string value)
    {
        QueryParameter parameter = new QueryParameter();
        parameter.Name = name;
        parameter.Value = value;
        return parameter;
    }

    /// <summary>
    /// The third and fourth arguments are stored as given in Width and Height, and every caller
    /// passes right and bottom coordinates, so Bounds is read with those values.
    /// </summary>
    private static Bounds Cell(double left, double top, double right, double bottom)
    {
        Bounds cell = new Bounds
        {
            Left = left,
            Top = top
        };
        cell.Width = right;
        cell.Height = bottom;
        return cell;
    }
}
