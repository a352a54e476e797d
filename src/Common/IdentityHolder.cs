/// <summary>The record that an edit or lookup window hands back to its caller: its id and a text (its name or description).</summary>
public sealed class IdentityHolder
{
    private string tag;

    public string Id;

    public string GetTag() { return tag; }

    public void SetTag(string value) { tag = value; }
}
