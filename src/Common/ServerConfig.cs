/// <summary>The licence key that LoginController checks with the licence server.</summary>
internal struct ServerConfig
{
    private string key;

    public void SetKey(string value)
    {
        key = value;
    }

    public string GetKey()
    {
        return key;
    }
}
