/*
 * Holds one named value tied to a meter and a filter, and formats it as a label such as
 * "name-meter filter: value units". FullName builds the label prefix through MakeFullName,
 * DisplayValue appends units unless they only name the kind of value, and ToString joins the two.
 * The copy constructor copies each field; RawValue is an object reference, so both entries then
 * refer to the same value object.
 */
using System;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule.RosterEntries
{
    public class RosterEntryStorage
    {
        public string Name = string.Empty;
        public string PrettyName = string.Empty;
        /// <summary>
        /// Meter and filter start at the invalid sentinels, so MakeFullName leaves out the meter
        /// part until a real meter is set.
        /// </summary>
        public int MeterID = QBaseModule.INVALID_METER_ID;
        public FilterIDs FilterID = QBaseModule.INVALID_FILTER_ID;
        public object RawValue = null;
        public string Units = string.Empty;

        public RosterEntryStorage()
        {
        }

        public RosterEntryStorage(RosterEntryStorage copyFrom)
        {
            // A null source leaves every default in place instead of throwing.
            if (copyFrom != null)
            {
                Name = copyFrom.Name;
                PrettyName = copyFrom.PrettyName;
                MeterID = copyFrom.MeterID;
                FilterID = copyFrom.FilterID;
                RawValue = copyFrom.RawValue;
                Units = copyFrom.Units;
            }
        }

        public string FullName
        {
            get
            {
                return MakeFullName(PrettyName, MeterID, FilterID);
            }
        }
        public string DisplayValue
        {
            get
            {
                // Units of ID, RGB, name or bool describe what the value is rather than measure
                // it, so only the raw value is shown. For example, RawValue 5 with Units "V" gives
                // "5 V", but with Units "ID" it gives just "5".
                if ((!string.IsNullOrEmpty(Units)) && (Units != "ID") && (Units != "RGB") && (Units != "name") && (Units != "bool"))
                {
                    return string.Format("{0} {1}", RawValue, Units);
                }
                else
                {
                    return Convert.ToString(RawValue);
                }
            }
            set
            {
            }
        }

        public static string MakeFullName(string name, int meterID, FilterIDs filterID)
        {
            string nm = name;
            if (meterID != QBaseModule.INVALID_METER_ID)
            {
                // Meter IDs are zero-based in storage but shown one-based: name "Temp" with meter
                // 0 becomes "Temp-1".
                nm = string.Format("{0}-{1}", name, meterID + 1);
            }
            switch (filterID)
            {
                // NotSpecified and OFF add nothing; any other filter appends a space and its enum
                // name.
                case FilterIDs.NotSpecified:
                case FilterIDs.OFF:
                    break;
                default:
                    nm += " " + filterID.ToString();
                    break;

            }
            return nm;
        }

        public override string ToString()
        {
            return FullName + ": " + DisplayValue;
        }
    }
}
