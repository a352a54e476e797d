/// <summary>
/// Holds one profile's name, host and path, plus a Selected flag stored in the field named enabled.
/// </summary>
public sealed class ProfileInfo
{
    private string name;
    private string host;
    private string path;
    private bool enabled;

    public ProfileInfo()
    {
    }

    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    public string Host
    {
        get { return host; }
        set { host = value; }
    }

    public string Path
    {
        get { return path; }
        set { path = value; }
    }

    public bool Selected
    {
        get { return enabled; }
        set { enabled = value; }
    }
}
