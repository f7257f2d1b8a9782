// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the chart that MIREVEX's panels
// show, a Plotter2D with a main horizontal and a main vertical axis and grid lines at their ticks.
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class ChartPlotter : Plotter2D
    {
        private readonly AxisGrid _axisGrid;
        private GeneralAxis _mainHorizontalAxis;
        private GeneralAxis _mainVerticalAxis;

        public ChartPlotter()
        {
            _axisGrid = new AxisGrid(this);
            CentralGrid.Children.Insert(0, _axisGrid);
            MainHorizontalAxis = new HorizontalAxis();
            MainVerticalAxis = new VerticalAxis();
        }

        /// <summary>The main horizontal axis; setting it replaces the old one among the Children (null removes it).</summary>
        public GeneralAxis MainHorizontalAxis
        {
            get { return _mainHorizontalAxis; }
            set
            {
                ReplaceChild(_mainHorizontalAxis, value);
                _mainHorizontalAxis = value;
            }
        }

        /// <summary>The main vertical axis; setting it replaces the old one among the Children (null removes it).</summary>
        public GeneralAxis MainVerticalAxis
        {
            get { return _mainVerticalAxis; }
            set
            {
                ReplaceChild(_mainVerticalAxis, value);
                _mainVerticalAxis = value;
            }
        }

        /// <summary>The grid lines at the ticks of the main axes.</summary>
        public AxisGrid AxisGrid
        {
            get { return _axisGrid; }
        }

        /// <summary>Whether a legend is wanted; the stand-in draws no legend.</summary>
        public bool NewLegendVisible { get; set; }

        /// <summary>
        /// Brings every element up to the plotter's current size, for a plotter that was measured and arranged by
        /// hand (e.g. to render it into an image).
        /// </summary>
        public void PerformLoad()
        {
            Viewport.UpdateOutput(true);
        }

        /// <summary>A view of this plotter whose visible rectangle is set in the axes' own value types.</summary>
        public GenericChartPlotter<double, double> GetGenericPlotter()
        {
            return new GenericChartPlotter<double, double>(this, x => x, x => x, y => y, y => y);
        }

        private void ReplaceChild(GeneralAxis oldAxis, GeneralAxis newAxis)
        {
            if (oldAxis != null)
            {
                Children.Remove(oldAxis);
            }
            if (newAxis != null)
            {
                Children.Add(newAxis);
            }
        }
    }
}
