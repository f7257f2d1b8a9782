// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): a ViewportPanel that is added to
// a plotter's Children and then lies over its central area, placing its own children at data coordinates.
namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class ViewportHostPanel : ViewportPanel, IPlotterElement
    {
        private Plotter2D _plotter;

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        public virtual void OnPlotterAttached(Plotter plotter)
        {
            _plotter = (Plotter2D)plotter;
            plotter.CentralGrid.Children.Add(this);
            AttachViewport(_plotter.Viewport);
        }

        public virtual void OnPlotterDetaching(Plotter plotter)
        {
            DetachViewport();
            plotter.CentralGrid.Children.Remove(this);
            _plotter = null;
        }
    }
}
