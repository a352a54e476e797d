// The way a report page is turned. The page writer's callers pass it to choose the output:
// the upright names for a PDF file, the turned ones for an XPS document on screen.
public enum Alignment
{
    Portrait,
    Landscape,
    Left = Portrait,
    LeftToRight = Portrait,
    Right = Landscape,
    RightToLeft = Landscape
}
