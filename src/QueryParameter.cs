/// <summary>
/// Holds one name/value pair; this.value separates the field from the setter's implicit value
/// parameter.
/// </summary>
public sealed class QueryParameter
{
    private string name;
    private string value;

    public QueryParameter()
    {
    }

    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    public string Value
    {
        get { return this.value; }
        set { this.value = value; }
    }
}
