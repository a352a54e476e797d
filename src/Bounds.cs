public sealed class Bounds
{
    double left;
    double width;
    double top;
    double height;

    public Bounds()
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

    public double Width()
    {
        return width;
    }

    public void Width(double value)
    {
        width = value;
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

    public double Height()
    {
        return height;
    }

    public void Height(double value)
    {
        height = value;
    }
}
