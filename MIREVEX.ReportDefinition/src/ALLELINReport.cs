/*
 * Serializes a report definition into one XML string: a root element stamped with the save time
 * and language, a ReportInfo element with style and device family, a Meters list sized by
 * MaxMeters, then one Section element per entry in Sections. Each section writes its own body
 * through its ExtractAsXML override while the writer is still inside that section's Section
 * element. RepeatingTableHeaders is switched on when any serialized section asks for repeating
 * headers. The meter count comes from the device model given to the constructor, and the
 * parameterless constructor uses four. The style resource is looked up through ALLELINReportStyle,
 * which rereads the styles file on each call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using BralaNex.Diagnostics;

namespace MIREVEX.ReportDefinition
{
    public class ALLELINReport
    {
        /// <summary>
        /// Used here only to log a serialization error before it is rethrown.
        /// </summary>
        protected static readonly ExTraceSwitch trace = new ExTraceSwitch("AllelinDbTraceSwitch", "MIREVEX.ReportDefinition.ALLELINReport Traces.");

        /// <summary>
        /// Shared placeholder section instance; it writes no body and parses nothing.
        /// </summary>
        public static readonly BaseReportSection UnknownSection = new UnknownSection();

        public int MaxMeters { get; set; }
        public String Title = String.Empty;
        public List<BaseReportSection> Sections = new List<BaseReportSection>();
        public String StyleName { get; set; }
        public String DeviceFamily { get; set; }
        /// <summary>
        /// ExtractAsXML ORs every section's flag into this without resetting it first, so after
        /// extraction it is true if any section seen so far wanted repeating headers.
        /// </summary>
        public bool RepeatingTableHeaders { get; set; } 

        private const string ReportHeader = "ALLELINReport";
        private const string SaveDateAttributeName = "UTCSaved";
        private const string LanguageAttributeName = "Language";

        private const string ReportInfoName = "ReportInfo";
        private const string ReportInfoStyleNameAttributeName = "Style";
        private const string ReportInfoStyleResourceAttributeName = "Resource";
        private const string ReportInfoDeviceFamilyAttributeName = "DeviceFamily";

        private const string MetersName = "Meters";
        private const string MeterName = "Meter";
        private const string MeterNumberAttributeName = "number";

        private const string ReportSectionName = "Section";
        private const string NameName = "Name";
        private const string DisplayAttributeName = "Display";
        private const string TypeName = "Type";
        private const string ModelAttributeName = "Model";
        private const string IsSessionAttributeName = "IsSession";
        private const string SessionOrStudyNameAttributeName = "SessionOrStudyName";

        /// <summary>
        /// Meter count for the parameterless constructor; GetMaxMeters also uses 4 for any model
        /// without its own case.
        /// </summary>
        private const int MetersMax = 4;

        private const string TemplatePath = @"/ALLELINReport/Section";

        public ALLELINReport()
        {
            MaxMeters = MetersMax;
        }
        public ALLELINReport(BaseDAL.Enumerations.DeviceModelTypes deviceModelType)
        {
            MaxMeters = GetMaxMeters(deviceModelType);
        }

        /// <summary>
        /// Sets MaxMeters as a side effect as well as returning it: the three models in the first
        /// case give 2, evolution2900 gives 3, and every other model gives 4.
        /// </summary>
        private int GetMaxMeters(BaseDAL.Enumerations.DeviceModelTypes deviceModelType)
        {
            switch (deviceModelType)
            {
                case BaseDAL.Enumerations.DeviceModelTypes.evolution2260:
                case BaseDAL.Enumerations.DeviceModelTypes.evolution2260b:
                case BaseDAL.Enumerations.DeviceModelTypes.utsw:
                    MaxMeters = 2;
                    break;
                case BaseDAL.Enumerations.DeviceModelTypes.evolution2900:
                    MaxMeters = 3;
                    break;
                default:
                    MaxMeters = 4;
                    break;
            }
            return MaxMeters;
        }
        public String ExtractAsXML()
        {
            // A language such as en-GB is shortened to en for the Language attribute, while other
            // values such as de-DE are written as configured.
            String language = Config.Properties.Settings.Default.Language;
            if (language.StartsWith("en-"))
            {
                language = "en";
            }


            // The culture is built from the full configured name, not the shortened one, so the
            // save time uses that culture's own date and time format.
            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(Config.Properties.Settings.Default.Language);
            System.Text.StringBuilder sb = new StringBuilder();
            // Because the target is a StringBuilder, the XML declaration reports UTF-16 encoding.
            XmlWriter writer = XmlWriter.Create(sb);

            try
            {
                writer.WriteStartDocument();

                writer.WriteStartElement(ReportHeader);
                // Formatted with the culture's general pattern, so the attribute text differs
                // between configured languages.
                writer.WriteAttributeString(SaveDateAttributeName, DateTime.UtcNow.ToString(cultureInfo.DateTimeFormat));
                writer.WriteAttributeString(LanguageAttributeName, language);

                writer.WriteStartElement(ReportInfoName);
                writer.WriteAttributeString(ReportInfoStyleNameAttributeName, StyleName);
                // A StyleName that is not a Name in the styles file throws KeyNotFoundException
                // and aborts the whole extraction.
                writer.WriteAttributeString(ReportInfoStyleResourceAttributeName, ALLELINReportStyle.StyleResource(StyleName));
                writer.WriteAttributeString(ReportInfoDeviceFamilyAttributeName, DeviceFamily);
                writer.WriteEndElement();

                writer.WriteStartElement(MetersName);
                // Starts at -1, so MaxMeters + 1 elements are written; with MaxMeters 2 the
                // (number, text) pairs are (-1, 0), (0, 1) and (1, 2).
                for (int meter = -1; meter < MaxMeters; meter++)
                {
                    writer.WriteStartElement(MeterName);
                    writer.WriteAttributeString(MeterNumberAttributeName, meter.ToString());
                    writer.WriteString((meter + 1).ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                foreach (var section in Sections)
                {
                    RepeatingTableHeaders |= section.RepeatingTableHeaders;
                    writer.WriteStartElement(ReportSectionName);
                    writer.WriteAttributeString(NameName, section.Name);
                    // Only the part after the first colon is shown: A:B:C gives B:C, and a Display
                    // without a colon is used whole.
                    String[] displayNameSplit = section.Display.Split(new char[] { ':' }, 2);
                    String displayName = (displayNameSplit.Length > 1) ? displayNameSplit[1] : section.Display;
                    writer.WriteAttributeString(DisplayAttributeName, displayName);
                    // The runtime type's full name records which section class produced this
                    // element.
                    writer.WriteAttributeString(TypeName, section.GetType().FullName);
                    writer.WriteAttributeString(ModelAttributeName, section.Model);
                    // Without a Selection, both session attributes are written as empty strings.
                    writer.WriteAttributeString(IsSessionAttributeName, (section.Selection != null) ? section.Selection.IsSession.ToString() : string.Empty);
                    writer.WriteAttributeString(SessionOrStudyNameAttributeName, (section.Selection != null) ? section.Selection.Name : string.Empty);

                    // Must run before the Section element is closed so that the section's items
                    // are nested inside it.
                    section.ExtractAsXML(writer);

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();

            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(trace.TraceError, "Failed to extract XML for report" + ex.Message);
                // The bare throw keeps the original stack trace after the failure is logged.
                throw;
            }
            finally
            {
                if (writer != null)
                {
                    // Closing flushes the writer's buffer into sb, which is why the string is read
                    // only after this block.
                    writer.Close();
                }
            }

            return sb.ToString();
        }
    }
}
