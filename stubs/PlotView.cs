// Stand-in for OxyPlot.Wpf's PlotView control (OxyPlot.Wpf is not served by the registry).
// It holds the real OxyPlot.Core PlotModel and draws its series with WPF primitives.
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using OxyPlot;
using OxyPlot.Series;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    public class PlotView : Control
    {
        private PlotModel model;

        public PlotModel Model
        {
            get { return model; }
            set { model = value; InvalidateVisual(); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0) return;
            var points = model.Series.OfType<LineSeries>().SelectMany(s => s.Points)
                .Concat(model.Series.OfType<ColumnSeries>().SelectMany(s => s.Items.Select(i => new DataPoint(0, i.Value)))).ToList();
            double max = points.Count == 0 ? 1 : points.Max(p => p.Y);
            if (max <= 0) max = 1;
            foreach (var series in model.Series.OfType<LineSeries>())
            {
                var pen = new Pen(new SolidColorBrush(ToColor(series.Color)), 1.5);
                int n = series.Points.Count;
                for (int i = 1; i < n; i++)
                    dc.DrawLine(pen, Map(i - 1, n, series.Points[i - 1].Y, max), Map(i, n, series.Points[i].Y, max));
            }
            var columns = model.Series.OfType<ColumnSeries>().ToList();
            for (int s = 0; s < columns.Count; s++)
            {
                var brush = new SolidColorBrush(ToColor(columns[s].FillColor));
                int n = columns[s].Items.Count;
                double slot = ActualWidth / System.Math.Max(1, n), width = slot / (columns.Count + 1);
                for (int i = 0; i < n; i++)
                {
                    double h = ActualHeight * columns[s].Items[i].Value / max;
                    dc.DrawRectangle(brush, null, new Rect(i * slot + s * width, ActualHeight - h, width, h));
                }
            }
        }

        private Point Map(int index, int count, double value, double max)
        {
            return new Point(ActualWidth * index / System.Math.Max(1, count - 1), ActualHeight - ActualHeight * value / max);
        }

        private static Color ToColor(OxyColor c)
        {
            return c.IsAutomatic() ? Colors.SteelBlue : Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
