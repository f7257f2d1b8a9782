// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the base of shapes drawn in a
// plotter's central area in screen coordinates; a derived shape rebuilds its geometry in UpdateUIRepresentationCore,
// which runs when the shape is attached and each time the viewport changes.
using System.Windows.Shapes;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public abstract class ViewportShape : Shape, IPlotterElement
    {
        private Plotter2D _plotter;

        public Plotter2D Plotter
        {
            get { return _plotter; }
        }

        Plotter IPlotterElement.Plotter
        {
            get { return _plotter; }
        }

        /// <summary>Rebuilds the geometry for the current viewport; does nothing while the shape is not attached.</summary>
        public void UpdateUIRepresentation()
        {
            if (_plotter == null)
            {
                return;
            }
            UpdateUIRepresentationCore();
            InvalidateMeasure();
            InvalidateVisual();
        }

        protected abstract void UpdateUIRepresentationCore();

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            _plotter = (Plotter2D)plotter;
            plotter.CentralGrid.Children.Add(this);
            _plotter.Viewport.PropertyChanged += OnViewportPropertyChanged;
            UpdateUIRepresentation();
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            _plotter.Viewport.PropertyChanged -= OnViewportPropertyChanged;
            plotter.CentralGrid.Children.Remove(this);
            _plotter = null;
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            UpdateUIRepresentation();
        }
    }
}
