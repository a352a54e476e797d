// A rectangle on a printed page (position and size, in the unit of the page writer).
public sealed class PageRect
{
    public double Left { get; set; }
    public double Top { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
}
