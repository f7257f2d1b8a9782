/*
 * Serializes statistics tables: one Item element per stored entry, each holding a fixed Head row
 * and then one Data row per statistics string. Template parsing creates one entry per
 * allelin:Element, with its ID and Response but an empty statistics list, so a freshly parsed
 * section writes only Item and Head until those lists are filled. RepeatingTableHeaders returns
 * true.
 */
using System;
using System.Collections.Generic;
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
    public class StatisticsTablePanelReportSection : BaseReportSection
    {
        private const string STP_ItemElementName = "Item";
        private const string STP_IdAttributeName = "ID";
        private const string STP_ResponseAttributeName = "Response";
        private const string STP_HeadElementName = "Head";
        private const string STP_DataElementName = "Data";
        private const string STP_ValuesAttributeName = "Values";

        public override bool RepeatingTableHeaders
        {
            get { return true; }
        }

        public class ReportEntry
        {
            public int ID { get; set; }
            public String Response { get; set; }
            public List<String> StatisticsList;
        }

        public List<ReportEntry> Storage = new List<ReportEntry>();

        /// <summary>
        /// The list is stored by reference, so later changes to it show up in the output.
        /// </summary>
        public void AddRecord(int id, String response, List<String> statisticsList)
        {
            ReportEntry parameters = new ReportEntry { ID = id, Response = response, StatisticsList = statisticsList };
            Storage.Add(parameters);
        }

        public override void ExtractAsXML(XmlWriter writer)
        {
            // An empty Storage writes no elements at all for this section.
            foreach (var parameter in Storage)
            {
                writer.WriteStartElement(STP_ItemElementName);
                writer.WriteAttributeString(STP_IdAttributeName, parameter.ID.ToString());
                writer.WriteAttributeString(STP_ResponseAttributeName, parameter.Response);

                writer.WriteStartElement(STP_HeadElementName);
                // Every entry gets the same head text.
                writer.WriteAttributeString(STP_ValuesAttributeName, "dB: 0.0 0.1 0.2 0.3 0.4 0.5 0.6 0.7 0.8 0.9 %");
                writer.WriteEndElement();

                // A null StatisticsList throws here.
                foreach (var entry in parameter.StatisticsList)
                {
                    writer.WriteStartElement(STP_DataElementName);
                    writer.WriteAttributeString(STP_ValuesAttributeName, entry);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }
        }

        public override void ParseTemplateSectionElements(XmlElement node, 
                                                          XmlNamespaceManager nsMgr,
                                                          String deviceModelType, 
                                                          bool bFromTemplate)
        {
            // Validate for valid data before proceeding
            if (node == null)
            {
                // Returns before clearing, so a null node keeps the entries from any earlier
                // parse.
                return;
            }

            Storage.Clear();

            // There is no Family filter here, unlike the logged-data sections, so every
            // allelin:Element becomes an entry.
            XmlNodeList nodeList = node.SelectNodes("allelin:Element", nsMgr);

            foreach (XmlElement element in nodeList)
            {
                // A missing ID gives 0, and a non-numeric ID throws from the converter.
                int id = LoadAttribute<int>(element, STP_IdAttributeName, 0);
                String response = LoadAttribute<String>(element, STP_ResponseAttributeName, String.Empty);
                List<String> statisticalList = new List<string>();

                AddRecord(id, response, statisticalList);
            }
        }
    }
 }
