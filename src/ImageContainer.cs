/// <summary>
/// Pairs a GDI image and a WPF BitmapImage with a caption; Source returns the WPF one.
/// </summary>
public sealed class ImageContainer
{
    public System.Drawing.Image GdiImage;
    public System.Windows.Media.Imaging.BitmapImage WpfImage;
    public string Caption = string.Empty;
    public System.Windows.Media.ImageSource Source { get { return WpfImage; } }

    public ImageContainer()
    {
    }
}
