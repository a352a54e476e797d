/// <summary>
/// Where a picker or lookup dialog places itself on the screen: at the left or right edge,
/// in the middle of the screen, or over its owner (the plain lookup and select dialogs).
/// </summary>
public enum DialogMode
{
    /// <summary>Over the owner window.</summary>
    Owner = 0,

    /// <summary>At the left edge of the screen, in the middle of its height.</summary>
    Left = 1,

    /// <summary>At the right edge of the screen, in the middle of its height.</summary>
    Right = 2,

    /// <summary>In the middle of the screen.</summary>
    Center = 3,

    Select = Owner,
    Lookup = Owner,
    Search = Owner,
    Browse = Owner,
    Account = Owner,
    Push = Owner,
    Method = Owner,
    Parameters = Owner,
    MinMax = Owner,
    TextAndDescription = Owner,
    Year2M = Owner,
    atIncrement = Owner,
    autocomplete_search = Owner,
    simples = Owner,
}
