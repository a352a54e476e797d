/// <summary>
/// Holds print page settings: title, subtitle, footer, page width and height, and margin width and
/// height. Each is read through a parameterless method and set through a one-argument overload of
/// the same name. Nothing is checked or defaulted, so the strings start as null and the sizes start
/// at zero, in whatever units callers use.
/// </summary>
public sealed class PrintLayout
{
    private string title;
    private string subtitle;
    private string footer;
    private double pageWidth;
    private double pageHeight;
    private double marginWidth;
    private double marginHeight;

    public PrintLayout()
    {
    }

    public string Title()
    {
        return title;
    }

    public void Title(string b)
    {
        title = b;
    }

    public string Subtitle()
    {
        return subtitle;
    }

    public void Subtitle(string b)
    {
        subtitle = b;
    }

    public string Footer()
    {
        return footer;
    }

    public void Footer(string b)
    {
        footer = b;
    }

    public double PageWidth()
    {
        return pageWidth;
    }

    public void PageWidth(double b)
    {
        pageWidth = b;
    }

    public double PageHeight()
    {
        return pageHeight;
    }

    public void PageHeight(double b)
    {
        pageHeight = b;
    }

    public double MarginWidth()
    {
        return marginWidth;
    }

    public void MarginWidth(double b)
    {
        marginWidth = b;
    }

    public double MarginHeight()
    {
        return marginHeight;
    }

    public void MarginHeight(double b)
    {
        marginHeight = b;
    }
}
