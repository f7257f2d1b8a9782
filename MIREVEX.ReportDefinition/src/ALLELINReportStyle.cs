/*
 * Maps report style names to resource names by reading the Style elements under ReportStyles in
 * ReportStyles.xslt in the report templates folder. The file is parsed again on every access to
 * StyleResources or StyleResource, with no caching.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using MIREVEX.Config;
using MIREVEX.Config.Properties;

namespace MIREVEX.ReportDefinition
{
    public class ALLELINReportStyle
    {
        static private Dictionary<string, string> LoadStyleResources()
        {
            XmlDocument document = new XmlDocument();
            document.Load(XmlReader.Create(Config.Properties.Settings.Default.GetReportTemplatesFolder() + @"\" + "ReportStyles.xslt"));
            
            XmlNamespaceManager nsMgr = new XmlNamespaceManager(document.NameTable);
            nsMgr.AddNamespace("xsl", "http://www.w3.org/1999/XSL/Transform");
            nsMgr.AddNamespace("msxsl", "urn:schemas-microsoft-com:xslt");
            // Style elements must be in the namespace bound to the allelin prefix, or the query
            // finds nothing.
            nsMgr.AddNamespace("allelin", "urn:schemas-quest-com");

            XmlElement root = document.DocumentElement;

            Dictionary<string, string> result  = new Dictionary<string, string>();
            foreach (XmlNode node in root.SelectNodes("./allelin:ReportStyles/allelin:Style", nsMgr))
            {
                // A duplicate Name throws ArgumentException, and a missing Name or Source
                // attribute throws NullReferenceException.
                result.Add(node.Attributes["Name"].Value, node.Attributes["Source"].Value);
            }

            return result;
        }

        static public Dictionary<string, string> StyleResources
        {
            get { return LoadStyleResources(); }
        }

        static public string StyleResource(string styleName)
        {
            // An unknown style name throws KeyNotFoundException.
            return StyleResources[styleName];
        }

    }
}
