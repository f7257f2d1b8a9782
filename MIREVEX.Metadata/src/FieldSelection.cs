using MIREVEX.CommonClasses;
using MIREVEX.Controls;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;


namespace MIREVEX.Metadata
{
    /// <summary>
    /// Describes a field we might be interested in displaying.
    /// </summary>
    public class FieldSelection
    {
        public int MeterID = QBaseModule.INVALID_METER_ID;
        public FilterIDs FilterID = QBaseModule.INVALID_FILTER_ID;
        public string FieldName = string.Empty;
        public string PrettyName = string.Empty;
        public bool IsSession = false;

        /// <summary>
        /// Compares the supplied data with this entry and returns true if they are in agreement.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <param name="meterID"></param>
        /// <param name="filterID"></param>
        /// <param name="isSession"></param>
        /// <returns></returns>
        public bool Matches(string fieldName, int meterID, FilterIDs filterID, bool isSession)
        {
            return (string.Compare(this.FieldName, fieldName, true) == 0) && (this.MeterID == meterID) && (this.FilterID == filterID) && (this.IsSession == isSession);
        }

        /// <summary>
        /// The full name of this item is the pretty name, appended with meter and filter information (if this is a measurement).
        /// </summary>
        public string FullName
        {
            get
            {
                string fullName = PrettyName;

                // measurements have meter and filter, show what I know about them
                if (this.MeterID != QBaseModule.INVALID_METER_ID)
                {
                    // keep this on one line!,
                    fullName = string.Format("{0}-{1}", PrettyName, this.MeterID + 1);
                }

                if (this.FilterID != FilterIDs.NotSpecified && this.FilterID != FilterIDs.OFF)
                {
                    fullName += " " + FilterID;
                }

                return fullName;
            }
        }
    }
}
