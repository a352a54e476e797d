global using PreDefinedFunc = Shared.PreDefinedFunc;
using System.Windows.Controls;

namespace Shared
{
    /// <summary>
    /// Runs a grid command for the grid's QueryView and returns a text (empty when there is nothing to tell).
    /// FunctionRegistry registers one for each command name.
    /// </summary>
    public delegate string PreDefinedFunc(QueryView view);
}

/// <summary>
/// A command of a grid: its code (Name), caption and text, icon, the function that runs it and
/// the edit mode that the grid takes when it runs. FunctionRegistry's entries give the function
/// as Function, the windows read it as Handler, Callback, Run or cah, and the mode as caj.
/// </summary>
public sealed class ActionCommand
{
    public string Name;

    public string Caption;

    public string Text;

    public Image Icon;

    public PreDefinedFunc Execute;

    public PreDefinedFunc SecondaryExecute;

    public EditMode Mode;

    public PreDefinedFunc Function { get => Execute; set => Execute = value; }

    public PreDefinedFunc Handler { get => Execute; set => Execute = value; }

    public PreDefinedFunc Callback { get => Execute; set => Execute = value; }

    public PreDefinedFunc Run { get => Execute; set => Execute = value; }

    public PreDefinedFunc cah { get => Execute; set => Execute = value; }

    public EditMode caj { get => Mode; set => Mode = value; }
}
