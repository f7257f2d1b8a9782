/*
 * Extends the chart section with a list of measurement entries read from the template. Parsing
 * first takes the chart title and image settings from the base class, then rebuilds Storage from
 * the allelin:Element children whose Family attribute equals this section's Family. ExtractAsXML
 * is inherited unchanged, so these entries are not written to the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web.UI.DataVisualization.Charting;
using System.Web.UI;
using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;

namespace MIREVEX.ReportDefinition
{
    public class LoggedDataChartPanelReportSection : ChartPanelReportSection
    {
        /// <summary>
        /// AddRecord fills neither LogValues nor FilterName.
        /// </summary>
        public class ReportEntry
        {
            public BaseDAL.Enumerations.MeasurementIDs ID { get; set; }
            public String Name { get; set; }
            public int Meter { get; set; }
            public String MeterName { get; set; }
            public BaseDAL.Enumerations.FilterIDs Filter { get; set; }
            public object FilterName { get; set; }

            public List<LogValue> LogValues;

            public String Units;
        }


        public List<ReportEntry> Storage = new List<ReportEntry>();

        public void AddRecord(BaseDAL.Enumerations.MeasurementIDs id, String name, int meter, String meterName, BaseDAL.Enumerations.FilterIDs filter, String units)
        {
            ReportEntry parameters = new ReportEntry { ID = id, Name = name, 
                                                        Meter = meter, MeterName = meterName,
                                                        Filter = filter, Units = units };
            Storage.Add(parameters);
        }
        public override void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, String deviceModelType, bool bFromTemplate)
        {
            // Runs before the null check, so the title and image settings are set even when the
            // node is null.
            base.ParseTemplateSectionElements(node, nsMgr, deviceModelType, bFromTemplate);

            // Validate for valid data before proceeding
            if (node == null)
            {
                return;
            }

            // Clearing before reading means that parsing the same node twice does not duplicate
            // entries.
            Storage.Clear();
            // Family is spliced into the XPath string literal, so a value containing a single
            // quote makes the query invalid, and a null Family matches only Family=''.
            XmlNodeList nodeList = node.SelectNodes("allelin:Element[@Family='" + Family + "']", nsMgr);

            foreach (XmlElement element in nodeList)
            {
                BaseDAL.Enumerations.MeasurementIDs id = LoadAttribute<BaseDAL.Enumerations.MeasurementIDs>(element, "ID", BaseDAL.Enumerations.MeasurementIDs.NotApplicable);

                String name = LoadAttribute<String>(element, "Name", String.Empty);
                int meter = LoadAttribute<int>(element, "Meter", -1);
                BaseDAL.Enumerations.FilterIDs filter = LoadAttribute<BaseDAL.Enumerations.FilterIDs>(element, "Filter", BaseDAL.Enumerations.FilterIDs.ILLUM_A);
                // A missing Meter attribute gives -1, shown as --; meters are stored zero-based
                // and shown one-based, so Meter 0 is shown as 1.
                String meterName = (meter != -1) ? (meter + 1).ToString() : "--";
                String units = LoadAttribute<String>(element, "Units", String.Empty);

                String title = Localizer.MIREVEXLocalizer.TranslateString(Display);
                String imgPath = ALLELINReport_Const.ChartImageName;
                int imgHeight = ALLELINReport_Const.ChartImageHeight;  imgHeight.ToString();
                int imgWidth = ALLELINReport_Const.ChartImageWidth;  imgWidth.ToString();
                // The suffix keeps per-meter entries apart: name X with meter 1 is stored as X-2.
                AddRecord(id, meter == -1 ? name : name + "-" + (meter + 1).ToString(), meter, meterName, filter, units);
               }
        }
    }
}
