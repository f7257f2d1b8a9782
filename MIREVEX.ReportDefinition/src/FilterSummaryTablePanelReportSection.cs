using System.Collections.Generic;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses;

namespace MIREVEX.ReportDefinition
{
    /// <summary>
    /// Contains the data that will be present in the summary table at the top of the report.
    /// </summary>
    /// <remarks>none</remarks>
    public class FilterSummaryTablePanelReportSection : BaseReportSection
    {
        #region XML hardcoding
        const string FSP_ItemElementName = "Item";
        const string FSP_IdAttributeName = "ID";
        const string FSP_NameAttributeName = "Name";

        const string FSP_FilterElementName = "Filter";
        const string FSP_FilterIdAttributeName = "ID";
        const string FSP_FilterNameAttributeName = "Name";
        const string FSP_FilterRawAttributeName = "Raw";
        const string FSP_FilterRawTypeAttributeName = "RawType";
        const string FSP_FilterDisplayAttributeName = "Display";

        const string FSP_UnitsAttributeName = "Units";
        #endregion

        /// <summary>
        /// Contains a single row of report information
        /// </summary>
        public class ReportEntry
        {
            /// <summary>
            /// Identification number of the measurement type associated with the report row.
            /// </summary>
            /// <value>none</value>
            /// <returns>none</returns>
            public int ID { get; set; }
            /// <summary>
            /// The name of the measurement type that is being reported (i.e. Leq, LZpk, LAmax)
            /// </summary>
            /// <value>none</value>
            /// <returns>none</returns>
            public string Name { get; set; }
            /// <summary>
            /// The filters (measurements) that have been applied to the measurement type.
            /// </summary>
            public List<Filter> Filters;
            public string Units;
        }

        public List<FilterSummaryTablePanelReportSection.ReportEntry> Storage = new List<ReportEntry>();
        public List<Filter> FilterStore = new List<Filter>();

        public override bool RepeatingTableHeaders
        {
            get { return true; }
        }
        /// <summary>
        /// Adds a new measurement row to the report.
        /// </summary>
        /// <param name="id">The identification number of the measurement row</param>
        /// <param name="name">The name of the row (i.e. Leq, LCpk, LSxS)</param>
        /// <param name="filterList">The filters that will be applied to the row</param>
        public void AddRecord(int id, string name, List<Filter> filterList)
        {
            string units = (id == 1 || id == 2) ? "%" : "dB";
            ReportEntry entry = new ReportEntry
                                               {
                                                   ID = id,
                                                   Name = name,
                                                   Filters = filterList,
                                                   Units = units
                                               };
            Storage.Add(entry);
        }

        /// <summary>
        /// Extracts the measurement information monitored from the Device and writes it as XML to the XmlWriter.
        /// </summary>
        /// <param name="writer">XmlWriter in which data will be written</param>
        /// <remarks>none</remarks>
        public override void ExtractAsXML(XmlWriter writer)
        {
            foreach (ReportEntry entry in Storage)
            {
                writer.WriteStartElement(FSP_ItemElementName);
                writer.WriteAttributeString(FSP_IdAttributeName, entry.ID.ToString());
                writer.WriteAttributeString(FSP_NameAttributeName, entry.Name);
                writer.WriteAttributeString(   FSP_UnitsAttributeName, entry.Units);

                foreach (Filter flt in entry.Filters)
                {
                    writer.WriteStartElement(FSP_FilterElementName);
                    writer.WriteAttributeString(FSP_FilterIdAttributeName, flt.FilterID.ToString());
                    writer.WriteAttributeString(FSP_FilterNameAttributeName, flt.Name);
                    writer.WriteAttributeString(FSP_FilterRawAttributeName, flt.Value.ToString());
                    writer.WriteAttributeString(FSP_FilterRawTypeAttributeName, flt.Value.GetType().FullName);
                    writer.WriteAttributeString(FSP_FilterDisplayAttributeName, flt.Value.ToString()+ " " + entry.Units);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }


        /// <summary>
        /// Initializes a new instance of the FilterSummaryTablePanel class.
        /// </summary>
        /// <remarks>none</remarks>
        public FilterSummaryTablePanelReportSection()
        {
        }

        /// <summary>
        /// Parses the information for the Filter Summary Table from the template file and populates
        /// the internal datastore.
        /// </summary>
        public override void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, string deviceModelType, bool bFromTemplate)
        {
            if (node == null)
                return;

            Storage.Clear();

            var cellElements = node.SelectNodes("allelin:Element", nsMgr);
            foreach (XmlElement childNode in cellElements)
            {
                string name = LoadAttribute(childNode, "Measurement", string.Empty);
                int id = LoadAttribute(childNode, "ID", 0);
                string units = LoadAttribute(childNode, FSP_UnitsAttributeName, string.Empty);
                AddRecord(id, name, FilterStore);
                if (!string.IsNullOrEmpty(units))
                    Storage[Storage.Count - 1].Units = units;
            }
        }
    }
}
