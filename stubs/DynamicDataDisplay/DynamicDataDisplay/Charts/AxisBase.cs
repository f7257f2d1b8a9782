// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): an axis whose values are of type
// T. ConvertFromDouble turns a viewport coordinate into an axis value and ConvertToDouble turns it back, so an axis
// can show other units than the viewport's (e.g. a vertical axis in dB over data scaled to 0..1). The ticks come
// from TicksProvider, the text under them from LabelProvider; the axis draws those that lie in the visible range.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public abstract class AxisBase<T> : GeneralAxis
    {
        /// <summary>About one tick for this many pixels of axis.</summary>
        private const double PixelsPerTick = 70;

        private readonly AxisControl _axisControl = new AxisControl();
        private ITicksProvider<T> _ticksProvider;
        private LabelProviderBase<T> _labelProvider;

        internal AxisBase(AxisPlacement placement, Func<double, T> convertFromDouble, Func<T, double> convertToDouble,
            ITicksProvider<T> ticksProvider, LabelProviderBase<T> labelProvider)
        {
            Placement = placement;
            ConvertFromDouble = convertFromDouble;
            ConvertToDouble = convertToDouble;
            _ticksProvider = ticksProvider;
            _labelProvider = labelProvider;
            Content = _axisControl;
        }

        public Func<double, T> ConvertFromDouble { get; set; }

        public Func<T, double> ConvertToDouble { get; set; }

        public ITicksProvider<T> TicksProvider
        {
            get { return _ticksProvider; }
            set
            {
                _ticksProvider = value;
                Update();
            }
        }

        public LabelProviderBase<T> LabelProvider
        {
            get { return _labelProvider; }
            set
            {
                _labelProvider = value;
                Update();
            }
        }

        /// <summary>The drawing of the axis: its tick marks (TicksPath) and labels.</summary>
        public AxisControl AxisControl
        {
            get { return _axisControl; }
        }

        internal override void Update()
        {
            if (Plotter == null || _ticksProvider == null)
            {
                return;
            }
            bool horizontal = Placement == AxisPlacement.Bottom;
            DataRect visible = Plotter.Viewport.Visible;
            double min = horizontal ? visible.XMin : visible.YMin;
            double max = horizontal ? visible.XMaxYMax.X : visible.XMaxYMax.Y;
            double length = horizontal ? Plotter.Viewport.Output.Width : Plotter.Viewport.Output.Height;
            double tolerance = (max - min) * 1e-9;

            T[] ticks = _ticksProvider.GetTicks(ConvertFromDouble(min), ConvertFromDouble(max), Math.Max(2, (int)(length / PixelsPerTick)));
            UIElement[] labels = _labelProvider != null ? _labelProvider.CreateLabels(ticks) : new UIElement[ticks.Length];
            UIElement[] majorLabels = CreateMajorLabels(ticks);

            CoordinateTransform transform = Plotter.Viewport.Transform;
            List<double> positions = new List<double>();
            List<UIElement> shownLabels = new List<UIElement>();
            List<double> majorPositions = new List<double>();
            List<UIElement> shownMajorLabels = new List<UIElement>();
            for (int i = 0; i < ticks.Length; i++)
            {
                double value = ConvertToDouble(ticks[i]);
                if (double.IsNaN(value) || value < min - tolerance || value > max + tolerance)
                {
                    continue;
                }
                Point screen = transform.DataToScreen(new Point(value, value));
                double position = horizontal ? screen.X : screen.Y;
                positions.Add(position);
                shownLabels.Add(labels[i]);
                if (majorLabels != null && majorLabels[i] != null)
                {
                    majorPositions.Add(position);
                    shownMajorLabels.Add(majorLabels[i]);
                }
            }
            ScreenTicks = positions.ToArray();
            _axisControl.Layout(horizontal, length, ScreenTicks, shownLabels, majorPositions, shownMajorLabels);

            ChartPlotter chartPlotter = Plotter as ChartPlotter;
            if (chartPlotter != null)
            {
                chartPlotter.AxisGrid.InvalidateVisual();
            }
        }

        /// <summary>A second row of labels under some of the ticks (null where none), or null for no second row.</summary>
        internal virtual UIElement[] CreateMajorLabels(T[] ticks)
        {
            return null;
        }
    }

    /// <summary>
    /// The drawing of an axis: a base line with a tick mark at each tick and the labels beside them; a horizontal
    /// axis may have a second row of labels.
    /// </summary>
    public sealed class AxisControl : Canvas
    {
        private const double TickLength = 5;
        private const double LabelGap = 2;

        private readonly Path _ticksPath = new Path { Stroke = Brushes.Black, StrokeThickness = 1 };

        /// <summary>The path that draws the base line and tick marks.</summary>
        public Path TicksPath
        {
            get { return _ticksPath; }
        }

        internal void Layout(bool horizontal, double length, double[] positions, List<UIElement> labels,
            List<double> majorPositions, List<UIElement> majorLabels)
        {
            Children.Clear();
            Children.Add(_ticksPath);
            Size labelsSize = AddLabels(labels);
            Size majorSize = AddLabels(majorLabels);

            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                if (horizontal)
                {
                    AddLine(context, new Point(0, 0), new Point(length, 0));
                    for (int i = 0; i < positions.Length; i++)
                    {
                        AddLine(context, new Point(positions[i], 0), new Point(positions[i], TickLength));
                        Place(labels[i], positions[i], TickLength + LabelGap, 0.5, 0);
                    }
                    double majorTop = TickLength + LabelGap + labelsSize.Height;
                    for (int i = 0; i < majorPositions.Count; i++)
                    {
                        Place(majorLabels[i], majorPositions[i], majorTop, 0, 0);
                    }
                    Width = double.NaN;
                    Height = majorTop + majorSize.Height;
                }
                else
                {
                    double width = labelsSize.Width + LabelGap + TickLength;
                    AddLine(context, new Point(width, 0), new Point(width, length));
                    for (int i = 0; i < positions.Length; i++)
                    {
                        AddLine(context, new Point(width - TickLength, positions[i]), new Point(width, positions[i]));
                        Place(labels[i], width - TickLength - LabelGap, positions[i], 1, 0.5);
                    }
                    Width = width;
                    Height = double.NaN;
                }
            }
            geometry.Freeze();
            _ticksPath.Data = geometry;
        }

        /// <summary>Adds the labels and measures them; gives the largest width and height among them.</summary>
        private Size AddLabels(List<UIElement> labels)
        {
            Size size = new Size();
            foreach (UIElement label in labels)
            {
                if (label == null)
                {
                    continue;
                }
                Children.Add(label);
                label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                size.Width = Math.Max(size.Width, label.DesiredSize.Width);
                size.Height = Math.Max(size.Height, label.DesiredSize.Height);
            }
            return size;
        }

        /// <summary>Puts the label's point (alignX, alignY), as fractions of its size, at (x, y).</summary>
        private static void Place(UIElement label, double x, double y, double alignX, double alignY)
        {
            if (label != null)
            {
                SetLeft(label, x - alignX * label.DesiredSize.Width);
                SetTop(label, y - alignY * label.DesiredSize.Height);
            }
        }

        private static void AddLine(StreamGeometryContext context, Point start, Point end)
        {
            context.BeginFigure(start, false, false);
            context.LineTo(end, true, false);
        }
    }
}
