/// <summary>How an amount is posted to a report line: it replaces the line's amount, or is added to or taken from it.</summary>
public enum FieldKind
{
    Replace = 0,
    Add = 1,
    Subtract = 2,

    Set = Replace,
}
