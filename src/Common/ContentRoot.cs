using System.Windows.Controls;

/// <summary>
/// A rich-text area that the windows place in their XAML for notes and long texts: it holds one
/// RichTextBox (Editor) that DialogService.SetRichText/GetRichText fill and read.
/// </summary>
public class ContentRoot : UserControl
{
    public ContentRoot()
    {
        Editor = new RichTextBox { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, AcceptsTab = true };
        Content = Editor;
    }

    public RichTextBox Editor { get; }

    public RichTextBox gpz => Editor;
}
