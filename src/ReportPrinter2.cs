/// <summary>
/// Builds and shows a printed report entirely inside the constructor. It runs one parameterised
/// query and lays out five column headers. It then walks the rows in nested groups, printing one
/// line per detail key, a blue subtotal per group and a red grand total. The GridRow in pPageInfo
/// is shared state: Row is the vertical cursor, Right the line step, Top feeds the page-break
/// limit, Left the amount column width and Bottom the page counter. LeftMarginPrintout is passed to
/// ReportPrinter as a callback and reads the same GridRow.
/// </summary>
internal sealed class ReportPrinter2
{
    public ReportPrinter2(System.Windows.Window window, string s1, string s2, string s3, string prm)
    {
        cn = (Shared.MyConnect)CommonHelpers.GetSharedValue(StringTable.akd(-598187671));
        lc = new LocalizedStrings((string)CommonHelpers.GetSharedValue(StringTable.akd(-598187655)));
        cc = new CommonHelpers();
        dtc = new ReportBuilder();
        // Row starts at 999, far past the break point of 265 (Top 270 minus 5), so the first page
        // check calls BeginPage before anything is drawn.
        pPageInfo = new GridRow() { Row = 999 };
        // Right 5 is added to Row after every printed line. Left 195 gives the amount column a
        // width of 194. Top 270 sets the break limit, and Bottom counts pages.
        pPageInfo.SetRight(5);
        pPageInfo.SetLeft(195);
        pPageInfo.SetTop(270);
        pPageInfo.SetBottom(0);
        series1 = s1;
        series2 = s2;
        series3 = s3;
        // An empty prm is replaced by a fixed table string; any other value is used as is for both
        // info fields.
        info = prm == string.Empty ? StringTable.akd(-598187976) : prm;
        Info = prm == string.Empty ? StringTable.akd(-598187979) : prm ;
        string sqlin = StringTable.akd(-598180706);
        // The passed-in s1, s2 and s3 are bound here. s1 is later reused as the group key, so its
        // original value is read only here, in the printer caption and in the page title.
        Shared.MyQuery query = cn.AddQuery( sqlin , new System.Collections.Generic.List<QueryParameter>()
        {
            new QueryParameter { Name = StringTable.akd(-598179859), Value = info },
            new QueryParameter { Name = StringTable.akd(-598179859), Value = Info },
            new QueryParameter { Name = StringTable.akd(-598179845), Value = s1 },
            new QueryParameter { Name = StringTable.akd(-598179959), Value = s2 },
            new QueryParameter { Name = StringTable.akd(-598179959), Value = s3 },
        }, true);
        // When Status is false here, no printer or styles are created and only FreeQuery below
        // runs.
        if (query.Status)
        {
            currency = dtc.SaveEntry(StringTable.akd(-598180885), null, null, null);
            // The PDF name is formatted from the converted currency string and placed in the
            // directory of the current process's main module.
            string pdfFileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName), string.Format(StringTable.akd(-598180870) , cc.ConvertSymbols(currency)));
            hp = new ReportPrinter(window, lc.Localize(StringTable.akd(-598180962)),
                PageOrientation3.Portrait, PageOrientation2.Portrait, new System.Action(LeftMarginPrintout),
                Alignment.Left, Orientation2.Horizontal, pPageInfo.GetLeft(), pdfFileName,
                StringTable.akd(-598180950) + s1 + StringTable.akd(-598180956) + s2 + StringTable.akd(-598180956) + s3 + StringTable.akd(-598180932) );
            hp.sj((double)pPageInfo.GetRight());
            string fontName = dtc.SaveEntry(StringTable.akd(-598181303), null, null, null);
            // Four styles share one font name. The first is bold and sized from 14, the second
            // regular from 10, the third bold from 10 and the last regular from 7. Detail lines
            // use the second, headers and totals the third.
            fnLeterStyleHeader1b = new TextStyle() {Name = fontName, ccr = new System.Windows.Media.FontFamily(fontName)};
            fnLeterStyleHeader1b.SetBold(true);
            fnLeterStyleHeader1b.SetItalic(false);
            fnLeterStyleHeader1b.SetUnderline(false);
            fnLeterStyleHeader1b.Size = hp.sj(14);
            fnLeterStyleHeader1b.ccs = hp.sj( fontName, false, true, false);
            fnLeterStyleHeader2 = new TextStyle() {Name = fontName, ccr = new System.Windows.Media.FontFamily(fontName)};
            fnLeterStyleHeader2.SetBold(false);
            fnLeterStyleHeader2.SetItalic(false);
            fnLeterStyleHeader2.SetUnderline(false);
            fnLeterStyleHeader2.Size = hp.sj(10);
            fnLeterStyleHeader2.ccs = hp.sj( fontName, false, false, false);
            fnLeterStyleHeader3 = new TextStyle() {Name = fontName, ccr = new System.Windows.Media.FontFamily(fontName)};
            fnLeterStyleHeader3.SetBold(true);
            fnLeterStyleHeader3.SetItalic(false);
            fnLeterStyleHeader3.SetUnderline(false);
            fnLeterStyleHeader3.Size = hp.sj(10);
            fnLeterStyleHeader3.ccs = hp.sj( fontName, false, true, false);
            fnLeterResultText = new TextStyle() {Name = fontName, ccr = new System.Windows.Media.FontFamily(fontName)};
            fnLeterResultText.SetBold(false);
            fnLeterResultText.SetItalic(false);
            fnLeterResultText.SetUnderline(false);
            fnLeterResultText.Size = hp.sj(7);
            fnLeterResultText.ccs = hp.sj( fontName, false, false, false);
            pPageInfo.Row = 999;
            pPageInfo.SetName(lc.Localize(StringTable.akd(-598180962)));
            pPageInfo.SetTitle(s1 + StringTable.akd(-598184861) + s2 + StringTable.akd(-598180956) + s3 + StringTable.akd(-598184861));
            pPageInfo.SetComment(lc.Localize(StringTable.akd(-598181306)) + StringTable.akd(-598181267) + currency);
            pPageInfo.SetLabel(string.Empty);
            pPageInfo.SetCode(string.Empty);
            pPageInfo.primary = fnLeterStyleHeader1b;
            pPageInfo.secondary = fnLeterStyleHeader3;
            pPageInfo.tertiary = fnLeterResultText;
            pPageInfo.SetEntries(new System.Collections.Generic.List<LabelInfo2>());
            // Header positions 1, 21, 41, 61 and 161 match the Left of the five detail columns.
            // Each Top repeats that column's Width: 20, 40, 60, 160, then 194 from Left 195 minus
            // 1.
            pPageInfo.GetItems().Add(new LabelInfo2 { Left = 1d, Top = 20d, Desc = lc.Localize(StringTable.akd(-598181273)), Alignment = System.Windows.TextAlignment.Left, owner = fnLeterStyleHeader3 });
            pPageInfo.GetItems().Add(new LabelInfo2 { Left = 21d, Top = 40d, Desc = lc.Localize(StringTable.akd(-598181257)), Alignment = System.Windows.TextAlignment.Left, owner = fnLeterStyleHeader3 });
            pPageInfo.GetItems().Add(new LabelInfo2 { Left = 41d, Top = 60d, Desc = lc.Localize(StringTable.akd(-598181369)), Alignment = System.Windows.TextAlignment.Left, owner = fnLeterStyleHeader3 });
            pPageInfo.GetItems().Add(new LabelInfo2 { Left = 61d, Top = 160d, Desc = lc.Localize(StringTable.akd(-598181356)), Alignment = System.Windows.TextAlignment.Left, owner = fnLeterStyleHeader3 });
            pPageInfo.GetItems().Add(new LabelInfo2 { Left = 161d, Top = pPageInfo.GetLeft() - 1, Desc = lc.Localize(StringTable.akd(-598181340)), Alignment = System.Windows.TextAlignment.Right, owner = fnLeterStyleHeader3 });
            pPageInfo.SetPriority(0);
            pPageInfo.SetEntries(new System.Collections.Generic.List<DetailColumn>());
            // Bottom is reset to 0 after setup, so the first LeftMarginPrintout call numbers the
            // page 1. Row is pushed back to 999 to force a new page before the first line.
            pPageInfo.SetBottom(0);
            pPageInfo.Row = 999;
            double SumAmount = 0;
            // Grouping only merges adjacent rows, so rows must arrive ordered by the group key and
            // then by the three detail keys. Otherwise one group prints as several lines and
            // subtotals.
            while (query.Status)
            {
                // The group key and label come from the group's first row; s3t is later printed as
                // the subtotal label.
                s1 = query.FieldGet( StringTable.akd(-598180127));
                string s3t = query.FieldGet( StringTable.akd(-598180097));
                string szum;
                double temp3 = 0;
                while (query.Status && s1 == query.FieldGet( StringTable.akd(-598180127)))
                {
                    string f3 = query.FieldGet( StringTable.akd(-598180197));
                    string f4 = query.FieldGet( StringTable.akd(-598180183));
                    string f5 = query.FieldGet( StringTable.akd(-598180186));
                    // When the tested field starts with 'I', s4 takes the same field as f5 and f3
                    // moves to the third column. An empty tested field makes the index throw
                    // IndexOutOfRangeException.
                    string s4 = query.FieldGet( StringTable.akd(-598180172))[0] == 'I' ? query.FieldGet( StringTable.akd(-598180186)) : string.Empty;
                    double temp = 0;
                    // Reset for each line. The inner loop always runs at least once, because f3,
                    // f4 and f5 were just read from the current row, and each of its branches
                    // assigns szum.
                    szum = string.Empty;
                    // Every branch below calls Skip, which advances the row and lets this loop
                    // end; a branch without it would loop forever on the same row.
                    while ( query.Status && s1 == query.FieldGet( StringTable.akd(-598180127)) && f3 == query.FieldGet( StringTable.akd(-598180197)) && f4 == query.FieldGet( StringTable.akd(-598180183)) && f5 == query.FieldGet( StringTable.akd(-598180186)) )
                    {
                        string s5 = query.FieldGet( StringTable.akd(-598180211)); 
                        // Taken together, a row adds the difference of the two amount fields when
                        // s1 is not the special key. It also adds when s1 is the key and neither
                        // the s5 test nor the field test below matches. Any other row only sets
                        // the label.
                        if (s1 != StringTable.akd(-598180518) || (s1 == StringTable.akd(-598180518) && s5 != StringTable.akd(-598180521)))
                        {
                            if (query.FieldGet( StringTable.akd(-598180498)) != StringTable.akd(-598180484))
                            {
                                temp += query.FieldGetDouble( StringTable.akd(-598180492)) - query.FieldGetDouble( StringTable.akd(-598180606));
                                // On a match, the label gains a suffix and is cut to 40
                                // characters, and break ends this line early. Following rows with
                                // the same keys then start a new line; the branch below behaves
                                // the same.
                                if (query.FieldGet( StringTable.akd(-598180592)) == StringTable.akd(-598180542))
                                {
                                    szum = s3t;
                                    szum += StringTable.akd(-598184856);
                                    szum += query.FieldGet( StringTable.akd(-598180562));
                                    szum = szum.Length > 40 ? szum.Substring(0, 40) : szum;
                                    query.Skip();
                                    break;
                                }
                                else szum = s3t;
                                query.Skip();
                            }
                            else
                            {
                                if (s1 != StringTable.akd(-598180518))
                                {
                                    temp += query.FieldGetDouble( StringTable.akd(-598180492)) - query.FieldGetDouble( StringTable.akd(-598180606));
                                    if (query.FieldGet( StringTable.akd(-598180592)) == StringTable.akd(-598180542))
                                    {
                                        szum = s3t;
                                        szum += StringTable.akd(-598184856);
                                        szum += query.FieldGet( StringTable.akd(-598180562));
                                        szum = szum.Length > 40 ? szum.Substring(0, 40) : szum;
                                        query.Skip();
                                        break;
                                    }
                                    else szum = s3t;
                                    query.Skip();
                                }
                                else
                                {
                                    szum = s3t;
                                    query.Skip();
                                }
                            }
                        }
                        else
                        {
                            szum = s3t;
                            query.Skip();
                        }
                    }
                    // Rounded to whole units away from zero (12.5 to 13, -12.5 to -13) before
                    // summing, so the subtotal and grand total equal the sum of the printed line
                    // amounts.
                    temp = System.Math.Round(temp, 0, System.MidpointRounding.AwayFromZero);
                    temp3 += temp;
                    // The break check runs before drawing: a line at Row 265 or more calls
                    // BeginPage first.
                    if (pPageInfo.Row >= pPageInfo.GetTop() - 5) hp.BeginPage();
                    // With s4 empty, the first column shows f3; otherwise it shows s4 and f3 is
                    // printed in the third column instead.
                    if (s4 == string.Empty)
                        hp.sj(new Bounds { Left = 1d, Top = pPageInfo.Row, Width = 20d, Height = pPageInfo.Row + pPageInfo.GetRight() }, cc.TrimTrailingZeros(f3),
                            fnLeterStyleHeader2, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                    else
                        hp.sj(new Bounds { Left = 1d, Top = pPageInfo.Row, Width = 20d, Height = pPageInfo.Row + pPageInfo.GetRight() }, cc.TrimTrailingZeros(s4),
                            fnLeterStyleHeader2, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                    hp.sj(new Bounds { Left = 21d, Top = pPageInfo.Row, Width = 40d, Height = pPageInfo.Row + pPageInfo.GetRight() }, cc.TrimTrailingZeros(f4),
                        fnLeterStyleHeader2, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                    if (s4 != string.Empty)
                        hp.sj(new Bounds { Left = 41d, Top = pPageInfo.Row, Width = 60d, Height = pPageInfo.Row + pPageInfo.GetRight() }, cc.TrimTrailingZeros(f3),
                            fnLeterStyleHeader2, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                    hp.sj(new Bounds { Left = 61d, Top = pPageInfo.Row, Width = 160d, Height = pPageInfo.Row + pPageInfo.GetRight() }, szum,
                        fnLeterStyleHeader2, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Left);
                    hp.sj(new Bounds { Left = 161d, Top = pPageInfo.Row, Width = pPageInfo.GetLeft() - 1, Height = pPageInfo.Row + pPageInfo.GetRight() }, temp.ToString( StringTable.akd(-598181322) ),
                        fnLeterStyleHeader2, System.Windows.Media.Color.FromRgb(0, 0, 0), System.Windows.TextAlignment.Right);
                    SumAmount += temp;
                    // Row advances by the line step of 5 after each line, subtotal and total.
                    pPageInfo.Row += pPageInfo.GetRight();
                }
                if (pPageInfo.Row >= pPageInfo.GetTop() - 5) hp.BeginPage();
                // The group subtotal is drawn in blue under the description column, labelled with
                // s3t, showing the sum of this group's rounded lines.
                hp.sj(new Bounds { Left = 61d, Top = pPageInfo.Row, Width = 160d, Height = pPageInfo.Row + pPageInfo.GetRight() }, s3t,
                    fnLeterStyleHeader3, System.Windows.Media.Color.FromRgb(0, 0, 255), System.Windows.TextAlignment.Left);
                hp.sj(new Bounds { Left = 161d, Top = pPageInfo.Row, Width = pPageInfo.GetLeft() - 1, Height = pPageInfo.Row + pPageInfo.GetRight() }, temp3.ToString(StringTable.akd(-598181322)),
                    fnLeterStyleHeader3, System.Windows.Media.Color.FromRgb(0, 0, 255), System.Windows.TextAlignment.Right);
                pPageInfo.Row += pPageInfo.GetRight();
            }
            if (pPageInfo.Row >= pPageInfo.GetTop() - 5) hp.BeginPage();
            // The grand total is drawn in red and sums every rounded line of every group.
            hp.sj(new Bounds { Left = 61d, Top = pPageInfo.Row, Width = 160d, Height = pPageInfo.Row + pPageInfo.GetRight() }, lc.Localize(StringTable.akd(-598181183)),
                fnLeterStyleHeader3, System.Windows.Media.Color.FromRgb(255, 0, 0), System.Windows.TextAlignment.Left);
            hp.sj(new Bounds { Left = 161d, Top = pPageInfo.Row, Width = pPageInfo.GetLeft() - 1, Height = pPageInfo.Row + pPageInfo.GetRight() }, SumAmount.ToString(StringTable.akd(-598181322)),
                fnLeterStyleHeader3, System.Windows.Media.Color.FromRgb(255, 0, 0), System.Windows.TextAlignment.Right);
            hp.EndPage();
            hp.WriteDocument();
            hp.CloseDocument();
            // The document is shown only when the printer reports at least one page.
            if ( hp.GetPageCount() > 0 ) hp.ShowDocument();
        }
        // Runs whether or not any row was read, since it sits outside the Status check.
        query.FreeQuery();
    }
    private readonly Shared.MyConnect cn;
    private readonly LocalizedStrings lc;
    private readonly CommonHelpers cc;
    private readonly ReportBuilder dtc;

    /// <summary>
    /// Callback given to ReportPrinter. Each call raises the page counter in Bottom and rebuilds
    /// the page code text from it before passing the GridRow to hp.
    /// </summary>
    private void LeftMarginPrintout()
    {
        pPageInfo.SetBottom(pPageInfo.GetBottom() + 1);
        pPageInfo.SetCode(pPageInfo.GetBottom().ToString() + StringTable.akd(-598184861) + lc.Localize(StringTable.akd(-598181168)));
        hp.sj(pPageInfo);
    }
    
    /// <summary>
    /// series1 to series3 keep the constructor's s1, s2 and s3; info and Info hold prm or its
    /// replacement.
    /// </summary>
    private string series1;
    private string series2;
    private string series3;
    private string info;
    private string Info;

    private ReportPrinter hp;

    private TextStyle fnLeterStyleHeader1b;
    private TextStyle fnLeterStyleHeader2;
    private TextStyle fnLeterStyleHeader3;
    private TextStyle fnLeterResultText;

    /// <summary>
    /// Looked up once per report through SaveEntry, and used in the PDF file name and the page
    /// comment.
    /// </summary>
    private string currency;

    private GridRow pPageInfo;
}
