/*
 * Reads and writes one roster measurement entry (measurement, meter and filter) as three XML
 * attributes beside what the base class handles. The constructor sets the meter and filter to the
 * module's invalid IDs, so a missing attribute leaves them there.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule.RosterEntries
{
    #region RosterEntryMeas Class
    // Measurement entry in a roster: a measured value of one meter and filter
    public class RosterEntryMeas : RosterEntryBase
    {
        /// <summary>
        /// These three attribute names are shared by Deserialize and SerializeChild, so written
        /// entries read back into the same properties.
        /// </summary>
        private const string RosterEntryMeasIDAttributeName = "MeasID";
        private const string RosterEntryMeterIDAttributeName = "MeterID";
        private const string RosterEntryFilterIDAttributeName = "FilterID";

        public const string IDName = "Meas";
        public MeasurementIDs MeasID { get; set; }
        public int MeterID { get; set; }
        public FilterIDs FilterID { get; set; }

        #region Class Constructor
        public RosterEntryMeas()
        {
            // MeasID gets no default here and stays at its enum's zero value until Deserialize
            // sets it.
            MeterID = QBaseModule.INVALID_METER_ID;
            FilterID = QBaseModule.INVALID_FILTER_ID;
        }
        #endregion

        #region Class Properties
        public override string ClassIDName
        {
            get { return IDName; }
        }
        #endregion

        #region Public Functions
        public override void Deserialize(XPathNavigator nav)
        {
            // The base part is read first; its nsURL is the namespace all three attributes below
            // are looked up in.
            base.Deserialize(nav);

            // GetAttribute returns an empty string for a missing attribute, which Enum.Parse
            // rejects. The empty catch then keeps the current value. Enum.Parse also takes a
            // number, so "3" sets MeasID to 3 even when no name has that value.
            string sMeasID = nav.GetAttribute(RosterEntryMeasIDAttributeName, nsURL);
            try { MeasID = (MeasurementIDs)Enum.Parse(typeof(MeasurementIDs), sMeasID); }
            catch { }

            string sMeterID = nav.GetAttribute(RosterEntryMeterIDAttributeName, nsURL);
            // A missing or non-numeric MeterID keeps the INVALID_METER_ID set by the constructor.
            try { MeterID = int.Parse(sMeterID); }
            catch { }

            string sFilterID = nav.GetAttribute(RosterEntryFilterIDAttributeName, nsURL);
            try { FilterID = (FilterIDs)Enum.Parse(typeof(FilterIDs), sFilterID); }
            catch { }
        }
        public override void SerializeChild(XmlWriter writer)
        {
            // Enum values are written by name, which is the form Deserialize's Enum.Parse reads
            // back.
            writer.WriteAttributeString(RosterEntryMeasIDAttributeName, MeasID.ToString());
            writer.WriteAttributeString(RosterEntryMeterIDAttributeName, MeterID.ToString());
            writer.WriteAttributeString(RosterEntryFilterIDAttributeName, FilterID.ToString());
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            // With MeterID 3 and MeasID WBGTIn, the text reads like "Meas (name): WBGTIn, M:3,
            // F:…".
            return string.Format("Meas ({0}): {1}, M:{2}, F:{3}", PrettyName, MeasID.ToString(), MeterID, FilterID.ToString());
        }
        #endregion
    }
    #endregion
}
