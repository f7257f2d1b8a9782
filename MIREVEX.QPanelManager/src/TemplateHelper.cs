/*
 * Saves and restores panel-layout templates as XML, one section of panel elements for session
 * panels and one for study panels. WriteTemplateToString sorts the on-screen panels into the two
 * sections, and WriteTemplatePart records each one's position, size and z-order plus the panel's
 * own settings. ApplyTemplateToPanels, FindTemplateElement and UpdateLocation read a template
 * string back and hand each panel element to a caller-supplied delegate, which sets the layout.
 * FindTemplateHeaderInfo reads only the root attributes (model type and save time), and
 * TemplateHeaderInfo carries those values with defaults that mean "unknown".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml;

using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using Enumerations = MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.QPanelManager
{
    internal class TemplateHelper
    {
        private const string TemplateExtension  = "xml";
        internal const string TemplateSearchExtension = "*.xml";
        internal const string TemplateFileFilter = "Panel Templates|*.xml";
        private const string TemplateHeader     = "ALLELINPanelTemplate";
        private const string SaveDateName       = "UtcSaved";
        private const string DeviceModelName    = "DeviceModel";
        private const string SessionSectionName = "Session";
        private const string StudySectionName   = "Study";
        private const string PanelElementName   = "Panel";
        private const string PanelNameName      = "Name";
        private const string TopName            = "Top";
        private const string LeftName           = "Left";
        private const string WidthName          = "Width";
        private const string HeightName         = "Height";
        private const string ZIndexName         = "ZIndex";
        /// <summary>
        /// Absolute XPath pattern of root, section and panel element; SessionTemplatePath and
        /// StudyTemplatePath below are built from it as "/&lt;root&gt;/Session/Panel" and
        /// "/&lt;root&gt;/Study/Panel".
        /// </summary>
        private const string TemplatePath       = "/{0}/{1}/{2}";
        /// <summary>
        /// Fallback save time used by FindTemplateHeaderInfo when the template has no save-date
        /// attribute.
        /// </summary>
        private static readonly DateTime MinimumDateTime     = new DateTime(2000, 1, 1).ToUniversalTime();
        private static readonly string SessionTemplatePath   = string.Format(TemplatePath, TemplateHeader, SessionSectionName, PanelElementName);
        private static readonly string StudyTemplatePath     = string.Format(TemplatePath, TemplateHeader, StudySectionName  , PanelElementName);
        /// <summary>
        /// Called once per panel element while applying a template; isSession tells which section
        /// the element came from, and useTemplatedXY tells whether the stored position should be
        /// used.
        /// </summary>
        internal delegate void UpdatePanelTemplateDelegate(string name, bool isSession, XmlElement ele, bool isLocalTemplate, Selection sel, bool useTemplatedXY);

        /// <summary>
        /// Path.ChangeExtension replaces any existing extension, so "Layout.v2" becomes
        /// "Layout.xml" inside the templates folder, not "Layout.v2.xml".
        /// </summary>
        internal static string MakeFileNameFromTemplate(string templateName)
        {
            string result = Path.Combine(Settings.Default.GetPanelTemplatesFolder(), Path.ChangeExtension(templateName, TemplateExtension));
            return result;
        }

        /// <summary>
        /// A null or empty file name yields the localized "System" name instead of a file-based
        /// one.
        /// </summary>
        internal static string MakeTemplateNameFromFileName(string fileName)
        {
            string result = MIREVEXLocalizer.TranslateString("System");
            if (!string.IsNullOrEmpty(fileName))
            {
                result = Path.GetFileNameWithoutExtension(fileName);
            }
            return result;
        }

        /// <summary>
        /// The whole document is built in memory first; an empty result means building failed (the
        /// user has already been told), so no file is created or overwritten.
        /// </summary>
        internal static void WriteTemplateToFile(string fileName, List<UserControl> panels, TemplateHeaderInfo thi, bool isLocalTemplate)
        {
            string writtenData = WriteTemplateToString(panels, thi, isLocalTemplate);
            if (writtenData.Length == 0)
            {
                return;
            }
            using (StreamWriter fileStream = new StreamWriter(fileName))
            {
                fileStream.Write(writtenData);
            }
            // If setting access rights for all users fails, the exception is swallowed and the
            // written file is kept as it is.
            try
            {
                DMSFileSecurity.AddFileSecurityAllUsers(fileName);
            }
            catch
            { }
        }

        /// <summary>
        /// Only panels whose Tag is a PanelInformation for the header's device model are written;
        /// anything else on the canvas is skipped.
        /// </summary>
        internal static string WriteTemplateToString(List<UserControl> panels, TemplateHeaderInfo thi, bool isLocalTemplate)
        {
            Enumerations.DeviceModelTypes modelType = thi.ModelType;
            DateTime savedTime = thi.LastSavedTime;

            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
            StringBuilder outBuffer = new StringBuilder();
            XmlWriter writer = XmlWriter.Create(new StringWriterWithEncoding(outBuffer, Encoding.UTF8), settings);
            try
            {
                writer.WriteStartDocument();
                writer.WriteStartElement(TemplateHeader);
                writer.WriteAttributeString(SaveDateName   , savedTime.ToString());
                writer.WriteAttributeString(DeviceModelName, modelType.ToString());
                List<UserControl> sessionPanelList = new List<UserControl>();
                List<UserControl> studyPanelList = new List<UserControl>();
                // Holds the study index of the first study panel found; -1 means none seen yet.
                int referenceStudyIndex = -1;
                foreach (UserControl uc in panels)
                {
                    PanelInformation pi = uc.Tag as PanelInformation;
                    if (pi != null && pi.ModuleDAL.DeviceModeTypeID == modelType)
                    {
                        if (pi.Selection.IsSession)
                        {
                            sessionPanelList.Add(uc);
                        }
                        else
                        {
                            if (referenceStudyIndex == -1)
                            {
                                referenceStudyIndex = pi.Selection.StudyIndex;
                            }
                            // For a non-local template only one study's panels are kept: with
                            // study panels from studies 2, 2, 5 in that order, the first sets the
                            // reference to 2 and the panel from study 5 is dropped.
                            if (!isLocalTemplate && pi.Selection.StudyIndex != referenceStudyIndex)
                            {
                                continue;
                            }
                            studyPanelList.Add(uc);
                        }
                    }
                }
                // The session section is always written before the study section, and each section
                // element is written even when its list is empty.
                WriteTemplatePart(writer, SessionSectionName, sessionPanelList, isLocalTemplate);
                WriteTemplatePart(writer, StudySectionName  , studyPanelList  , isLocalTemplate);
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            catch (Exception ex)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to save template") + ": " + ex.Message);
                // The finally block still closes the writer before this empty string reaches the
                // caller.
                return string.Empty;
            }
            finally
            {
                if (writer != null)
                {
                    // Closing flushes the writer into outBuffer; the buffer is only read after
                    // this, so the returned text is complete.
                    writer.Close();
                }
            }

            return outBuffer.ToString();
        }

        /// <summary>
        /// Session panels are always applied with their stored position. Study panels are applied
        /// either once per child study of sessionSelection or once for the template as stored,
        /// depending on the TemplateAppliesToAllStudies setting.
        /// </summary>
        internal static void ApplyTemplateToPanels(Selection sessionSelection, string template, UpdatePanelTemplateDelegate handleUpdatePanel, bool isLocalTemplate)
        {
            // Setting XmlResolver to null stops the parser from resolving external entities or
            // DTDs referenced by the template text.
            XmlDocument templateXmlDoc = new XmlDocument() { XmlResolver = null };
            templateXmlDoc.LoadXml(template);
            XmlElement root = templateXmlDoc.DocumentElement;

            XmlNodeList nodes;
            // Always apply the session level template to the session level layout
            bool applyToAllStudies = Settings.Default.TemplateAppliesToAllStudies;

            nodes = root.SelectNodes(SessionTemplatePath);
            foreach (XmlElement panelElement in nodes)
            {
                string panelName = panelElement.Attributes[PanelNameName].Value;
                Selection selection = Selection.Deserialize(panelElement);
                handleUpdatePanel(panelName, true, panelElement, isLocalTemplate, selection, true);
            }

            // Now apply the study level templates
            nodes = root.SelectNodes(StudyTemplatePath);
            if (applyToAllStudies)
            {
                // When the session has no child studies, no study panel is applied at all in this
                // mode.
                if (!sessionSelection.ChildrenIsEmpty)
                {
                    foreach (Selection selection in sessionSelection.Children)
                    {
                        // Passing false means the stored positions are not used when the layout is
                        // repeated across studies.
                        ApplyTemplateToChildStudy(handleUpdatePanel, isLocalTemplate, nodes, applyToAllStudies, selection, false);
                    }
                }
            }
            else
            {
                // With a null child selection, each study element keeps whatever selection it
                // stored.
                ApplyTemplateToChildStudy(handleUpdatePanel, isLocalTemplate, nodes, applyToAllStudies, null, true);
            }
        }

        private static void ApplyTemplateToChildStudy(UpdatePanelTemplateDelegate handleUpdatePanel, bool isLocalTemplate, XmlNodeList nodes, bool applyToAllStudies, Selection childSelection, bool useTemplatedXY)
        {
            foreach (XmlElement panelElement in nodes)
            {
                string panelName = panelElement.Attributes[PanelNameName].Value;
                Selection selection = Selection.Deserialize(panelElement);
                // The child study's selection is used only when the element stored no selection
                // and the template is applied to every study; otherwise the stored (possibly null)
                // selection is passed through.
                selection = (selection == null) && applyToAllStudies ? childSelection : selection;
                handleUpdatePanel(panelName, false, panelElement, isLocalTemplate, selection, useTemplatedXY);
            }
        }

        /// <summary>
        /// Every panel in panelList is assumed to have a PanelInformation tag, which
        /// WriteTemplateToString guarantees by filtering on it.
        /// </summary>
        private static void WriteTemplatePart(XmlWriter writer, string sectionName, List<UserControl> panelList, bool isLocalTemplate)
        {
            writer.WriteStartElement(sectionName);
            foreach (UserControl item in panelList)
            {
                PanelInformation pi = item.Tag as PanelInformation;
                writer.WriteStartElement(PanelElementName);
                writer.WriteAttributeString(PanelNameName, pi.PanelName);
                writer.WriteAttributeString(TopName      , DynamicCanvas.GetTop(item).ToString());
                writer.WriteAttributeString(LeftName     , DynamicCanvas.GetLeft(item).ToString());
                writer.WriteAttributeString(WidthName    , item.Width.ToString());
                writer.WriteAttributeString(HeightName   , item.Height.ToString());
                writer.WriteAttributeString(ZIndexName   , System.Windows.Controls.Panel.GetZIndex(item).ToString());

                // The panel writes its own settings inside its Panel element before the element is
                // closed.
                pi.ExtractTemplate(writer, isLocalTemplate);
                if (isLocalTemplate)
                {
                    // Only local templates record the panel's selection; shared templates leave it
                    // out, so on load Deserialize finds none and ApplyTemplateToChildStudy may
                    // substitute the child study's selection.
                    pi.Selection.Serialize(writer);
                }

                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Any load or parse failure, including a model-type name the enum does not know, resets
        /// the result to its defaults instead of throwing.
        /// </summary>
        internal static TemplateHeaderInfo FindTemplateHeaderInfo(string fileName)
        {
            TemplateHeaderInfo info = new TemplateHeaderInfo();
            XmlDocument doc = new XmlDocument() { XmlResolver = null };
            try
            {
                doc.Load(fileName);
                var root = doc.DocumentElement;
                // The absolute path only matches when the document's root element has the template
                // root name, so other XML files leave the defaults in place.
                var header = (XmlElement)root.SelectSingleNode("/" + TemplateHeader);
                if (header != null)
                {
                    XmlAttribute att;
                    // Zero is the model type reported when the attribute is absent.
                    Enumerations.DeviceModelTypes modelType = 0;
                    att = header.Attributes[DeviceModelName];
                    if (att != null)
                    {
                        modelType = (Enumerations.DeviceModelTypes)Enum.Parse(typeof(Enumerations.DeviceModelTypes), att.Value);
                    }
                    info.ModelType = modelType;
                    DateTime savedTime = MinimumDateTime;
                    att = header.Attributes[SaveDateName];
                    if (att != null)
                    {
                        // If parsing fails, TryParse sets savedTime to DateTime.MinValue, so
                        // MinimumDateTime applies only when the attribute is missing.
                        DateTime.TryParse(att.Value, out savedTime);
                    }
                    info.LastSavedTime = savedTime.ToLocalTime();
                }
            }
            catch
            {
                info.ResetAllValues();
            }

            return info;
        }

        /// <summary>
        /// Parses the template text on every call and returns the first panel element in the chosen
        /// section whose name matches exactly, or null when none does.
        /// </summary>
        internal static XmlElement FindTemplateElement(bool isSession, string template, string panelName)
        {
            XmlElement panelTemplateElement = null;

            XmlDocument templateXmlDoc = new XmlDocument() { XmlResolver = null };
            templateXmlDoc.LoadXml(template);
            XmlElement root = templateXmlDoc.DocumentElement;

            string templatePath = isSession ? SessionTemplatePath : StudyTemplatePath;
            XmlNodeList nodes = root.SelectNodes(templatePath);
            foreach (XmlElement panelElement in nodes)
            {
                string name = panelElement.Attributes[PanelNameName].Value;
                if (name == panelName)
                {
                    panelTemplateElement = panelElement;
                    break;
                }
            }

            return panelTemplateElement;
        }

        /// <summary>
        /// Each value is overwritten only when its attribute exists and parses; a missing or
        /// unparsable attribute, or a null element, leaves the caller's current value unchanged.
        /// </summary>
        internal static void UpdateLocation(XmlElement ele, ref Point point, ref Size size, ref int zIndex)
        {
            if (ele == null)
            {
                return;
            }

            XmlAttribute attr = ele.Attributes[TopName];
            double val;
            if (attr != null)
            {
                if (double.TryParse(attr.Value, out val))
                {
                    point.X = val;
                }
            }
            attr = ele.Attributes[LeftName];
            if (attr != null)
            {
                if (double.TryParse(attr.Value, out val))
                {
                    point.Y = val;
                }
            }
            attr = ele.Attributes[WidthName];
            if (attr != null)
            {
                if (double.TryParse(attr.Value, out val))
                {
                    size.Width = val;
                }
            }
            attr = ele.Attributes[HeightName];
            if (attr != null)
            {
                if (double.TryParse(attr.Value, out val))
                {
                    size.Height = val;
                }
            }
            attr = ele.Attributes[ZIndexName];
            int ival;
            if (attr != null)
            {
                if (int.TryParse(attr.Value, out ival))
                {
                    zIndex = ival;
                }
            }
        }
    }

    /// <summary>
    /// Default values (model type zero, DateTime.MinValue) mark a template whose header could not
    /// be read.
    /// </summary>
    public class TemplateHeaderInfo
    {
        public Enumerations.DeviceModelTypes ModelType;
        public DateTime LastSavedTime;

        public TemplateHeaderInfo()
        {
            ResetAllValues();
        }

        /// <summary>
        /// Shared by the constructor and the failure path of FindTemplateHeaderInfo so both give
        /// the same defaults.
        /// </summary>
        public void ResetAllValues()
        {
            ModelType = 0;
            LastSavedTime = DateTime.MinValue;
        }
    }
}
