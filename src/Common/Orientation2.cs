// What a report is printed to: a PDF file, or an XPS document shown on screen.
public enum Orientation2
{
    Pdf,
    Xps,
    Excel = Xps,
    Portrait = Pdf,
    Landscape = Xps,
    Horizontal = Pdf,
    Vertical = Xps
}
