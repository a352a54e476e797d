/// <summary>
/// Holds a selection-changed callback and a title that defaults to empty.
/// </summary>
public sealed class SelectionModel
{
    public Shared.SelectionChanged Changed;
    public string Title = string.Empty;

    public SelectionModel()
    {
    }
}
