using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace BB2Replayer.Windows
{
    /// <summary>
    /// Draws the sort arrow on a sorted column header, in the theme's highlight colour.
    /// </summary>
    public class SortAdorner : Adorner
    {
        private static Geometry ascGeometry = Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");
        private static Geometry descGeometry = Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

        public ListSortDirection Direction { get; private set; }

        public SortAdorner(UIElement element, ListSortDirection dir) : base(element)
        {
            Direction = dir;
        }

        /// <summary>
        /// Renders the arrow again, so it takes up a changed theme.
        /// </summary>
        public void Redraw()
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Centred vertically at the right edge of the header.
            TranslateTransform transform = new TranslateTransform(AdornedElement.RenderSize.Width - 15, (AdornedElement.RenderSize.Height - 5) / 2);
            drawingContext.PushTransform(transform);

            Geometry geometry = Direction == ListSortDirection.Descending ? descGeometry : ascGeometry;
            Color colour = (Color)ColorConverter.ConvertFromString((Application.Current as App).Settings.Theme.Highlight);
            drawingContext.DrawGeometry(new SolidColorBrush(colour), null, geometry);

            drawingContext.Pop();
        }
    }
}
