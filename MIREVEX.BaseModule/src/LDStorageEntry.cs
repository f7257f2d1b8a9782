using System.Windows.Media;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.Localizer;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Class for holding information titrated during sorting.
    /// </summary>
    public class LDStorageEntry : CheckedPanelEntry, System.IComparable<LDStorageEntry>
    {
        /// <summary>
        /// The log data ID.
        /// </summary>
        public int LogMeasID { get; set; }
        /// <summary>
        /// The measurement ID.
        /// </summary>
        public MeasurementIDs MeasID { get; set; }
        /// <summary>
        /// The meter ID.
        /// </summary>
        public int Meter { get; set; }
        /// <summary>
        /// The filter ID.
        /// </summary>
        public FilterIDs Filter { get; set; }
        /// <summary>
        /// The meter name.
        /// </summary>
        public string MeterName { get; set; }
        /// <summary>
        /// The filter name.
        /// </summary>
        public string FilterName { get; set; }
        /// <summary>
        /// The units of data.
        /// </summary>
        public string Units { get; set; }

        /// <summary>
        /// Contains all of the settings for the accompanying axis.
        /// </summary>
        public AxisPropertyStorage AxisStorage = new AxisPropertyStorage(null);

        /// <summary>
        /// The axis that corresponds to this entity.
        /// </summary>
        public VerticalAxis Axis { get; set; }

        /// <summary>
        /// The title of the corresponding axis.
        /// </summary>
        public VerticalAxisTitle AxisTitle { get; set; }

        /// <summary>
        /// The line color of the axis.
        /// </summary>
        public Color LineColor { get; set; }

        /// <summary>
        /// The line thickness.
        /// </summary>
        public double LineThickness { get; set; }

        /// <summary>
        /// The display order.
        /// </summary>
        public int DisplayOrder { get; set; }
        /// <summary>
        /// The maximum value.
        /// </summary>
        public double MaxValue = double.MinValue;
        /// <summary>
        /// The minimum value.
        /// </summary>
        public double MinValue = double.MaxValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="LDStorageEntry"/> class.
        /// </summary>
        /// <param name="meterID">The meter ID.</param>
        /// <param name="meterName">The meter name.</param>
        /// <param name="filterID">The filter ID.</param>
        /// <param name="filterName">The filter name.</param>
        public LDStorageEntry(int meterID, string meterName, FilterIDs filterID, string filterName)
        {
            this.Meter = meterID;
            this.MeterName = meterName;
            this.Filter = filterID;
            this.FilterName = filterName;
            string meterLevelName = string.Empty;
            string filterLevelName = GenerateForcedSortingCategoryName((int)filterID, filterName);
            if(this.Meter == QBaseModule.INVALID_METER_ID && string.IsNullOrEmpty(meterName))
            {
				meterLevelName = MIREVEXLocalizer.TranslateString("System");
            }
            else
            {
				meterLevelName         = MIREVEXLocalizer.TranslateString("Meter") + " " + this.MeterName;
            }
            this.CategoryLevels    = new string[] { meterLevelName, filterLevelName};
            this.LineColor         = ALLELINColors.Empty;
            this.LineThickness     = 2.0;
        }

        /// <summary>
        /// Gets the name of the key under which this entry is filed.
        /// </summary>
        /// <returns></returns>
        public string GetKeyName()
        {
            return string.Format("{0}:{1}:{2}",
                this.Meter != QBaseModule.INVALID_METER_ID ? this.Meter.ToString() : string.Empty,
                (int)this.Filter > 1 ? ((int)this.Filter).ToString() : string.Empty,
                this.MeasID.ToString());
        }
        /// <summary>
        /// Implements IComparable over the <see cref="LDStorageEntry.DisplayOrder"/> property.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public int CompareTo(LDStorageEntry other)
        {
            var diff = DisplayOrder - other.DisplayOrder;
            if(diff > 0) return 1;
            if(diff < 0) return -1;
            return 0;
        }
    }
}
