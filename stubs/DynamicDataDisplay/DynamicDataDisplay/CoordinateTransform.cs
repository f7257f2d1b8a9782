// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the linear map between the
// visible data rectangle and the output rectangle on screen. Data Y grows upwards, screen Y downwards. Viewport
// coordinates are the data coordinates here (the stand-in applies no DataTransform), so ScreenToViewport and
// ScreenToData give the same point.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public sealed class CoordinateTransform
    {
        private readonly DataRect _visible;
        private readonly Rect _output;

        internal CoordinateTransform(DataRect visible, Rect output)
        {
            _visible = visible;
            _output = output;
        }

        /// <summary>
        /// The screen point of a data point: with visible (0, 0, 10, 100) and output 200 x 100, data (5, 25) is at
        /// screen (100, 75).
        /// </summary>
        public Point DataToScreen(Point dataPoint)
        {
            return new Point(
                _output.Left + (dataPoint.X - _visible.XMin) * ScaleX,
                _output.Top + _output.Height - (dataPoint.Y - _visible.YMin) * ScaleY);
        }

        /// <summary>The data point at a screen point; the inverse of DataToScreen.</summary>
        public Point ScreenToData(Point screenPoint)
        {
            return new Point(
                _visible.XMin + (screenPoint.X - _output.Left) / ScaleX,
                _visible.YMin + (_output.Top + _output.Height - screenPoint.Y) / ScaleY);
        }

        // An empty output or a visible rectangle of no width or height counts as one unit, so points stay finite.
        private double ScaleX
        {
            get { return NonZero(NonZero(_output.Width) / NonZero(_visible.Width)); }
        }

        private double ScaleY
        {
            get { return NonZero(NonZero(_output.Height) / NonZero(_visible.Height)); }
        }

        private static double NonZero(double value)
        {
            return (value == 0 || double.IsNaN(value) || double.IsInfinity(value)) ? 1 : value;
        }
    }

    public static class CoordinateTransformExtensions
    {
        public static Point DataToScreen(this Point dataPoint, CoordinateTransform transform)
        {
            return transform.DataToScreen(dataPoint);
        }

        public static Point ScreenToData(this Point screenPoint, CoordinateTransform transform)
        {
            return transform.ScreenToData(screenPoint);
        }

        public static Point ScreenToViewport(this Point screenPoint, CoordinateTransform transform)
        {
            return transform.ScreenToData(screenPoint);
        }

        /// <summary>The rectangle in whole pixels, its corners rounded outwards.</summary>
        public static Int32Rect ToInt32Rect(this Rect rect)
        {
            int left = (int)Math.Floor(rect.Left);
            int top = (int)Math.Floor(rect.Top);
            return new Int32Rect(left, top, (int)Math.Ceiling(rect.Right) - left, (int)Math.Ceiling(rect.Bottom) - top);
        }
    }

    /// <summary>A transform from data to viewport coordinates, written by the library's user.</summary>
    public abstract class DataTransform
    {
        public abstract Point DataToViewport(Point pt);
    }
}
