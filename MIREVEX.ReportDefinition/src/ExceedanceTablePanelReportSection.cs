/*
 * Keeps a list of entries, each with an integer ID, a response string and a list of value strings,
 * and writes them out as XML. ParseTemplateSectionElements clears the list and rebuilds it from
 * the node's "allelin:Element" children, reading only their ID and Response attributes.
 * ExtractAsXML then writes one Item per entry, holding a fixed Head row and one Data row per value
 * string.
 */
using System.Collections.Generic;
using System.Xml;

namespace MIREVEX.ReportDefinition
{
    public class ExceedanceTablePanelReportSection : BaseReportSection
    {
        public class ReportEntry
        {
            public int ID { get; set; }
            public string Response { get; set; }
            /// <summary>
            /// Must not be null when ExtractAsXML runs, because that method iterates it; each
            /// string becomes the Values attribute of one Data element.
            /// </summary>
            public List<string> ExceedanceList;
        }

        #region Member Variables

        public List<ReportEntry> Storage = new List<ReportEntry>();

        #endregion

        #region Constants

        const string STP_ItemElementName = "Item";

        const string STP_IdAttributeName = "ID";
        const string STP_ResponseAttributeName = "Response";

        const string STP_HeadElementName = "Head";
        const string STP_DataElementName = "Data";
        const string STP_ValuesAttributeName = "Values";

        #endregion

        #region Public Overrides

        public override bool RepeatingTableHeaders { get { return true; } }


        /// <summary>
        /// Stores the given list itself, not a copy, and allows repeated IDs.
        /// </summary>
        public void AddRecord(int id, string response, List<string> exceedanceList)
        {
            ReportEntry entry = new ReportEntry
            {
                ID = id,
                Response = response,
                ExceedanceList = exceedanceList
            };

            Storage.Add(entry);
        }
        #endregion

        #region Public Overrides

        public override void ExtractAsXML(XmlWriter writer)
        {
            foreach (var item in Storage)
            {
                writer.WriteStartElement(STP_ItemElementName);

                writer.WriteAttributeString(STP_IdAttributeName, item.ID.ToString());
                writer.WriteAttributeString(STP_ResponseAttributeName, item.Response);

                writer.WriteStartElement(STP_HeadElementName);
                // Every Item gets this same fixed Head row, whatever its data.
                writer.WriteAttributeString(STP_ValuesAttributeName, ". 0% 1% 2% 3% 4% 5% 6% 7% 8% 9%");
                writer.WriteEndElement();

                foreach (var exceedanceList in item.ExceedanceList)
                {
                    writer.WriteStartElement(STP_DataElementName);
                    writer.WriteAttributeString(STP_ValuesAttributeName, exceedanceList);
                    writer.WriteEndElement();
                }

                // Closing Item here keeps Head and all Data rows nested inside it.
                writer.WriteEndElement();
            }
        }

        public override void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, string deviceModelType, bool bFromTemplate)
        {
            // A null node returns before the clear, so existing entries stay.
            if (node == null)
                return;

            // Clearing first makes a re-parse replace entries rather than append to them.
            Storage.Clear();

            XmlNodeList childElementNodes = node.SelectNodes("allelin:Element", nsMgr);

            foreach (XmlElement childElement in childElementNodes)
            {
                // 0 and an empty string are the fallbacks passed to LoadAttribute.
                var id = LoadAttribute<int>(childElement, STP_IdAttributeName, 0);
                var response = LoadAttribute<string>(childElement, STP_ResponseAttributeName, string.Empty);
                // Parsed entries start with an empty list, so ExtractAsXML writes them with a Head
                // row and no Data rows.
                var l = new List<string>();

                AddRecord(id, response, l);
            }
        }
        #endregion
    }
}
