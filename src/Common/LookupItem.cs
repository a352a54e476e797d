/// <summary>One entry of a lookup list: its code (Item), its text (Desc) and an optional unit that a second key matches.</summary>
public class LookupItem
{
    public string Item { get; set; }

    public string Desc { get; set; }

    public string UnitText { get; set; }

    public string Unit() { return UnitText; }
}

/// <summary>What CommonHelpers.FindItemIndex compares a value with: the item's code or the item's text.</summary>
public enum MatchMode
{
    /// <summary>The value is an item code (LookupItem.Item).</summary>
    ByItem = 0,

    /// <summary>The value is an item text (LookupItem.Desc).</summary>
    ByDesc = 1,

    Exact = ByItem,
    iEdi = ByItem,
    GetIndexByItem = ByItem,
    StartsWith = ByDesc,
}
