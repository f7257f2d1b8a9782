// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the base of the elements that
// turn mouse and keyboard input into changes of a plotter's viewport. Once attached it lies over the central area,
// which is its Parent.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    public abstract class NavigationBase : FrameworkElement, IPlotterElement
    {
        private Plotter _plotter;

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        public Plotter2D Plotter2D
        {
            get { return _plotter as Plotter2D; }
        }

        public Viewport2D Viewport
        {
            get { return Plotter2D == null ? null : Plotter2D.Viewport; }
        }

        protected virtual void OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
            plotter.CentralGrid.Children.Add(this);
        }

        protected virtual void OnPlotterDetaching(Plotter plotter)
        {
            plotter.CentralGrid.Children.Remove(this);
            _plotter = null;
        }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            OnPlotterAttached(plotter);
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            OnPlotterDetaching(plotter);
        }
    }
}
