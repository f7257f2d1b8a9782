/*
 * Serializes a logged-data table section in three steps: it maps each header and row print state
 * to a style, has the Data matrix build the table at TablePath, then writes one Item element that
 * names that table. Template parsing fills SelectedMeasurements with the measurement, meter,
 * filter and units of every allelin:Element whose Family matches this section's. When the instance
 * is a CalculatorDataPanelReportSection, that type's own ExtractAsXML hook runs while the Item
 * element is still open, which is how WhatIfPanelReportSection adds its second table.
 * RepeatingTableHeaders returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Data.Common;
using System.Windows;
using System.Windows.Documents;
using System.Xml.XPath;
using System.Xml.Xsl;
using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;
using System.Resources;


namespace MIREVEX.ReportDefinition
{
    public class LoggedDataTablePanelReportSection : BaseReportSection
    {
        protected const string LDP_ItemElementName = "Item";
        protected const string LDP_TitleAttributeName = "Title";
        protected const string LDP_DisplayAttributeName = "Display";
        protected const string LDP_TableAttributeName = "Table";

        /// <summary>
        /// Must be set before ExtractAsXML, which always calls it.
        /// </summary>
        public CommonClasses.DynamicListView.DataMatrix Data { get; set; }

        public String Title { get; set; }
        public String TablePath { get; set; }

        public override bool RepeatingTableHeaders
        {
            get { return true; }
        }

        public class ReportEntry
        {
            public BaseDAL.Enumerations.MeasurementIDs ID { get; set; }
            public String Name { get; set; }
            public int Meter { get; set; }
            public BaseDAL.Enumerations.FilterIDs Filter { get; set; }
            public String Units { get; set; }
        }

        /// <summary>
        /// Rebuilt by every template parse; ExtractAsXML does not read it.
        /// </summary>
        public List<ReportEntry> SelectedMeasurements = new List<ReportEntry>();

        public void AddRecord(BaseDAL.Enumerations.MeasurementIDs id, String name, int meter, BaseDAL.Enumerations.FilterIDs filter, String units)
        {
            ReportEntry parameters = new ReportEntry { ID = id, Name = name, Meter = meter, Filter = filter, Units = units };
            SelectedMeasurements.Add(parameters);
        }
 
        public override void ExtractAsXML(XmlWriter writer)
        {
            // Each PrintState key is added once, since Add throws on a repeated key.
            Dictionary<PrintState, PrintStateStyle> printStateStyleMap = new Dictionary<PrintState, PrintStateStyle>();

            string TableRowHeaderStyle = "{StaticResource TableRowHeaderStyle}";
            string TableRowHeader2Style = "{StaticResource TableRowHeader2Style}";
            string TableRowHeaderRotatedStyle = "{StaticResource TableRowHeaderRotatedStyle}";
            string CellBlueStyle = "{StaticResource CellBlueStyle}";
            string ParagraphDateChangeMarkerStyle = "{StaticResource ParagraphDateChangeMarkerStyle}";

            // Only for this one style name are five keys made family-specific: with Family F, the
            // header key becomes {StaticResource TableRowHeaderFStyle}; otherwise the generic keys
            // stand.
            if (StyleResourceName == "Quest")
            {
                TableRowHeaderStyle = String.Format("{0}{1}{2}", "{StaticResource TableRowHeader", Family, "Style}");
                TableRowHeader2Style = String.Format("{0}{1}{2}", "{StaticResource TableRowHeader2", Family, "Style}");
                TableRowHeaderRotatedStyle = String.Format("{0}{1}{2}", "{StaticResource TableRowHeaderRotated", Family, "Style}");
                CellBlueStyle = String.Format("{0}{1}{2}", "{StaticResource Cell", Family, "Style}");
                ParagraphDateChangeMarkerStyle = String.Format("{0}{1}{2}", "{StaticResource ParagraphDateChangeMarker", Family, "Style}");
            }

            // Each entry gives a style key plus two further arguments; left and right columns pass
            // 2 and an alignment, while the numbered headers and rows leave both empty.
            printStateStyleMap.Add(PrintState.headerLeftStyle, new PrintStateStyle(TableRowHeaderStyle, "2", "Left"));
            printStateStyleMap.Add(PrintState.headerRotatedStyle, new PrintStateStyle(TableRowHeaderRotatedStyle, "2", ""));
            printStateStyleMap.Add(PrintState.headerRightStyle, new PrintStateStyle(TableRowHeader2Style, "2", "Right"));
            printStateStyleMap.Add(PrintState.header1Style, new PrintStateStyle("{StaticResource MOHeader1Style}", "", ""));
            printStateStyleMap.Add(PrintState.header2Style, new PrintStateStyle("{StaticResource MOHeader2Style}", "", ""));
            printStateStyleMap.Add(PrintState.header3Style, new PrintStateStyle("{StaticResource MOHeader3Style}", "", ""));

            // Even rows always use the white cell style; only headers, odd rows and the date
            // marker take the keys chosen above.
            printStateStyleMap.Add(PrintState.evenRowLeftStyle, new PrintStateStyle("{StaticResource CellWhiteStyle}", "2", "Left"));
            printStateStyleMap.Add(PrintState.evenRowRightStyle, new PrintStateStyle("{StaticResource CellWhiteStyle}", "2", "Right"));
            printStateStyleMap.Add(PrintState.evenRow1Style, new PrintStateStyle("{StaticResource CellWhiteStyle}", "", ""));
            printStateStyleMap.Add(PrintState.evenRow2Style, new PrintStateStyle("{StaticResource CellWhiteStyle}", "", ""));
            printStateStyleMap.Add(PrintState.evenRow3Style, new PrintStateStyle("{StaticResource CellWhiteStyle}", "", ""));

            printStateStyleMap.Add(PrintState.oddRowLeftStyle, new PrintStateStyle(CellBlueStyle, "2", "Left"));
            printStateStyleMap.Add(PrintState.oddRowRightStyle, new PrintStateStyle(CellBlueStyle, "2", "Right"));
            printStateStyleMap.Add(PrintState.oddRow1Style, new PrintStateStyle(CellBlueStyle, "", ""));
            printStateStyleMap.Add(PrintState.oddRow2Style, new PrintStateStyle(CellBlueStyle, "", ""));
            printStateStyleMap.Add(PrintState.oddRow3Style, new PrintStateStyle(CellBlueStyle, "", ""));

            printStateStyleMap.Add(PrintState.dateChangeMarkerStyle, new PrintStateStyle(ParagraphDateChangeMarkerStyle, "2", "Left"));

            // The table is built before any XML is written for this section; the last argument is
            // true only when Name contains one of the four phrases, compared case-sensitively, so
            // Name must not be null.
            Data.CreateFlowDocumentTable(printStateStyleMap, TablePath, (Name.Contains("Logged Data") || Name.Contains("Stay Time Data") || Name.Contains("Thermal Comfort Data") || Name.Contains("What If")) ? true : false);

            // These attributes must come before the hook below, which may add more attributes to
            // this same open element.
            writer.WriteStartElement(LDP_ItemElementName);
            writer.WriteAttributeString(LDP_TitleAttributeName, Title);
            writer.WriteAttributeString(LDP_DisplayAttributeName, Display);
            writer.WriteAttributeString(LDP_TableAttributeName, TablePath);
            // CalculatorDataPanelReportSection declares its own virtual ExtractAsXML instead of
            // overriding this one, so the cast selects that method, which is empty there and
            // overridden by WhatIfPanelReportSection.
            if (this is CalculatorDataPanelReportSection)
            {
                ((CalculatorDataPanelReportSection)this).ExtractAsXML(writer);
            }
            
            writer.WriteEndElement();
        }

        public override void ParseTemplateSectionElements(XmlElement node,
                                                          XmlNamespaceManager nsMgr,
                                                          String deviceModelType,
                                                          bool bFromTemplate)
        {
            // Cleared before the null check, so a null node leaves the list empty.
            SelectedMeasurements.Clear();

            // Validate for valid data before proceeding
            if (node == null)
            {
                return;
            }

            // Family is spliced into the XPath literal, so only elements with exactly that Family
            // are read.
            XmlNodeList nodeList = node.SelectNodes("allelin:Element[@Family='" + Family + "']", nsMgr);

            foreach (XmlElement element in nodeList)
            {
                BaseDAL.Enumerations.MeasurementIDs id = LoadAttribute<BaseDAL.Enumerations.MeasurementIDs>(element, "ID", BaseDAL.Enumerations.MeasurementIDs.NotApplicable);
                String name = LoadAttribute<String>(element, "Name", String.Empty);
                int meter = LoadAttribute<int>(element, "Meter", -1);
                BaseDAL.Enumerations.FilterIDs filter = LoadAttribute<BaseDAL.Enumerations.FilterIDs>(element, "Filter", BaseDAL.Enumerations.FilterIDs.ILLUM_A);
                String units = LoadAttribute<String>(element, "Units", String.Empty);

                // The meter is zero-based in the template and one-based in the name: name X with
                // Meter 0 becomes X-1, and without a Meter it stays X with meter -1.
                AddRecord(id, meter == -1 ? name : name + "-" + (meter + 1).ToString(), meter, filter, units);
            }
       }
    }
 }
