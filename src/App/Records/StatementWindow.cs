/*
 * Prints a monthly statement report for one report type and opens the result. The constructor
 * builds a FormController with one month field and its F1 lookup; saving that form runs
 * PrintReport. PrintReport queries rows for the chosen month and type and hands DrawPageHeader to
 * a ReportPrinter. It then walks the rows, starting a new page whenever a grouping field changes
 * or a page fills. The header callback reads selectedType, dateFrom, dateTo, companyName, the four
 * text styles and the current query row, so PrintReport sets all of them before the printer starts
 * pages.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Shared;
using System.Diagnostics;
using System.IO;
namespace App.Records;
public sealed partial class StatementWindow : BaseWindow
{
    private readonly CommonHelpers helpers = new();
    /// <summary>
    /// Shared connection object, read from the common shared-value store when the window is
    /// created; PrintReport runs its statement query on it.
    /// </summary>
    private readonly MyConnect connection = (MyConnect)CommonHelpers.GetSharedValue(StringTable.Get(-598187671));
    private readonly DataLookup lookup = new();
    private readonly ReportBuilder reports = new();
    private readonly LocalizedStrings strings = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));
    private List<LookupItem>? reportTypes;
    /// <summary>
    /// Layout values in printer units: pageWidth is the right edge of rules and text, footerTop the
    /// line below which body rows may not run, and lineHeight the height of one body row.
    /// </summary>
    private int pageWidth = 195;
    private int footerTop = 270;
    private LookupItem? selectedType;
    private int lineHeight = 7;
    /// <summary>
    /// Vertical drawing cursor that DrawPageHeader and the row loop in PrintReport both move; it
    /// must be reset at every new page.
    /// </summary>
    private int currentY;
    private TextStyle? titleStyle;
    private TextStyle? textStyle;
    private TextStyle? boldStyle;
    private TextStyle? smallStyle;
    private FormController? form;
    private string initialFilter = string.Empty;
    private string year;
    private string companyName;
    private string extraSetting;
    private DateTime dateFrom;
    private DateTime dateTo;
    private string textValue1 = string.Empty;
    private string textValue2 = string.Empty;
    private string textValue3 = string.Empty;
    private string textValue4 = string.Empty;
    private ReportPrinter? printer;
    private int counter;
    private MyQuery? query;
    /// <summary>
    /// InitializeComponent must run before InitializeForm, because the form binds to YearLabel,
    /// YearBox, LookupButton and ReportFilter. Show opens the window without blocking the caller.
    /// </summary>
    public StatementWindow(Window owner, string pFilter)
    {
        Owner = owner;
        this.initialFilter = pFilter;
        InitializeComponent();
        InitializeForm();
        Show();
    }
    private void InitializeForm()
    {
        // Three settings are read once up front. year later supplies the year for the date range,
        // and companyName supplies both the output file name and a header line.
        this.year = this.reports.SaveEntry(StringTable.Get(-598187662), null, null, null);
        this.companyName = this.reports.SaveEntry(StringTable.Get(-598180885), null, null, null);
        this.extraSetting = this.reports.SaveEntry(StringTable.Get(-598188806), null, null, null);
        // The form runs in print mode and has no table. ReportFilter's close button is its save
        // button, so pressing it calls PrintReport through OnSave.
        this.form = new FormController
        {
            TableName = string.Empty,
            OwnerWindow = this,
            OnLoad = this.LoadForm,
            Mode = EditMode.Print,
            OnSave = this.PrintReport,
            InfoPanel = null,
            SaveButton = this.ReportFilter.closeButton
        };
        // A single field is bound to YearLabel and YearBox, is seeded from the filter passed to
        // the constructor and is checked by ValidateYear. F1 or LookupButton opens ShowLookup.
        this.form.Fields.Add(this.form.CreateField(StringTable.Get(-598193830), this.initialFilter, this.strings.Localize(StringTable.Get(-598181139)), StringTable.Get(-598187740), 2, 0, StringTable.Get(-598187716), this.ValidateYear, this.YearLabel, this.YearBox,
            [
                new ShortcutBinding2
                {
                    key = Key.F1,
                    trigger = this.LookupButton,
                    handler = this.ShowLookup
                }
            ]));
        this.form.Initialize();
    }
    private bool ShowLookup()
    {
        // A select-mode lookup dialog that maps one result column into YearBox and another into
        // OutputBox. The dialog is modal and its result is ignored, so this returns true after any
        // outcome.
        LookupDialog db = new(StringTable.Get(-598187538), [new()
        { FieldName = StringTable.Get(-598187528), Target = YearBox }, new()
        { FieldName = StringTable.Get(-598187530), Target = OutputBox }], DialogMode.Select)
        {
            Owner = this
        };
        _ = db.ShowDialog();
        return true;
    }
    private bool ValidateYear()
    {
        List<QueryParameter> b = [new()
            {
                Name = StringTable.Get(-598187528),
                Value = string.Empty
            }
        ];
        // Looks up the field's current value and writes the matching description into OutputBox.
        // The method returns the lookup's own success flag, so the form's validation follows that
        // result.
        bool b1 = lookup.ExecuteLookupValue(form!, StringTable.Get(-598193830), form!.GetValue(StringTable.Get(-598193830)), 2, ValidationMode.Eq, StringTable.Get(-598187644), b, StringTable.Get(-598187530), out var ou);
        OutputBox.Text = ou;
        return b1;
    }
    private bool LoadForm()
    {
        // Fills the report type combo box and selects index 0, so PrintReport always finds a
        // SelectedItem. If the options list were empty, the cast at the SelectedItem read would
        // yield null and the header would fail when it reads Desc.
        this.reportTypes = this.reports.BuildChoiceOptions(false);
        this.ReportComboBox.ItemsSource = this.reportTypes;
        this.ReportComboBox.SelectedIndex = 0;
        // Shows the description for whatever YearBox already holds, so OutputBox matches the field
        // as soon as the form loads.
        OutputBox.Text = this.reports.ReadQueryValue(StringTable.Get(-598187644), StringTable.Get(-598187528), this.YearBox.Text, StringTable.Get(-598187530), null);
        return true;
    }
    private bool PrintReport()
    {
        try
        {
            // Joins the ids checked in ReportFilter. An empty result skips the whole report, with
            // no query, no file and no message.
            string reportNAME = (string)this.reports.JoinCheckedIds(this.ReportFilter.GetItems());
            if (reportNAME != string.Empty)
            {
                // The output file is placed next to the running executable, and its name is built
                // from the company name after ConvertSymbols.
                var reportFILE = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.Get(-598147953), this.helpers.ConvertSymbols(this.companyName!)));
                var reportDATA = this.reports.SaveEntry(StringTable.Get(-598147923), null, null, null);
                // The year comes from the stored setting, and YearBox's text is used as the month
                // number. For month 2, dateFrom is the 1st and dateTo is the month's last day from
                // DaysInMonth, the 29th in a leap year. A month outside 1 to 12 or a year of 0
                // makes DateTime throw, and the catch below reports it.
                this.dateFrom = new DateTime(this.helpers.ParseIntOrZero(this.year), this.helpers.ParseIntOrZero(YearBox!.Text), 1);
                this.dateTo = new DateTime(this.helpers.ParseIntOrZero(this.year), this.helpers.ParseIntOrZero(YearBox!.Text), DateTime.DaysInMonth(this.dateFrom.Year, this.dateFrom.Month));
                this.selectedType = (LookupItem)this.ReportComboBox!.SelectedItem;
                // The query receives the two boundary dates and the selected type's Item, and its
                // statement text is formatted with the joined ids.
                this.query = this.connection.AddQuery(string.Format(StringTable.Get(-598147910), reportNAME),
                    [
                        new QueryParameter
                        {
                            Name = StringTable.Get(-598195187),
                            Value = this.helpers.FormatDateSlashed(this.dateFrom)
                        },
                        new QueryParameter
                        {
                            Name = StringTable.Get(-598195187),
                            Value = this.helpers.FormatDateSlashed(this.dateTo)
                        },
                        new QueryParameter
                        {
                            Name = StringTable.Get(-598191675),
                            Value = this.selectedType.Item
                        }
                    ],
                    true);
                if (this.query!.Status)
                {
                    // The same ReportFilter source choice selects both the XPS or PDF output
                    // format and the suffix added to the document title. DrawPageHeader is passed
                    // in as the page header callback.
                    this.printer = new ReportPrinter(this, this.strings.Localize(StringTable.Get(-598148132)), PageOrientation3.A4, PageOrientation2.Left, this.DrawPageHeader, Alignment.Portrait, (string)this.ReportFilter!.sourceBox.SelectedValue == StringTable.Get(-598183685) ? Orientation2.Xps : Orientation2.Pdf, this.pageWidth, reportFILE,
                            StringTable.Get(-598204442) + this.year + StringTable.Get(-598180956) + this.helpers.ConvertSymbols(this.helpers.GetMonthName(this.helpers.ParseIntOrZero(this.YearBox.Text))) + StringTable.Get(-598180956) + this.helpers.FormatDateTimeSeparated(DateTime.Now) + ((string)this.ReportFilter!.sourceBox.SelectedValue == StringTable.Get(-598183685)
                                ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));
                    this.printer.SetClipToPage(true);
                    // The four styles share one font family taken from a stored setting: bold 14,
                    // plain 11, bold 11 and plain 7. Each size is scaled by the printer, so the
                    // styles can be built only after the printer exists.
                    this.titleStyle = new TextStyle
                    {
                        Name = reportDATA,
                        Family = new FontFamily(reportDATA)
                    };
                    this.titleStyle.Bold = true;
                    this.titleStyle.Italic = false;
                    this.titleStyle.Underline = false;
                    this.titleStyle.Size = this.printer.ScaleSize(14);
                    this.titleStyle.Font = this.printer.LoadFont(reportDATA, false, true, false);
                    this.textStyle = new TextStyle
                    {
                        Name = reportDATA,
                        Family = new FontFamily(reportDATA)
                    };
                    this.textStyle.Bold = false;
                    this.textStyle.Italic = false;
                    this.textStyle.Underline = false;
                    this.textStyle.Size = this.printer.ScaleSize(11);
                    this.textStyle.Font = this.printer.LoadFont(reportDATA, false, false, false);
                    this.boldStyle = new TextStyle
                    {
                        Name = reportDATA,
                        Family = new FontFamily(reportDATA)
                    };
                    this.boldStyle.Bold = true;
                    this.boldStyle.Italic = false;
                    this.boldStyle.Underline = false;
                    this.boldStyle.Size = this.printer.ScaleSize(11);
                    this.boldStyle.Font = this.printer.LoadFont(reportDATA, false, true, false);
                    this.smallStyle = new TextStyle
                    {
                        Name = reportDATA,
                        Family = new FontFamily(reportDATA)
                    };
                    this.smallStyle.Bold = false;
                    this.smallStyle.Italic = false;
                    this.smallStyle.Underline = false;
                    this.smallStyle.Size = this.printer.ScaleSize(7);
                    this.smallStyle.Font = this.printer.LoadFont(reportDATA, false, false, false);
                    // The outer loop makes one page group per run of equal grouping-field values.
                    // Rows with the same value that are not next to each other in the result land
                    // in separate groups, so the grouping relies on the query's row order.
                    while (this.query.Status)
                    {
                        // currentY is set to 0 before NewPage, as it is at every page break, so
                        // each page starts from a known cursor.
                        this.currentY = 0;
                        this.printer.NewPage();
                        string groupField = this.query.FieldGet(StringTable.Get(-598195073));
                        while (this.query.Status && groupField == this.query.FieldGet(StringTable.Get(-598195073)))
                        {
                            // This is the overflow check. A row fits while its bottom stays within
                            // footerTop. Starting at 22 with height 7, rows begin at 22, 29, …
                            // 260, which gives 35 rows. The next row at 267 would end at 274,
                            // which is past 270, so a new page is started.
                            if (this.currentY + this.lineHeight > this.footerTop)
                            {
                                this.printer.EndPage();
                                this.currentY = 0;
                                this.printer.NewPage();
                            }
                            // Bounds gets end coordinates rather than sizes: Width is the column's
                            // right edge and Height is the row's bottom, both moving with
                            // currentY. The date column spans 0 to 35.
                            this.printer.DrawText(new Bounds
                            {
                                Left = 0,
                                Top = this.currentY,
                                Width = 35,
                                Height = this.currentY + this.lineHeight
                            }, this.helpers.FormatDate(this.query.FieldGetDate(StringTable.Get(-598195187))), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            // The first branch covers rows whose category field sorts before a
                            // fixed value, or equals one of two other fixed values. Such a row
                            // prints one bold text across columns 35 to 135.
                            if (this.query.FieldGet(StringTable.Get(-598147517)).CompareTo(StringTable.Get(-598148119)) < 0 || this.query.FieldGet(StringTable.Get(-598147517)) == StringTable.Get(-598148128) ||
                                this.query.FieldGet(StringTable.Get(-598147517)) == StringTable.Get(-598148101))
                            {
                                this.printer.DrawText(new Bounds
                                {
                                    Left = 35,
                                    Top = this.currentY,
                                    Width = 135,
                                    Height = this.currentY + this.lineHeight
                                }, this.query.FieldGet(StringTable.Get(-598192977)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            }
                            else if (this.helpers.IsAllSpaces(this.query.FieldGet(StringTable.Get(-598148110))))
                            {
                                this.printer.DrawText(new Bounds
                                {
                                    Left = 35,
                                    Top = this.currentY,
                                    Width = 55,
                                    Height = this.currentY + this.lineHeight
                                }, this.query.FieldGet(StringTable.Get(-598189315)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                                this.printer.DrawText(new Bounds
                                {
                                    Left = 55,
                                    Top = this.currentY,
                                    Width = 75,
                                    Height = this.currentY + this.lineHeight
                                }, this.query.FieldGet(StringTable.Get(-598189429)), this.textStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            }
                            else
                            {
                                this.printer.DrawText(new Bounds
                                {
                                    Left = 35,
                                    Top = this.currentY + 1,
                                    Width = 135,
                                    Height = this.currentY + this.lineHeight + 1
                                }, this.query.FieldGet(StringTable.Get(-598148224)), this.smallStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
                            }
                            // Advances one row and rules it off. Skip moves to the next record,
                            // and the loops test Status again after it.
                            this.currentY += this.lineHeight;
                            this.printer.DrawLine(0, this.currentY, this.pageWidth, this.currentY, Color.FromRgb(0, 0, 0));
                            this.query.Skip();
                        }
                        this.printer.EndPage();
                    }
                    // Finish and Save always run once a query succeeds. Opening the document is
                    // skipped when no page was produced.
                    this.printer.Finish();
                    this.printer.Save();
                    if (this.printer.PageCount() > 0)
                    {
                        this.printer.Open();
                    }
                }
                // The query is released only on the path where one was created. An exception
                // before this line goes straight to the catch.
                this.query.FreeQuery();
            }
        }
        catch (Exception err)
        {
            // Any failure inside the report, such as a bad date, a query error or a font error, is
            // shown to the user as a message instead of being thrown.
            DialogService.ShowMessage(this, this.strings.Localize(StringTable.Get(-598180830)), err.Message, MessageIcon.Err);
        }
        // Returns false on every path.
        return false;
    }
    /// <summary>
    /// Draws the fixed header and footer frame on the printer's current page, using fields that
    /// PrintReport set before creating the printer. It leaves currentY at 22, just below the
    /// column-heading rule.
    /// </summary>
    private void DrawPageHeader()
    {
        this.currentY = 0;
        // The title row spans 0 to 10 and holds two texts in the same bounds: the localized title
        // with the type description on the left, and the date range on the right.
        this.printer!.DrawText(new()
        {
            Left = 0,
            Top = this.currentY,
            Width = this.pageWidth - 1,
            Height = this.currentY + 10
        }, this.strings.Localize(StringTable.Get(-598148132)) + StringTable.Get(-598194988) + this.selectedType!.Desc, this.titleStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
        this.printer.DrawText(new()
        {
            Left = 0,
            Top = this.currentY,
            Width = this.pageWidth - 1,
            Height = this.currentY + 10
        }, this.helpers.FormatDate(this.dateFrom) + StringTable.Get(-598194988) + this.helpers.FormatDate(this.dateTo), this.titleStyle,
            Color.FromRgb(0, 0, 0), TextAlignment.Right);
        this.currentY = 10;
        this.printer.DrawLine(0, this.currentY, this.pageWidth, this.currentY, Color.FromRgb(0, 0, 0));
        this.currentY = 10;
        this.printer.DrawText(new()
        {
            Left = 0,
            Top = this.currentY,
            Width = this.pageWidth - 1,
            Height = this.currentY + this.lineHeight
        }, this.companyName, this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
        // The right-hand part of this line comes from the current query row. The value shown is
        // therefore taken from whichever record is current when the header is drawn.
        this.printer.DrawText(new()
        {
            Left = 0,
            Top = this.currentY,
            Width = this.pageWidth - 1,
            Height = this.currentY + this.lineHeight
        }, this.query!.FieldGet(StringTable.Get(-598180562)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
        this.currentY = 15;
        // Capitalises only the first character of the localized label, so that label must be
        // non-empty or indexing [0] throws.
        this.printer.DrawText(new()
        {
            Left = 0,
            Top = this.currentY,
            Width = 35,
            Height = this.currentY + this.lineHeight
        }, this.strings.Localize(StringTable.Get(-598189403))[0].ToString().ToUpper() + this.strings.Localize(StringTable.Get(-598189403)).Substring(1), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
        this.printer.DrawText(new()
        {
            Left = 35,
            Top = this.currentY,
            Width = 55,
            Height = this.currentY + this.lineHeight
        }, this.strings.Localize(StringTable.Get(-598148194)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
        this.printer.DrawText(new()
        {
            Left = 55,
            Top = this.currentY,
            Width = 75,
            Height = this.currentY + this.lineHeight
        }, this.strings.Localize(StringTable.Get(-598148178)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Left);
        // Column headings use the same x edges as the body rows (35, 55, 75), with the last
        // heading right-aligned to the page width.
        this.printer.DrawText(new()
        {
            Left = 75,
            Top = this.currentY,
            Width = this.pageWidth - 1,
            Height = this.currentY + this.lineHeight
        }, this.strings.Localize(StringTable.Get(-598148161)), this.boldStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
        this.currentY = 21;
        this.printer.DrawLine(0, this.currentY, this.pageWidth, this.currentY, Color.FromRgb(0, 0, 0));
        // A vertical rule at x 135 runs from the heading rule down to footerTop, matching the
        // right edge of the wide text columns in the body. Below the footer rule, small
        // right-aligned text is drawn just under footerTop.
        this.printer.DrawLine(135, this.currentY, 135, this.footerTop, Color.FromRgb(0, 0, 0));
        this.printer.DrawLine(0, this.footerTop, this.pageWidth, this.footerTop, Color.FromRgb(0, 0, 0));
        this.printer.DrawText(new()
        {
            Left = 0,
            Top = this.footerTop + 1,
            Width = this.pageWidth - 1,
            Height = this.footerTop + 1 + this.lineHeight
        }, this.strings.Localize(StringTable.Get(-598195034)), this.smallStyle, Color.FromRgb(0, 0, 0), TextAlignment.Right);
        // Body rows start at 22, which makes the 35-rows-per-page figure in the row loop hold.
        this.currentY = 22;
    }
}
