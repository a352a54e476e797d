/// <summary>
/// How DataLookup brings a form field's code to the form the table holds before it looks the
/// code up: trimmed as typed, or filled with zeros on the left or on the right up to the
/// field's number of digits. The windows name the plain mode after the check they make.
/// </summary>
public enum ValidationMode
{
    /// <summary>The code as typed, trimmed.</summary>
    None = 0,

    /// <summary>Zeros on the left up to the number of digits ("12" to "00012").</summary>
    PadLeft = 1,

    /// <summary>Zeros on the right up to the number of digits ("12" to "12000").</summary>
    PadRight = 2,

    Digits = PadLeft,

    Default = None,
    Normal = None,
    Text = None,
    Free = None,
    Ignore = None,
    Optional = None,
    Required = None,
    Check = None,
    Lookup = None,
    MustExist = None,
    Existing = None,
    Linked = None,
    Record = None,
    List = None,
    Column = None,
    AnyField = None,
    Unique = None,
    MustBeUnique = None,
    MustNotExist = None,
    Eq = None,
    Equa = None,
    igual = None,
    Acc_Not_Eq = None,
    Error = None,
    AkceMessage = None,
    HasNone = None,
    HasNumPositive = None,
    FromDb = None,
    ToDb = None,
    aBetween = None,
    aLessOrEqual = None,
    atInOut = None,
    decimalx = None,
}
