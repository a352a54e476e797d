/// <summary>
/// Holds one name string, which stays null until it is set through Name.
/// </summary>
public sealed class NamedText
{
    private string name;

    public NamedText()
    {
    }

    public string Name
    {
        get => name;
        set => name = value;
    }
}
