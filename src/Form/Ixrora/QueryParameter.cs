public sealed class QueryParameter
{
    private string name;
    private string value;

    public QueryParameter()
    {
    }

    public string Name()
    {
        return name;
    }

    public void Name(string b)
    {
        name = b;
    }

    public string Value()
    {
        return value;
    }

    public void Value(string b)
    {
        value = b;
    }
}
