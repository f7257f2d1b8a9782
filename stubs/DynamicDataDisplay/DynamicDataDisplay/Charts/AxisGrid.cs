// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the grid lines of a ChartPlotter,
// drawn across its central area at the ticks of the main horizontal and vertical axes.
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public sealed class AxisGrid : FrameworkElement
    {
        private static readonly Pen LinePen = CreatePen();
        private readonly ChartPlotter _plotter;

        internal AxisGrid(ChartPlotter plotter)
        {
            _plotter = plotter;
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            GeneralAxis horizontal = _plotter.MainHorizontalAxis;
            if (horizontal != null)
            {
                foreach (double x in horizontal.ScreenTicks)
                {
                    drawingContext.DrawLine(LinePen, new Point(x, 0), new Point(x, ActualHeight));
                }
            }
            GeneralAxis vertical = _plotter.MainVerticalAxis;
            if (vertical != null)
            {
                foreach (double y in vertical.ScreenTicks)
                {
                    drawingContext.DrawLine(LinePen, new Point(0, y), new Point(ActualWidth, y));
                }
            }
        }

        private static Pen CreatePen()
        {
            Pen pen = new Pen(Brushes.LightGray, 1);
            pen.Freeze();
            return pen;
        }
    }
}
