/*
 * Represents a report section that holds one chart image. Template parsing fills its title and
 * image settings from fixed constants, and ExtractAsXML writes them as a single Item element.
 */
using System;
using System.Linq;
using System.Xml;
using System.Web.UI.DataVisualization.Charting;
using System.Drawing;

namespace MIREVEX.ReportDefinition
{
    public class ChartPanelReportSection : BaseReportSection
    {
        protected const string LDC_ItemElementName = "Item";
        protected const string LDC_TitleAttributeName = "Title";
        protected const string LDC_DisplayAttributeName = "Display";
        protected const string LDC_ImageAttributeName = "Image";
        protected const string LDC_ImageHeightAttributeName = "ImageHeight";
        protected const string LDC_ImageWidthAttributeName = "ImageWidth";

        public String Title { get; set; }

        public String ImagePath { get; set; }

        public double ImageHeight { get; set; }

        public double ImageWidth { get; set; }

        public int ResponseID;

        public override void ExtractAsXML(XmlWriter writer)
        {
            writer.WriteStartElement(LDC_ItemElementName);
            writer.WriteAttributeString(LDC_TitleAttributeName, Title);
            writer.WriteAttributeString(LDC_DisplayAttributeName, Display);
            writer.WriteAttributeString(LDC_ImageAttributeName, ImagePath);
            // A NaN height is written as 500, detected from the formatted text; the width has no
            // such substitution, and both use the current culture's number format.
            writer.WriteAttributeString(LDC_ImageHeightAttributeName, ((ImageHeight).ToString()).Contains("NaN") ? "500" : ImageHeight.ToString());
            writer.WriteAttributeString(LDC_ImageWidthAttributeName, ImageWidth.ToString());
            writer.WriteEndElement();
        }

        public override void ParseTemplateSectionElements(XmlElement node,
                                                          XmlNamespaceManager nsMgr,
                                                          String deviceModelType,
                                                          bool bFromTemplate)
        {
            // The node is not read, and Display must be set before parsing because the title is
            // its translation.
            Title = Localizer.MIREVEXLocalizer.TranslateString(Display);
            ImagePath = ALLELINReport_Const.ChartImageName;
            ImageHeight = ALLELINReport_Const.ChartImageHeight;
            ImageWidth = ALLELINReport_Const.ChartImageWidth;
       }
    }
}
