// Stand-in for InteractiveDataDisplay.WPF's LineGraph, which NuGet does not serve here: draws the
// points given to Plot as a line. Every LineGraph in the same panel shares one scale, so lines
// plotted side by side line up.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace InteractiveDataDisplay.WPF
{
    public class LineGraph : FrameworkElement
    {
        private List<Point> points = new List<Point>();

        public string Description { get; set; }
        public Brush Stroke { get; set; } = Brushes.Black;
        public double StrokeThickness { get; set; } = 1;

        public void Plot(IEnumerable x, IEnumerable y)
        {
            points = x.Cast<object>().Zip(y.Cast<object>(), (a, b) => new Point(Convert.ToDouble(a), Convert.ToDouble(b))).ToList();
            foreach (var graph in Siblings())
                graph.InvalidateVisual();
        }

        private IEnumerable<LineGraph> Siblings()
        {
            return (Parent as Panel)?.Children.OfType<LineGraph>() ?? new[] { this };
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var all = Siblings().SelectMany(g => g.points).ToList();
            if (points.Count < 2 || all.Count == 0)
                return;
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
            double minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            double width = maxX > minX ? maxX - minX : 1, height = maxY > minY ? maxY - minY : 1;
            var pen = new Pen(Stroke, StrokeThickness);
            for (int i = 1; i < points.Count; i++)
            {
                drawingContext.DrawLine(pen, Scale(points[i - 1]), Scale(points[i]));
            }

            Point Scale(Point p) => new Point((p.X - minX) / width * ActualWidth, ActualHeight - (p.Y - minY) / height * ActualHeight);
        }
    }
}
