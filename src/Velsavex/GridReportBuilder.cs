/*
 * Prints the rows of a query view's grid as a fixed-width text report. Build, run from the
 * constructor, first sizes each visible column in characters from its caption and cell values. It
 * sums those widths into a line length that is snapped to 80, 132 or 200 characters, which decides
 * the page dimensions, orientation, character width and font sizes. It then walks the rows again,
 * handing each visible cell to a ReportPrinter as a text cell and calling BeginPage whenever the
 * vertical position passes the bottom margin. PrintPageHeader, passed to the printer, shares
 * currentTop, currentColumn, charWidth and columnWidths with the row loop.
 */
global using Velsavex;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Velsavex
{
    internal sealed class GridReportBuilder
    {
        private QueryView view = null!;

        private CommonHelpers helpers = new();
        private readonly LocalizedStrings strings = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// Vertical position of the next row on the page; PrintPageHeader leaves it at 17 after
        /// drawing the header, and the row loop adds lineHeight per row.
        /// </summary>
        private double currentTop;
        /// <summary>
        /// Horizontal position of the next cell, counted in characters rather than page units; it
        /// is multiplied by charWidth when a cell is placed.
        /// </summary>
        private double currentColumn;
        /// <summary>
        /// Page units per character, set once from the printer's printable width divided by the
        /// final lineChars.
        /// </summary>
        private double charWidth;

        private double lineHeight = 5.0;
        /// <summary>
        /// Page size used for the frame, the header and the page-break test; Build swaps the two
        /// values for 200-character reports, so landscape pages break at 185 instead of 265.
        /// </summary>
        private int pageWidth = 200;
        private int pageHeight = 280;
        private int swapValue;

        private TextStyle titleStyle = null!;
        private TextStyle textStyle = null!;
        private TextStyle headerStyle = null!;
        private TextStyle smallStyle = null!;
        private ReportPrinter printer = null!;
        /// <summary>
        /// Report width in characters: the sum of the visible column widths plus one separator
        /// each, later snapped to 80, 132 or 200.
        /// </summary>
        private int lineChars = 0;
        private string fontName = StringTable.Get(-598150565);

        private TextAlignment alignment;
        /// <summary>
        /// Width of each column in characters, indexed like view.ColumnDefinitions; hidden columns
        /// keep 0.
        /// </summary>
        private int[] columnWidths = null!;
        private int fieldIndex;

        public GridReportBuilder(QueryView queryView)
        {
            view = queryView;
            // All the work happens during construction, so creating the object produces the report
            // or its message at once.
            Build();
        }
        private void Build()
        {
            try
            {
                // An empty grid produces neither a report nor a message.
                if(view.Grid.Items.Count <= 0)
                {
                    return;
                }

                int
                    columnIndex;

                int
                    rowIndex;

                string
                    value;

                IDataRecord record;

                string text;

                int columnCount = view.ColumnDefinitions.Count;
                columnWidths = new int[view.ColumnDefinitions.Count];

                for(columnIndex = 0;columnIndex < columnCount;columnIndex++)
                {
                    // Columns whose FieldName starts with '*' or whose DataType matches the
                    // excluded type are hidden. The same test recurs in every loop below and in
                    // PrintPageHeader, so hidden columns stay 0 wide and are never printed. A
                    // visible column starts as wide as its caption.
                    if(view.ColumnDefinitions[columnIndex].FieldName[0] != '*' && view.ColumnDefinitions[columnIndex].DataType != StringTable.Get(-598200993))
                    {
                        columnWidths[columnIndex] = view.ColumnDefinitions[columnIndex].Caption.Length;
                    }
                }

                rowIndex = 0;

                while(rowIndex < view.Grid.Items.Count)
                {
                    record = (IDataRecord)view.Grid.Items[rowIndex];

                    columnIndex = 0;

                    while(columnIndex < record.FieldCount)
                    {
                        if(view.ColumnDefinitions[columnIndex].FieldName[0] != '*' && view.ColumnDefinitions[columnIndex].DataType != StringTable.Get(-598200993))
                        {
                            value = view.ReadColumnValue(record, columnIndex);

                            // Each type widens the column differently: format-mask columns by the
                            // length of their mask, date columns to at least 10, one type to its
                            // longest value with no limit, and all the others to their longest
                            // value capped at 30.
                            if(view.ColumnDefinitions[columnIndex].DataType == StringTable.Get(-598201720))
                            {
                                if(view.ColumnDefinitions[columnIndex].Format.Length - 3 > columnWidths[columnIndex])
                                {
                                    columnWidths[columnIndex] = view.ColumnDefinitions[columnIndex].Format.Length - 2;
                                }
                            }
                            else if(view.ColumnDefinitions[columnIndex].DataType == StringTable.Get(-598181677))
                            {
                                // Date columns are sized to 10 characters whatever their values,
                                // unless the caption is longer.
                                if(columnWidths[columnIndex] < 10)
                                {
                                    columnWidths[columnIndex] = 10;
                                }
                            }
                            else if(view.ColumnDefinitions[columnIndex].DataType == StringTable.Get(-598187740))
                            {
                                if(value.Length > columnWidths[columnIndex])
                                {
                                    columnWidths[columnIndex] = value.Length;
                                }
                            }
                            else
                            {
                                // Example: caption "Name" gives 4, a 45-character value raises it
                                // to 45, and the cap brings it back to 30. The cap runs after
                                // every row, so these columns never end wider than 30, even with a
                                // longer caption.
                                if(value.Length > columnWidths[columnIndex])
                                {
                                    columnWidths[columnIndex] = value.Length;
                                }

                                if(columnWidths[columnIndex] > 30)
                                {
                                    columnWidths[columnIndex] = 30;
                                }
                            }
                        }
                        columnIndex++;
                    }

                    rowIndex++;
                }

                columnIndex = 0;

                while(columnIndex < columnCount)
                {
                    if(view.ColumnDefinitions[columnIndex].FieldName[0] != '*' && view.ColumnDefinitions[columnIndex].DataType != StringTable.Get(-598200993))
                    {
                        // Each visible column adds one separator character after it.
                        lineChars += columnWidths[columnIndex] + 1;
                    }

                    columnIndex++;
                }

                // Drops the separator after the last column. Example: widths 10, 30 and 12 give 11
                // + 31 + 13 - 1 = 54, which is raised to 80 below.
                lineChars--;

                // Snaps the line to one of three layouts. Below 80 becomes 80, exactly 80 is kept,
                // 81 to 132 becomes 132, and anything wider becomes 200 with pageWidth and
                // pageHeight swapped for landscape. A sum of 150 therefore prints at 200
                // characters.
                if(lineChars < 80)
                {
                    lineChars = 80;
                }
                else if(lineChars <= 132 && lineChars > 80)
                {
                    lineChars = 132;
                }
                else if((lineChars > 132 && lineChars < 200) || lineChars >= 200)
                {
                    swapValue = pageWidth;
                    pageWidth = pageHeight;
                    pageHeight = swapValue;
                    lineChars = 200;
                }

                Mouse.OverrideCursor = Cursors.Wait;

                // The output file sits in the folder of the running executable and is named from a
                // formatted shared value after ConvertSymbols.
                string outputPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName),
                    string.Format(StringTable.Get(-598029291), helpers.ConvertSymbols((string)CommonHelpers.GetSharedValue(StringTable.Get(-598180885)))));
                
                // Landscape is chosen exactly when lineChars ended at 200, the same case that
                // swapped the page dimensions. The last argument builds a file name from the
                // converted title, with one of two suffixes depending on whether view.Options
                // selects XPS.
                printer = new ReportPrinter(view.OwnerWindow, view.GetTitle(), PageOrientation3.A4, PageOrientation2.Center, PrintPageHeader,
                    (lineChars <= 132 ? Alignment.Portrait : Alignment.Landscape), view.Options, pageWidth, outputPath,
                    helpers.ConvertSymbols(view.GetTitle()) + ((view.Options == Orientation2.Xps) ? StringTable.Get(-598183804) : StringTable.Get(-598180932)));

                printer.SetClipToPage(true);

                // Example: a printable width of 190 over 80 characters gives 2.375 units per
                // character; wider layouts get proportionally narrower characters.
                charWidth = printer.GetPrintableWidth() / lineChars;

                printer.SetLineSpacing(lineHeight);

                titleStyle = new TextStyle
                {
                    Name = fontName
                };
                titleStyle.Family = new FontFamily(fontName);
                titleStyle.Bold = true;
                titleStyle.Italic = false;
                titleStyle.Underline = false;
                titleStyle.Size = printer.ToPoints(16);
                titleStyle.Font = printer.CreateFont(fontName, false, true, false);

                smallStyle = new TextStyle
                {
                    Name = fontName
                };
                smallStyle.Family = new FontFamily(fontName);
                smallStyle.Bold = false;
                smallStyle.Italic = false;
                smallStyle.Underline = false;
                smallStyle.Size = printer.ToPoints(7);
                smallStyle.Font = printer.CreateFont(fontName, false, false, false);

                textStyle = new TextStyle
                {
                    Name = fontName
                };
                textStyle.Family = new FontFamily(fontName);
                textStyle.Bold = false;
                textStyle.Italic = false;
                textStyle.Underline = false;
                // Body and caption fonts drop from 12 to 7 for the 132- and 200-character layouts;
                // the title stays at 16.
                textStyle.Size = printer.ToPoints((lineChars > 80) ? 7 : 12);
                textStyle.Font = printer.CreateFont(fontName, false, false, false);

                headerStyle = new TextStyle
                {
                    Name = fontName
                };
                headerStyle.Family = new FontFamily(fontName);
                headerStyle.Bold = true;
                headerStyle.Italic = false;
                headerStyle.Underline = false;
                headerStyle.Size = printer.ToPoints((lineChars > 80) ? 7 : 12);
                headerStyle.Font = printer.CreateFont(fontName, false, true, false);

                // Starting far below any page bottom makes the first row call BeginPage before
                // anything is drawn.
                currentTop = 999;

                rowIndex = 0;

                while(rowIndex < view.Grid.Items.Count)
                {
                    // Page-break test: rows keep going until currentTop passes pageHeight - 15,
                    // which is 265 in portrait or 185 in landscape, staying above the footer strip
                    // at pageHeight - 10.
                    if(currentTop > pageHeight - 15)
                    {
                        printer.BeginPage();
                    }

                    currentColumn = 0.0;
                    fieldIndex = 0;

                    record = (IDataRecord)view.Grid.Items[rowIndex];

                    for(columnIndex = 0;columnIndex < columnCount;columnIndex++)
                    {
                        if(view.ColumnDefinitions[columnIndex].FieldName[0] != '*' && view.ColumnDefinitions[columnIndex].DataType != StringTable.Get(-598200993))
                        {
                            value = view.ReadColumnValue(record, columnIndex);
                            text = string.Empty;

                            // Format-mask values are right-aligned and rendered through
                            // ApplyFormatMask. Dates are formatted from the record itself, and
                            // null dates are left blank. Every other value prints as read and is
                            // not truncated here.
                            if(view.ColumnDefinitions[columnIndex].DataType == StringTable.Get(-598201720))
                            {
                                alignment = TextAlignment.Right;
                                helpers.ApplyFormatMask(ref text, value, view.ColumnDefinitions[columnIndex].Format, false);
                            }
                            else if(view.ColumnDefinitions[columnIndex].DataType == StringTable.Get(-598181677))
                            {
                                alignment = TextAlignment.Left;

                                if(!record.IsDBNull(columnIndex))
                                {
                                    text = helpers.FormatDate(record.GetDateTime(columnIndex));
                                }
                                else
                                {
                                    text = string.Empty;
                                }
                            }
                            else
                            {
                                alignment = TextAlignment.Left;
                                text = value;
                            }

                            // Width and Height are given as the cell's right and bottom edges
                            // rather than sizes: the start plus columnWidths characters, and
                            // currentTop plus one line. Left sits 1 unit right of the column
                            // start.
                            printer.AddTextInCell(new Bounds
                            {
                                Left = (currentColumn * charWidth) + 1.0,
                                Top = currentTop,
                                Width = currentColumn * charWidth + charWidth * columnWidths[columnIndex],
                                Height = currentTop + lineHeight
                            }, text, textStyle, Color.FromRgb(0x0, 0x0, 0x0), alignment);

                            // Steps past the column and its separator, matching the widths summed
                            // into lineChars.
                            currentColumn += columnWidths[columnIndex] + 1;
                            fieldIndex++;
                        }
                    }

                    currentTop += lineHeight;
                    rowIndex++;
                }

                // Finishes the last page; the document is then written and closed before the page
                // count is checked.
                printer.EndPage();

                printer.WriteDocument();

                printer.CloseDocument();

                Mouse.OverrideCursor = Cursors.Arrow;

                // A document with no pages is reported to the user instead of being shown.
                if(printer.GetPageCount() > 0)
                {
                    printer.ShowDocument();
                }
                else
                {
                    DialogService.ShowMessage(view.OwnerWindow, strings.Localize(StringTable.Get(-598193397)), strings.Localize(StringTable.Get(-598193384)), MessageIcon.Information);
                }

            }
            catch(Exception ex)
            {
                // Any failure during sizing, layout or output is shown as an error message
                // carrying the exception text.
                DialogService.ShowMessage(view.OwnerWindow, strings.Localize(StringTable.Get(-598193397)), ex.Message, MessageIcon.Error);
            }
        }

        /// <summary>
        /// Draws an outer frame from 10 to pageHeight - 10, a caption band from 10 to 17, the title
        /// above the frame, the column captions inside the band and a footer line. It then leaves
        /// currentTop at 17 so rows start just under the band.
        /// </summary>
        private void PrintPageHeader()
        {
            currentTop = 0.0;

            printer.AddRectangleFromCorners(0.0, 10.0, pageWidth, pageHeight - 10, Color.FromRgb(0x0, 0x0, 0x0), 1);

            printer.AddRectangleFromCorners(0.0, 10.0, pageWidth, 17.0, Color.FromRgb(0x0, 0x0, 0x0), 1);

            printer.AddTextInCell(new Bounds { Left = 0.0, Top = 0.0, Width = 100.0, Height = currentTop + lineHeight * 2.0 },
                view.GetTitle(), titleStyle, Color.FromRgb(0x0, 0x0, 0x0), TextAlignment.Left);

            currentTop = 10.0;
            currentColumn = 0.0;

            // Captions stop once currentColumn reaches lineChars. They use the same widths and
            // separator step as the data cells, so headings line up over their columns;
            // format-mask columns are right-aligned like their values.
            for (int index = 0; index < view.ColumnDefinitions.Count && currentColumn < lineChars; index++)
            {
                if (view.ColumnDefinitions[index].FieldName[0] == '*' || view.ColumnDefinitions[index].DataType == StringTable.Get(-598200993))
                {
                    continue;
                }

                if (view.ColumnDefinitions[index].DataType == StringTable.Get(-598201720))
                {
                    alignment = TextAlignment.Right;
                }
                else
                {
                    alignment = TextAlignment.Left;
                }

                printer.AddTextInCell(new Bounds
                {
                    Left = currentColumn * charWidth + 1.0,
                    Top = currentTop,
                    Width = currentColumn * charWidth + charWidth * columnWidths[index],
                    Height = currentTop + lineHeight + 2.0
                }, view.ColumnDefinitions[index].Caption, headerStyle, Color.FromRgb(0x0, 0x0, 0x0), alignment);

                currentColumn += columnWidths[index] + 1;
            }

            // Footer text comes from a shared value and is right-aligned in the 5-unit strip below
            // the frame.
            printer.AddTextInCell(new Bounds { Left = 0.0, Top = pageHeight - 10.0, Width = pageWidth, Height = pageHeight - 5.0 },
                (string)CommonHelpers.GetSharedValue(StringTable.Get(-598195034)), textStyle, Color.FromRgb(0x0, 0x0, 0x0), TextAlignment.Right);

            currentTop = 17.0;
        }
    }

    internal static class ArrayEqualityHelper
    {
        /// <summary>
        /// Compares two int arrays by value. The same reference, including both null, is equal, and
        /// a single null is not; otherwise the lengths and every element must match. Example: {1,2}
        /// and {1,2} give true, {1,2} and {1,3} give false.
        /// </summary>
        public static bool AreEqual(int[] first, int[] second)
        {
            if(first == second)
            {
                return true;
            }

            if(first == null || second == null)
            {
                return false;
            }

            if(first.Length != second.Length)
            {
                return false;
            }

            for(int index = 0;index < first.Length;index++)
            {
                if(first[index] != second[index])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
