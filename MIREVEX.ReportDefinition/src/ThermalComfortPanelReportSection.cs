/*
 * Holds seven string values for a thermal comfort calculation, all set by the caller, and writes
 * them as XML attributes. ExtractAsXML writes no element of its own, so the caller must open an
 * element on the writer before calling it and close that element afterwards.
 */
using System.Linq;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using System.Xml;

namespace MIREVEX.ReportDefinition
{
    /// <summary>
    /// Adds the thermal comfort inputs to the base calculator section and replaces its XML output
    /// with these seven attributes.
    /// </summary>
    public class ThermalComfortPanelReportSection : CalculatorDataPanelReportSection
    {
        #region XML hardcoding
        const string TCP_MeterAttributeName = "Meter";
        const string TCP_ClothingAttributeName = "Clothing";
        const string TCP_MetabolicRateAttributeName = "MetabolicRate";
        const string TCP_ExternalWorkAttributeName = "ExternalWork";
        const string TCP_DryBulbAttributeName = "DryBulb";
        const string TCP_RHAttributeName = "RH";
        const string TCP_AirFlowAttributeName = "AirFlow";
        #endregion

        /// <summary>
        /// Values are stored as strings and written exactly as given, so any units or number
        /// formatting must be applied before they are set.
        /// </summary>
        public string Meter { get; set; }
        public string Clothing { get; set; }
        public string MetabolicRate { get; set; }
        public string ExternalWork { get; set; }
        public string DryBulb { get; set; }
        public string RH { get; set; }
        public string AirFlow { get; set; }

        /// <summary>
        /// Initializes a new instance of the ThermalComfortPanelReportSection class.
        /// </summary>
        /// <remarks>none</remarks>
        public ThermalComfortPanelReportSection()
        {

        }

        /// <summary>
        /// Extracts the data from the device object and writes it as XML to the XmlWriter.
        /// </summary>
        /// <param name="writer">XmlWriter in which data will be written</param>
        /// <remarks>none</remarks>
        public override void ExtractAsXML(System.Xml.XmlWriter writer)
        {
            // An XmlWriter accepts attributes only while a start element is open, so this must run
            // before the caller writes any content or closes the element.
            writer.WriteAttributeString(TCP_MeterAttributeName, Meter);
            writer.WriteAttributeString(TCP_ClothingAttributeName, Clothing);
            writer.WriteAttributeString(TCP_MetabolicRateAttributeName, MetabolicRate);
            writer.WriteAttributeString(TCP_ExternalWorkAttributeName, ExternalWork);
            writer.WriteAttributeString(TCP_DryBulbAttributeName, DryBulb);
            writer.WriteAttributeString(TCP_RHAttributeName, RH);
            writer.WriteAttributeString(TCP_AirFlowAttributeName, AirFlow);
        }
    }
}
