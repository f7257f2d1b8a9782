// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): the axes MIREVEX's charts use.
// HorizontalAxis and VerticalAxis show numbers, with ticks at round numbers unless a TicksProvider is given.
// HorizontalDateTimeAxis shows times at round times, and with a MajorLabelProvider a second row that marks where
// the next larger unit changes; by default a viewport coordinate counts as DateTime ticks, and callers with another
// scale set ConvertFromDouble and ConvertToDouble.
using System;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class HorizontalAxis : AxisBase<double>
    {
        public HorizontalAxis()
            : base(AxisPlacement.Bottom, x => x, x => x, new NumericTicksProvider(), new NumericLabelProvider())
        {
        }
    }

    public class VerticalAxis : AxisBase<double>
    {
        public VerticalAxis()
            : base(AxisPlacement.Left, y => y, y => y, new NumericTicksProvider(), new NumericLabelProvider())
        {
        }
    }

    public class HorizontalDateTimeAxis : AxisBase<DateTime>
    {
        private MajorDateTimeLabelProvider _majorLabelProvider;

        public HorizontalDateTimeAxis()
            : base(AxisPlacement.Bottom, ToDateTime, time => time.Ticks, new DateTimeTicksProvider(), new DateTimeLabelProvider())
        {
        }

        /// <summary>Labels the second row; null shows none.</summary>
        public MajorDateTimeLabelProvider MajorLabelProvider
        {
            get { return _majorLabelProvider; }
            set
            {
                _majorLabelProvider = value;
                Update();
            }
        }

        /// <summary>A label at the first tick and at each tick where the next larger unit than the ticks' changes.</summary>
        internal override UIElement[] CreateMajorLabels(DateTime[] ticks)
        {
            if (_majorLabelProvider == null)
            {
                return null;
            }
            DifferenceIn diff = DateTimeLabelProvider.GetDifference(ticks);
            DifferenceIn larger = diff == DifferenceIn.Year ? diff : diff + 1;
            UIElement[] labels = new UIElement[ticks.Length];
            for (int i = 0; i < ticks.Length; i++)
            {
                if (i == 0 || DateTimeLabelProvider.Truncate(ticks[i], larger) != DateTimeLabelProvider.Truncate(ticks[i - 1], larger))
                {
                    labels[i] = _majorLabelProvider.CreateLabel(ticks, i);
                }
            }
            return labels;
        }

        private static DateTime ToDateTime(double value)
        {
            if (double.IsNaN(value) || value <= 0)
            {
                return DateTime.MinValue;
            }
            return value >= DateTime.MaxValue.Ticks ? DateTime.MaxValue : new DateTime((long)value);
        }
    }
}
