public sealed class LabelInfo2
{
    private double left;
    private double top;
    private string desc;
    private System.Windows.TextAlignment alignment;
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

    public double Top()
    {
        return top;
    }

    public void Top(double b)
    {
        top = b;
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

    public System.Windows.TextAlignment Alignment()
    {
        return alignment;
    }

    public void Alignment(System.Windows.TextAlignment b)
    {
        alignment = b;
    }
}
