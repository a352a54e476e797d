/*
 * Shows a report-options window and prints a paginated statement of the records checked in the
 * options panel. A FormController built in InitializeForm holds three date fields and calls
 * LoadReportTypes to fill the report-type list and PrintReport to print. PrintStatement reads the
 * main query row by row, groups rows that share a code, and runs a balance query for each row and,
 * if details are on, a detail query. It keeps running totals and prints them at the end before
 * showing a preview. The shared gridRow carries the vertical print position, the line step, the
 * page limit and the page counter, which BreakPageIfFull and PrintPageHeader read and change.
 */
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
    public sealed partial class ReportWindow3 : BaseWindow
    {
        private readonly CommonHelpers helpers = new CommonHelpers();
        private readonly DataLookup lookup = new DataLookup();
        /// <summary>
        /// The shared connection object is fetched once when the window is built, and every query
        /// in PrintStatement runs through it.
        /// </summary>
        private readonly Shared.MyConnect connection = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));

        string connName = string.Empty;
        string firmId = string.Empty;
        int year;

        FormController form;

        List<LookupItem> reportTypes;

        /// <summary>
        /// Localizer for every label, heading and message text shown or printed by this window.
        /// </summary>
        private readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
        private readonly ReportBuilder reportBuilder = new ReportBuilder();

        ReportPrinter printer;

        TextStyle titleStyle;
        TextStyle normalStyle;
        TextStyle boldStyle;
        TextStyle smallStyle;

        /// <summary>
        /// Read from saved entries in InitializeForm and then used as the year query parameter and
        /// in the printed title and header.
        /// </summary>
        private string periodYear;
        private string companyName;
        private DateTime reportDate;

        /// <summary>
        /// Shared layout state for the print run: Row is the current vertical position, Right is
        /// added to Row for each printed line, Top is the page limit checked by BreakPageIfFull,
        /// Left goes to ReportPrinter and Bottom counts pages.
        /// </summary>
        GridRow gridRow = CreateGridRow();

        public ReportWindow3(string connName, string firmId, string sub, string title, int year)
        {
            InitializeComponent();

            // Owned by the application's main window, so the report window stays tied to it.
            Owner = Application.Current.MainWindow;

            this.connName = connName;
            this.firmId = firmId;
            this.year = year;

            // The form must be built before Show, because InitializeForm creates the input fields
            // and wires the load and print handlers.
            InitializeForm();

            Show();
        }

        /// <summary>
        /// With this constructor connName, firmId and year keep their defaults, so InitializeForm's
        /// year fallback skips the zero year and uses the current year.
        /// </summary>
        public ReportWindow3(System.Windows.Window own)
        {
            Owner = own;

            InitializeComponent();

            InitializeForm();
            Show();
        }

        /// <summary>
        /// The window shows itself from its constructor, so the caller only receives an empty
        /// string.
        /// </summary>
        public static string ShowFor(QueryView view)
        {
            new ReportWindow3(view.ActiveWindow);

            return string.Empty;
        }

        /// <summary>
        /// Row 999 is above the page limit, so the first BreakPageIfFull call of a run moves to a
        /// new page. With Right 4 and Top 270, a line goes to a new page once Row passes 266.
        /// </summary>
        private static GridRow CreateGridRow()
        {
            GridRow row = new GridRow { Row = 999 };
            row.SetRight(4);
            row.SetLeft(195);
            row.SetTop(270);
            row.SetBottom(0);
            return row;
        }

        /// <summary>
        /// Index 0 hides and disables the date range and offers the details checkbox, and any other
        /// index does the reverse. Hiding the checkbox does not clear it, and PrintStatement still
        /// reads its checked state.
        /// </summary>
        private void ModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ModeComboBox.SelectedIndex == 0)
            {
                DateRangeLabel.Visibility = Visibility.Hidden;
                StartDateBox.Visibility = Visibility.Hidden;
                EndDateBox.Visibility = Visibility.Hidden;
                StartDateBox.IsEnabled = false;
                EndDateBox.IsEnabled = false;
                IncludeDetailsCheckBox.Visibility = Visibility.Visible;
            }
            else
            {
                DateRangeLabel.Visibility = Visibility.Visible;
                StartDateBox.Visibility = Visibility.Visible;
                EndDateBox.Visibility = Visibility.Visible;
                StartDateBox.IsEnabled = true;
                EndDateBox.IsEnabled = true;
                IncludeDetailsCheckBox.Visibility = Visibility.Hidden;
            }
        }

        private void InitializeForm()
        {
            // Both values come from saved entries and feed the title, header and query parameters
            // when printing.
            periodYear = reportBuilder.SaveEntry(StringTable.Get(-598187662), null, null, null);

            companyName = reportBuilder.SaveEntry(StringTable.Get(-598180885), null, null, null);

            // Falls back to the constructor year, then to the current year. For example, an empty
            // saved year parses to 0 and, with year 0, gives DateTime.Now.Year, so the range runs
            // from 1 January to 31 December of that year.
            int windowYear = helpers.ParseIntOrZero(periodYear);
            if (windowYear <= 0)
            {
                windowYear = year > 0 ? year : DateTime.Now.Year;
            }
            DateTime startDate = new DateTime(windowYear, 1, 1);
            DateTime endDate = new DateTime(windowYear, 12, 31);

            // clsHelper and catchAction point the controller at LoadReportTypes and PrintReport,
            // so the controller is what fills the list and starts printing.
            form = new FormController
            {
                tmpMaskName = string.Empty,
                ownWindow = this,
                clsHelper = new LoadHandler(LoadReportTypes),
                MethodId = EditMode.Report,
                catchAction = new SaveHandler(PrintReport),
                helpButton = null,
                closeButton = OptionsPanel.closeButton,
            };
            // Start-of-range date field, defaulting to 1 January of the chosen year. F1 opens the
            // controller's picker, and ValidateField checks the entry.
            form.lfInput.Add(
                form.AddField(
                    StringTable.Get(-598193270),
                    startDate,
                    strings.Localize(StringTable.Get(-598153180)),
                    StringTable.Get(-598181677),
                    10, 0,
                    StringTable.Get(-598181653),
                    new ValidationHandler(form.ValidateField),
                    DateRangeLabel,
                    StartDateBox,
                    new List<ShortcutBinding2>
                    {
                        new ShortcutBinding2
                        {
                            key = Key.F1,
                            handler = new KeyHandler(form.OpenPicker)
                        },
                    },
                    null
                )
            );
            // End-of-range date field, defaulting to 31 December. It shares DateRangeLabel with
            // the start field, which ModeComboBox_SelectionChanged shows and hides.
            form.lfInput.Add(
                form.AddField(
                    StringTable.Get(-598193235),
                    endDate,
                    strings.Localize(StringTable.Get(-598153180)),
                    StringTable.Get(-598181677),
                    10, 0,
                    StringTable.Get(-598181653),
                    new ValidationHandler(form.ValidateField),
                    DateRangeLabel,
                    EndDateBox,
                    new List<ShortcutBinding2>
                    {
                        new ShortcutBinding2
                        {
                            key = Key.F1,
                            handler = new KeyHandler(form.OpenPicker)
                        },
                    },
                    null
                )
            );
            // Report date field, defaulting to now. PrintStatement reads it back by the same key
            // to print it in the page header.
            form.lfInput.Add(
                form.AddField(
                    StringTable.Get(-598188918),
                    System.DateTime.Now,
                    strings.Localize(StringTable.Get(-598181696)),
                    StringTable.Get(-598181677),
                    10, 0,
                    StringTable.Get(-598181653),
                    new ValidationHandler(form.ValidateField),
                    ReportDateLabel,
                    ReportDateBox,
                    new List<ShortcutBinding2>
                    {
                        new ShortcutBinding2
                        {
                            key = Key.F1,
                            handler = new KeyHandler(form.OpenPicker)
                        },
                    },
                    null
                )
            );
            // Called only after all three fields are added to lfInput.
            form.Initialize();
        }

        /// <summary>
        /// Selecting index 0 applies the first report type's visibility settings through
        /// ModeComboBox_SelectionChanged. Returning true lets the controller continue.
        /// </summary>
        private bool LoadReportTypes()
        {
            reportTypes = reportBuilder.GetRatingOptions();

            ModeComboBox.ItemsSource = reportTypes;
            ModeComboBox.SelectedIndex = 0;

            return true;
        }

        /// <summary>
        /// Chooses a print routine by comparing the selected item's Item value with two keys. If
        /// neither key matches, nothing prints. It returns false in every case.
        /// </summary>
        private bool PrintReport()
        {
            LookupItem selectedReports = (LookupItem)ModeComboBox.SelectedItem;
            if (selectedReports.Item == StringTable.Get(-598194948))
            {
                PrintStatement();
            }
            else if (selectedReports.Item == StringTable.Get(-598183876))
            {
                PrintAlternateReport();
            }

            return false;
        }

        private void PrintAlternateReport()
        {
        }

        /// <summary>
        /// Uses printer for Size and Font, so it can only run after PrintStatement has created the
        /// ReportPrinter. Italic and underline are always off.
        /// </summary>
        private TextStyle CreateStyle(string fontName, bool bold, int size)
        {
            TextStyle style = new TextStyle { Name = fontName, Family = new FontFamily(fontName) };
            style.SetBold(bold);
            style.SetItalic(false);
            style.SetUnderline(false);
            style.Size = printer.FontSize(size);
            style.Font = printer.CreateFont(fontName, false, bold, false);
            return style;
        }

        /// <summary>
        /// Adds one column heading to gridRow's item list, with localized text and normalStyle.
        /// This means normalStyle must already be created when it is called.
        /// </summary>
        private void AddColumn(double left, double right, string key, TextAlignment alignment)
        {
            LabelInfo2 column = new LabelInfo2 { Left = left };
            column.Top = right;
            column.Desc = strings.Localize(key);
            column.Alignment = alignment;
            column.owner = normalStyle;
            gridRow.GetItems().Add(column);
        }

        /// <summary>
        /// Draws text at the current Row. Height is Row plus the line step, right goes in as Width,
        /// and the text is printed with normalStyle in the given color and alignment.
        /// </summary>
        private void DrawCell(double left, double right, string text, Color color, TextAlignment alignment)
        {
            Bounds bounds = new Bounds { Left = left, Top = gridRow.Row };
            bounds.Width = right;
            bounds.Height = gridRow.Row + gridRow.GetRight();
            printer.lfLineIndiPages(bounds, text, normalStyle, color, alignment);
        }

        /// <summary>
        /// Asks the printer for a new page once Row goes past the page limit minus one line step.
        /// Any caller can force a break by setting Row above that limit, for example to 999.
        /// </summary>
        private void BreakPageIfFull()
        {
            if (gridRow.Row > gridRow.GetTop() - gridRow.GetRight())
            {
                printer.lfOutput();
            }
        }

        private static QueryParameter CreateParameter(string name, string value)
        {
            QueryParameter parameter = new QueryParameter();
            parameter.Name = name;
            parameter.Value = value;
            return parameter;
        }

        /// <summary>
        /// Any exception anywhere in the run is caught below and shown as an error dialog. If no
        /// item is checked in the options panel, nothing is printed.
        /// </summary>
        private void PrintStatement()
        {
            try
            {
                string selectedIds = reportBuilder.JoinCheckedIds(OptionsPanel.GetItems());

                if (selectedIds != string.Empty)
                {
                    Color black = Color.FromRgb(0, 0, 0);
                    Color blue = Color.FromRgb(0, 0, 255);
                    Color red = Color.FromRgb(255, 0, 0);

                    // The output file sits next to the running executable. Its name comes from a
                    // format string filled with the company name after ConvertSymbols.
                    string fullPathforReport = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-598193224), helpers.ConvertSymbols(companyName)));

                    reportDate = form.GetDate(StringTable.Get(-598188918));

                    string fontName = reportBuilder.SaveEntry(StringTable.Get(-598153162), null, null, null);

                    // Resets the position and the page counter for each run, so a new page starts
                    // at once and page numbers start again at 1.
                    gridRow.Row = 999;
                    gridRow.SetBottom(0);

                    string balanceSql = StringTable.Get(-598153017);
                    string detailSql = StringTable.Get(-598153413);

                    // The main query selects rows by the joined ids. Status is true while a
                    // current row is available, and Skip moves to the next one.
                    Shared.MyQuery firstQuery = connection.AddQuery(string.Format(StringTable.Get(-598153497), selectedIds), new List<QueryParameter>(), true);

                    if (firstQuery.Status)
                    {
                        // PrintPageHeader is passed in as the page-header callback. The same
                        // source-box choice sets landscape or portrait and picks the suffix added
                        // to the title after periodYear.
                        printer = new ReportPrinter(
                            this,
                            strings.Localize(StringTable.Get(-598153905)),
                            PageOrientation3.Default,
                            PageOrientation2.Portrait,
                            new Action(PrintPageHeader),
                            global::Alignment.Left,
                            (string)OptionsPanel.sourceBox.SelectedValue == StringTable.Get(-598183685) ? Orientation2.Landscape : Orientation2.Portrait,
                            gridRow.GetLeft(),
                            fullPathforReport,
                            StringTable.Get(-598153890) + periodYear + ((string)OptionsPanel.sourceBox.SelectedValue == StringTable.Get(-598183685) ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));

                        // Styles are created after the printer because CreateStyle reads the
                        // printer's font size and font.
                        titleStyle = CreateStyle(fontName, true, 14);
                        normalStyle = CreateStyle(fontName, false, 8);
                        boldStyle = CreateStyle(fontName, true, 8);
                        smallStyle = CreateStyle(fontName, false, 7);

                        gridRow.Row = 999;
                        gridRow.SetRight(4);
                        gridRow.SetName(strings.Localize(StringTable.Get(-598153905)));
                        gridRow.SetTitle(periodYear);
                        gridRow.SetComment(strings.Localize(StringTable.Get(-598189146)) + StringTable.Get(-598181267) + companyName);
                        gridRow.SetLabel(helpers.FormatDate(reportDate));
                        gridRow.SetCode(string.Empty);

                        gridRow.primary = titleStyle;
                        gridRow.secondary = boldStyle;
                        gridRow.tertiary = smallStyle;

                        // The column headings added below go into gridRow's items, with widths
                        // running from 1 to 189.
                        gridRow.SetEntries(new List<LabelInfo2>());

                        AddColumn(1, 15, StringTable.Get(-598204845), TextAlignment.Left);
                        AddColumn(16, 60, StringTable.Get(-598153881), TextAlignment.Left);
                        AddColumn(61, 85, StringTable.Get(-598201084), TextAlignment.Left);
                        AddColumn(86, 110, StringTable.Get(-598201070), TextAlignment.Left);
                        AddColumn(111, 135, StringTable.Get(-598153872), TextAlignment.Right);
                        AddColumn(136, 160, StringTable.Get(-598153971), TextAlignment.Right);
                        AddColumn(161, 189, StringTable.Get(-598153956), TextAlignment.Right);

                        gridRow.SetPriority(0);

                        gridRow.SetEntries(new List<DetailColumn>());

                        string amountFormat = StringTable.Get(-598181322);
                        string codeField = StringTable.Get(-598200970);
                        string startField = StringTable.Get(-598201084);
                        string endField = StringTable.Get(-598201070);

                        // Running totals for the three amount columns, printed once after the last
                        // row.
                        double amountTotal = 0, paidTotal = 0, remainingTotal = 0;

                        // The outer loop takes one group of consecutive rows sharing a code. The
                        // inner loop prints every row of that group and advances the query.
                        while (firstQuery.Status)
                        {
                            BreakPageIfFull();

                            string code = firstQuery.FieldGet(codeField);

                            while (firstQuery.Status && code == firstQuery.FieldGet(codeField))
                            {
                                BreakPageIfFull();

                                double amount = firstQuery.FieldGetDouble(StringTable.Get(-598201056));
                                amountTotal += amount;

                                DrawCell(1, 15, firstQuery.FieldGet(codeField), black, TextAlignment.Left);
                                DrawCell(16, 60, firstQuery.FieldGet(StringTable.Get(-598180562)), black, TextAlignment.Left);
                                DrawCell(61, 85, helpers.FormatDate(firstQuery.FieldGetDate(startField)), black, TextAlignment.Left);
                                DrawCell(86, 110, helpers.FormatDate(firstQuery.FieldGetDate(endField)), black, TextAlignment.Left);
                                // The amount is added to amountTotal before its cell is drawn,
                                // even if the balance query finds no row.
                                DrawCell(110, 135, amount.ToString(amountFormat), black, TextAlignment.Right);

                                // The balance lookup for this row uses its code, the period year
                                // and the row's start and end dates in slashed date form.
                                Shared.MyQuery query = connection.AddQuery(balanceSql, new List<QueryParameter>
                                {
                                    CreateParameter(StringTable.Get(-598192244), firstQuery.FieldGet(codeField)),
                                    CreateParameter(StringTable.Get(-598192216), periodYear),
                                    CreateParameter(StringTable.Get(-598200361), helpers.FormatDateSlashed(firstQuery.FieldGetDate(startField))),
                                    CreateParameter(StringTable.Get(-598200361), helpers.FormatDateSlashed(firstQuery.FieldGetDate(endField))),
                                }, true);

                                // With no balance row, the paid and remaining cells stay empty and
                                // neither total changes. For example, an amount of 100 with 40
                                // paid draws 40 in blue and 60 in red, and adds 40 and 60 to the
                                // totals.
                                if (query.Status)
                                {
                                    double paid = query.FieldGetDouble(StringTable.Get(-598200874));
                                    double remaining = amount - paid;
                                    paidTotal += paid;
                                    remainingTotal += remaining;

                                    DrawCell(136, 160, paid.ToString(amountFormat), blue, TextAlignment.Right);
                                    DrawCell(161, 189, remaining.ToString(amountFormat), red, TextAlignment.Right);
                                }
                                // Freed whether or not a row came back, so each row's balance
                                // query is released before the next row.
                                query.FreeQuery();

                                // Details are printed only when the checkbox is checked. Because
                                // ModeComboBox_SelectionChanged does not clear it, this depends
                                // only on the checked state, not on visibility.
                                if (IncludeDetailsCheckBox.IsChecked.GetValueOrDefault())
                                {
                                    string detailDateField = StringTable.Get(-598195187);

                                    Shared.MyQuery detailQuery = connection.AddQuery(detailSql, new List<QueryParameter>
                                    {
                                        CreateParameter(StringTable.Get(-598195073), firstQuery.FieldGet(codeField)),
                                        CreateParameter(detailDateField, helpers.FormatDateSlashed(firstQuery.FieldGetDate(startField))),
                                        CreateParameter(detailDateField, helpers.FormatDateSlashed(firstQuery.FieldGetDate(endField))),
                                    }, true);

                                    // Skips one line, then prints a heading row for the detail
                                    // columns, but only when at least one detail record exists.
                                    if (detailQuery.Status)
                                    {
                                        gridRow.Row += gridRow.GetRight();
                                        BreakPageIfFull();

                                        DrawCell(16, 40, strings.Localize(StringTable.Get(-598153952)), black, TextAlignment.Left);
                                        DrawCell(41, 60, strings.Localize(StringTable.Get(-598181833)), black, TextAlignment.Left);
                                        DrawCell(61, 75, strings.Localize(StringTable.Get(-598153931)), black, TextAlignment.Left);
                                        DrawCell(76, 90, strings.Localize(StringTable.Get(-598153788)), black, TextAlignment.Left);
                                        DrawCell(91, 135, strings.Localize(StringTable.Get(-598153771)), black, TextAlignment.Left);
                                        DrawCell(136, 150, strings.Localize(StringTable.Get(-598153931)), black, TextAlignment.Left);
                                        DrawCell(151, 165, strings.Localize(StringTable.Get(-598153788)), black, TextAlignment.Left);

                                        // Each detail line first moves Row down one step and
                                        // checks for a page break, then draws its seven cells.
                                        while (detailQuery.Status)
                                        {
                                            gridRow.Row += gridRow.GetRight();
                                            BreakPageIfFull();

                                            DrawCell(16, 40, detailQuery.FieldGet(StringTable.Get(-598153754)), black, TextAlignment.Left);
                                            DrawCell(41, 60, helpers.FormatDate(detailQuery.FieldGetDate(detailDateField)), black, TextAlignment.Left);
                                            DrawCell(61, 75, detailQuery.FieldGet(StringTable.Get(-598153845)), black, TextAlignment.Left);
                                            DrawCell(76, 90, detailQuery.FieldGet(StringTable.Get(-598153832)), black, TextAlignment.Left);
                                            DrawCell(91, 135, detailQuery.FieldGet(StringTable.Get(-598153815)), black, TextAlignment.Left);
                                            DrawCell(136, 150, detailQuery.FieldGet(StringTable.Get(-598189315)), black, TextAlignment.Left);
                                            DrawCell(151, 165, detailQuery.FieldGet(StringTable.Get(-598189429)), black, TextAlignment.Left);

                                            detailQuery.Skip();
                                        }
                                    }
                                    detailQuery.FreeQuery();
                                }

                                // Moves down one line after the row and any details it had, so the
                                // next row does not overwrite it.
                                gridRow.Row += gridRow.GetRight();

                                firstQuery.Skip();
                            }

                            // When details are printed and another group follows, setting Row to
                            // 999 makes the next BreakPageIfFull start that group on a new page.
                            if (IncludeDetailsCheckBox.IsChecked.GetValueOrDefault() && firstQuery.Status)
                            {
                                gridRow.Row = 999;
                            }
                        }

                        // Totals are drawn at the current Row, which already sits one line below
                        // the last printed row.
                        BreakPageIfFull();

                        DrawCell(110, 135, amountTotal.ToString(amountFormat), black, TextAlignment.Right);
                        DrawCell(136, 160, paidTotal.ToString(amountFormat), blue, TextAlignment.Right);
                        DrawCell(161, 189, remainingTotal.ToString(amountFormat), red, TextAlignment.Right);

                        // Ends and closes the output before showing it. The previewer opens only
                        // if the printer reports more than zero lines.
                        printer.lfLineEnd();
                        printer.lfLineClose();

                        printer.lfLineShow();

                        if (printer.lfLineCount() > 0)
                        {
                            printer.lfLinePreviewer();
                        }
                    }

                    // Freed whether or not it returned rows.
                    firstQuery.FreeQuery();
                }
            }
            catch (System.Exception ex)
            {
                DialogService.ShowMessage(this, strings.Localize(StringTable.Get(-598180830)), ex.Message, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Called by ReportPrinter as the page-header callback. It increments the page counter
        /// first, so the first header shows page 1, then puts the number with a localized suffix
        /// into the header code and prints the header.
        /// </summary>
        private void PrintPageHeader()
        {
            gridRow.SetBottom(gridRow.GetBottom() + 1);

            gridRow.SetCode(gridRow.GetBottom().ToString() + StringTable.Get(-598184861) + strings.Localize(StringTable.Get(-598181168)));

            printer.lfLine(gridRow);
        }
    }
}
