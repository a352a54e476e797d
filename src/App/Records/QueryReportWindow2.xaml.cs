/*
 * Shows a report window where the user enters two codes and a print time. Both codes are checked
 * against the "mKonsen" table, and printing draws a report of records grouped by KODEAGEN, with a
 * subtotal per group and a grand total, optionally saving the same rows to an .xlsx file. The
 * FormController built in SetupForm drives the window: it calls LoadResults on load, the Validate
 * methods for the code fields, and PrintReport on save. The gridRow field is shared between
 * PrintReport and the PrintPageHeader callback. It serves as the vertical write cursor, the page
 * layout limits, the page counter and the header contents, so PrintReport resets it before every
 * print.
 */
using Shared;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace App.Records
{
	/// <summary>
	/// Interaction logic for QueryReportWindow2.xaml
	/// </summary>
	public sealed partial class QueryReportWindow2 : BaseWindow
	{
		/// <summary>
		/// Supplies text conversion, month names and number parsing for the report title, column
		/// text and file names.
		/// </summary>
		private readonly CommonHelpers helpers = new CommonHelpers();
		/// <summary>
		/// Runs the lookup that validates each entered code and returns its Listid text.
		/// </summary>
		private readonly DataLookup lookup = new DataLookup();
		/// <summary>
		/// Shared SQL connection taken from the application's shared values under the "sql" key;
		/// PrintReport opens its report query on it.
		/// </summary>
		private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue("sql");
		private readonly string firstValue = string.Empty;
		private readonly string secondValue = string.Empty;
		private readonly string thirdValue = string.Empty;
		private readonly int level;
		private FormController form;
		/// <summary>
		/// Resolves every caption and label key used below, in the language stored under the
		/// "Language" shared value.
		/// </summary>
		private readonly LocalizedStrings localizer = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));
		private readonly ReportBuilder reportBuilder = new ReportBuilder();
		/// <summary>
		/// Created anew on each successful PrintReport call; PrintPageHeader draws through it, so
		/// the header callback only works while a print is running.
		/// </summary>
		private ReportPrinter printer;
		/// <summary>
		/// The four styles are rebuilt on each print from the font name read from the
		/// "OtherSetOpen" entry.
		/// </summary>
		private TextStyle titleStyle;
		private TextStyle bodyStyle;
		private TextStyle boldStyle;
		private TextStyle smallStyle;
		/// <summary>
		/// Read once in SetupForm and used as a query value, the report title and part of the
		/// document name.
		/// </summary>
		private string helpSetting;
		/// <summary>
		/// Read once in SetupForm; shown after the "PagePer" caption in the header comment.
		/// </summary>
		private string reportSetting;
		/// <summary>
		/// Taken from the "Waktu" field when printing and shown as the header label.
		/// </summary>
		private DateTime printTime;
		/// <summary>
		/// Initialized once here, then reset at the start of each print so page numbering and the
		/// cursor do not carry over from an earlier print.
		/// </summary>
		private GridRow gridRow = CreateGridRow();

        /// <summary>
        /// Stores the first two values and the level, builds the form and shows the window without
        /// blocking. It is owned by the application's main window. The third and fourth arguments
        /// are not stored.
        /// </summary>
        public QueryReportWindow2(string firstValue, string secondValue, string thirdValue, string fourthValue, int level)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            this.firstValue = firstValue;
            this.secondValue = secondValue;
            this.level = level;
            SetupForm();
            Show();
        }

        /// <summary>
        /// Sets the owner before InitializeComponent, then builds the form and shows the window;
        /// the caller gets the window already visible.
        /// </summary>
        public QueryReportWindow2(Window owner)
		{
			Owner = owner;
			InitializeComponent();
			SetupForm();
			Show();
		}

		/// <summary>
		/// The constructor shows the window itself, so the new instance is not kept. The result is
		/// always an empty string, whatever the view contains.
		/// </summary>
		public static string ShowFromArgs(QueryView view)
		{
			new QueryReportWindow2(view.ActiveWindow);
			return string.Empty;
		}

        /// <summary>
        /// Layout values used by PrintReport: Right (5) is the height of one printed line, Top
        /// (270) is the page limit, Left (195) is the printable width, and Bottom counts pages.
        /// With these numbers a new page is started once Row passes 270 - 5 = 265.
        /// </summary>
        private static GridRow CreateGridRow()
        {
            // Row starts at 999, far past 265, so the first page-break check in PrintReport starts
            // a page before any record line is drawn.
            GridRow row = new GridRow
            {
                Row = 999
            };
            row.SetRight(5);
            row.SetLeft(195);
            row.SetTop(270);
            row.SetBottom(0);
            return row;
        }

        /// <summary>
        /// Reads the two settings, then registers the three fields and the load and save handlers
        /// before calling form.Start last.
        /// </summary>
        private void SetupForm()
        {
            // All three optional arguments are null here; only the returned string is kept.
            helpSetting = reportBuilder.SaveEntry("OtherSetHelp", null, null, null);
            reportSetting = reportBuilder.SaveEntry("OtherSetReport", null, null, null);

            // OnRefresh is left null, so only the load and save paths reach this class.
            form = new FormController
            {
                Caption = string.Empty,
                View = this,
                OnLoad = new LoadHandler(LoadResults),
                Mode = EditMode.Report,
                OnSave = new SaveHandler(PrintReport),
                OnRefresh = null,
                CloseButton = reportTypeBox.closeButton
            };

            // First code field, keyed "Tanggal". It has the default "19000101" and the "yyyyMMdd"
            // format, is checked by ValidateFirst, and opens ShowFirstLookup on F1 or from
            // firstButton.
            form.Fields.Add(form.CreateField("Tanggal", "19000101", localizer.Localize("TxtFirstDate"), "0", 2, 0, "yyyyMMdd", new ValidationHandler(ValidateFirst), firstLabel, firstInput, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    trigger = firstButton,
                    handler = new KeyHandler(ShowFirstLookup)
                }
            }, null));

            // Second code field, keyed "Sampai". It is configured like the first but wired to
            // secondInput, ValidateSecond and ShowSecondLookup.
            form.Fields.Add(form.CreateField("Sampai", "19000101", localizer.Localize("TxtLastDate"), "0", 2, 0, "yyyyMMdd", new ValidationHandler(ValidateSecond), secondLabel, secondInput, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    trigger = secondButton,
                    handler = new KeyHandler(ShowSecondLookup)
                }
            }, null));

            // Print time field, keyed "Waktu", defaulting to the current time. It accepts any
            // value through form.AlwaysValid, and F1 opens the form's time picker; it has no
            // trigger button.
            form.Fields.Add(form.CreateField("Waktu", DateTime.Now, localizer.Localize("Time"), "hh:mm:ss", 10, 0, "HH:mm:ss", new ValidationHandler(form.AlwaysValid), dateLabel, dateInput, new List<ShortcutBinding2>
            {
                new ShortcutBinding2
                {
                    key = Key.F1,
                    handler = new KeyHandler(form.PickTime)
                }
            }, null));

            form.Start();
        }

        /// <summary>
        /// Opens a modal picker over "Kodes". The chosen Kode goes to firstInput and its Listid to
        /// firstResult. Returns true whether or not a row was picked.
        /// </summary>
        private bool ShowFirstLookup()
        {
            LookupDialog cp = new LookupDialog(
                "Kodes", new List<DialogField>
                {
                    new DialogField
                    {
                        FieldName = "Kode",
                        Target = firstInput
                    },
                    new DialogField
                    {
                        FieldName = "Listid",
                        Target = firstResult
                    }
                },
                DialogMode.Lookup
            )
            {
                Owner = this
            };
            cp.ShowDialog();
            return true;
        }

        /// <summary>
        /// Looks up the text of the "Tanggal" field in "mKonsen" and writes the returned Listid
        /// text into firstResult. The lookup result becomes the field's validation outcome, so
        /// false rejects the entry.
        /// </summary>
        private bool ValidateFirst()
		{
			// Parameter list passed to the lookup; its single "Kode" entry carries an empty value.
			List<QueryParameter> list = new List<QueryParameter>
			{
                new QueryParameter
                {
                    Name = "Kode",
                    Value = string.Empty
                }
            };
			
            string text;
			bool result = lookup.ExecuteLookupValue(
				form,
				"Tanggal",
				form.GetText("Tanggal"),
				2,
				ValidationMode.Default,
				"mKonsen",
				list,
				"Listid",
				out text
				);
			// Set even when the lookup fails, so the label shows whatever text the lookup returned
			// in that case.
			firstResult.Text = text;
			return result;
		}

        /// <summary>
        /// Same picker as ShowFirstLookup, writing into secondInput and secondResult instead.
        /// </summary>
        private bool ShowSecondLookup()
        {
            LookupDialog cp = new LookupDialog(
                "Kodes",

                new List<DialogField>
                {
                new DialogField
                {
                    FieldName = "Kode",
                    Target = secondInput
                },

                new DialogField
                {
                    FieldName = "Listid",
                    Target = secondResult
                }
                },
                DialogMode.Lookup
            )
            {
                Owner = this
            };
            cp.ShowDialog();
            return true;
        }

        /// <summary>
        /// Same check as ValidateFirst, applied to the "Sampai" field and shown in secondResult.
        /// </summary>
        private bool ValidateSecond()
		{
            List<QueryParameter> list = new List<QueryParameter>
                {
                new QueryParameter
                {
                    Name = "Kode",
                    Value = string.Empty
			    }
            };
			string text;
			bool result = lookup.ExecuteLookupValue(
				form,
				"Sampai",
				form.GetText("Sampai"),
				2,
				ValidationMode.Default,
				"mKonsen",
				list,
				"Listid",
				out text
				);
			secondResult.Text = text;
			return result;
		}

        /// <summary>
        /// Fills both result labels from the codes currently in the inputs, reading Listid from
        /// "mKonsen" by Kode. Always returns true, so loading never fails from here.
        /// </summary>
        private bool LoadResults()
        {
            firstResult.Text = reportBuilder.ReadQueryValue(
                        "mKonsen",
                        "Kode",
                        firstInput.Text,
                        "Listid",
                        null
                    );

            secondResult.Text = reportBuilder.ReadQueryValue(
                "mKonsen",
                "Kode",
                secondInput.Text,
                "Listid",
                null
                );

            return true;
        }

        /// <summary>
        /// Save handler. It builds and previews the report when at least one report type is
        /// checked, then optionally exports to Excel. Any exception is shown as a "MsgOpenFail"
        /// message. It returns false in every case, both after printing and after an error.
        /// </summary>
        private bool PrintReport()
        {
            try
            {
                // Joins the ids of the checked items in reportTypeBox; with none checked the text
                // is empty and the method does nothing.
                string text = reportBuilder.JoinCheckedIds(reportTypeBox.GetItems());
                if (text != string.Empty)
                {
                    // Output path under a Logs folder next to the running executable; it is passed
                    // to the printer below.
                    string path = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(@"Logs\Lap2K2FParam", helpers.ConvertSymbols(reportSetting)));
                    printTime = form.GetDate("Waktu");

                    string fontName = reportBuilder.SaveEntry("OtherSetOpen", null, null, null);
                    // Resets the cursor past the page limit and the page counter to zero, so a
                    // repeated print starts on a fresh page 1.
                    gridRow.Row = 999;
                    gridRow.SetBottom(0);

                    // Opens the report query for the checked agent ids. The list carries four
                    // parameters, and the last two share the name "@Listid", one with each input's
                    // text.
                    MyQuery myQuery = connection.AddQuery
                    (
                        "SELECT kd_lainan922kc,kiosdeposit,DTAWAL,DTAKHIR,kd_pnjmn,"
                        + "flagsyariah,nmkode FROM kredit_lainan922kc WHERE kd_agen=@kd_agen ",

                        new List<QueryParameter>
                        {
                            new QueryParameter
                            {
                                Name = "@kd_agen",
                                Value = text
                            },

                            new QueryParameter
                            {
                                Name = "@Kode",
                                Value = helpSetting
                            },

                            new QueryParameter
                            {
                                Name = "@Listid",
                                Value = firstInput.Text
                            },

                            new QueryParameter
                            {
                                Name = "@Listid",
                                Value = secondInput.Text
                            }
                        },
                        true
                    );

                    // Status is false when the query has no current record; then nothing is drawn
                    // and the query is only freed.
                    if (myQuery.Status)
                    {
                        // The page orientation comes from sourceBox: "Portrait" selects Portrait
                        // and anything else Landscape. PrintPageHeader is passed as the header
                        // callback, Left (195) is the width, and the document name is made from
                        // helpSetting and the month names of both codes. The name ends with an
                        // orientation word chosen from the same selection.
                        printer = new ReportPrinter(
                            this,
                            localizer.Localize("MainTitle"),
                            PageOrientation3.Default,
                            PageOrientation2.Left,
                            new Action(PrintPageHeader),
                            Alignment.Left,
                            (string)reportTypeBox.sourceBox.SelectedValue == "Portrait" ? Orientation2.Portrait : Orientation2.Landscape,
                            gridRow.GetLeft(),
                            path,
                            "Custno:" +
                            helpSetting +
                            "-" +
                            helpers.ConvertSymbols(
                                helpers.GetMonthName(
                                    helpers.ParseIntOrZero(firstInput.Text))) +
                            "-" +
                            helpers.ConvertSymbols(
                                helpers.GetMonthName(
                                    helpers.ParseIntOrZero(secondInput.Text))) +
                            (
                                (string)reportTypeBox.sourceBox.SelectedValue == "Portrait"
                                ? " LandScape"
                                : " Portrait"
                            ));

                        // Title style: bold at size 14 in the configured font. In each LoadFont
                        // call the third flag matches the style's bold setting.
                        titleStyle =
                            new TextStyle
                            {
                                Name = fontName,
                                Family = new System.Windows.Media.FontFamily(fontName)
                            };

                        titleStyle.SetBold(true);
                        titleStyle.SetUnderline(false);
                        titleStyle.SetItalic(false);
                        titleStyle.Size = printer.GetFontSize(14);
                        titleStyle.Font = printer.LoadFont(fontName, false, true, false);
                        // Body style: plain at size 9, used for column headings and data cells.
                        bodyStyle = new TextStyle
                        {
                            Name = fontName,
                            Family = new System.Windows.Media.FontFamily(fontName)
                        };
                        bodyStyle.SetBold(false);
                        bodyStyle.SetUnderline(false);
                        bodyStyle.SetItalic(false);
                        bodyStyle.Size = printer.GetFontSize(9);
                        bodyStyle.Font = printer.LoadFont(fontName, false, false, false);
                        // Bold style: bold at size 9, used for the subtotal and total lines.
                        boldStyle =
                            new TextStyle
                            {
                                Name = fontName,
                                Family = new System.Windows.Media.FontFamily(fontName)
                            };
                        
                        boldStyle.SetBold(true);
                        boldStyle.SetUnderline(false);
                        boldStyle.SetItalic(false);
                        boldStyle.Size = printer.GetFontSize(9);
                        boldStyle.Font = printer.LoadFont(fontName, false, true, false);
                        // Small style: plain at size 7, handed to the header as its tertiary
                        // style.
                        smallStyle = new TextStyle
                        {
                            Name = fontName,
                            Family = new System.Windows.Media.FontFamily(fontName)
                        };
                        smallStyle.SetBold(false);
                        smallStyle.SetUnderline(false);
                        smallStyle.SetItalic(false);
                        smallStyle.Size = printer.GetFontSize(7);
                        smallStyle.Font = printer.LoadFont(fontName, false, false, false);

                        // Fills the header that PrintPageHeader draws on each page: name and
                        // title, the period comment, the print time and the three styles. Code is
                        // left empty until the first page header sets the page number.
                        gridRow.Row = 999;
                        gridRow.SetName(localizer.Localize("MainTitle"));

                        gridRow.SetTitle(helpSetting);

                        gridRow.SetComment(localizer.Localize("PagePer") +
                            "  : " + reportSetting);

                        gridRow.SetLabel(helpers.FormatDate(printTime));

                        gridRow.SetCode(string.Empty);
                        gridRow.primary = titleStyle;
                        gridRow.secondary = boldStyle;
                        gridRow.tertiary = smallStyle;
                        gridRow.SetEntries(new List<LabelInfo2>());

                        // Column headings. Each heading's Left and Top pair up with the Left and
                        // Width of its data cell below, for example 16 and 100 for the customer
                        // code column.
                        LabelInfo2 item = new LabelInfo2
                        {
                            Left = 1.0
                        };
                        item.Top = 15.0;
                        item.Desc = localizer.Localize("Lbl2K2FNICE");
                        item.Alignment = TextAlignment.Left;
                        item.owner = bodyStyle;
                        gridRow.GetItems().Add(item);

                        LabelInfo2 item2 = new LabelInfo2
                        {
                            Left = 16.0
                        };
                        item2.Top = 100.0;
                        item2.Desc = localizer.Localize("Lbl2K2KTEUTama");
                        item2.Alignment = TextAlignment.Left;
                        item2.owner = bodyStyle;
                        gridRow.GetItems().Add(item2);

                        LabelInfo2 item3 = new LabelInfo2
                        {
                            Left = 101.0
                        };
                        item3.Top = 115.0;
                        item3.Desc = localizer.Localize("Lbl2K2KAP");
                        item3.Alignment = TextAlignment.Left;
                        item3.owner = bodyStyle;
                        gridRow.GetItems().Add(item3);

                        LabelInfo2 item4 = new LabelInfo2
                        {
                            Left = 116.0
                        };
                        item4.Top = 170.0;
                        item4.Desc = localizer.Localize("Lbl2K2Masks");
                        item4.Alignment = TextAlignment.Left;
                        item4.owner = bodyStyle;
                        gridRow.GetItems().Add(item4);

                        LabelInfo2 item5 = new LabelInfo2
                        {
                            Left = 171.0
                        };
                        item5.Top = 189.0;
                        item5.Desc = localizer.Localize("Lbl2K2Nominal");
                        item5.Alignment = TextAlignment.Right;
                        item5.owner = bodyStyle;
                        gridRow.GetItems().Add(item5);
                        // Resets the column counter before the single detail column is added.
                        gridRow.SetPriority(0);
                        gridRow.SetEntries(new List<DetailColumn>());

                        // Spans the page width from Left 1 to 194 (Left 195 minus 1) and shows the
                        // two month names, e.g. inputs "1" and "3" give the first month name, a
                        // dash, then the third.
                        DetailColumn detail = new DetailColumn
                        {
                            Desc = helpers.GetMonthName(helpers.ParseIntOrZero(firstInput.Text)) + "-" + helpers.GetMonthName(
                                helpers.ParseIntOrZero(secondInput.Text))
                        };
                        detail.SetAlignment(TextAlignment.Center);
                        detail.Left = 1.0;
                        detail.SetWidth(gridRow.GetLeft() - 1);
                        detail.Style = bodyStyle;
                        DetailColumn column = detail;
                        GridRow row = gridRow;

                        // Reads the counter and advances it: this column gets index 0 and the
                        // counter becomes 1.
                        int priority = row.GetPriority();
                        row.SetPriority(priority + 1);
                        column.SetIndex(priority);
                        gridRow.GetEntries().Add(detail);
                        // Grand total of "kobn" over every record, built up from the group
                        // subtotals.
                        double total = 0.0;


                        // Outer loop: one pass per run of consecutive records sharing a KODEAGEN
                        // value. The inner loop calls Skip until the value changes or the records
                        // run out. Groups are only correct if the query returns records of one
                        // agent next to each other.
                        while (myQuery.Status)
                        {
                            // With Row still at 999 on the first pass, this check starts the first
                            // page.
                            if (gridRow.Row > gridRow.GetTop() - gridRow.GetRight())
                            {
                                printer.NewPage();
                            }
                            double subtotal = 0.0;
                            string agent = myQuery.FieldGet("KODEAGEN");
                            // Inner loop: one printed line per record, as long as records remain
                            // and the agent value is unchanged.
                            while (myQuery.Status && agent == myQuery.FieldGet("KODEAGEN"))
                            {

                                // Moves the cursor down one line (5) and starts a new page once it
                                // passes 265.
                                gridRow.Row += gridRow.GetRight();
                                if (gridRow.Row > gridRow.GetTop() - gridRow.GetRight())
                                {
                                    printer.NewPage();
                                }

                                // The same "kobn" value is added to the subtotal and printed in
                                // the amount column, so the printed subtotal equals the sum of the
                                // printed amounts. For example, 100 and 250.5 give a subtotal
                                // shown as "350.50".
                                subtotal += myQuery.FieldGetDouble("kobn");

                                // In these cells, the values set as Width and Height are the
                                // cell's right and lower edges rather than sizes. Width 15 ends
                                // just before the next cell's Left of 16, and Height is Row plus
                                // one line.
                                Bounds bounds
                                    = new Bounds
                                    {
                                        Left = 1,
                                        Top = gridRow.Row
                                    };

                                bounds.Width = 15;
                                bounds.Height = gridRow.Row + gridRow.GetRight();

                                printer.DrawText(
                                    bounds,
                                    myQuery.FieldGet("KODEAGEN")
                                    , bodyStyle,
                                    System.Windows.Media.Color.FromRgb(
                                        0,
                                        0,
                                        0
                                        ),

                                    TextAlignment.Left);

                                Bounds bounds2 =
                                    new Bounds
                                    {
                                        Left = 16.0,
                                        Top = gridRow.Row
                                    };

                                bounds2.Width = 100.0;
                                bounds2.Height = gridRow.Row + gridRow.GetRight();
                                printer.DrawText(
                                    bounds2,
                                    myQuery.FieldGet("mKonsen.KODE_NASABAH")
                                    , bodyStyle,
                                    System.Windows.Media.Color.FromRgb(
                                        0,
                                        0,
                                        0
                                        ),

                                    TextAlignment.Left);
                                Bounds bounds3
                                    =
                                    new Bounds
                                    {
                                        Left = 101.0,
                                        Top = gridRow.Row

                                };

                                bounds3.Width = 115.0;
                                bounds3.Height = gridRow.Row + gridRow.GetRight();

                                printer.DrawText(

                                    bounds3,
                                    myQuery.FieldGet("mKonsen.NAMADEBITUR")
                                    , bodyStyle,

                                    System.Windows.Media.Color.FromRgb(
                                        0,
                                        0,
                                        0
                                        ),

                                    TextAlignment.Left);

                                Bounds bounds4
                                    =
                                    new Bounds
                                    {
                                        Left = 116.0,
                                        Top = gridRow.Row
                                    };

                                bounds4.Width = 170.0;
                                bounds4.Height = gridRow.Row + gridRow.GetRight();
                                printer.DrawText(
                                    bounds4,
                                    myQuery.FieldGet("mKonsen.kMSCcDplkKonsen")
                                    , bodyStyle,

                                    System.Windows.Media.Color.FromRgb(
                                        0,
                                        0,
                                        0

                                        ),

                                    TextAlignment.Left);

                                Bounds
                                    bounds5
                                    =
                                    new Bounds
                                    {
                                        Left = 171.0,
                                        Top = gridRow.Row
                                    };

                                bounds5.Width = 189.0;
                                bounds5.Height = gridRow.Row + gridRow.GetRight();
                                // Formats with "#,#0.00": 1234.5 prints as "1,234.50" with group
                                // separators, and 0 as "0.00"; the separators follow the current
                                // culture. The cell is right-aligned so the decimal points line
                                // up.
                                printer.DrawText(
                                    bounds5,
                                    myQuery.FieldGetDouble("kobn").ToString("#,#0.00"), bodyStyle,
                                    System.Windows.Media.Color.FromRgb(
                                        0,
                                        0,
                                        0
                                        ),

                                    TextAlignment.Right);
                                // Moves to the next record; once none remain, Status turns false
                                // and both loops end.
                                myQuery.Skip();
                            }
                            // After the group, moves down one more line, checks for a page break,
                            // then adds the subtotal into the grand total.
                            gridRow.Row += gridRow.GetRight();
                            if (gridRow.Row > gridRow.GetTop() - gridRow.GetRight())
                            {
                                printer.NewPage();
                            }
                            total += subtotal;

                            Bounds bounds6
                                =
                                new Bounds
                                {
                                    Left = 1.0,
                                    Top = gridRow.Row
                                };

                            bounds6.Width = 100.0;
                            bounds6.Height = gridRow.Row + gridRow.GetRight();
                            printer.DrawText(
                                bounds6,
                                localizer.Localize("Lbl2K2SubTotal")
                                , boldStyle,
                                System.Windows.Media.Color.FromRgb(
                                    0,
                                    0,
                                    0
                                    ),

                                    TextAlignment.Left);


                            Bounds bounds7 =
                                new Bounds
                                {
                                    Left = 171.0,
                                    Top = gridRow.Row
                                };

                            bounds7.Width = 189.0;
                            bounds7.Height = gridRow.Row + gridRow.GetRight();
                            printer.DrawText(
                                bounds7,
                                subtotal.ToString("#,#0.00"), boldStyle,
                                System.Windows.Media.Color.FromRgb(
                                    0,
                                    0,
                                    0
                                    ),
                                    TextAlignment.Right);
                        }
                        // Grand total line, placed one line below the last subtotal with the same
                        // page-break check.
                        gridRow.Row += gridRow.GetRight();
                        if (gridRow.Row > gridRow.GetTop() - gridRow.GetRight())
                        {
                            printer.NewPage();
                        }
                        Bounds bounds8
                            =
                            new Bounds
                            {

                                Left = 1.0,
                                Top = gridRow.Row
                            };

                        bounds8.Width = 100.0;
                        bounds8.Height = gridRow.Row + gridRow.GetRight();
                        printer.DrawText(
                            bounds8,
                            localizer.Localize(
                                "Lbl2K2Total"
                            ), boldStyle

                            , System.Windows.Media.Color.FromRgb(
                                0,
                                0,
                                0
                                ),
                            TextAlignment.Left);

                        Bounds bounds9 =
                            new Bounds
                            {
                                Left = 171.0,
                                Top = gridRow.Row
                            };

                        bounds9.Width = 189.0;
                        bounds9.Height = gridRow.Row + gridRow.GetRight();
                        printer.DrawText(bounds9,
                            total.ToString("#,#0.00"),

                            boldStyle,
                            System.Windows.Media.Color.FromRgb(
                                0,
                                0,
                                0
                            ),

                            TextAlignment.Right);

                        // Closes the last page and the document and saves it. The preview opens
                        // only if at least one page was produced.
                        printer.EndPage();
                        printer.EndDocument();
                        printer.Save();
                        if (printer.GetPageCount() > 0)
                        {
                            printer.ShowPreview();
                        }
                        // Optional Excel export into an Excel folder next to the executable, using
                        // the same columns as the printed report.
                        if (exportCheckBox.IsChecked == true)
                        {
                            path = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(@"Excel\Lap2K2F", helpers.ConvertSymbols(reportSetting)));
                            FileSystemHelper.TryCreateDirectory(path);
                            // The print loop left the query with no current record, so it is
                            // refreshed before SaveToXls reads the rows.
                            myQuery.Refresh(true);

                            // The file is named from both month names, e.g. "Lap2K2F_" + first
                            // month + "-" + second month + ".xlsx". Input text that does not parse
                            // as a number becomes 0 before the month name is looked up.
                            string fileName = Path.Combine(path, "Lap2K2F_"
                                + helpers.GetMonthName(helpers.ParseIntOrZero(firstInput.Text))
                                + "-"
                                + helpers.GetMonthName(helpers.ParseIntOrZero(secondInput.Text)) + ".xlsx");

                            // Each descriptor pairs a localized heading (Desc) with the query
                            // field it exports, set through SetNote.
                            ItemDescriptor2 agentColumn = new ItemDescriptor2
                            {
                                Desc = localizer.Localize("Lbl2K2FNICE")
                            };
                            agentColumn.SetNote("KODEAGEN");

                            ItemDescriptor2 customerColumn = new ItemDescriptor2
                            {
                                Desc = localizer.Localize("Lbl2K2KTEUTama")
                            };
                            customerColumn.SetNote("mKonsen.KODE_NASABAH");

                            ItemDescriptor2 debtorColumn = new ItemDescriptor2
                            {
                                Desc = localizer.Localize("Lbl2K2KAP")
                            };
                            debtorColumn.SetNote("mKonsen.NAMADEBITUR");

                            ItemDescriptor2 maskColumn = new ItemDescriptor2
                            {
                                Desc = localizer.Localize("Lbl2K2Masks")
                            };
                            maskColumn.SetNote("mKonsen.kMSCcDplkKonsen");

                            ItemDescriptor2 amountColumn = new ItemDescriptor2
                            {
                                Desc = localizer.Localize("Lbl2K2Nominal")
                            };
                            amountColumn.SetNote("kobn");

                            myQuery.SaveToXls(this, fileName,
                            new List<ItemDescriptor2>
                            {
                                agentColumn,
                                customerColumn,
                                debtorColumn,
                                maskColumn,
                                amountColumn
                            }
                        );
                        }

                    }

                    // Runs whenever the checked-id text is non-empty, whether or not records were
                    // found. It is skipped when an exception jumps to the handler below.
                    myQuery.FreeQuery();
                }
            }

            catch (Exception ex)

            {

                // Shows the exception message under the localized "MsgOpenFail" caption, with an
                // error icon and this window as owner.
                DialogService.ShowMessage(
                    this,
                    localizer.Localize("MsgOpenFail"),
                    ex.Message,
                    MessageIcon.Error
                    );
            }
            return false;

        }

        /// <summary>
        /// Page header callback handed to the printer. Each call raises the page counter in Bottom
        /// by one and writes it into Code before drawing, so the first call shows "1." followed by
        /// the "PagePer" text. PrintReport resets Bottom to 0 so each print counts from 1.
        /// </summary>
        private void PrintPageHeader()
        {
            gridRow.SetBottom(gridRow.GetBottom() + 1);
            gridRow.SetCode(gridRow.GetBottom().ToString() + "." + localizer.Localize("PagePer"));
            printer.DrawHeader(gridRow);
        }
    }
}
