global using PageWriter = ReportPrinter;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Velsavex;

// Prints a report page by page, in millimetres from the page's top left corner: to an XPS
// document (through XpsDocumentBuilder) or to a PDF file. The finished document opens in the
// system's viewer.
public sealed class ReportPrinter
{
    private const double PointsPerMm = 72.0 / 25.4;
    private const double PointsPerPixel = 72.0 / 96.0;
    private const double TopOffset = 5.0;
    private const double LeftMargin = 10.0;

    private readonly Orientation2 output;
    private readonly XpsDocumentBuilder xps;
    private readonly PdfDocumentBuilder pdf;
    private readonly Dictionary<Standard14Font, PdfDocumentBuilder.AddedFont> pdfFonts = new Dictionary<Standard14Font, PdfDocumentBuilder.AddedFont>();
    private PdfPageBuilder pdfPage;
    private readonly Action pageHeader;
    private readonly string outputPath;
    private readonly string title;
    private readonly double paperWidth;
    private readonly double paperHeight;
    private readonly double contentWidth;
    private double leftOffset;
    private double lineSpacing = 5.0;
    private bool clipToPage;
    private int pageCount;
    private bool unicode;
    private bool footerDone;
    private readonly Dictionary<string, string[]> templateFields = new Dictionary<string, string[]>();
    private readonly List<ReportRow2> templateRows = new List<ReportRow2>();
    private TextStyle[] styles;

    public ReportPrinter(Window owner, string title, PageOrientation3 size, PageOrientation2 position, Action header, Alignment orientation, Orientation2 output, double width, string folder, string fileName)
    {
        this.output = output;
        this.title = title;
        pageHeader = header;
        contentWidth = width;
        outputPath = Path.Combine(folder, fileName);
        if (output == Orientation2.Xps)
        {
            xps = new XpsDocumentBuilder(owner, title, size, position, header, orientation, width, folder, fileName);
            return;
        }
        paperWidth = 210.0;
        paperHeight = 297.0;
        if (orientation == Alignment.Landscape)
        {
            paperWidth = 297.0;
            paperHeight = 210.0;
        }
        if (position == PageOrientation2.Center)
        {
            leftOffset = (paperWidth - contentWidth) / 2.0;
        }
        else if (position == PageOrientation2.Right)
        {
            leftOffset = paperWidth - contentWidth;
        }
        else
        {
            leftOffset = LeftMargin;
        }
        leftOffset = Math.Max(0.0, leftOffset);
        Directory.CreateDirectory(folder);
        pdf = new PdfDocumentBuilder();
        pdf.DocumentInformation.Title = title;
    }

    // The page writer's form: an A4 sheet turned upright, and the output chosen by the turn
    // its callers pass (upright: a PDF file; turned: an XPS document).
    public ReportPrinter(Window owner, string title, PageFormat paper, PageOrientation2 position, Action header, PaperSize sheet, Alignment output, double width, string folder, string fileName)
        : this(owner, title, PageOrientation3.A4, position, header, Alignment.Portrait, output == Alignment.Landscape ? Orientation2.Xps : Orientation2.Pdf, width, folder, fileName)
    {
    }

    public string GetOutputFile() => outputPath;

    public void SetClipToPage(bool clip)
    {
        clipToPage = clip;
        xps?.SetClipToPage(clip);
    }

    public double GetPrintableWidth() => xps != null ? xps.GetPrintableWidthCm() : contentWidth;

    public void SetLineSpacing(double spacing)
    {
        lineSpacing = spacing;
        xps?.SetLineSpacing(spacing);
    }

    public double GetLineSpacing() => lineSpacing;

    public int ToPoints(int size) => (int)(size * 96 / 72.0);

    public Typeface CreateFont(string fontName, bool italic, bool bold, bool underline)
    {
        return new Typeface(new FontFamily(fontName), italic ? FontStyles.Italic : FontStyles.Normal, bold ? FontWeights.Bold : FontWeights.Normal, FontStretches.Normal);
    }

