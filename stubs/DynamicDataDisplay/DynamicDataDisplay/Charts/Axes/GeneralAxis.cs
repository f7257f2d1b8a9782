// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the base of every axis. An axis
// stands left of a plotter's central area (Placement Left, a vertical axis) or below it (Placement Bottom, a
// horizontal axis) and draws itself again each time the viewport changes; its font and colours are those of the
// control and pass on to its labels.
using System;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Axes
{
    public abstract class GeneralAxis : ContentControl, IPlotterElement
    {
        private Plotter2D _plotter;

        internal GeneralAxis()
        {
            ScreenTicks = new double[0];
        }

        public AxisPlacement Placement { get; set; }

        public Plotter2D Plotter
        {
            get { return _plotter; }
        }

        Plotter IPlotterElement.Plotter
        {
            get { return _plotter; }
        }

        /// <summary>Where the visible ticks are along the central area (x for a horizontal axis, y for a vertical one).</summary>
        internal double[] ScreenTicks { get; set; }

        void IPlotterElement.OnPlotterAttached(Plotter plotter)
        {
            _plotter = (Plotter2D)plotter;
            if (Placement == AxisPlacement.Left)
            {
                plotter.LeftPanel.Children.Add(this);
            }
            else
            {
                plotter.BottomPanel.Children.Insert(0, this);
            }
            _plotter.Viewport.PropertyChanged += OnViewportPropertyChanged;
            Update();
        }

        void IPlotterElement.OnPlotterDetaching(Plotter plotter)
        {
            _plotter.Viewport.PropertyChanged -= OnViewportPropertyChanged;
            plotter.LeftPanel.Children.Remove(this);
            plotter.BottomPanel.Children.Remove(this);
            _plotter = null;
        }

        /// <summary>Draws the ticks and labels for the current viewport.</summary>
        internal abstract void Update();

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            Update();
        }
    }
}
