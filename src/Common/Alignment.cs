// The way a report page is turned.
public enum Alignment
{
    Portrait,
    Landscape,
    Left = Portrait
}
