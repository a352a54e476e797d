/*
 * Builds a landscape A4 report from a date entered on the form and the entries checked in an
 * options panel, then shows a preview. PrintReport runs as the form's save handler. For each
 * record of a summary query it writes header rows, then one printed line per period record with
 * its dates and amounts, then an optional block of balance records, and moves to the next page.
 * LoadPeriodAmounts and ReadAccountAmount fill each line's dates and amounts through ref
 * parameters, each running its own query on the shared connection. InitializeForm must run before
 * any print, because it sets yearText and periodText and registers the date field that PrintReport
 * reads back.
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
    /// <summary>
    ///     Interaction logic for ReportWindow15.xaml
    /// </summary>
    public sealed partial class ReportWindow15 : BaseWindow
    {
        /// <summary>
        /// Supplies the symbol conversion for the export file name, date formatting, and the
        /// integer parsing used to build period dates.
        /// </summary>
        private readonly DataHelper helper = new DataHelper();

        /// <summary>
        /// Connection fetched from the shared value store and cast to MyConnect. Every query in
        /// this window, nested ones included, is opened on this one instance.
        /// </summary>
        private readonly MyConnect connection = (MyConnect) DataHelper.GetSharedValue(StringTable.Get(-598187671));

        /// <summary>
        /// Assigned only by the five-argument constructor; it stays empty when the window is opened
        /// with just an owner.
        /// </summary>
        private readonly string centerCode = string.Empty;

        /// <summary>
        /// Like centerCode, set only by the five-argument constructor.
        /// </summary>
        private readonly string fiscalYear = string.Empty;

        private readonly string periodCode = string.Empty;

        /// <summary>
        /// Set only by the five-argument constructor; it is zero otherwise.
        /// </summary>
        private readonly int orgId;

        /// <summary>
        /// Created in InitializeForm; it holds the date component that PrintReport reads by key.
        /// </summary>
        private RecordForm form;

        /// <summary>
        /// Localizer built from a language value read from the shared store when the window is
        /// constructed. It translates the field caption, the balance heading and the error title.
        /// </summary>
        private readonly Localizer localizer = new Localizer((string) DataHelper.GetSharedValue(StringTable.Get(-598187655)));

        private readonly QueryService queryService = new QueryService();

        /// <summary>
        /// Created anew on each PrintReport call, so every print produces a fresh document.
        /// </summary>
        private PageWriter writer;

        /// <summary>
        /// Result of a SaveEntry call made in InitializeForm. It is passed as a parameter value to
        /// both per-summary queries.
        /// </summary>
        private string yearText;

        /// <summary>
        /// Also from SaveEntry; after symbol conversion it becomes part of the export file name.
        /// </summary>
        private string periodText;

        /// <summary>
        /// Printed above the header rows of every summary page. It is read, together with
        /// headerSubText, at the start of each print.
        /// </summary>
        private string headerText;

        private string headerSubText;

        private string extraText;

        /// <summary>
        /// Shared page margins. GetLeft supplies the writer's left setting.
        /// </summary>
        private PageSettings pageSettings;

        /// <summary>
        /// Stores the center code, fiscal year and org id, then shows the window modelessly, owned
        /// by the application's main window.
        /// </summary>
        public ReportWindow15(string xStrCenterCode, string xStrFiscalYear, string xStrPeriod, string xStrSubsidiary,
            int xIntOrg)
        {
            // Both constructors repeat the same page settings so that either entry path prints
            // with identical margins.
            this.pageSettings = new PageSettings
            {
                Row = 999
            };
            this.pageSettings.SetRight(5);
            this.pageSettings.SetLeft(195);
            this.pageSettings.SetTop(270);
            this.pageSettings.SetBottom(0);
            // InitializeComponent must run before InitializeForm, because the form setup
            // references XAML-generated controls such as optionsPanel, statusText and inputBox.
            this.InitializeComponent();
            this.Owner = Application.Current.MainWindow;
            this.centerCode = xStrCenterCode;
            this.fiscalYear = xStrFiscalYear;
            this.orgId = xIntOrg;
            this.InitializeForm();
            // Show, not ShowDialog: the constructor returns at once and the window stays open
            // alongside its owner.
            base.Show();
        }

        /// <summary>
        /// Opening path used by OpenFromArgs; the owner is the caller's window and the stored codes
        /// keep their empty defaults.
        /// </summary>
        public ReportWindow15(Window xWin)
        {
            this.pageSettings = new PageSettings
            {
                Row = 999
            };
            this.pageSettings.SetRight(5);
            this.pageSettings.SetLeft(195);
            this.pageSettings.SetTop(270);
            this.pageSettings.SetBottom(0);
            // Here the owner is assigned before InitializeComponent, whereas the other constructor
            // assigns it afterwards; in both cases the owner is set before Show.
            this.Owner = xWin;
            this.InitializeComponent();
            this.InitializeForm();
            base.Show();
        }

        /// <summary>
        /// Entry point taking a context object. Constructing the window is enough to display it, so
        /// the instance is not kept and an empty string is returned.
        /// </summary>
        public static string OpenFromArgs(RecordContext xContext)
        {
            new ReportWindow15(xContext.ActiveWindow);
            return string.Empty;
        }

        /// <summary>
        /// Loads yearText and periodText, then wires a RecordForm in report mode: refresh always
        /// allowed, save runs PrintReport, focus starts on the options panel's close button.
        /// </summary>
        private void InitializeForm()
        {
            this.yearText = this.queryService.SaveEntry(StringTable.Get(-598187662), null, null, null);
            this.periodText = this.queryService.SaveEntry(StringTable.Get(-598180885), null, null, null);
            this.form = new RecordForm
            {
                FormBaseID = string.Empty,
                FormBaseWindow = this,
                RefreshMethod = new RefreshHandler(this.CanRefresh),
                FormSwitch = EditMode.Report,
                SaveMethod = new SaveHandler(this.PrintReport),
                FormWindowClick = null,
                CurrentComponent = this.optionsPanel.closeButton
            };
            // Registers the single date input, defaulting to the current date, with an F1 lookup
            // binding. Its key string is the same one PrintReport passes to form.GetDate.
            this.form.FormComponents.Add(this.form.FormComponent(StringTable.Get(-598188918), DateTime.Now,
                this.localizer.Localize(StringTable.Get(-598181696)), StringTable.Get(-598181677), 10,
                0, StringTable.Get(-598181653), new ActionHandler(this.form.DefaultAction), this.statusText,
                this.inputBox, new List<KeyBinding>
                {
                    new KeyBinding
                    {
                        key = Key.F1,
                        handler = new KeyHandler(this.form.ShowLookup)
                    }
                }, null));
            // FormReady is called only after the component list is complete.
            this.form.FormReady();
        }

        /// <summary>
        /// Refresh is unconditionally permitted for this form.
        /// </summary>
        private bool CanRefresh()
        {
            return true;
        }

        /// <summary>
        /// Builds and previews the report. It returns false in every path, on success and after an
        /// error alike.
        /// </summary>
        private bool PrintReport()
        {
            try
            {
                // Vertical step per printed line. Row n is drawn at top 121 + 5n, so rows 0, 1 and
                // 2 sit at 121, 126 and 131.
                const int rOWSPACE = 5;
                // Joins the IDs checked in the options panel into one string. When nothing is
                // checked the string is empty and the method returns false without creating a
                // writer or a document.
                string tSubsidiary = this.queryService.JoinCheckedIds(this.optionsPanel.GetItems());
                if (tSubsidiary != string.Empty)
                {
                    DateTime tStartdate;
                    DateTime tEnddate;
                    // Placeholder date 0001-01-01. It is what each line prints when
                    // LoadPeriodAmounts sets no start or end date.
                    DateTime tNotfounddatetime = new DateTime(1, 1, 1);
                    // Also sets headerSubText through the out parameter.
                    this.headerText = this.queryService.ReadSettingValue(StringTable.Get(-598198164), out this.headerSubText);
                    // The export file sits in the directory of the running executable, named from
                    // a format string plus converted text, with periodText filling the format
                    // placeholder.
                    string tExportPath = Path.Combine(
                        Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                        string.Format(StringTable.Get(-598193224) + this.helper.ConvertSymbols(StringTable.Get(-598198164)),
                            this.helper.ConvertSymbols(this.periodText)));
                    // The source choice drives two things: writer alignment (right when it
                    // matches, otherwise left) and the suffix added to the document name.
                    bool tAlternate = (string) this.optionsPanel.sourceBox.SelectedValue == StringTable.Get(-598183685);
                    this.writer = new PageWriter(this, this.Title, PageFormat.Standard, PageOrientation2.Landscape, null,
                        PaperSize.A4, tAlternate ? Alignment.Right : Alignment.Left, this.pageSettings.GetLeft(),
                        tExportPath,
                        StringTable.Get(-598198164) + (tAlternate ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
                    // Header rows built once for the date entered on the form. The same list is
                    // cleared and refilled for every summary record.
                    List<ReportRow2> tSearch = this.queryService.CreateHeaderRows(this.form.GetDate(StringTable.Get(-598188918)));
                    string tInfoQuery = StringTable.Get(-598198149);
                    string tQuery = StringTable.Get(-598198074);
                    // The joined IDs are inserted into the summary query text through
                    // string.Format rather than passed as a parameter.
                    MyQuery tSum = this.connection.AddQuery(string.Format(StringTable.Get(-598198409), tSubsidiary),
                        new List<QueryParameter>(), true);
                    // One iteration per summary record; Skip at the end advances the record until
                    // Status turns false.
                    while (tSum.Status)
                    {
                        // Each summary page starts its body lines at top 121, below the header
                        // rows.
                        const int tBeginRow = 121;
                        int tRow = 0;
                        // Clearing before filling keeps values from the previous summary record
                        // out of this page.
                        this.queryService.ClearSummaryValues(tSearch);
                        this.queryService.FillRowsFromQuery(tSearch, tSum);
                        this.writer.WriteRows(this.headerText, tSearch, 0, tSearch.Count);
                        this.writer.SetLayout();
                        this.writer.SetCells();
                        // Period records for this summary, selected by a field of the current
                        // summary row and by yearText.
                        MyQuery tInfo = this.connection.AddQuery(tInfoQuery,
                            new List<QueryParameter>
                            {
                                new QueryParameter
                                {
                                    Name = StringTable.Get(-598192244),
                                    Value = tSum.FieldGet(StringTable.Get(-598192960))
                                },
                                new QueryParameter
                                {
                                    Name = StringTable.Get(-598192216),
                                    Value = this.yearText
                                }
                            }, true);
                        // Writes one line per period record. tRow counts the lines written, which
                        // later sets where the balance block starts.
                        while (tInfo.Status)
                        {
                            // Dates and amounts are reset for each record, so a failed or partial
                            // load never carries over the previous line's values.
                            tStartdate = tNotfounddatetime;
                            tEnddate = tNotfounddatetime;
                            double tSales, tCost, tExpenses, tAmount4, tAmount5, tAmount6;
                            tAmount6 = tAmount5 = tAmount4 = tExpenses = tCost = tSales = 0d;
                            // Fills the two dates and the first three amounts through ref, using
                            // fields of the current period record.
                            this.LoadPeriodAmounts(tInfo.FieldGet(StringTable.Get(-598192244)),
                                tInfo.FieldGet(StringTable.Get(-598192216)),
                                tInfo.FieldGet(StringTable.Get(-598193138)),
                                ref tStartdate, ref tEnddate, ref tSales, ref tCost, ref tExpenses,
                                tInfo.FieldGet(StringTable.Get(-598192218)));
                            // For every cell of the line, Top is the row position and Height
                            // receives Top plus 5, e.g. 121 and 126 for row 0.
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 2d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 25d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, this.helper.FormatDate(tStartdate),
                                this.writer.GetFont(4), Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            // Fixed separator text placed between the start and end dates.
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 24d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 27d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, StringTable.Get(-598180956), this.writer.GetFont(4), Color.FromRgb(0, 0, 0),
                                TextAlignment.Left);
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 28d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 50d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, this.helper.FormatDate(tEnddate),
                                this.writer.GetFont(4), Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            // Each amount is right-aligned and formatted with the same format
                            // string.
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 61d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 80d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, tSales.ToString(StringTable.Get(-598192888)),
                                this.writer.GetFont(4), Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 78d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 97d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, tCost.ToString(StringTable.Get(-598192888)), this.writer.GetFont(4),
                                Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 98d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 116d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, tExpenses.ToString(StringTable.Get(-598192888)),
                                this.writer.GetFont(4), Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 117d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 135d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, tAmount4.ToString(StringTable.Get(-598192888)),
                                this.writer.GetFont(4), Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 136d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 156d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, tAmount5.ToString(StringTable.Get(-598192888)),
                                this.writer.GetFont(4), Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 157d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 177d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, tAmount6.ToString(StringTable.Get(-598192888)),
                                this.writer.GetFont(4), Color.FromRgb(0, 0, 0), TextAlignment.Right);
                            // The row counter advances before Skip so the next record prints one
                            // step lower.
                            tRow++;
                            tInfo.Skip();
                        }

                        // The period query is released before the balance query opens on the same
                        // connection.
                        tInfo.FreeQuery();
                        // Balance records for the same summary record and year.
                        MyQuery tBalance = this.connection.AddQuery(tQuery,
                            new List<QueryParameter>
                            {
                                new QueryParameter
                                {
                                    Name = StringTable.Get(-598192902),
                                    Value = tSum.FieldGet(StringTable.Get(-598192960))
                                },
                                new QueryParameter
                                {
                                    Name = StringTable.Get(-598193341),
                                    Value = this.yearText
                                }
                            }, true);
                        // The heading and its spacing are written only when at least one balance
                        // record exists. With no balance rows, nothing is added below the period
                        // lines.
                        if (tBalance.Status)
                        {
                            // Leaves one blank line. For example, after 3 period lines tRow goes
                            // from 3 to 4, the heading prints at 141 and the first balance line at
                            // 146.
                            tRow++;
                            this.writer.WriteText(new CellRect
                                {
                                    Left = 2d,
                                    Top = tBeginRow + tRow * rOWSPACE,
                                    Width = 40d,
                                    Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                }, this.localizer.Localize(StringTable.Get(-598198294)), this.writer.GetFont(3),
                                Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            tRow++;
                            while (tBalance.Status)
                            {
                                // First column: three fields of the balance record joined by a
                                // fixed separator. The second column shares the first two fields
                                // but ends with a different third one.
                                this.writer.WriteText(new CellRect
                                    {
                                        Left = 2d,
                                        Top = tBeginRow + tRow * rOWSPACE,
                                        Width = 25d,
                                        Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                    }, tBalance.FieldGet(StringTable.Get(-598193341)) + StringTable.Get(-598184861) +
                                       tBalance.FieldGet(StringTable.Get(-598193327)) + StringTable.Get(-598184861) +
                                       tBalance.FieldGet(StringTable.Get(-598193297)), this.writer.GetFont(4),
                                    Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                this.writer.WriteText(new CellRect
                                    {
                                        Left = 28d,
                                        Top = tBeginRow + tRow * rOWSPACE,
                                        Width = 50d,
                                        Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                    }, tBalance.FieldGet(StringTable.Get(-598193341)) + StringTable.Get(-598184861) +
                                       tBalance.FieldGet(StringTable.Get(-598193327)) + StringTable.Get(-598184861) +
                                       tBalance.FieldGet(StringTable.Get(-598193283)), this.writer.GetFont(4),
                                    Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                // Third column: a single text field, left-aligned in a wider cell
                                // than the other columns.
                                this.writer.WriteText(new CellRect
                                    {
                                        Left = 61d,
                                        Top = tBeginRow + tRow * rOWSPACE,
                                        Width = 120d,
                                        Height = tBeginRow + tRow * rOWSPACE + rOWSPACE
                                    }, tBalance.FieldGet(StringTable.Get(-598192977)), this.writer.GetFont(4),
                                    Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                tRow++;
                                tBalance.Skip();
                            }
                        }

                        // The balance query is freed whether or not it returned rows, and before
                        // the page break.
                        tBalance.FreeQuery();
                        // Each summary record gets its own page.
                        this.writer.NextPage();
                        tSum.Skip();
                    }

                    // Once the summary loop ends, the document is closed and finished before the
                    // page count is checked.
                    tSum.FreeQuery();
                    this.writer.EndDocument();
                    this.writer.Finish();
                    // The preview opens only if at least one page was produced.
                    if (this.writer.PageCount() > 0)
                    {
                        this.writer.ShowPreview();
                    }
                }
            }
            catch (Exception xException)
            {
                // Any failure during the build, including query or file-path errors, is reported
                // in a localized error dialog; the method then falls through to return false.
                MessageDialog.ShowMessage(this, this.localizer.Localize(StringTable.Get(-598180830)),
                    xException.Message, MessageKind.Error);
            }

            return false;
        }

        /// <summary>
        /// Sets the start and end dates from one query and three amounts from separate account
        /// queries. It writes results only through its ref parameters.
        /// </summary>
        private void LoadPeriodAmounts(string xStrCenterCode, string xStrFiscalYear, string xStrPeriod,
            ref DateTime xDttStartDate, ref DateTime xDttEndDate, ref double xDblSales, ref double xDblCost,
            ref double xDblExpenses, string xStrSubsidiary)
        {
            try
            {
                // Only the first returned record is read.
                MyQuery tBalance = this.connection.AddQuery(StringTable.Get(-598198274), new List<QueryParameter>
                {
                    new QueryParameter { Name = StringTable.Get(-598198701), Value = xStrCenterCode },
                    new QueryParameter { Name = StringTable.Get(-598198687), Value = xStrFiscalYear },
                    new QueryParameter { Name = StringTable.Get(-598198687), Value = xStrPeriod },
                    new QueryParameter { Name = StringTable.Get(-598198657), Value = xStrSubsidiary }
                }, true);
                if (tBalance.Status)
                {
                    // A date is built only when the field is exactly four characters long.
                    // Otherwise the caller's placeholder date is kept.
                    if (tBalance.FieldGet(StringTable.Get(-598198771)).Length == 4)
                    {
                        // The year comes from the fiscal year, the month from the period, and the
                        // day from the field's last two characters. For example, a field "0415"
                        // with year "2020" and period "4" gives 15 April 2020.
                        xDttStartDate = new DateTime(this.helper.ParseIntOrZero(xStrFiscalYear),
                            this.helper.ParseIntOrZero(xStrPeriod),
                            this.helper.ParseIntOrZero(tBalance.FieldGet(StringTable.Get(-598198771)).Substring(2)));
                    }

                    // The end date follows the same four-character rule and uses its own field.
                    if (tBalance.FieldGet(StringTable.Get(-598198757)).Length == 4)
                    {
                        xDttEndDate = new DateTime(this.helper.ParseIntOrZero(xStrFiscalYear),
                            this.helper.ParseIntOrZero(xStrPeriod),
                            this.helper.ParseIntOrZero(tBalance.FieldGet(StringTable.Get(-598198757)).Substring(2)));
                    }
                }

                // Released through the connection here, whereas the other methods call FreeQuery
                // on the query itself.
                this.connection.FreeQuery(tBalance);
                // The three reads run in order, each overwriting one amount. An account with no
                // matching record leaves its amount at zero.
                this.ReadAccountAmount(xStrCenterCode, xStrFiscalYear, xStrPeriod, StringTable.Get(-598198743), ref xDblSales, xStrSubsidiary);
                this.ReadAccountAmount(xStrCenterCode, xStrFiscalYear, xStrPeriod, StringTable.Get(-598198750), ref xDblCost, xStrSubsidiary);
                // Because exceptions are caught below, an error such as an invalid date aborts the
                // rest of this method. Values already assigned stay; the remaining reads are
                // skipped.
                this.ReadAccountAmount(xStrCenterCode, xStrFiscalYear, xStrPeriod, StringTable.Get(-598194745), ref xDblExpenses, xStrSubsidiary);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// Sets the amount to the difference of two numeric fields from the first matching record,
        /// or to zero when no record matches.
        /// </summary>
        private void ReadAccountAmount(string xStrCenterCode, string xStrFiscalYear, string xStrPeriod, string xStrAccount,
            ref double xDblAmount, string xStrSubsidiary)
        {
            MyQuery tBalance = this.connection.AddQuery(
                StringTable.Get(-598198721), new List<QueryParameter>
                {
                    new QueryParameter { Name = StringTable.Get(-598192230), Value = xStrCenterCode },
                    new QueryParameter { Name = StringTable.Get(-598179845), Value = xStrFiscalYear },
                    new QueryParameter { Name = StringTable.Get(-598179959), Value = xStrPeriod },
                    new QueryParameter { Name = StringTable.Get(-598183914), Value = xStrSubsidiary },
                    new QueryParameter { Name = StringTable.Get(-598180127), Value = xStrAccount }
                }, true);
            if (tBalance.Status)
            {
                // For example, field values 1200 and 300 give 900. The result can be negative when
                // the second field is larger.
                xDblAmount = tBalance.FieldGetDouble(StringTable.Get(-598180492)) -
                             tBalance.FieldGetDouble(StringTable.Get(-598180606));
            }
            else
            {
                // Explicit zero, so the caller never keeps an earlier value when no record
                // matches.
                xDblAmount = 0;
            }

            // Freed on both branches before returning, so no query stays open between successive
            // account reads.
            tBalance.FreeQuery();
        }
    }
}
