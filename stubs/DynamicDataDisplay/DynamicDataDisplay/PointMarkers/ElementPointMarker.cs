// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): what a marker graph puts on each
// point; a circle marker is an ellipse Size pixels across, outlined with Brush and filled with Fill.
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    public abstract class ElementPointMarker
    {
        public double Size { get; set; }
        public Brush Brush { get; set; }
        public Brush Fill { get; set; }

        /// <summary>A new element that shows one point.</summary>
        public abstract UIElement CreateMarker();
    }

    public class CircleElementPointMarker : ElementPointMarker
    {
        public override UIElement CreateMarker()
        {
            return new Ellipse { Width = Size, Height = Size, Stroke = Brush, Fill = Fill };
        }
    }
}
