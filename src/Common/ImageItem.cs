using System.Windows.Media;

/// <summary>A picture file in the settings' picture list: its file name and its thumbnail.</summary>
public sealed class ImageItem
{
    public string FileName { get; set; }

    public ImageSource Thumbnail { get; set; }
}
