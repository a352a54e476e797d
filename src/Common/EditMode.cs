/// <summary>
/// What a grid's pending action or a form is doing. The first three values are the record
/// actions whose titles the edit windows index by <c>(int)mode</c>: 0 add, 1 change, 2 delete.
/// The other spellings that the windows use are aliases of these modes.
/// </summary>
public enum EditMode
{
    /// <summary>Add a new record (Insert key); the form starts empty.</summary>
    Insert = 0,

    /// <summary>Change the selected record (Return key or double click).</summary>
    Edit = 1,

    /// <summary>Delete the selected record (Delete key).</summary>
    Delete = 2,

    /// <summary>Search the grid (F3).</summary>
    Search = 3,

    /// <summary>Print or run the grid's report (F9); a report form runs its report on save.</summary>
    Print = 4,

    /// <summary>Close the window (Escape).</summary>
    Close = 5,

    /// <summary>A command of its own (a custom key or button), or a form that is neither add, change nor view.</summary>
    Custom = 6,

    /// <summary>Look only: the grid has no pending action, a form shows its fields read-only.</summary>
    Browse = 7,

    Add = Insert,
    ADD = Insert,
    INSERT = Insert,
    New = Insert,
    NEW = Insert,
    AddNew = Insert,
    please_insert = Insert,
    mpAdd = Insert,
    nvModel = Insert,
    InsertOper = Insert,
    Get = Insert,

    Modify = Edit,
    MODIFY = Edit,
    MOD = Edit,
    EDIT = Edit,
    Change = Edit,
    Update = Edit,
    Upd = Edit,
    UpdateOper = Edit,
    please_edit = Edit,
    mpEdit = Edit,
    nvEdit = Edit,
    Activate = Edit,

    DEL = Delete,
    Del = Delete,
    DELETE = Delete,
    please_delete = Delete,
    mpDelete = Delete,
    nvDelete = Delete,
    DeleteXOper = Delete,

    Find = Search,
    Query = Search,

    Execute = Print,
    Action = Print,
    Restore = Print,
    Report = Print,
    ReportOnly = Print,
    ReportOper = Print,
    Process = Print,
    WareOst_Form = Print,
    InitHandlerAfter = Print,
    FormTabFirst = Print,

    Copy = Custom,
    Replace = Custom,
    Extended = Custom,
    Standalone = Custom,
    IsEnterEnable = Custom,
    Nie = Custom,
    Alt = Custom,

    View = Browse,
    Detail = Browse,
    Lock = Browse,
}
