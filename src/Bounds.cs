/// <summary>
/// Holds a rectangle as a left and top position plus a width and height, each a plain read-write
/// double property with no validation, so negative sizes are stored as given and all four start at
/// 0.
/// </summary>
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

    public double Width
    {
        get
        {
            return width;
        }
        set
        {
            width = value;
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

    public double Height
    {
        get
        {
            return height;
        }
        set
        {
            height = value;
        }
    }
}
