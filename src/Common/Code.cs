/// <summary>A menu program by name, as FunctionRegistry registers it for the menu rows.</summary>
public sealed class Code
{
    public string Name;

    public MenuPrg Program;
}
