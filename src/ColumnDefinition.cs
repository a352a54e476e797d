/// <summary>
/// Holds seven descriptive attributes of a column, each read and written through a pair of
/// same-named methods: the overload with no argument returns the field and the overload with one
/// argument replaces it. Nothing is validated or derived, so the strings stay null and Order stays
/// 0 until they are set.
/// </summary>
public sealed class ColumnDefinition
{
    string key;
    string label;
    string category;
    string description;
    int order;
    string format;
    string unit;

    public ColumnDefinition()
    {
    }

    public string Key()
    {
        return key;
    }

    public void Key(string value)
    {
        key = value;
    }

    public string Label()
    {
        return label;
    }

    public void Label(string value)
    {
        label = value;
    }

    public string Category()
    {
        return category;
    }

    public void Category(string value)
    {
        category = value;
    }

    public string Description()
    {
        return description;
    }

    public void Description(string value)
    {
        description = value;
    }

    public int Order()
    {
        return order;
    }

    public void Order(int value)
    {
        order = value;
    }

    public string Format()
    {
        return format;
    }

    public void Format(string value)
    {
        format = value;
    }

    public string Unit()
    {
        return unit;
    }

    public void Unit(string value)
    {
        unit = value;
    }
}
