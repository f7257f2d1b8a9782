// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): a rectangle in data coordinates,
// given by its lower-left corner (XMin, YMin) and its non-negative width and height.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public struct DataRect
    {
        private double _xMin;
        private double _yMin;
        private readonly double _width;
        private readonly double _height;

        public DataRect(double xMin, double yMin, double width, double height)
        {
            _xMin = xMin;
            _yMin = yMin;
            _width = width;
            _height = height;
        }

        /// <summary>The rectangle with the two points as opposite corners, in any order.</summary>
        public DataRect(Point point1, Point point2)
            : this(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y), Math.Abs(point2.X - point1.X), Math.Abs(point2.Y - point1.Y))
        {
        }

        /// <summary>The rectangle from its corners: DataRect.Create(0, 40, 100, 90) is at (0, 40), 100 wide, 50 high.</summary>
        public static DataRect Create(double xMin, double yMin, double xMax, double yMax)
        {
            return new DataRect(new Point(xMin, yMin), new Point(xMax, yMax));
        }

        public double XMin
        {
            get { return _xMin; }
        }

        public double YMin
        {
            get { return _yMin; }
        }

        public double Width
        {
            get { return _width; }
        }

        public double Height
        {
            get { return _height; }
        }

        /// <summary>The lower-left corner; setting it moves the rectangle and keeps its size.</summary>
        public Point Location
        {
            get { return new Point(_xMin, _yMin); }
            set
            {
                _xMin = value.X;
                _yMin = value.Y;
            }
        }

        public Point XMinYMin
        {
            get { return new Point(_xMin, _yMin); }
        }

        public Point XMaxYMax
        {
            get { return new Point(_xMin + _width, _yMin + _height); }
        }

        /// <summary>
        /// The rectangle scaled by ratio about the point to, which keeps its place: (0, 0, 10, 10) zoomed by 0.5 about
        /// (10, 10) is (5, 5, 5, 5).
        /// </summary>
        public DataRect Zoom(Point to, double ratio)
        {
            return new DataRect(to.X - (to.X - _xMin) * ratio, to.Y - (to.Y - _yMin) * ratio, _width * ratio, _height * ratio);
        }

        /// <summary>The smallest rectangle that holds both; a missing one is left out.</summary>
        internal static DataRect? Union(DataRect? first, DataRect? second)
        {
            if (!first.HasValue)
            {
                return second;
            }
            if (!second.HasValue)
            {
                return first;
            }
            DataRect a = first.Value;
            DataRect b = second.Value;
            return Create(Math.Min(a.XMin, b.XMin), Math.Min(a.YMin, b.YMin),
                Math.Max(a.XMaxYMax.X, b.XMaxYMax.X), Math.Max(a.XMaxYMax.Y, b.XMaxYMax.Y));
        }
    }
}
