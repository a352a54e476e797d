using System;
using System.Globalization;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

// Writes an .xlsx workbook through OpenXml: its style sheet (fonts, fills, borders, cell
// formats), one sheet, and its rows of cells.
public sealed class SpreadsheetWriter
{
    private SpreadsheetDocument document;
    private WorkbookPart workbookPart;
    private WorksheetPart worksheetPart;
    private SheetData sheetData;

    public Stylesheet Stylesheet { get; private set; }

    public bool Create(string path)
    {
        try
        {
            document = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook);
            return true;
        }
        catch (Exception ex)
        {
            FileWriter.Log(ex.Message);
            return false;
        }
    }

    public bool Initialize()
    {
        if (document == null)
        {
            return false;
        }
        workbookPart = document.AddWorkbookPart();
        workbookPart.Workbook = new Workbook(new Sheets());
        return true;
    }

    // A style sheet with the entries every workbook needs first: one font, the "none" and
    // "gray125" fills, an empty border and the default cell format.
    public void CreateStylesheet()
    {
        WorkbookStylesPart stylesPart = workbookPart.AddNewPart<WorkbookStylesPart>();
        Stylesheet = new Stylesheet(
            new Fonts(new Font(new FontSize { Val = 11 }, new FontName { Val = "Calibri" })),
            new Fills(new Fill(new PatternFill { PatternType = PatternValues.None }),
                new Fill(new PatternFill { PatternType = PatternValues.Gray125 })),
            new Borders(new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder())),
            new CellFormats(new CellFormat { FontId = 0, FillId = 0, BorderId = 0 }));
        stylesPart.Stylesheet = Stylesheet;
    }

    // style: "bold" for a bold font, anything else for a regular one.
    public uint AddFont(string style, double size, string fontName)
    {
        Font font = new Font();
        if (string.Equals(style, "bold", StringComparison.OrdinalIgnoreCase))
        {
            font.Append(new Bold());
        }
        font.Append(new FontSize { Val = size });
        font.Append(new FontName { Val = fontName });
        return Append(Stylesheet.Fonts, font);
    }

    // color: an RGB hex colour ("DDEBF7" or "#DDEBF7") for a solid fill; anything else adds an empty fill.
    public uint AddFill(string color)
    {
        string rgb = (color ?? string.Empty).TrimStart('#');
        bool isColor = (rgb.Length == 6 || rgb.Length == 8) && rgb.All(Uri.IsHexDigit);
        PatternFill pattern = isColor
            ? new PatternFill(new ForegroundColor { Rgb = HexBinaryValue.FromString(rgb.Length == 6 ? "FF" + rgb.ToUpperInvariant() : rgb.ToUpperInvariant()) }) { PatternType = PatternValues.Solid }
            : new PatternFill { PatternType = PatternValues.None };
        return Append(Stylesheet.Fills, new Fill(pattern));
    }

    // A thin border on all four sides.
    public uint AddBorder()
    {
        Border border = new Border(
            new LeftBorder { Style = BorderStyleValues.Thin },
            new RightBorder { Style = BorderStyleValues.Thin },
            new TopBorder { Style = BorderStyleValues.Thin },
            new BottomBorder { Style = BorderStyleValues.Thin },
            new DiagonalBorder());
        return Append(Stylesheet.Borders, border);
    }

    public uint AddCellFormat(uint fontId, uint fillId, uint borderId, DocumentFormat.OpenXml.Spreadsheet.Alignment alignment)
    {
        CellFormat format = new CellFormat(alignment)
        {
            FontId = fontId,
            FillId = fillId,
            BorderId = borderId,
            ApplyFont = true,
            ApplyFill = true,
            ApplyBorder = true,
            ApplyAlignment = true
        };
        return Append(Stylesheet.CellFormats, format);
    }

    public void CreateSheet(string name)
    {
        worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
        sheetData = new SheetData();
        worksheetPart.Worksheet = new Worksheet(sheetData);
        Sheets sheets = workbookPart.Workbook.GetFirstChild<Sheets>();
        uint sheetId = (uint)sheets.Count() + 1;
        sheets.Append(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId, Name = SheetName(name) });
    }

    public SheetData GetSheetData() => sheetData;

    // The first cell of a row; WriteCell copies it for every cell it writes.
    public Cell CreateCell(Row row)
    {
        return new Cell { CellReference = ColumnName(1) + row.RowIndex };
    }

    public void WriteCell(Row row, int column, Cell cell, string value, uint style, CellValues type)
    {
        Cell written = (Cell)cell.CloneNode(false);
        written.CellReference = ColumnName(column) + row.RowIndex;
        written.StyleIndex = style;
        string text = value ?? string.Empty;
        if (type == CellValues.Number)
        {
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number)
                || double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number))
            {
                text = number.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                type = CellValues.String;
            }
        }
        written.DataType = type;
        written.CellValue = new CellValue(text);
        row.Append(written);
    }

    public void Save()
    {
        worksheetPart?.Worksheet.Save();
        workbookPart.Workbook.Save();
        document.Dispose();
        document = null;
    }

    private static uint Append(OpenXmlElement list, OpenXmlElement item)
    {
        list.Append(item);
        uint count = (uint)list.ChildElements.Count;
        list.SetAttribute(new OpenXmlAttribute("count", string.Empty, count.ToString(CultureInfo.InvariantCulture)));
        return count - 1;
    }

    // Excel's column letters: 1 is A, 26 is Z, 27 is AA.
    private static string ColumnName(int column)
    {
        string name = string.Empty;
        while (column > 0)
        {
            int rest = (column - 1) % 26;
            name = (char)('A' + rest) + name;
            column = (column - 1) / 26;
        }
        return name;
    }

    // Sheet names are at most 31 characters, without : \ / ? * [ ].
    private static string SheetName(string name)
    {
        string clean = new string((name ?? string.Empty).Where(c => ":\\/?*[]".IndexOf(c) < 0).ToArray()).Trim();
        if (clean.Length == 0)
        {
            clean = "Sheet1";
        }
        return clean.Length > 31 ? clean.Substring(0, 31) : clean;
    }
}
