// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the title shown, turned a quarter
// left, outside the vertical axes of a plotter; its Content is any text or element.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class VerticalAxisTitle : ContentControl, IPlotterElement
    {
        private Plotter _plotter;

        public VerticalAxisTitle()
        {
            VerticalAlignment = VerticalAlignment.Center;
            LayoutTransform = new RotateTransform(-90);
            Placement = AxisPlacement.Left;
        }

        public AxisPlacement Placement { get; set; }

        public Plotter Plotter
        {
            get { return _plotter; }
        }

        public void OnPlotterAttached(Plotter plotter)
        {
            _plotter = plotter;
            plotter.LeftPanel.Children.Insert(0, this);
        }

        public void OnPlotterDetaching(Plotter plotter)
        {
            plotter.LeftPanel.Children.Remove(this);
            _plotter = null;
        }
    }
}
