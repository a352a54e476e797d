/*
 * Writes the rows shown in a QueryView's grid to a file as PDF, CSV or XLSX, picked by the format
 * string, and then offers to open the result. The constructor stores its arguments and runs Export
 * at once, so creating an instance performs the whole export. Export clears the target path first
 * and then calls one writer method. Each writer walks view.ColumnDefinitions for the header and
 * view.Grid.Items, cast to IDataRecord, for the data, and reads each cell's text through
 * view.ReadColumnValue. Failures are shown as localized message dialogs and are not thrown to the
 * caller.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Data;
using Row = DocumentFormat.OpenXml.Spreadsheet.Row;
using SheetData = DocumentFormat.OpenXml.Spreadsheet.SheetData;

sealed class FileExporter
{
    readonly QueryView view;
    readonly string filePath;
    readonly string format;
    readonly CommonHelpers helpers = new CommonHelpers();
    readonly LocalizedStrings strings = new LocalizedStrings((string)CommonHelpers.GetSharedValue("Language"));

    public FileExporter(QueryView view, string filePath, string format)
    {
        this.view = view;
        this.filePath = filePath;
        this.format = format;

        // Export runs inside the constructor after all three fields are set; calling it earlier
        // would have it read a null view, path and format.
        Export();
    }

    void Export()
    {
        try
        {
            // Writing goes ahead only when TryDeleteFile reports success; otherwise the
            // ExportErrorSave message names the path. A format other than pdf, csv or xlsx writes
            // nothing but still reaches the open-file question.
            if (FileSystemHelper.TryDeleteFile(filePath))
            {
                if (format == "pdf")
                {
                    ExportPdf(filePath);
                }
                else if (format == "csv")
                {
                    ExportCsv(filePath);
                }
                else if (format == "xlsx")
                {
                    ExportXlsx(filePath);
                }

                // Asks whether to show the saved file; on yes, the file path itself is passed to
                // Process.Start.
                if (DialogService.ConfirmMessage(view.OwnerWindow, strings.Localize("QuestionSave"),  
                    string.Format(strings.Localize("QuestionShowSave"), filePath),
                    MessageIcon.YesNo))
                {
                    System.Diagnostics.Process.Start(filePath);
                }
            }
            else
            {
                DialogService.ShowMessage(view.OwnerWindow, strings.Localize("ExportError"),  
                    string.Format(strings.Localize("ExportErrorSave"), filePath),
                    MessageIcon.Error);
            }
        }
        catch (Exception ex)
        {
            // Any exception from deleting, writing or the dialogs ends up here, and only its
            // Message is shown.
            DialogService.ShowMessage(view.OwnerWindow, strings.Localize("ExportError"), ex.Message, MessageIcon.Error);
        }
    }

    void ExportXlsx(string path)
    {
        SpreadsheetWriter writer = new SpreadsheetWriter();

        // Create and Initialize short-circuit: if either returns false, no styles or rows are
        // written and the method returns without a message.
        if (writer.Create(path) && writer.Initialize())
        {
            writer.CreateStylesheet();

            uint
                cellFont = writer.AddFont("text", 12, "Calibri"),
                headerFont = writer.AddFont("text", 12, "general"),
                defaultFill = writer.AddFill("Calibri");

            writer.AddFill(StringTable.Get(-598028355));

            uint
                headerFill = writer.AddFill("text"),
                valueFill = writer.AddFill("general"),
                border = writer.AddBorder();

            writer.AddCellFormat(cellFont,
                defaultFill,
                border,
                new DocumentFormat.OpenXml.Spreadsheet.Alignment()
                {
                    Horizontal = HorizontalAlignmentValues.Left,
                    Vertical = VerticalAlignmentValues.Center
                });

            // Header and value formats differ only in font and fill. The float variants are
            // right-aligned so numeric columns line up, the rest are left-aligned, and all are
            // centred vertically.
            uint
                headerStyle = writer.AddCellFormat(headerFont,
                    headerFill,
                    border,
                    new DocumentFormat.OpenXml.Spreadsheet.Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Left,
                        Vertical = VerticalAlignmentValues.Center
                    }),
                textStyle = writer.AddCellFormat(cellFont,
                    valueFill,
                    border,
                    new DocumentFormat.OpenXml.Spreadsheet.Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Left,
                        Vertical = VerticalAlignmentValues.Center
                    }),
                floatHeaderStyle = writer.AddCellFormat(headerFont,
                    headerFill,
                    border,
                    new DocumentFormat.OpenXml.Spreadsheet.Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right,
                        Vertical = VerticalAlignmentValues.Center
                    }),
                floatStyle = writer.AddCellFormat(cellFont,
                    valueFill,
                    border,
                    new DocumentFormat.OpenXml.Spreadsheet.Alignment()
                    {
                        Horizontal = HorizontalAlignmentValues.Right,
                        Vertical = VerticalAlignmentValues.Center
                    });

            ((OpenXmlPartRootElement)writer.Stylesheet).Save();

            // The stylesheet is saved before the sheet is created; the style indexes held above
            // are what WriteCell receives for each cell.
            writer.CreateSheet(view.GetTitle());

            SheetData
                sheetData = writer.GetSheetData();

            // Row indexes start at 1 and are shared by the header and the data: with three grid
            // items, the header is row 1 and the data rows are 2, 3 and 4.
            uint
                rowIndex = 1;

            Row
                headerRow = new Row() { RowIndex = rowIndex++ };

            Cell
                cell = writer.CreateCell(headerRow);

            // Columns count from 1 for WriteCell, while ColumnDefinitions is indexed at column -
            // 1.
            for (int column = 1; column <= view.ColumnDefinitions.Count; column++)
            {
                writer.WriteCell(headerRow, 
                    column,
                    cell, 
                    view.ColumnDefinitions[column - 1].Header, 
                    view.ColumnDefinitions[column - 1].ColumnType == "InterfaceFloatColumn" ?
                        floatHeaderStyle :
                        headerStyle,
                    CellValues.String);
            }

            sheetData.Append(headerRow);

            for (var row = 0; row < view.Grid.Items.Count; row++)
            {
                Row
                    dataRow = new Row() { RowIndex = rowIndex++ };

                IDataRecord
                    record = (IDataRecord)view.Grid.Items[row];

                // The loop runs to the record's FieldCount but looks up ColumnDefinitions[column],
                // so no record may have more fields than there are column definitions. Float
                // columns are stored as Number cells and all others as String cells.
                for (int column = 0; column < record.FieldCount; column++)
                {
                    writer.WriteCell(dataRow, 
                        column + 1,
                        cell, 
                        view.ReadColumnValue(record, column),
                        view.ColumnDefinitions[column].ColumnType == "InterfaceFloatColumn" ?
                            floatStyle :
                            textStyle, 
                        view.ColumnDefinitions[column].ColumnType == "InterfaceFloatColumn" ?
                            CellValues.Number : 
                            CellValues.String);
                }
                sheetData.Append(dataRow);
            }

            writer.Save();
        }
    }

    void ExportCsv(string path)
    {
        FileWriter writer = new FileWriter(path, 512);

        // FileMode.Create replaces any existing file; if Open fails, nothing is written and no
        // message is shown.
        if(writer.Open(System.IO.FileMode.Create))
        {
            try
            {
                string 
                    text = string.Empty;

                int column;
                column = 0;
                // Each field, the last one included, is followed by a semicolon, and CRLF ends the
                // line: headers A and B give A;B; followed by a line break.
                for (; column < view.ColumnDefinitions.Count; column++)
                {
                    text += QuoteCsvValue(view.ColumnDefinitions[column].Header) + ";";
                }
                text += "\r\n";

                int
                    row = 0;
                // The whole file is built as one string and written in a single call after all
                // rows; its length is given in characters.
                for (; row < view.Grid.Items.Count; row++)
                {
                    IDataRecord
                        record = (IDataRecord)view.Grid.Items[row];
                    column = 0;
                    for (; column < record.FieldCount; column++)
                    {
                        text += QuoteCsvValue(view.ReadColumnValue(record, column)) + ";";
                    }
                    text += "\r\n";
                }
                writer.Write(text, 0, text.Length);
            }
            finally
            {
                // Close runs in finally so the file is released even if reading a row throws.
                writer.Close();
            }
        }
    }

    static string QuoteCsvValue(string value)
    {
        // A value is quoted only when it holds a semicolon, CR, LF or double quote, and inner
        // quotes are doubled, so say "x" becomes "say ""x""". Null comes back as null, which the
        // callers' string concatenation turns into an empty field.
        if (value == null || value.IndexOfAny(new[] { ';', '\r', '\n', '"' }) < 0)
        {
            return value;
        }
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    void ExportPdf(string path)
    {
        FileWriter writer = new FileWriter(path, 512);

        if (writer.Open(System.IO.FileMode.Create))
        {
            try
            {
                // The document is assembled from template strings fetched from StringTable; the
                // title and cell templates are filled through string.Format with a single
                // argument.
                string
                    titleTemplate = StringTable.Get(-598028709),
                    setupPart = StringTable.Get(-598028607),
                    layoutPart = StringTable.Get(-598028578),
                    closingPart = StringTable.Get(-598028545),
                    rowStart = StringTable.Get(-598028656),
                    rowEnd = StringTable.Get(-598028627),
                    headerCellTemplate = StringTable.Get(-598028613),
                    textCellTemplate = StringTable.Get(-598028980),
                    floatCellTemplate = StringTable.Get(-598028975),
                    cellTemplate = StringTable.Get(-598028944),
                    document;

                IDataRecord
                    record;
                int column, row = 0;

                // The order of assembly matters: a leading fixed piece, the formatted title, the
                // setup and layout parts, the header row between rowStart and rowEnd, one such
                // pair per grid item, and finally closingPart.
                document = string.Empty;
                document += StringTable.Get(-598029040);
                document += string.Format(titleTemplate, view.GetTitle());
                document += setupPart;
                document += layoutPart;
                document += rowStart;

                column = 0;
                for (; column < view.ColumnDefinitions.Count; column++)
                {
                    document += string.Format(headerCellTemplate, view.ColumnDefinitions[column].Header);
                }
                document += rowEnd;

                for (; row < view.Grid.Items.Count; row++)
                {
                    document += rowStart;
                    record = (IDataRecord)view.Grid.Items[row];
                    column = 0;
                    for (; column < record.FieldCount; column++)
                    {
                        string
                            value = view.ReadColumnValue(record, column);

                        // Empty values are caught first, so ParseDateString never receives an
                        // empty date and float values are never given the separator swap; they are
                        // written with the text template.
                        if (value == string.Empty)
                        {
                            document += string.Format(textCellTemplate, "");
                        }
                        else if (view.ColumnDefinitions[column].ColumnType == "InterfaceDateColumn")
                        {
                            // Dates are parsed again and rendered with ToLongDateString, so their
                            // wording follows the current culture.
                            document += string.Format(textCellTemplate, helpers.ParseDateString(value).ToLongDateString());
                        }
                        else if (view.ColumnDefinitions[column].ColumnType == "InterfaceFloatColumn")
                        {
                            // Only the PDF uses a comma as the decimal mark: 3.75 is written as
                            // 3,75 in the float template. CSV and XLSX keep the text from
                            // ReadColumnValue.
                            document += string.Format(floatCellTemplate, value.Replace('.', ','));
                        }
                        else
                        {
                            document += string.Format(cellTemplate, value);
                        }
                    }
                    document += rowEnd;
                }
                document += closingPart;
                // As with CSV, the full document is written once, sized by its character count.
                writer.Write(document, 0, document.Length);
            }
            finally
            {
                writer.Close();
            }
        }
    }
}
