using System.Windows.Media;

// The font of a piece of report text: name, family, size, weight, slant, underline and the
// typeface that the report printer made for it.
public sealed class TextStyle
{
    public string Name { get; set; } = string.Empty;

    public FontFamily Family { get; set; }

    public double Size { get; set; }

    public bool Bold { get; set; }

    public bool Italic { get; set; }

    public bool Underline { get; set; }

    public Typeface Font { get; set; }

    public FontFamily ccr { get => Family; set => Family = value; }

    public Typeface ccs { get => Font; set => Font = value; }

    public void SetBold(bool value) => Bold = value;

    public void SetItalic(bool value) => Italic = value;

    public void SetUnderline(bool value) => Underline = value;



}
