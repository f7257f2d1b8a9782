// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the title shown below the
// horizontal axes of a plotter; its Content is any text or element.
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class HorizontalAxisTitle : ContentControl, IPlotterElement
    {
        private Plotter _plotter;

        public HorizontalAxisTitle()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
        }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        public void OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
            plotter.BottomPanel.Children.Add(this);
        }

        public void OnPlotterDetaching(Plotter plotter)
        {
            plotter.BottomPanel.Children.Remove(this);
            _plotter = null;
        }
    }
}
