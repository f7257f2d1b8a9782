/*
 * Holds an ordered list of name, label and value entries for an information panel report section.
 * Template parsing fills the list from the Field attributes of child elements, AddRecord appends
 * to it, and ExtractAsXML writes one Item element per entry with its values as attributes. Parsing
 * clears the list first, so it replaces any earlier entries.
 */
using System.Collections.Generic;
using System.Xml;

namespace MIREVEX.ReportDefinition
{
    public class InformationPanelReportSection : BaseReportSection
    {
        public class ReportEntry
        {
            public string Name { get; set; }
            public string Label { get; set; }
            public object RawValue { get; set; }
            public string DisplayedValue { get; set; }
            public string Model { get; set; }
        }

        #region Member Variables

        /// <summary>
        /// ExtractAsXML writes entries in insertion order, and callers can change this list
        /// directly because it is public.
        /// </summary>
        public List<ReportEntry> Storage = new List<ReportEntry>();

        #endregion

        #region Constants

        const string IDP_InfoPanelElementName = "Item";

        const string IDP_NameElementName = "Name";
        const string IDP_LabelElementName = "Label";
        const string IDP_RawTypeElementName = "RawType";
        const string IDP_RawElementName = "Raw";
        const string IDP_DisplayedElementName = "Display";

        #endregion

        #region Public Methods

        /// <summary>
        /// Duplicate names are not checked, so two records with the same name are both written.
        /// </summary>
        public void AddRecord(string name, string label, object rawValue, string displayedValue)
        {
            ReportEntry entry = new ReportEntry
            {
                Name = name,
                Label = label,
                RawValue = rawValue,
                DisplayedValue = displayedValue,
            };

            Storage.Add(entry);
        }

        #endregion

        #region Public Overrides

        public override void ExtractAsXML(XmlWriter writer)
        {
            foreach (var entry in Storage)
            {
                writer.WriteStartElement(IDP_InfoPanelElementName);
                writer.WriteAttributeString(IDP_NameElementName, entry.Name);
                writer.WriteAttributeString(IDP_LabelElementName, entry.Label);
                // RawValue must not be null, since ToString and GetType are called on it; an int
                // 5, for example, gives Raw="5" and RawType="System.Int32".
                writer.WriteAttributeString(IDP_RawElementName, entry.RawValue.ToString());
                writer.WriteAttributeString(IDP_RawTypeElementName, entry.RawValue.GetType().FullName);
                writer.WriteAttributeString(IDP_DisplayedElementName, entry.DisplayedValue);
                writer.WriteEndElement();
            }
        }

        public override void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, string deviceModelType, bool bFromTemplate)
        {
            if (node == null)
                return;

            Storage.Clear();

            // Retrieve all XmlElement child nodes to the template XmlElement.
            string xmlPath = bFromTemplate ? "allelin:Element[not(@QuickReport='False')]" : "allelin:Element";
            // With bFromTemplate set, elements whose QuickReport attribute is 'False' are skipped
            // and those without the attribute are kept; the allelin prefix must be registered in
            // nsMgr.
            XmlNodeList childElementNodes = node.SelectNodes(xmlPath, nsMgr);

            foreach (XmlElement childElement in childElementNodes)
            {
                var dataField = this.LoadAttribute<string>(childElement, "Field", string.Empty);
                // The field name serves as both name and label, so exporting right after parsing
                // gives RawType System.String.
                AddRecord(dataField, dataField, string.Empty, string.Empty);
            }
        }
        #endregion
    }
}
