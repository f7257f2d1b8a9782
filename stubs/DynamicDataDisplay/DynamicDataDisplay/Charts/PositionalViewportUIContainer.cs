// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): content shown on a plotter,
// centred on a point in data coordinates (Position), so it moves with the data when the view pans or zooms.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class PositionalViewportUIContainer : ContentControl, IPlotterElement
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(Point), typeof(PositionalViewportUIContainer), new FrameworkPropertyMetadata(new Point(), OnPositionChanged));

        private Plotter2D _plotter;

        public Point Position
        {
            get { return (Point)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public Plotter2D Plotter
        {
            get { return _plotter; }
        }

        Plotter IPlotterElement.Plotter
        {
            get { return _plotter; }
        }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            _plotter = (Plotter2D)plotter;
            _plotter.ViewportPanel.Children.Add(this);
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            _plotter.ViewportPanel.Children.Remove(this);
            _plotter = null;
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Point position = (Point)e.NewValue;
            ViewportPanel.SetX((UIElement)d, position.X);
            ViewportPanel.SetY((UIElement)d, position.Y);
        }
    }
}
