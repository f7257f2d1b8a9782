/*
 * Inherits the logged-data table section unchanged, so parsing, styles and XML output are
 * identical.
 */
using System.Data.Common;
using System.Windows;
using System.Xml.XPath;
using System.Xml.Xsl;
using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;
using System.Resources;


namespace MIREVEX.ReportDefinition
{
    public class ProjectedDataPanelReportSection : LoggedDataTablePanelReportSection
    {
    }
 }
