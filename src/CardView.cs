/*
 * Bundles a title text block, three images and a grid as public fields, each starting null.
 */
using System.Windows;
using System.Windows.Controls;

public sealed class CardView
{
    public TextBlock TitleText;
    public Image Icon;
    public Image Thumbnail;
    public Image Badge;
    public App.Records.EventForwardingDataGrid Theme;

    public CardView()
    {
    }
}
