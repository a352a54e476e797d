/// <summary>What a check-list button does to every item of the list: turn each one over, check all, or clear all.</summary>
public enum CheckAction
{
    Toggle = 0,
    CheckAll = 1,
    UncheckAll = 2,

    Invert = Toggle,
    Check = CheckAll,
    SelectAll = CheckAll,
    Uncheck = UncheckAll,
    ClearAll = UncheckAll,
}
