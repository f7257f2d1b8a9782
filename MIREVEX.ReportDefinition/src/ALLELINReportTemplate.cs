/*
 * Exposes report templates by name, but the loader builds an empty dictionary, so ReportTemplate
 * throws KeyNotFoundException for any name.
 */
using System.Collections.Generic;
using MIREVEX.Config;

namespace MIREVEX.ReportDefinition
{
    public class ALLELINReportTemplate
    {
        static private Dictionary<string, string> LoadReportTemplates()
        {
            Dictionary<string, string> result = new Dictionary<string, string>();

            return result;
        }

        static public Dictionary<string, string> ReportTemplates
        {
            get { return LoadReportTemplates(); }
        }

        static public string ReportTemplate(string templateName)
        {
            return ReportTemplates[templateName];
        }

    }
}
