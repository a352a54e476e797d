// Stand-in for the ColorPicker controls (PixiEditor.ColorPicker is not served by the registry):
// a square of hue columns and lightness rows; a click sets SelectedColor, which the dialog reads.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ColorPicker
{
    public class PickerControlBase : Control
    {
        public Color SelectedColor { get; set; } = Colors.Black;
    }

    public class SquarePicker : PickerControlBase
    {
        protected override void OnRender(DrawingContext dc)
        {
            for (int x = 0; x < 36; x++)
                for (int y = 0; y < 20; y++)
                    dc.DrawRectangle(new SolidColorBrush(ColorAt(x / 36.0, y / 20.0)), null,
                        new Rect(x * ActualWidth / 36, y * ActualHeight / 20, ActualWidth / 36 + 1, ActualHeight / 20 + 1));
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Point p = e.GetPosition(this);
            SelectedColor = ColorAt(p.X / ActualWidth, p.Y / ActualHeight);
            InvalidateVisual();
        }

        private static Color ColorAt(double hue, double lightness)
        {
            double h = hue * 6, c = 1 - System.Math.Abs(2 * (1 - lightness) - 1), x = c * (1 - System.Math.Abs(h % 2 - 1)), m = (1 - lightness) - c / 2;
            double r = 0, g = 0, b = 0;
            if (h < 1) { r = c; g = x; } else if (h < 2) { r = x; g = c; } else if (h < 3) { g = c; b = x; }
            else if (h < 4) { g = x; b = c; } else if (h < 5) { r = x; b = c; } else { r = c; b = x; }
            return Color.FromRgb((byte)(255 * (r + m)), (byte)(255 * (g + m)), (byte)(255 * (b + m)));
        }
    }
}
