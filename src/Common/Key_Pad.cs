using System.Windows.Input;

/// <summary>A key and the character it types, for CommonHelpers' key-to-text lookup.</summary>
public sealed class Key_Pad
{
    private Key key;
    private string label;

    public void SetKey(Key value) { key = value; }

    public Key GetKey() { return key; }

    public void SetLabel(string value) { label = value; }

    public string GetLabel() { return label; }
}
