/*
 * Extends the logged data table panel section with a virtual XML export method that writes
 * nothing.
 */
using System.Xml;
using System.Data.Common;
using System.Windows;
using System.Xml.XPath;
using System.Xml.Xsl;
namespace MIREVEX.ReportDefinition
{
    public class CalculatorDataPanelReportSection : LoggedDataTablePanelReportSection
    {
        /// <summary>
        /// The empty body leaves the writer untouched unless a subclass overrides it.
        /// </summary>
        public virtual void ExtractAsXML(XmlWriter writer)
        {
        }
   }
}
