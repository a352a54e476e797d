/// <summary>
/// Holds a label's placement as left and top coordinates, its text and a WPF text alignment, all
/// stored as given without checks or conversions.
/// </summary>
public sealed class LabelInfo2
{
    private double left;
    private double top;
    private string desc;
    private System.Windows.TextAlignment alignment;
    /// <summary>
    /// This is a public field rather than a property, so callers assign it directly.
    /// </summary>
    public TextStyle owner;

    public LabelInfo2()
    {
    }

    public double Left
    {
        get
        {
            return left;
        }
        set
        {
            left = value;
        }
    }

    public double Top
    {
        get
        {
            return top;
        }
        set
        {
            top = value;
        }
    }

    public string Desc
    {
        get
        {
            return desc;
        }
        set
        {
            desc = value;
        }
    }

    public System.Windows.TextAlignment Alignment
    {
        get
        {
            return alignment;
        }
        set
        {
            alignment = value;
        }
    }
}
