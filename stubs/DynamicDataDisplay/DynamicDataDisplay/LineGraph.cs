// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): a line through the points of a
// data source, drawn as one polyline in the plotter's central area (Stroke, StrokeThickness). A point that is not
// a number breaks the line. The points are read again each time the viewport changes.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Builds its polyline anew on each read of DefiningGeometry, an empty geometry while
    /// unattached. Points are read afresh and mapped through the viewport's current transform, and
    /// a NaN or infinite point ends the figure, so the next finite point starts a new one. Viewport
    /// changes invalidate measure and visual until detaching unsubscribes. GetContentBounds unions
    /// finite points only, giving null when there are none.
    /// </summary>
    public class LineGraph : Shape, IPlotterElement, IViewportContent
    {
        private readonly IPointDataSource _dataSource;
        private Plotter2D _plotter;

        public LineGraph(IPointDataSource dataSource)
        {
            _dataSource = dataSource;
        }

        public IPointDataSource DataSource
        {
            get { return _dataSource; }
        }

        public PenDescription Description { get; set; }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                StreamGeometry geometry = new StreamGeometry();
                if (_plotter == null)
                {
                    return geometry;
                }
                CoordinateTransform transform = _plotter.Viewport.Transform;
                using (StreamGeometryContext context = geometry.Open())
                {
                    bool inFigure = false;
                    foreach (Point point in _dataSource.GetPoints())
                    {
                        if (!IsFinite(point))
                        {
                            inFigure = false;
                            continue;
                        }
                        Point screenPoint = transform.DataToScreen(point);
                        if (inFigure)
                        {
                            context.LineTo(screenPoint, true, false);
                        }
                        else
                        {
                            context.BeginFigure(screenPoint, false, false);
                            inFigure = true;
                        }
                    }
                }
                geometry.Freeze();
                return geometry;
            }
        }

        public void OnPlotterAttached(Plotter plotter)
        {
            _plotter = (Plotter2D)plotter;
            plotter.CentralGrid.Children.Add(this);
            _plotter.Viewport.PropertyChanged += OnViewportPropertyChanged;
        }

        public void OnPlotterDetaching(Plotter plotter)
        {
            _plotter.Viewport.PropertyChanged -= OnViewportPropertyChanged;
            plotter.CentralGrid.Children.Remove(this);
            _plotter = null;
        }

        DataRect? IViewportContent.GetContentBounds()
        {
            DataRect? bounds = null;
            foreach (Point point in _dataSource.GetPoints())
            {
                if (IsFinite(point))
                {
                    bounds = DataRect.Union(bounds, new DataRect(point.X, point.Y, 0, 0));
                }
            }
            return bounds;
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            InvalidateMeasure();
            InvalidateVisual();
        }

        private static bool IsFinite(Point point)
        {
            return !double.IsNaN(point.X) && !double.IsNaN(point.Y) && !double.IsInfinity(point.X) && !double.IsInfinity(point.Y);
        }
    }

    /// <summary>The text that describes a graph (e.g. in a legend).</summary>
    public class PenDescription
    {
        public PenDescription(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    /// <summary>A line graph and the marker graph drawn on its points, added together by Plotter2D.AddLineGraph.</summary>
    public class LineAndMarker<T>
    {
        public LineGraph LineGraph { get; set; }
        public T MarkerGraph { get; set; }
    }
}
