/*
 * Holds a title, a subtitle and an enabled flag behind getter and setter methods rather than
 * properties.
 */
using System.Runtime.Serialization.Formatters;

public sealed class ClientOptions
{
    private string title;
    private string subtitle;

    private bool enabled;

    public ClientOptions()
    {
    }

    public string Title()
    {
        return this.title;
    }

    public void Title(string value)
    {
        this.title = value;
    }

    public string Subtitle()
    {
        return this.subtitle;
    }

    public void Subtitle(string value)
    {
        this.subtitle = value;
    }

    public bool IsEnabled()
    {
        return this.enabled;
    }

    /// <summary>
    /// This bool overload of Title writes the enabled flag that IsEnabled returns.
    /// </summary>
    public void Title(bool value)
    {
        this.enabled = value;
    }
}
