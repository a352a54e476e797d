using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System.Runtime.CompilerServices;
using Xunit;

public class ReportsTests
{
    private static DocumentFormat.OpenXml.Spreadsheet.Alignment Aligned(HorizontalAlignmentValues horizontal)
    {
        return new DocumentFormat.OpenXml.Spreadsheet.Alignment { Horizontal = horizontal, Vertical = VerticalAlignmentValues.Center };
    }

    [Fact]
    public void SpreadsheetExportWritesAWorkbookThatReadsBack()
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
        try
        {
            SpreadsheetWriter writer = new SpreadsheetWriter();
            Assert.True(writer.Create(path) && writer.Initialize());
            writer.CreateStylesheet();
            uint font = writer.AddFont("bold", 12, "Calibri");
            uint fill = writer.AddFill("DDEBF7");
            uint border = writer.AddBorder();
            uint textStyle = writer.AddCellFormat(font, fill, border, Aligned(HorizontalAlignmentValues.Left));
            uint numberStyle = writer.AddCellFormat(font, fill, border, Aligned(HorizontalAlignmentValues.Right));
            ((OpenXmlPartRootElement)writer.Stylesheet).Save();
            writer.CreateSheet("Sales: 2026/12");
            SheetData sheet = writer.GetSheetData();
            Row header = new Row { RowIndex = 1 };
            Cell cell = writer.CreateCell(header);
            writer.WriteCell(header, 1, cell, "Item", textStyle, CellValues.String);
            writer.WriteCell(header, 27, cell, "Amount", numberStyle, CellValues.String);
            sheet.Append(header);
            Row line = new Row { RowIndex = 2 };
            writer.WriteCell(line, 1, cell, "Tea", textStyle, CellValues.String);
            writer.WriteCell(line, 27, cell, "1234.5", numberStyle, CellValues.Number);
            sheet.Append(line);
            writer.Save();

            using SpreadsheetDocument read = SpreadsheetDocument.Open(path, false);
            WorkbookPart workbook = read.WorkbookPart;
            Sheet first = workbook.Workbook.Sheets.Elements<Sheet>().Single();
            Assert.Equal("Sales 202612", first.Name.Value);
            Cell[] cells = ((WorksheetPart)workbook.GetPartById(first.Id)).Worksheet.Descendants<Cell>().ToArray();
            Assert.Equal(new[] { "A1", "AA1", "A2", "AA2" }, cells.Select(c => c.CellReference.Value));
            Assert.Equal("Tea", cells[2].CellValue.Text);
            Assert.Equal(CellValues.Number, cells[3].DataType.Value);
            Assert.Equal(1234.5, double.Parse(cells[3].CellValue.Text, System.Globalization.CultureInfo.InvariantCulture));

            Stylesheet styles = workbook.WorkbookStylesPart.Stylesheet;
            CellFormat number = styles.CellFormats.Elements<CellFormat>().ElementAt((int)cells[3].StyleIndex.Value);
            Assert.Equal(HorizontalAlignmentValues.Right, number.Alignment.Horizontal.Value);
            Fill solid = styles.Fills.Elements<Fill>().ElementAt((int)number.FillId.Value);
            Assert.Equal("FFDDEBF7", solid.PatternFill.ForegroundColor.Rgb.Value);
            Assert.NotNull(styles.Fonts.Elements<Font>().ElementAt((int)number.FontId.Value).Bold);
            Assert.Equal(BorderStyleValues.Thin, styles.Borders.Elements<Border>().ElementAt((int)number.BorderId.Value).LeftBorder.Style.Value);
            Assert.Equal(PatternValues.Gray125, styles.Fills.Elements<Fill>().ElementAt(1).PatternFill.PatternType.Value);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void SpreadsheetNumberCellThatIsNoNumberIsWrittenAsText()
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xlsx");
        try
        {
            SpreadsheetWriter writer = new SpreadsheetWriter();
            writer.Create(path);
            writer.Initialize();
            writer.CreateStylesheet();
            writer.CreateSheet("Report");
            Row row = new Row { RowIndex = 1 };
            writer.WriteCell(row, 1, writer.CreateCell(row), "n/a", 0, CellValues.Number);
            writer.GetSheetData().Append(row);
            writer.Save();

            using SpreadsheetDocument read = SpreadsheetDocument.Open(path, false);
            Cell cell = read.WorkbookPart.WorksheetParts.Single().Worksheet.Descendants<Cell>().Single();
            Assert.Equal(CellValues.String, cell.DataType.Value);
            Assert.Equal("n/a", cell.CellValue.Text);
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public void TemplateRowsAreFilledByTheirFieldAndClearedBelowTheHeader()
    {
        ReportBuilder builder = (ReportBuilder)RuntimeHelpers.GetUninitializedObject(typeof(ReportBuilder));
        List<ReportRow2> rows = new List<ReportRow2>();
        for (int i = 0; i < 12; i++)
        {
            rows.Add(new ReportRow2 { Id = "F" + i });
            rows[i].SetValue("v" + i);
        }

        builder.SetRowValue(rows, "F10", "42");
        builder.SetRowValue(rows, "missing", "ignored");
        Assert.Equal("42", rows[10].Value);
        Assert.Equal("v11", rows[11].Value);

        builder.ClearRowsFromIndex9(rows);
        Assert.Equal("v8", rows[8].Value);
        Assert.All(rows.Skip(9), row => Assert.Equal(string.Empty, row.Value));
    }

    private static object Call(string method, params object[] args)
    {
        object report = RuntimeHelpers.GetUninitializedObject(typeof(ReportBuilder).Assembly.GetType("AttendanceReport"));
        System.Reflection.MethodInfo info = report.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        object result = info.Invoke(report, args);
        return result;
    }

    [Fact]
    public void PayLineAmountsAreAddedAndSubtractedOnTheLineOfTheirCode()
    {
        List<ReportRow> rows = new List<ReportRow> { new ReportRow { Code = "100", Amount = 10 }, new ReportRow { Code = "200", Amount = 50 } };

        Assert.Equal(1, Call("PostLineAmount", rows, "200", 25.5, FieldKind.Add));
        Assert.Equal(1, Call("PostLineAmount", rows, "200", 5.5, FieldKind.Subtract));
        Assert.Equal(0, Call("PostLineAmount", rows, "100", 7.0, FieldKind.Replace));
        Assert.Equal(-1, Call("PostLineAmount", rows, "300", 99.0, FieldKind.Add));
        Assert.Equal(7.0, rows[0].Amount);
        Assert.Equal(70.0, rows[1].Amount);
    }

    [Fact]
    public void CappedPayLineGetsOnlyWhatIsLeftUnderItsLimit()
    {
        ReportRow row = new ReportRow { csq = 1000, css = 600, ctc = 100 };
        object[] args = { row, null, 500.0 };
        Call("ApplyLimit", args);
        Assert.Equal(300.0, (double)args[2]);

        args = new object[] { row, new ReportRow { ctc = 250 }, 500.0 };
        Call("ApplyLimit", args);
        Assert.Equal(50.0, (double)args[2]);

        args = new object[] { row, new ReportRow { ctc = 300 }, 500.0 };
        Call("ApplyLimit", args);
        Assert.Equal(0.0, (double)args[2]);

        args = new object[] { new ReportRow { csr = 80 }, null, 50.0 };
        Call("ApplyLimit", args);
        Assert.Equal(50.0, (double)args[2]);
    }

    [Fact]
    public void PaymentShortOfTheInterestPaysOnlyWhatIsThere()
    {
        object[] args = { null, 30.0, 0, "", 0.0, 0.0, 0.0, 0.0, 100.0, 0.0, 0.0, false, false, 0.0, false, 0.0, 0.0, 0.0, 0.0 };
        Call("AllocatePayment", args);
        Assert.Equal(30.0, (double)args[8]);
    }

    [Fact]
    public void PercentagesOfPayAreRoundedHalfUpToWholeUnits()
    {
        Assert.Equal(93.0, Call("ApplyPercentDown", 1234.0, 7.5));
        Assert.Equal(12.0, Call("ApplyPercentDown", 1249.0, 1.0));
        Assert.Equal(3.0, Call("PercentOfRounded", 250.0, 1.0));
        Assert.Equal(4.0, Call("PercentOfRounded", 350.0, 1.0));
        Assert.Equal(2.0, Call("PercentOfRounded", 249.0, 1.0));
    }
}
