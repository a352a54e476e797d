global using SelectionChanged = Shared.SelectionChanged;

namespace Shared
{
    /// <summary>Runs when the selected row of a QueryView's grid changes (the grid definition names the function).</summary>
    public delegate void SelectionChanged(QueryView view);
}
