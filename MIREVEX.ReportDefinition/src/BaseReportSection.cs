/*
 * Defines the state every report section carries and the two operations each subclass supplies:
 * writing its XML body and reading its settings from a template node. It also gives subclasses an
 * attribute reader with defaults and a helper that turns a timestamp into a DateTime.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Data.SqlTypes;
using System.ComponentModel;
using System.Web.UI.DataVisualization.Charting;

namespace MIREVEX.ReportDefinition
{
    public abstract class BaseReportSection
    {
        public string Name { get; set; }
        public string Display { get; set; }
        public string Model { get; set; }
        public string Family { get; set; }
        public string StyleResourceName { get; set; }
        public BaseDAL.Selection Selection { get; set; }
        public List<int> AvailableMeters { get; set; }

        public virtual bool RepeatingTableHeaders
        {
            get { return false; }
        }

        public abstract void ExtractAsXML(XmlWriter writer);

        public abstract void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, String deviceModelType, bool bFromTemplate);

        protected T LoadAttribute<T>(XmlElement element, String attributeName, T defaultValue)
        {
            // The runtime type of defaultValue picks the converter, so defaultValue must not be
            // null; attribute text the converter cannot parse throws.
            T elementData = defaultValue;

            XmlAttribute elementAtrribute = element.Attributes[attributeName];
            if (elementAtrribute != null)
            {
                String attributeData = elementAtrribute.Value;
                Type valueType = elementData.GetType();
                elementData = (T)TypeDescriptor.GetConverter(valueType).ConvertFrom(attributeData);
            }

            return elementData;
        }

        protected DateTime ConvertTimestampToDate(double[] dateX, int index)
        {
            // The value is rounded to three decimals and multiplied by 1e10 ticks, so one unit is
            // 1000 seconds with one-second resolution; for example, 1.5 gives 1.5e10 ticks, which
            // is 25 minutes after DateTime.MinValue.
            DateTime result = new DateTime((long)(Math.Round(dateX[index], 3) * 1e+10));

            return result;
        }
    }
}
