// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): a ChartPlotter seen through the
// value types of its axes, and a rectangle in those types.
using System;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// Converts the wrapped ChartPlotter's Visible rectangle to and from the axes' value types
    /// through the four given functions, reading Visible afresh on each get and writing it back
    /// through DataRect.Create on set.
    /// </summary>
    public sealed class GenericChartPlotter<THorizontal, TVertical>
    {
        private readonly ChartPlotter _plotter;
        private readonly Func<THorizontal, double> _xToDouble;
        private readonly Func<double, THorizontal> _xFromDouble;
        private readonly Func<TVertical, double> _yToDouble;
        private readonly Func<double, TVertical> _yFromDouble;

        internal GenericChartPlotter(ChartPlotter plotter, Func<THorizontal, double> xToDouble, Func<double, THorizontal> xFromDouble,
            Func<TVertical, double> yToDouble, Func<double, TVertical> yFromDouble)
        {
            _plotter = plotter;
            _xToDouble = xToDouble;
            _xFromDouble = xFromDouble;
            _yToDouble = yToDouble;
            _yFromDouble = yFromDouble;
        }

        /// <summary>The plotter's visible rectangle in the axes' value types.</summary>
        public GenericRect<THorizontal, TVertical> DataRect
        {
            get
            {
                DataRect visible = _plotter.Visible;
                return new GenericRect<THorizontal, TVertical>(_xFromDouble(visible.XMin), _yFromDouble(visible.YMin),
                    _xFromDouble(visible.XMaxYMax.X), _yFromDouble(visible.XMaxYMax.Y));
            }
            set
            {
                _plotter.Visible = DynamicDataDisplay.DataRect.Create(_xToDouble(value.XMin), _yToDouble(value.YMin),
                    _xToDouble(value.XMax), _yToDouble(value.YMax));
            }
        }
    }

    public sealed class GenericRect<THorizontal, TVertical>
    {
        public GenericRect(THorizontal xMin, TVertical yMin, THorizontal xMax, TVertical yMax)
        {
            XMin = xMin;
            YMin = yMin;
            XMax = xMax;
            YMax = yMax;
        }

        public THorizontal XMin { get; private set; }
        public TVertical YMin { get; private set; }
        public THorizontal XMax { get; private set; }
        public TVertical YMax { get; private set; }
    }
}
