public sealed class ImageContainer
{
    public System.Drawing.Image GdiImage;
    public System.Windows.Media.Imaging.BitmapImage WpfImage;
    public string Caption = string.Empty;

    public ImageContainer()
    {
    }
}
