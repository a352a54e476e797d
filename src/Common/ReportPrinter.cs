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
    private readonly double leftOffset;
    private double lineSpacing = 5.0;
    private bool clipToPage;
    private int pageCount;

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

    public void sj(double spacing) => SetLineSpacing(spacing);

    public int sj(int size) => ToPoints(size);

    public Typeface sj(string fontName, bool italic, bool bold, bool underline) => CreateFont(fontName, italic, bold, underline);

    public bool sj(Bounds bounds, string text, TextStyle style, Color color, TextAlignment alignment) => AddTextInCell(bounds, text, style, color, alignment);

    public bool nhu() => BeginPage();

    public bool nhz() => EndPage();

    public bool nib() => WriteDocument();

    public bool sm() => CloseDocument();

    public int nhx() => GetPageCount();

    public void nhv() => ShowDocument();
}
