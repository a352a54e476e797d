/// <summary>
/// Holds an item's id and name. The name is read and set through a Name method pair, and SetValue
/// also sets it.
/// </summary>
internal sealed class ItemIdentity
{
    private string id;
    private string name;

    public ItemIdentity()
    {
    }

    public string Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public string Name()
    {
        return name;
    }

    public void Name(string b)
    {
        name = b;
    }

    public void SetValue(string b)
    {
        Name(b);
    }
}
