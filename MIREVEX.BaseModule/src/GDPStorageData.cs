using MIREVEX.BaseDAL.Enumerations;
using System;
using MIREVEX.BaseDAL.DataCombiners;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// This class contains the data objects used in the generic data
    /// panel of the RtViewer.
    /// </summary>
    public class GDPStorageData : CheckedPanelEntry, IComparable<GDPStorageData>
    {
        /// <summary>
        /// Indication of whether this object stores measurement or
        /// parameter data.
        /// </summary>
        public bool IsMeasurement { get; set; }

        /// <summary>
        /// Identifier for this measurement value, used regardless
        /// of whether it is a measurement or a parameter value
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Meter for which this value applies
        /// </summary>
        public int Meter { get; set; }

        /// <summary>
        /// Pretty name of the meter for this value.  If the value
        /// is for a device or something not associated with a
        /// specific meter, this value is set to an empty string.
        /// </summary>
        public String MeterName { get; set; }

        /// <summary>
        /// Filter identifier for this value
        /// </summary>
        public FilterIDs Filter { get; set; }

        /// <summary>
        /// Pretty name of the filter for this value
        /// </summary>
        public String FilterName { get; set; }

        /// <summary>
        /// The value as retrieved from the data source, not
        /// a user readable version of the data.  e.g., the
        /// value might be a bitmask
        /// </summary>
        public object RawValue { get; set; }

        /// <summary>
        /// A user readable version of the measurement value to
        /// be displayed in the value column of the table (surprise, surprise).
        /// </summary>
        public String DisplayedValue { get; set; }

        /// <summary>
        /// A field used to store a display order for elements that are not 
        /// in the default order (ie those elements not read in from the
        /// configuration file).
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Default constructor for ths object.
        /// Sets default values for the DisplayOrder and IsValid variables since
        /// if we are creating one of the default objects, we already know that 
        /// we have valid display orders and that the object is valid.
        /// </summary>
        public GDPStorageData() 
        { 
            DisplayOrder = -1;
            IsValid = true;
        }

        /// <summary>
        /// This method creates a unique string that can identify a particular
        /// panel item.  The keys have to be unique since the GDP items are
        /// stored in a hash table.
        /// </summary>
        /// <returns>a unique key based on all of the key components of an item</returns>
        public string GetKeyName()
        {
            return string.Format(
                "{0}:{1}:{2}:{3}", 
                IsMeasurement ? "M" : "P",
                 Meter != QBaseModule.INVALID_METER_ID ? Meter.ToString() : string.Empty,
                Filter, 
                IsMeasurement ? ((MeasurementIDs)ID).ToString() : ((ParameterIDs)ID).ToString());
        }

        /// <summary>
        /// Method that is implemented to support the IComparable interface.
        /// </summary>
        /// <param name="other">Item to compare against</param>
        /// <returns>
        /// Returns:    -1 if this item should be sorted earlier than the 
        ///             other item
        ///             0 if the items have no relative order between them
        ///             1 if the other item should be sorted earlier than
        ///             this item.
        /// </returns>
        public int CompareTo(GDPStorageData other) 
        {
            int result = DisplayOrder - other.DisplayOrder;

            if (result > 0) 
            {
                return 1;
            }
            else if (result < 0) 
            {
                return -1;
            }

            return 0;
        }
    }
}
