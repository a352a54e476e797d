/// <summary>One entry of a lookup list: its code (Item), its text (Desc) and an optional unit that a second key matches.</summary>
public class LookupItem
{
    public string Item { get; set; }

    public string Desc { get; set; }

    public string UnitText { get; set; }

    public string Unit() { return UnitText; }
}

/// <summary>How CommonHelpers.FindItemIndex matches a value: against the item code, or against the text.</summary>
public enum MatchMode
{
    Exact,
    StartsWith,
    iEdi = Exact,
    GetIndexByItem = Exact,
}
