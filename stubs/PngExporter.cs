// Stand-in for OxyPlot.Wpf's PngExporter and ExporterExtensions (OxyPlot.Wpf is not served by the registry).
// It draws the real OxyPlot.Core model through the PlotView stand-in onto a bitmap and writes it as PNG.
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OxyPlot.Wpf
{
    public class PngExporter : IExporter
    {
        public int Width { get; set; } = 600;

        public int Height { get; set; } = 400;

        public OxyColor Background { get; set; } = OxyColors.White;

        public void Export(IPlotModel model, Stream stream)
        {
            var view = new PlotView { Model = model as PlotModel };
            view.Measure(new Size(Width, Height));
            view.Arrange(new Rect(0, 0, Width, Height));
            var background = new DrawingVisual();
            using (DrawingContext dc = background.RenderOpen())
                dc.DrawRectangle(new SolidColorBrush(Color.FromArgb(Background.A, Background.R, Background.G, Background.B)), null, new Rect(0, 0, Width, Height));
            var bitmap = new RenderTargetBitmap(Width, Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(background);
            bitmap.Render(view);
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(stream);
        }
    }

    public static class ExporterExtensions
    {
        public static void ExportToFile(this IExporter exporter, IPlotModel model, string path)
        {
            using (FileStream stream = File.Create(path))
                exporter.Export(model, stream);
        }
    }
}
