/*
 * Holds seven string values for a stay-time calculation, all set by the caller, and writes them as
 * XML attributes. ExtractAsXML emits attributes only, with no start or end element of its own. The
 * caller must therefore have opened an element on the writer beforehand and must close it
 * afterwards.
 */
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses;

namespace MIREVEX.ReportDefinition
{
    /// <summary>
    /// Adds the stay-time inputs to the base calculator section and replaces its XML output with
    /// these seven attributes.
    /// </summary>
    public class StayTimePanelReportSection : CalculatorDataPanelReportSection
    {
        #region XML hardcoding

        const string STP_IDAttributeName = "ID";
        const string STP_NameAttributeName = "Name";
        const string STP_MeterAttributeName = "Meter";
        const string STP_CalculationAttributeName = "Calculation";
        const string STP_ClothingAttributeName = "Clothing";
        const string STP_ConditionAttributeName = "Condition";
        const string STP_UnitsAttributeName = "Units";
        #endregion

        /// <summary>
        /// These values are emitted exactly as stored, with no conversion or formatting.
        /// </summary>
        public string ID { get; set; }
        public string Name { get; set; }
        public string Meter { get; set; }
        public string Calculation { get; set; }
        public string Clothing { get; set; }
        public string Condition { get; set; }
        public string Units { get; set; }


        /// <summary>
        /// Initializes a new instance of the StayTimePanelReportSection class.
        /// </summary>
        /// <remarks>none</remarks>
        public StayTimePanelReportSection()
        {

        }


        /// <summary>
        /// Extracts the data from the device object and writes it as XML to the XmlWriter.
        /// </summary>
        /// <param name="writer">XmlWriter in which data will be written</param>
        /// <remarks>none</remarks>
        public override void ExtractAsXML(XmlWriter writer)
        {
            // Attributes are written in this fixed order. An XmlWriter only accepts them while a
            // start element is still open.
            writer.WriteAttributeString(STP_IDAttributeName, ID);
            writer.WriteAttributeString(STP_NameAttributeName, Name);
            writer.WriteAttributeString(STP_MeterAttributeName, Meter);
            writer.WriteAttributeString(STP_CalculationAttributeName, Calculation);
            writer.WriteAttributeString(STP_ClothingAttributeName, Clothing);
            writer.WriteAttributeString(STP_ConditionAttributeName, Condition);
            writer.WriteAttributeString(STP_UnitsAttributeName, Units);
        }

    }

}
