/*
 * Placeholder section named Unknown that writes no XML body and ignores template nodes;
 * ALLELINReport keeps one shared instance of it.
 */
using System;
using System.Xml;
using System.Web.UI.DataVisualization.Charting;

namespace MIREVEX.ReportDefinition
{
    public class UnknownSection : BaseReportSection
    {
        public UnknownSection()
        {
            Name = "Unknown";
        }

        public override void ExtractAsXML(XmlWriter writer)
        {
        }

        public override void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, String deviceModelType, bool bFromTemplate)
        {
        }
    }
}
