/*
 * A roster entry that names one parameter ID and one meter, stored as ParamID and MeterID
 * attributes alongside the base entry's data. Deserialize parses each attribute on its own. If an
 * attribute is missing or cannot be parsed, the error is swallowed and that property keeps its
 * earlier value; MeterID starts as INVALID_METER_ID.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule.RosterEntries
{
    #region RosterEntryParam Class
    public class RosterEntryParam : RosterEntryBase
    {
        private const string RosterEntryParamIDAttributeName = "ParamID";
        private const string RosterEntryMeterIDAttributeName = "MeterID";

        public const string IDName = "Param";
        public int MeterID { get; set; }
        public Enumerations.ParameterIDs ParamID { get; set; }

        #region Class Constructor
        public RosterEntryParam()
        {
            MeterID = QBaseModule.INVALID_METER_ID;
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
            base.Deserialize(nav);

            string sParamID = nav.GetAttribute(RosterEntryParamIDAttributeName, nsURL);
            // Enum.Parse accepts a member name or a numeric string. An empty or unknown value
            // throws, and the throw is caught here, so ParamID stays unchanged.
            try { ParamID = (Enumerations.ParameterIDs)Enum.Parse(typeof(Enumerations.ParameterIDs), sParamID); }
            catch { }

            string sMeterID = nav.GetAttribute(RosterEntryMeterIDAttributeName, nsURL);
            // A non-numeric or empty MeterID attribute leaves MeterID at its earlier value, so a
            // fresh entry keeps INVALID_METER_ID.
            try { MeterID = int.Parse(sMeterID); }
            catch { }
        }
        public override void SerializeChild(XmlWriter writer)
        {
            // The enum is written by name, which Deserialize's Enum.Parse reads back; MeterID is
            // written as a plain integer.
            writer.WriteAttributeString(RosterEntryParamIDAttributeName, ParamID.ToString());
            writer.WriteAttributeString(RosterEntryMeterIDAttributeName, MeterID.ToString());
        }
        #endregion

        #region Overrides
        public override string ToString()
        {
            return string.Format("Param ({0}): M:{1}, {2}", PrettyName, MeterID, ParamID.ToString());
        }
        #endregion
    }
    #endregion
}
