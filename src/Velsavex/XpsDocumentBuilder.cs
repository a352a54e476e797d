/*
 * Builds a fixed-layout XPS file page by page. The constructor reads the printable area from a
 * print dialog's ticket and derives page sizes plus a left and top offset in millimetres. It then
 * picks or clears an output file and opens a package, XPS document and writer over it. Callers
 * open pages with BeginPage and draw text, rectangles, lines and images; their millimetre
 * coordinates are shifted by the offsets and converted to 96-dpi pixels on that page's canvas, and
 * WriteDocument then CloseDocument finish the file. BeginPage ends the previous page itself, so
 * only the last page needs an explicit EndPage before WriteDocument. Page and drawing methods
 * store their outcome in the shared Succeeded flag as well as returning it.
 */
global using XpsDocumentBuilder = Velsavex.XpsDocumentBuilder;
using System;
using System.IO;
using System.IO.Packaging;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Collections.Generic;
using FontFamily = System.Windows.Media.FontFamily;
using FontStyle = System.Windows.FontStyle;
using Canvas = System.Windows.Controls.Canvas;
using Clipboard = System.Windows.Clipboard;
using DataFormats = System.Windows.DataFormats;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace Velsavex
{
    public sealed class XpsDocumentBuilder
    {
        /// <summary>
        /// Text styles held for callers; the drawing methods use whichever TextStyle is passed to
        /// them, not this list.
        /// </summary>
        public List<TextStyle> Styles = new();
        /// <summary>
        /// Only stored and handed back through GetLineSpacing and SetLineSpacing; no drawing call
        /// here reads it.
        /// </summary>
        private double lineSpacing = 5.0;

        /// <summary>
        /// Overwritten by the constructor and by most page and drawing calls, so it reflects only
        /// the most recent operation.
        /// </summary>
        public bool Succeeded;

        /// <summary>
        /// When true, DrawText narrows a text block so its right edge stops at contentLimit instead
        /// of running past the content width.
        /// </summary>
        private bool clipToPage;

        /// <summary>
        /// These three are assigned only when the constructor opens the output file successfully,
        /// and stay null otherwise.
        /// </summary>
        private readonly Package package = null!;
        private readonly XpsDocument xpsDocument = null!;
        private readonly XpsDocumentWriter writer = null!;

        private readonly PrintDialog printDialog = null!;

        /// <summary>
        /// Collects one PageContent per finished page; EndPage adds to it and WriteDocument writes
        /// it out.
        /// </summary>
        private readonly FixedDocument document = null!;
        /// <summary>
        /// The current page's objects, replaced on every BeginPage; drawing calls add their
        /// elements to canvas.
        /// </summary>
        private PageContent pageContent = null!;
        private FixedPage fixedPage = null!;
        private Canvas canvas = null!;

        private readonly CommonHelpers helpers = new();
        /// <summary>
        /// Pixels per millimetre at 96 units per inch: 96 / 25.4, so 10 mm becomes about 37.8
        /// pixels.
        /// </summary>
        private readonly double mmToPixels = 3.7795275590551176;
        /// <summary>
        /// Ratio of 96 pixels per inch to 72 points per inch, so 12 units become 16.
        /// </summary>
        private readonly double pointsToPixels = 96 / 72.0;
        private readonly PageOrientation3 paperSize;
        private readonly PageOrientation2 horizontalPosition;
        private readonly Alignment orientation;

        private readonly double paperWidth;
        private readonly double paperHeight;
        /// <summary>
        /// Content width converted from millimetres to pixels; DrawText uses it as the right-hand
        /// bound for text.
        /// </summary>
        private readonly double contentLimit;
        private readonly double printableWidthCm;
        private readonly double printableHeightCm;
        private readonly double pageWidthPixels;
        private readonly double pageHeightPixels;
        private readonly double printableWidthInches;
        private readonly double printableHeightInches;
        private readonly double contentWidth;
        private readonly double leftOffset;
        /// <summary>
        /// Millimetres added to every x (leftOffset) or y (topOffset) coordinate passed to the Add
        /// methods before pixel conversion.
        /// </summary>
        private readonly double topOffset;

        private readonly string tempFolder;
        private readonly string randomFileName;
        private readonly string outputPath;
        private readonly string documentTitle;

        private readonly Window ownerWindow;
        private readonly string outputFolder;
        private readonly string outputFileName;
        private bool firstPage = true;
        private bool pageOpen;
        private int pageCount;
        /// <summary>
        /// Called at the start of every page, after the new canvas exists, so anything it draws
        /// lands on that page.
        /// </summary>
        private readonly Action pageHeader;

        /// <summary>
        /// Fixed at 1 and multiplied into every position and size in the Draw methods, so it
        /// currently leaves them unchanged.
        /// </summary>
        private readonly double scale = 1;

        private readonly LocalizedStrings strings = new((string)CommonHelpers.GetSharedValue(StringTable.Get(-598187655)));

        /// <summary>
        /// width is the content width in millimetres. folder and fileName choose the output
        /// location; an empty folder selects a random file in a temp subfolder.
        /// </summary>
        public XpsDocumentBuilder(Window owner, string title, PageOrientation3 size, PageOrientation2 position, Action header, Alignment pageOrientation, double width, string folder = "", string fileName = "")
        {
            // The dialog is never shown; it only supplies the printable area and the print ticket
            // used for pages and orientation.
            printDialog = new PrintDialog
            {
                UserPageRangeEnabled = true
            };

            ownerWindow = owner;
            documentTitle = title;
            paperSize = size;
            horizontalPosition = position;
            contentWidth = width;
            orientation = pageOrientation;
            pageHeader = header;
            outputFolder = folder;
            outputFileName = fileName;

            // Only A4 assigns a paper size here; for any other value paperWidth and paperHeight
            // remain 0.
            if(paperSize == PageOrientation3.A4)
            {
                //210 x 297 mm
                paperWidth = 210.058;
                paperHeight = 296.926;
            }

            printableWidthInches = printDialog.PrintableAreaWidth/100;
            printableHeightInches = printDialog.PrintableAreaHeight/100;
            pageWidthPixels = printableWidthInches * printDialog.PrintTicket.PageResolution.X.Value;
            pageHeightPixels = printableHeightInches * printDialog.PrintTicket.PageResolution.Y.Value;
            // Scaled by 2.54 / 10, so a printable area of 800 gives 203.2.
            printableWidthCm = (printDialog.PrintableAreaWidth * 2.54) / 10;
            printableHeightCm = (printDialog.PrintableAreaHeight * 2.54) / 10;
            bool flag = true;
            // Landscape swaps every width and height pair and rotates the ticket, so the offset
            // math and canvas sizes below use the rotated dimensions.
            if(pageOrientation == Alignment.Landscape)
            {
                double
                    swap = printableWidthInches;

                printableWidthInches = printableHeightInches;
                printableHeightInches = swap;

                swap = pageWidthPixels;
                pageWidthPixels = pageHeightPixels;
                pageHeightPixels = swap;

                swap = printableWidthCm;
                printableWidthCm = printableHeightCm;
                printableHeightCm = swap;

                swap = paperWidth;
                paperWidth = paperHeight;
                paperHeight = swap;

                printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
            }

            topOffset = 5.0;
            
            if(horizontalPosition == PageOrientation2.Center)
            {
                // Algebraically this is (paperWidth - contentWidth) / 2; with A4 portrait and a
                // 190 mm content width it gives 10.029.
                leftOffset = (paperWidth - printableWidthCm) / 2.0 + (printableWidthCm - contentWidth) / 2.0;
            }
            else if(horizontalPosition == PageOrientation2.Right)
            {
                // Right alignment puts content against the right edge: 210.058 - 190 gives 20.058.
                leftOffset = paperWidth - contentWidth;
            }
            else
            {
                leftOffset = paperWidth - printableWidthCm;
            }

            // Keeps the offset non-negative, so a result of -10 becomes 10 when content is wider
            // than the paper.
            leftOffset = Math.Abs(leftOffset);

            contentLimit = contentWidth * mmToPixels;

            if(folder == string.Empty)
            {
                // With no folder given, the file goes into a fixed subfolder of the temp path
                // under a random name; nothing can already sit there.
                tempFolder = Path.GetTempPath() + StringTable.Get(-598077253);

                if(!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                randomFileName = Path.GetRandomFileName();

                outputPath = Path.Combine(tempFolder, randomFileName);
            }
            else
            {
                tempFolder = outputFolder;

                if(!Directory.Exists(tempFolder))
                {
                    Directory.CreateDirectory(tempFolder);
                }

                outputPath = Path.Combine(tempFolder, outputFileName);
                int attempt = 0;

                // flag ends up true when no file exists at the path or the existing one could be
                // deleted.
                flag = FileSystemHelper.TryFileExists(outputPath) ? FileSystemHelper.TryDeleteFile(outputPath) : true;

                // Loops while the file is still present. Each confirmation retries the delete, and
                // a failed retry moves to a numbered name, for example attempt 1 gives "1", a
                // separator and fileName. The loop then continues only if that name also exists.
                while (flag == false && FileSystemHelper.TryFileExists(outputPath))
                {
                    string
                        message = string.Format(strings.Localize(StringTable.Get(-598029336)), outputPath);

                    // Restores the normal cursor so the confirmation dialog can be used while a
                    // wait cursor might be active.
                    Mouse.OverrideCursor = Cursors.Arrow;

                    if(DialogService.ConfirmMessage(ownerWindow, strings.Localize(StringTable.Get(-598029327)), message, MessageIcon.Error))
                    {
                        flag = FileSystemHelper.TryDeleteFile(outputPath);

                        if(!flag)
                        {
                            attempt++;
                            outputPath = Path.Combine(tempFolder, attempt.ToString() + StringTable.Get(-598180956) + outputFileName);
                        }
                    }
                    else
                    {
                        FileWriter.Log(message);
                        // Declining the prompt aborts construction entirely, after logging the
                        // same message shown to the user.
                        throw new InvalidOperationException(message);
                    }
                }

                // Whatever happened in the loop, opening only proceeds if the final path is free.
                flag = !FileSystemHelper.TryFileExists(outputPath);
            }

            // On failure here the package, document, writer and FixedDocument stay null, Succeeded
            // is false and the error message is logged.
            if(flag)
            {
                try
                {
                    Mouse.OverrideCursor = Cursors.Wait;

                    package = Package.Open(outputPath, FileMode.Create, FileAccess.ReadWrite);
                    // The writer depends on this document, which depends on the package;
                    // CloseDocument closes them in the reverse order.
                    xpsDocument = new XpsDocument(package);
                    writer = XpsDocument.CreateXpsDocumentWriter(xpsDocument);

                    document = new FixedDocument();

                    Succeeded = true;
                }

                catch(Exception ex)
                {
                    Succeeded = false;

                    FileWriter.Log(ex.Message);
                }
            }
        }

        /// <summary>
        /// Copies the rich text box content through a XAML round trip into a new FlowDocument. It
        /// paginates that to the printable area of a fresh default PrintDialog and writes it
        /// through the writer at once, separately from the FixedDocument pages.
        /// </summary>
        public void WriteRichText(RichTextBox richTextBox)
        {
            MemoryStream memoryStream = new MemoryStream();
            TextRange textRange = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            textRange.Save(memoryStream, DataFormats.Xaml);
            // Rewinds the stream so Load reads the XAML just saved from its beginning.
            memoryStream.Seek(0, SeekOrigin.Begin);
            FlowDocument flowDocument = new FlowDocument();
            TextRange textRange2 = new TextRange(flowDocument.ContentStart, flowDocument.ContentEnd);
            textRange2.Load(memoryStream, DataFormats.Xaml);
            // Skipped when the constructor could not open the output file.
            if (writer != null)
            {
                DocumentPaginator documentPaginator = ((IDocumentPaginatorSource)flowDocument).DocumentPaginator;
                PrintDialog obj = new PrintDialog
                {
                    MinPage = 1u,
                    MaxPage = 9999u,
                    UserPageRangeEnabled = true
                };
                documentPaginator.PageSize = new Size(obj.PrintableAreaWidth, obj.PrintableAreaHeight);
                // An infinite column width keeps the flow content in a single column across the
                // page instead of splitting it into columns.
                flowDocument.ColumnWidth = double.PositiveInfinity;
                flowDocument.PagePadding = new Thickness(80.0, 50.0, 80.0, 50.0);
                writer.Write(documentPaginator);
            }
        }

        public void SetClipToPage(bool clip)
        {
            clipToPage = clip;
        }

        public string GetOutputPath()
        {
            return outputPath;
        } //FilePath_get

        public double GetPrintableWidthCm()
        {
            return printableWidthCm;
        }

        public double GetPrintableHeightCm()
        {
            return printableHeightCm;
        }

        public int GetPageCount()
        {
            return pageCount;
        } //NumPages

        public string GetTitle()
        {
            return documentTitle;
        } //Title

        public string GetTempFolder()
        {
            return tempFolder;
        } //TempPath_get

        /// <summary>
        /// Every call after the first ends the previous page first, so callers never call EndPage
        /// between pages.
        /// </summary>
        public bool BeginPage()
        {
            if(!firstPage)
            {
                EndPage();
            }

            try
            {
                pageContent = new PageContent();

                fixedPage = new FixedPage();

                // Shifts every page's content 80 units to the right within the document.
                pageContent.Margin = new Thickness(80, 0, 0, 0);

                // Landscape pages get a fixed size with the width larger than the height; portrait
                // pages keep the FixedPage defaults.
                if(orientation == Alignment.Landscape)
                {
                    fixedPage.Width = 1122.24;
                    fixedPage.Height = 793.92;
                }

                fixedPage.PrintTicket = printDialog.PrintTicket;

                canvas = new Canvas
                {
                    Width = pageWidthPixels,
                    Height = pageHeightPixels
                };
                fixedPage.Children.Add(canvas);

                // Runs after the canvas is attached, so header drawing calls reach the new page; a
                // failing header drops into the catch and the page is not counted.
                pageHeader?.Invoke();

                pageOpen = true;

                Succeeded = true;

                // Counts only pages whose setup completed, which is what GetPageCount reports.
                pageCount++;
            }

            catch(Exception)
            {
                Succeeded = false;
            }

            // Cleared even when setup failed, so the next call still tries to end this page.
            firstPage = false;

            return Succeeded;
        } //AddPage

        /// <summary>
        /// Wraps the current FixedPage in its PageContent and appends it to the document. When no
        /// page is open, the previous Succeeded value is returned unchanged.
        /// </summary>
        public bool EndPage()
        {
            try
            {
                if(pageOpen && pageContent != null && document != null)
                {
                    ((IAddChild)pageContent).AddChild(fixedPage);
                    document.Pages.Add(pageContent);
                    Succeeded = true;
                }
            }

            catch(Exception)
            {
                Succeeded = false;
            }

            return Succeeded;
        } //ClosePage

        /// <summary>
        /// Writes every page added so far in one call; the last page must have been ended, or it is
        /// missing from the output.
        /// </summary>
        public bool WriteDocument()
        {
            try
            {
                if(document != null)
                {
                    writer.Write(document);
                    Succeeded = true;
                }
                else
                {
                    Succeeded = false;
                }
            }

            catch(Exception)
            {
                Succeeded = false;
            }

            return Succeeded;
        } //OutputDocument

        /// <summary>
        /// Sets the core properties, then closes the XPS document before the package beneath it.
        /// With no open document it returns the earlier Succeeded value.
        /// </summary>
        public bool CloseDocument()
        {
            try
            {
                if(xpsDocument != null)
                {
                    xpsDocument.CoreDocumentProperties.Description = documentTitle;
                    xpsDocument.CoreDocumentProperties.ContentType = string.Empty;
                    xpsDocument.CoreDocumentProperties.Created = DateTime.Now;
                    xpsDocument.CoreDocumentProperties.Creator = StringTable.Get(-598029439);
                    xpsDocument.CoreDocumentProperties.Title = documentTitle;

                    xpsDocument.Close();
                    package.Close();
                    Succeeded = true;
                }
            }
            catch
            {
                Succeeded = false;
            }

            return Succeeded;
        } //Save

        /// <summary>
        /// Maximizes and shows the window; the orientation argument does not affect it.
        /// </summary>
        public void ShowWindowMaximized(Window window, Alignment pageOrientation)
        {
            window.WindowState = WindowState.Maximized;
            window.Show();
        }

        /// <summary>
        /// Places text on a grid in millimetres: the paper width is split into columns and its
        /// height into 72 rows. With paperWidth 210.058 and 4 columns, column 1 starts at 52.51 and
        /// span 2 is 105.03 wide. With paperHeight 296.926, row 10 starts at 41.24. The text is run
        /// through the format mask first and drawn in black.
        /// </summary>
        public void AddTextLine(double row, double column, string text, string format, TextStyle style, TextAlignment alignment, int span, int columns)
        {
            double left = paperWidth / columns * column;
            double top = paperHeight / 72.0 * row;
            string formatted = string.Empty;

            helpers.ApplyFormatMask(ref formatted, text, format, false);

            PageRect rect = new PageRect
            {
                Left = left,
                Top = top
            };

            rect.Width = paperWidth / columns * span;
            rect.Height = paperHeight / 72.0;

            AddTextBlock(rect, formatted, style, System.Windows.Media.Color.FromRgb(0x0, 0x0, 0x0), alignment);
        }

        /// <summary>
        /// Converts a millimetre rectangle to pixels. Only Left and Top receive the offsets, so
        /// Left 20 with leftOffset 10.029 becomes about 113.5 pixels, while Width and Height are
        /// only scaled.
        /// </summary>
        public bool AddTextBlock(PageRect bounds, string text, TextStyle style, System.Windows.Media.Color color, TextAlignment alignment)
        {
            PageRect
                scaled = new PageRect
                {
                    Left = (bounds.Left + leftOffset) * mmToPixels,
                    Top = (bounds.Top + topOffset) * mmToPixels
                };

            scaled.Width = bounds.Width*mmToPixels;
            scaled.Height = bounds.Height*mmToPixels;

            PageRect
                rect = scaled;

            return DrawText(rect, text, style, color, alignment);
        } //PrintSection

        /// <summary>
        /// Here Width and Height are read as right and bottom edges, so Left 20 with Width 70
        /// yields a 50 mm box, about 189 pixels.
        /// </summary>
        public bool AddTextInCell(Bounds bounds, string text, TextStyle style, System.Windows.Media.Color color, TextAlignment alignment)
        {
            PageRect
                scaled = new PageRect
                {
                    Left = (bounds.Left + leftOffset) * mmToPixels,
                    Top = (bounds.Top + topOffset) * mmToPixels
                };

            scaled.Width = (bounds.Width-bounds.Left)*mmToPixels;
            scaled.Height = (bounds.Height-bounds.Top)*mmToPixels;

            PageRect
                rect = scaled;

            return DrawText(rect, text, style, color, alignment);
        }
            
        /// <summary>
        /// Adds a TextBlock positioned by its Margin on the canvas. It refuses text whose left edge
        /// lies beyond contentLimit and returns false when no page canvas exists yet.
        /// </summary>
        private bool DrawText(PageRect rect, string text, TextStyle style, System.Windows.Media.Color color, TextAlignment alignment)
        {
            try
            {
                if(rect.Left*scale <= contentLimit)
                {

                    double
                        width;

                    if(clipToPage)
                    {
                        // Measures from the offset origin. With contentLimit 718.1, leftOffset
                        // pixels 37.8, Left 600 and Width 200, the right edge 762.2 exceeds the
                        // limit, so the width becomes 718.1 - 562.2 = 155.9.
                        if(rect.Left*scale + rect.Width*scale - leftOffset * mmToPixels > contentLimit)
                        {
                            width = contentLimit - (rect.Left*scale - leftOffset * mmToPixels);
                        }
                        else
                        {
                            width = rect.Width*scale;
                        }
                    }
                    else
                    {
                        width = rect.Width*scale;
                    }

                    TextBlock
                        textBlock = new TextBlock
                        {
                            Text = text,
                            FontFamily = style.Family,
                            FontSize = style.Size,
                            FontStyle = style.Italic ? FontStyles.Italic : FontStyles.Normal,
                            FontWeight = style.Bold ? FontWeights.Bold : FontWeights.Normal,
                            TextAlignment = alignment,
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(rect.Left * scale, rect.Top * scale, 0, 0),
                            Width = width,
                            Height = rect.Height*scale,
                            Foreground = new SolidColorBrush(color)
                        };

                    // Before the first BeginPage there is no canvas, so the block is discarded and
                    // false is returned.
                    Succeeded = canvas != null;
                    if(Succeeded)
                    {
                        canvas.Children.Add(textBlock);
                    }
                }
                else
                {
                    Succeeded = false; //they write outside the borders
                }
            }
            catch
            {
                Succeeded = false;
            }

            return Succeeded;
        } //DrawText

        /// <summary>
        /// Turns two corners into a size; a right edge left of the left edge gives a negative
        /// width, which the element rejects, so the catch returns false.
        /// </summary>
        public bool AddRectangleFromCorners(double left, double top, double right, double bottom, System.Windows.Media.Color color, int thickness)
        {
            double
                x = (left + leftOffset) * mmToPixels,
                y = (top + topOffset) * mmToPixels,
                width = (right - left) * mmToPixels,
                height = (bottom - top) * mmToPixels;

            return DrawRectangle(x, y, width, height, color, thickness);
        } //DrawRectangle

        /// <summary>
        /// Unlike the corner form, width and height are already sizes and are only converted to
        /// pixels, not offset.
        /// </summary>
        public bool AddRectangle(double left, double top, double width, double height, System.Windows.Media.Color color, int thickness)
        {
            left = (left + leftOffset) * mmToPixels;
            top = (top + topOffset) * mmToPixels;
            width *= mmToPixels;
            height *= mmToPixels;

            return DrawRectangle(left, top, width, height, color, thickness);
        } //DrawRectangle Double

        /// <summary>
        /// Draws an outline only, since no Fill is set; the stroke thickness is used as given and
        /// not converted from millimetres.
        /// </summary>
        private bool DrawRectangle(double left, double top, double width, double height, System.Windows.Media.Color color, int thickness)
        {
            try
            {
                SolidColorBrush brush = new SolidColorBrush(color);

                Rectangle
                    rectangle = new Rectangle
                    {
                        Margin = new Thickness(left * scale, top * scale, 0, 0),
                        Width = width * scale,
                        Height = height * scale,
                        StrokeThickness = thickness,
                        Stroke = brush
                    };

                Succeeded = canvas != null;
                if(Succeeded)
                {
                    canvas.Children.Add(rectangle);
                }
            }
            catch
            {
                Succeeded = false;
            }

            return Succeeded;
        }

        /// <summary>
        /// Both endpoints get the same offsets so the line keeps its direction and length in
        /// millimetres.
        /// </summary>
        public bool AddLine(double x1, double y1, double x2, double y2, System.Windows.Media.Color color, int thickness)
        {
            x1 = (x1 + leftOffset) * mmToPixels;
            y1 = (y1 + topOffset) * mmToPixels;
            x2 = (x2 + leftOffset) * mmToPixels;
            y2 = (y2 + topOffset) * mmToPixels;

            return DrawLine(x1, y1, x2, y2, color, thickness);
        } //DrawLine

        private bool DrawLine(double x1, double y1, double x2, double y2, System.Windows.Media.Color color, int thickness)
        {
            try
            {
                SolidColorBrush brush = new SolidColorBrush(color);

                // A Line is placed by its own endpoint coordinates rather than a margin, relative
                // to the canvas origin.
                Line
                    line = new Line
                    {
                        Stroke = brush,
                        X1 = x1 * scale,
                        X2 = x2 * scale,
                        Y1 = y1 * scale,
                        Y2 = y2 * scale,
                        StrokeThickness = thickness
                    };

                Succeeded = canvas != null;
                if(Succeeded)
                {
                    canvas.Children.Add(line);
                }
            }
            catch
            {
                Succeeded = false;
            }

            return Succeeded;
        }

        /// <summary>
        /// Positions and sizes an image box in millimetres like AddRectangle, then loads the file
        /// into it.
        /// </summary>
        public bool AddImageFromFile(double left, double top, double width, double height, string fileName)
        {
            left = (left + leftOffset) * mmToPixels;
            top = (top + topOffset) * mmToPixels;
            width *= mmToPixels;
            height *= mmToPixels;

            return DrawImage(left, top, width, height, fileName);
        } //DrawImage

        private bool DrawImage(double left, double top, double width, double height, string fileName)
        {
            try
            {
                // A missing file returns false without touching the canvas. A path that is not
                // absolute makes the Uri constructor throw, which the catch also turns into false.
                if(System.IO.File.Exists(fileName))
                {
                    Image
                        image = new Image
                        {
                            Source = new BitmapImage(new Uri(fileName, UriKind.Absolute)),
                            Stretch = Stretch.Uniform,
                            Margin = new Thickness(left*scale, top*scale, 0, 0),
                            Width = width*scale,
                            Height = height*scale
                        };

                    Succeeded = canvas != null;
                    if(Succeeded)
                    {
                        canvas.Children.Add(image);
                    }
                }
                else
                {
                    Succeeded = false;
                }
            }
            catch
            {
                Succeeded = false;
            }

            return Succeeded;
        } //DrawImage

        public int GetPageWidthPixels()
        {
            // The cast truncates, so 1122.9 becomes 1122.
            return (int) pageWidthPixels;
        } //xRes

        public int GetPageHeightPixels()
        {
            return (int) pageHeightPixels;
        } //yRes

        public double GetLineSpacing()
        {
            return lineSpacing;
        } //Font_LineSpace_get

        public void SetLineSpacing(double spacing)
        {
            lineSpacing = spacing;
        } //Font_LineSpace_set

        /// <summary>
        /// Multiplies by 96 / 72 and truncates, so 10 becomes 13 rather than 13.33.
        /// </summary>
        public int ToPoints(int size)
        {
            return (int) (size*pointsToPixels);
        }
    }
}
