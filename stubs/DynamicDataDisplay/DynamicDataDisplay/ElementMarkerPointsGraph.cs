// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): one marker element (made by an
// ElementPointMarker) on each point of a data source, placed at the point's data coordinates.
using System.Windows;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class ElementMarkerPointsGraph : ViewportHostPanel
    {
        private readonly IPointDataSource _dataSource;

        public ElementMarkerPointsGraph(IPointDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public IPointDataSource DataSource
        {
            get { return _dataSource; }
        }

        public ElementPointMarker Marker { get; set; }

        /// <summary>Makes the markers anew from the data source's current points.</summary>
        public override void OnPlotterAttached(Plotter plotter)
        {
            base.OnPlotterAttached(plotter);
            Children.Clear();
            if (Marker == null)
            {
                return;
            }
            foreach (Point point in _dataSource.GetPoints())
            {
                UIElement marker = Marker.CreateMarker();
                SetX(marker, point.X);
                SetY(marker, point.Y);
                Children.Add(marker);
            }
        }
    }
}
