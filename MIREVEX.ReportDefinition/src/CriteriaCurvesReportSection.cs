/*
 * Serializes a criteria-curve section as one element that wraps up to three child sections: the
 * curves chart, then the values table, then the limits chart. Template parsing reads only the
 * measurement ID, curve name and tangency flag from the first allelin:Element, and the other text
 * attributes written on output are not assigned by this class. RepeatingTableHeaders returns true,
 * so including this section turns the report's flag on.
 */
using System;
using System.Xml;
using System.Web.UI.DataVisualization.Charting;
using MIREVEX.BaseDAL;

namespace MIREVEX.ReportDefinition
{
    public class CriteriaCurvesReportSection : BaseReportSection
    {
        /// <summary>
        /// On output, the Name attribute carries MeasurementName.
        /// </summary>
        const string CCRS_MeasurementNameAttributeName = "Name";
        const string CCRS_CriterianCurvePanelCurveName = "CurveName";
        const string CCRS_CriterianCurvePanelCriteriaName = "CriteriaName";
        const string CCRS_CriterianCurvePanelCurveTitle = "CurveTitle";
        const string CCRS_CriterianCurvePanelResultDetailText = "ResultDetailText";
        const string CCRS_CriterianCurvePanelUseTangency = "UseTangency";
        const string CCRS_CriterianCurvePanelSelectedCriterion = "SelectedCriterion";
        const string CCRS_CriterianCurvePanelCurvesElementName = "CurvesSection";
        const string CCRS_CriterianCurvePanelValuesElementName = "ValuesSection";
        const string CCRS_CriterianCurvePanelLimitsElementName = "LimitsSection";

        public String MeasurementName { get; set; }

        public String CurveName { get; set; }

        public String CriteriaName { get; set; }

        public String CurveTitle { get; set; }

        public String ResultDetailText { get; set; }

        public String UseTangencyText { get; set; }

        public String SelectedCriterion { get; set; }

        public int MeasurementID;

        public bool UseTangency;

        public ChartPanelReportSection CurvesSection;
        public LoggedDataTablePanelReportSection ValuesSection;
        public ChartPanelReportSection LimitsSection;

        public override bool RepeatingTableHeaders
        {
            get { return true; }
        }

        public override void ExtractAsXML(XmlWriter writer)
        {
            // The same constant serves as both the element name and an attribute name, so the
            // element is written as CurveName with a CurveName attribute.
            writer.WriteStartElement(CCRS_CriterianCurvePanelCurveName);
            writer.WriteAttributeString(CCRS_MeasurementNameAttributeName, MeasurementName);
            writer.WriteAttributeString(CCRS_CriterianCurvePanelCurveName, CurveName);

            writer.WriteAttributeString(CCRS_CriterianCurvePanelCriteriaName, CriteriaName);
            writer.WriteAttributeString(CCRS_CriterianCurvePanelCurveTitle, CurveTitle);
            writer.WriteAttributeString(CCRS_CriterianCurvePanelResultDetailText, ResultDetailText);
            // The text form is written here, not the UseTangency field that template parsing
            // fills.
            writer.WriteAttributeString(CCRS_CriterianCurvePanelUseTangency, UseTangencyText);

            if (CurvesSection != null)
            {
                // Each extraction overwrites the child's Display with a translated label.
                CurvesSection.Display = Localizer.MIREVEXLocalizer.TranslateString("Curves");
                CurvesSection.ExtractAsXML(writer);
            }

            if (ValuesSection != null)
            {
                // Name, Family and style are copied to the values table only when a curves chart
                // exists; they feed its family-specific style keys and its Name-based table flag,
                // so without a chart the values section keeps its own.
                if (CurvesSection != null)
                {
                    ValuesSection.Family = Family;
                    ValuesSection.StyleResourceName = StyleResourceName;
                    ValuesSection.Name = Name;
                    ValuesSection.Display = Localizer.MIREVEXLocalizer.TranslateString("Values");
                }

                ValuesSection.ExtractAsXML(writer);
            }

            if (LimitsSection != null)
            {
                LimitsSection.Display = Localizer.MIREVEXLocalizer.TranslateString("Limits");
                LimitsSection.ExtractAsXML(writer);
            }

            // Closed only after all children have been written, so they are nested inside it.
            writer.WriteEndElement();
        }

        public override void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, String deviceModelType, bool bFromTemplate)
        {
            // Validate for valid data before proceeding
            if (node == null)
            {
                return;
            }

            // Only the first matching element is read; if there is none, LoadAttribute
            // dereferences null and throws.
            XmlElement element = (XmlElement)node.SelectSingleNode("allelin:Element", nsMgr);
            this.MeasurementID = LoadAttribute<int>(element, "ID", 0);
            // Defaults are ID 0, curve name NC and tangency false, and a UseTangency text other
            // than true or false throws.
            this.CurveName = LoadAttribute<String>(element, CCRS_CriterianCurvePanelCurveName, "NC");
            this.UseTangency = LoadAttribute<bool>(element, CCRS_CriterianCurvePanelUseTangency, false);
       }
    }
}
