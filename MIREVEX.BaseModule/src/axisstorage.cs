/*
 * Bundles a chart vertical axis with its title control, a reference count starting at zero, and
 * the minimum and maximum values tracked for that axis.
 */
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay;

namespace MIREVEX.BaseModule
{

    public class AxisStorage
    {
        public string Title;
        public VerticalAxis Axis;
        public VerticalAxisTitle AxisTitle;
        public int ReferenceCount;
        /// <summary>
        /// These start inverted, so any real value is smaller than MinValue and larger than
        /// MaxValue on the first comparison.
        /// </summary>
        public double MaxValue = double.MinValue;
        public double MinValue = double.MaxValue;

        public AxisStorage(string title, VerticalAxis axis, VerticalAxisTitle axisTitle)
        {
            Title = title;
            Axis = axis;
            AxisTitle = axisTitle;
            ReferenceCount = 0;
        }
    }
}