    public bool BeginPage()
    {
        if (xps != null)
        {
            return xps.BeginPage();
        }
        pdfPage = pdf.AddPage(paperWidth * PointsPerMm, paperHeight * PointsPerMm);
        pageCount++;
        pageHeader?.Invoke();
        return true;
    }

    public bool EndPage()
    {
        return xps != null ? xps.EndPage() : pdfPage != null;
    }

    public bool AddTextInCell(Bounds bounds, string text, TextStyle style, Color color, TextAlignment alignment)
    {
        if (xps != null)
        {
            return xps.AddTextInCell(bounds, text, style, color, alignment);
        }
        if (pdfPage == null)
        {
            return false;
        }
        double left = bounds.Left + leftOffset;
        double top = bounds.Top + TopOffset;
        double width = bounds.Width - bounds.Left;
        double height = bounds.Height - bounds.Top;
        double limit = leftOffset + contentWidth;
        if (left > limit)
        {
            return false;
        }
        if (clipToPage && left + width > limit)
        {
            width = limit - left;
        }
        PdfDocumentBuilder.AddedFont font = PdfFont(style);
        double fontSize = style.Size * PointsPerPixel;
        double textWidth = TextWidth(text, fontSize, font);
        double x = left * PointsPerMm;
        if (alignment == TextAlignment.Right)
        {
            x += width * PointsPerMm - textWidth;
        }
        else if (alignment == TextAlignment.Center)
        {
            x += (width * PointsPerMm - textWidth) / 2.0;
        }
        double y = (paperHeight - top - height / 2.0) * PointsPerMm - fontSize * 0.35;
        pdfPage.SetTextAndFillColor(color.R, color.G, color.B);
        pdfPage.AddText(text, fontSize, new PdfPoint(x, y), font);
        if (style.Underline)
        {
            pdfPage.SetStrokeColor(color.R, color.G, color.B);
            pdfPage.DrawLine(new PdfPoint(x, y - 1.5), new PdfPoint(x + textWidth, y - 1.5), 0.5);
        }
        pdfPage.ResetColor();
        return true;
    }

    public bool AddRectangleFromCorners(double left, double top, double right, double bottom, Color color, int thickness)
    {
        if (xps != null)
        {
            return xps.AddRectangleFromCorners(left, top, right, bottom, color, thickness);
        }
        if (pdfPage == null)
        {
            return false;
        }
        pdfPage.SetStrokeColor(color.R, color.G, color.B);
        pdfPage.DrawRectangle(new PdfPoint((left + leftOffset) * PointsPerMm, (paperHeight - bottom - TopOffset) * PointsPerMm),
            (right - left) * PointsPerMm, (bottom - top) * PointsPerMm, thickness * PointsPerPixel, false);
        pdfPage.ResetColor();
        return true;
    }

    public bool DrawLine(double x1, double y1, double x2, double y2, Color color, int thickness = 1)
    {
        if (xps != null)
        {
            return xps.AddLine(x1, y1, x2, y2, color, thickness);
        }
        if (pdfPage == null)
        {
            return false;
        }
        pdfPage.SetStrokeColor(color.R, color.G, color.B);
        pdfPage.DrawLine(new PdfPoint((x1 + leftOffset) * PointsPerMm, (paperHeight - y1 - TopOffset) * PointsPerMm),
            new PdfPoint((x2 + leftOffset) * PointsPerMm, (paperHeight - y2 - TopOffset) * PointsPerMm), thickness * PointsPerPixel);
        pdfPage.ResetColor();
        return true;
    }

