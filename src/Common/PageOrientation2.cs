// Where a report's content stands across the page.
public enum PageOrientation2
{
    Left,
    Center,
    Right,
    Portrait = Left,
    Landscape = Left,
    Vertical = Left
}
