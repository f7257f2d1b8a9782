// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): a plotter with a two-dimensional
// viewport, which maps the visible data rectangle onto the central area.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class Plotter2D : Plotter
    {
        private readonly Viewport2D _viewport;
        private readonly Charts.ViewportPanel _viewportPanel = new Charts.ViewportPanel();

        public Plotter2D()
        {
            _viewport = new Viewport2D(this, CentralGrid);
            _viewportPanel.AttachViewport(_viewport);
            // Above the graphs, so labels placed on it are not hidden by lines.
            Panel.SetZIndex(_viewportPanel, 1);
            CentralGrid.Children.Add(_viewportPanel);
        }

        public Viewport2D Viewport
        {
            get { return _viewport; }
        }

        /// <summary>The viewport's transform between data and central-area (screen) coordinates.</summary>
        public CoordinateTransform Transform
        {
            get { return _viewport.Transform; }
        }

        /// <summary>
        /// A transform from data to viewport coordinates that callers keep with the plotter; the stand-in's own
        /// graphs draw their points as they are.
        /// </summary>
        public DataTransform DataTransform { get; set; }

        /// <summary>The visible data rectangle; setting it goes through the viewport's constraints.</summary>
        public DataRect Visible
        {
            get { return _viewport.Visible; }
            set { _viewport.Visible = value; }
        }

        /// <summary>
        /// The panel over the central area that places elements at data coordinates (ViewportPanel.X/Y); its
        /// coordinates are the screen coordinates of the viewport's transform.
        /// </summary>
        public Panel ViewportPanel
        {
            get { return _viewportPanel; }
        }

        /// <summary>Makes the visible rectangle hold all the data of the graphs (then the constraints apply).</summary>
        public void FitToView()
        {
            _viewport.FitToView();
        }

        /// <summary>Adds a line through the points of dataSource, drawn in color with the given thickness.</summary>
        public LineGraph AddLineGraph(IPointDataSource dataSource, Color color, double thickness, string description)
        {
            LineGraph graph = new LineGraph(dataSource)
            {
                Stroke = new SolidColorBrush(color),
                StrokeThickness = thickness,
                Description = new PenDescription(description)
            };
            Children.Add(graph);
            return graph;
        }

        /// <summary>Adds a line through the points of dataSource drawn with pen, and a marker on each point.</summary>
        public LineAndMarker<ElementMarkerPointsGraph> AddLineGraph(IPointDataSource dataSource, Pen linePen, ElementPointMarker marker, PenDescription description)
        {
            LineGraph line = new LineGraph(dataSource)
            {
                Stroke = linePen.Brush,
                StrokeThickness = linePen.Thickness,
                Description = description
            };
            ElementMarkerPointsGraph markers = new ElementMarkerPointsGraph(dataSource) { Marker = marker };
            Children.Add(line);
            Children.Add(markers);
            return new LineAndMarker<ElementMarkerPointsGraph> { LineGraph = line, MarkerGraph = markers };
        }
    }
}