    // The header of a page from its page info: name and page text on the first line, title,
    // comment and label below, the detail lines (each DetailColumn on the line its Order gives),
    // then the column captions framed by a rule. The page's Row is left on the first body line.
    public void DrawHeader(GridRow page)
    {
        Color black = Color.FromRgb(0, 0, 0);
        double width = page.GetLeft();
        double line = page.GetRight();
        double top = 0.0;
        AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = width, Height = top + line * 1.5 }, page.GetName(), page.primary, black, TextAlignment.Left);
        AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = width, Height = top + line * 1.5 }, page.GetCode(), page.tertiary, black, TextAlignment.Right);
        top += line * 1.5;
        foreach (string text in new[] { page.GetTitle(), page.GetComment(), page.GetLabel() })
        {
            if (!string.IsNullOrEmpty(text))
            {
                AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = width, Height = top + line }, text, text == page.GetTitle() ? page.secondary : page.tertiary, black, TextAlignment.Left);
                top += line;
            }
        }
        List<DetailColumn> details = page.GetEntries();
        if (details != null && details.Count > 0)
        {
            int lines = 0;
            foreach (DetailColumn column in details)
            {
                double y = top + column.Order * line;
                AddTextInCell(new Bounds { Left = column.Left, Top = y, Width = column.Width, Height = y + line }, column.Desc, column.Style ?? page.tertiary, black, column.Alignment);
                lines = Math.Max(lines, column.Order + 1);
            }
            top += lines * line;
        }
        List<LabelInfo2> captions = page.GetItems();
        if (captions != null && captions.Count > 0)
        {
            top += 1.0;
            foreach (LabelInfo2 caption in captions)
            {
                AddTextInCell(new Bounds { Left = caption.Left, Top = top, Width = caption.Top, Height = top + line }, caption.Desc, caption.owner ?? page.secondary, black, caption.Alignment);
            }
            AddRectangleFromCorners(0.0, top, width, top + line, black, 1);
            top += line;
        }
        page.Row = (int)Math.Ceiling(top + 1.0);
    }

    // The header of a page from its report layout: title and reference on the first line, subtitle,
    // date and page text below, the header fields (label and value on the row each names), then the
    // column captions framed by a rule. The layout's Row is left on the first body line.
    public void DrawHeader(ReportLayout page)
    {
        Color black = Color.FromRgb(0, 0, 0);
        double width = page.PageWidth;
        double line = page.LineHeight;
        double top = 0.0;
        AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = width, Height = top + line * 1.5 }, page.Title, page.TitleStyle, black, TextAlignment.Left);
        AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = width, Height = top + line * 1.5 }, page.Reference, page.SmallStyle ?? page.ValueStyle, black, TextAlignment.Right);
        top += line * 1.5;
        AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = width, Height = top + line }, page.Subtitle, page.LabelStyle, black, TextAlignment.Left);
        AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = width, Height = top + line }, page.DateText, page.ValueStyle, black, TextAlignment.Right);
        top += line;
        AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = width, Height = top + line }, page.PageText, page.SmallStyle ?? page.ValueStyle, black, TextAlignment.Right);
        top += line;
        if (page.HeaderFields.Count > 0)
        {
            foreach (LabelLayout field in page.HeaderFields)
            {
                double y = top + field.GetRowIndex() * line;
                AddTextInCell(new Bounds { Left = field.GetWidth(), Top = y, Width = field.GetHeight(), Height = y + line }, field.Desc, field.PrimaryStyle ?? page.ValueStyle, black, field.GetHorizontalAlignment());
                AddTextInCell(new Bounds { Left = field.GetOffsetX(), Top = y, Width = field.GetOffsetY(), Height = y + line }, field.GetLabel(), field.SecondaryStyle ?? page.LabelStyle, black, field.GetVerticalAlignment());
            }
            top += Math.Max(page.HeaderRows, 1) * line;
        }
        if (page.Columns != null && page.Columns.Count > 0)
        {
            top += 1.0;
            foreach (LabelInfo2 caption in page.Columns)
            {
                AddTextInCell(new Bounds { Left = caption.Left, Top = top, Width = caption.Top, Height = top + line }, caption.Desc, caption.owner ?? page.LabelStyle, black, caption.Alignment);
            }
            AddRectangleFromCorners(0.0, top, width, top + line, black, 1);
            top += line;
        }
        page.Row = (int)Math.Ceiling(top + 1.0);
    }

    public bool WriteDocument()
    {
        if (xps != null)
        {
            return xps.WriteDocument();
        }
        try
        {
            File.WriteAllBytes(outputPath, pdf.Build());
            return true;
        }
        catch (Exception ex)
        {
            FileWriter.Log(ex.Message);
            return false;
        }
    }

    public bool CloseDocument()
    {
        if (xps != null)
        {
            return xps.CloseDocument();
        }
        pdf.Dispose();
        return true;
    }

    public int GetPageCount() => xps != null ? xps.GetPageCount() : pageCount;

    public void ShowDocument()
    {
        string file = xps != null ? xps.GetOutputPath() : outputPath;
        Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
    }

    private PdfDocumentBuilder.AddedFont PdfFont(TextStyle style)
    {
        if (unicode)
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), (style.Family != null ? style.Family.Source : style.Name ?? string.Empty).Replace(" ", string.Empty) + ".ttf");
            if (File.Exists(file))
            {
                return pdf.AddTrueTypeFont(File.ReadAllBytes(file));
            }
        }
        string family = (style.Family != null ? style.Family.Source : style.Name ?? string.Empty).ToLowerInvariant();
        Standard14Font face;
        if (family.Contains("courier") || family.Contains("mono") || family.Contains("consolas"))
        {
            face = style.Bold ? (style.Italic ? Standard14Font.CourierBoldOblique : Standard14Font.CourierBold) : (style.Italic ? Standard14Font.CourierOblique : Standard14Font.Courier);
        }
        else if (family.Contains("times") || family.Contains("serif") && !family.Contains("sans"))
        {
            face = style.Bold ? (style.Italic ? Standard14Font.TimesBoldItalic : Standard14Font.TimesBold) : (style.Italic ? Standard14Font.TimesItalic : Standard14Font.TimesRoman);
        }
        else
        {
            face = style.Bold ? (style.Italic ? Standard14Font.HelveticaBoldOblique : Standard14Font.HelveticaBold) : (style.Italic ? Standard14Font.HelveticaOblique : Standard14Font.Helvetica);
        }
        if (!pdfFonts.TryGetValue(face, out PdfDocumentBuilder.AddedFont font))
        {
            font = pdf.AddStandard14Font(face);
            pdfFonts[face] = font;
        }
        return font;
    }

    private double TextWidth(string text, double fontSize, PdfDocumentBuilder.AddedFont font)
    {
        if (string.IsNullOrEmpty(text))
        {
            return 0.0;
        }
        var letters = pdfPage.MeasureText(text, fontSize, new PdfPoint(0, 0), font);
        return letters.Count == 0 ? 0.0 : letters[letters.Count - 1].EndBaseLine.X - letters[0].StartBaseLine.X;
    }

    // The names the report windows call these members by.
    public bool DrawText(Bounds bounds, string text, TextStyle style, Color color, TextAlignment alignment) => AddTextInCell(bounds, text, style, color, alignment);

    public bool WriteText(Bounds bounds, string text, TextStyle style, Color color, TextAlignment alignment) => AddTextInCell(bounds, text, style, color, alignment);

    public bool lfLineIndiPages(Bounds bounds, string text, TextStyle style, Color color, TextAlignment alignment) => AddTextInCell(bounds, text, style, color, alignment);

    public bool DrawRectangle(double left, double top, double right, double bottom, Color color, int thickness) => AddRectangleFromCorners(left, top, right, bottom, color, thickness);


    public Typeface LoadFont(string fontName, bool italic, bool bold, bool underline) => CreateFont(fontName, italic, bold, underline);

    public Typeface CreateTypeface(string fontName, bool italic, bool bold, bool underline) => CreateFont(fontName, italic, bold, underline);

    public int GetFontSize(int size) => ToPoints(size);

    public int ScaleFontSize(int size) => ToPoints(size);

    public int ScaleFont(int size) => ToPoints(size);

    public int ScaleSize(int size) => ToPoints(size);

    public int FontSize(int size) => ToPoints(size);

    public void SetLineHeight(double height) => SetLineSpacing(height);

    public void SetRowHeight(double height) => SetLineSpacing(height);

    public string GetFileName() => GetOutputFile();

    public string GetFilePath() => GetOutputFile();

    public void lfLine(GridRow page) => DrawHeader(page);

    public bool AddPage() => BeginPage();

    public bool NextPage() => NewPage();

    public bool lfOutput() => NewPage();

    // Ends the page and begins the next one, unless a template page's footer has just ended it:
    // then its next header begins the page.
    public bool NewPage()
    {
        if (footerDone)
        {
            return true;
        }
        EndPage();
        return BeginPage();
    }

    public bool FinishPage() => EndPage();

    public bool EndDocument() => EndPage();

    public bool lfLineEnd() => EndPage();

    public bool Finish() => WriteDocument();

    public bool Save() => WriteDocument();

    public bool SaveDocument() => WriteDocument();

    public bool lfLineClose() => WriteDocument();

    public bool Close() => CloseDocument();

    public int PageCount() => GetPageCount();

    public int lfLineCount() => GetPageCount();

    public void Open() => ShowDocument();

    public void OpenDocument() => ShowDocument();

    public void Preview() => ShowDocument();

    public void ShowPreview() => ShowDocument();

    public void lfLineShow() => ShowDocument();

    public void lfLinePreviewer() => ShowDocument();

    public void Print() => ShowDocument();

    public void PrintDocument() => ShowDocument();

    // A template printout: a template file names, one line a field, where each row's value goes on
    // the page (`Id<TAB>left<TAB>top<TAB>right<TAB>L|C|R`, in millimetres); the rows that it does not
    // place are listed one a line below the header.
    public void AddRows(string template, List<ReportRow2> rows, int start, int count)
    {
        templateFields.Clear();
        if (!string.IsNullOrEmpty(template) && File.Exists(template))
        {
            foreach (string line in File.ReadAllLines(template))
            {
                string[] parts = line.Split('\t');
                if (parts.Length >= 4)
                {
                    templateFields[parts[0]] = parts;
                }
            }
        }
        templateRows.Clear();
        templateRows.AddRange(rows.GetRange(start, Math.Min(count, rows.Count - start)));
    }

    public void PrintHeader()
    {
        if (pdfPage == null || footerDone)
        {
            footerDone = false;
            BeginPage();
        }
    }

    public void PrintRows()
    {
        double top = lineSpacing * 2;
        foreach (ReportRow2 row in templateRows)
        {
            string[] field;
            if (templateFields.TryGetValue(row.Id, out field))
            {
                double left = double.Parse(field[1], System.Globalization.CultureInfo.InvariantCulture);
                double y = double.Parse(field[2], System.Globalization.CultureInfo.InvariantCulture);
                double right = double.Parse(field[3], System.Globalization.CultureInfo.InvariantCulture);
                TextAlignment alignment = field.Length > 4 && field[4] == "R" ? TextAlignment.Right : field.Length > 4 && field[4] == "C" ? TextAlignment.Center : TextAlignment.Left;
                AddTextInCell(new Bounds { Left = left, Top = y, Width = right, Height = y + lineSpacing }, row.Value, GetFont(2), Colors.Black, alignment);
            }
            else if (row.Value != string.Empty)
            {
                AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = contentWidth, Height = top + lineSpacing }, row.Value, GetFont(2), Colors.Black, TextAlignment.Left);
                top += lineSpacing;
            }
        }
    }

    public void PrintFooter()
    {
        double top = (xps != null ? 280.0 : paperHeight) - TopOffset - lineSpacing * 2;
        AddTextInCell(new Bounds { Left = 0.0, Top = top, Width = contentWidth, Height = top + lineSpacing }, GetPageCount().ToString(), GetFont(4), Colors.Black, TextAlignment.Right);
        EndPage();
        footerDone = true;
    }

    public void WriteRows(string template, List<ReportRow2> rows, int start, int count)
    {
        AddRows(template, rows, start, count);
        PrintHeader();
        PrintRows();
    }

    public void ClearRows() => templateRows.Clear();

    public void FlushPage() => PrintFooter();

    public void ResetPage() => footerDone = true;

    public void NextRecord() => PrintHeader();

    // The printer's text styles by number: title, subtitle, body, bold body and small.
    public TextStyle GetFont(int index)
    {
        if (styles == null)
        {
            double[] sizes = { 14, 12, 9, 9, 8 };
            styles = new TextStyle[sizes.Length];
            for (int i = 0; i < sizes.Length; i++)
            {
                bool bold = i < 2 || i == 3;
                styles[i] = new TextStyle { Name = "Arial", Family = new FontFamily("Arial"), Size = ToPoints((int)sizes[i]), Bold = bold, Font = CreateFont("Arial", false, bold, false) };
            }
        }
        return styles[Math.Max(0, Math.Min(index, styles.Length - 1))];
    }

    public void SetUnicode(bool value) => unicode = value;

    public void SetMargin(double margin) => leftOffset = margin;

    public bool DrawImage(double left, double top, double right, double bottom, string fileName)
    {
        if (xps != null)
        {
            return xps.AddImageFromFile(left, top, right - left, bottom - top, fileName);
        }
        if (pdfPage == null || !File.Exists(fileName))
        {
            return false;
        }
        using (FileStream png = File.OpenRead(fileName))
        {
            pdfPage.AddPng(png, new PdfRectangle((left + leftOffset) * PointsPerMm, (paperHeight - bottom - TopOffset) * PointsPerMm, (right + leftOffset) * PointsPerMm, (paperHeight - top - TopOffset) * PointsPerMm));
        }
        return true;
    }

    public void SetDocumentInfo(string subject, string date)
    {
        if (pdf != null)
        {
            pdf.DocumentInformation.Subject = subject;
            pdf.DocumentInformation.CreationDate = date;
        }
    }

    // The title of the printout at the top of the page.
    public bool FormatHeader() => AddTextInCell(new Bounds { Left = 0.0, Top = 0.0, Width = contentWidth, Height = lineSpacing }, title, GetFont(0), Colors.Black, TextAlignment.Center);

    // A frame around the page's body, below the title.
    public bool FormatBody() => AddRectangleFromCorners(0.0, lineSpacing * 1.5, contentWidth, (xps != null ? 280.0 : paperHeight) - TopOffset - lineSpacing * 2.5, Colors.Black, 1);

    public void FormatFooter() => PrintFooter();

    public void SetPrintArea() => SetClipToPage(true);

    public void FreezePanes() => SetClipToPage(true);

    public bool SetLayout() => FormatHeader();

    public bool SetCells() => FormatBody();

    public void sj(string template, List<ReportRow2> rows, int start, int count) => AddRows(template, rows, start, count);




    public void Start(bool clip) => SetClipToPage(clip);

    public void sj(double spacing) => SetLineSpacing(spacing);

    public void sj(bool clip) => SetClipToPage(clip);

    public void Begin(bool clip) => SetClipToPage(clip);

    public int sj(int size) => ToPoints(size);

    public Typeface sj(string fontName, bool italic, bool bold, bool underline) => CreateFont(fontName, italic, bold, underline);

    public bool sj(Bounds bounds, string text, TextStyle style, Color color, TextAlignment alignment) => AddTextInCell(bounds, text, style, color, alignment);

    public void sj(GridRow page) => DrawHeader(page);






}
