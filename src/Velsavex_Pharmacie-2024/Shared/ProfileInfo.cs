public sealed class ProfileInfo
{
    private string name;
    private string host;
    private string path;
    private bool enabled;

    public ProfileInfo()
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

    public string Host()
    {
        return host;
    }

    public void Host(string b)
    {
        host = b;
    }

    public string Path()
    {
        return path;
    }

    public void Path(string b)
    {
        path = b;
    }

    public bool Enabled()
    {
        return enabled;
    }

    public void Enabled(bool b)
    {
        enabled = b;
    }
}
