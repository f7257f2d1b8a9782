using System;
using System.Collections.Generic;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses;

namespace MIREVEX.ReportDefinition
{
    public class CalibrationHistoryPanelReportSection : BaseReportSection
    {
        #region XML hardcoding

        const string CHP_CalibrationHistoryPanelElementName = "Item";
        const string CHP_IdElementName = "ID";
        const string CHP_DateElementName = "Date";
        const string CHP_ActionElementName = "Action";
        const string CHP_LevelElementName = "Level";
        const string CHP_SerialNumberElementName = "SerialNumber";
        const string CHP_CertificationDateElementName = "CertificationDate";
        const string CHP_FrequencyElementName = "Frequency";

        const string CHP_RawTypeElementName = "RawType";
        const string CHP_RawElementName = "Raw";
        const string CHP_DisplayedElementName = "Display";
        #endregion

        /// <summary>
        /// Contains a single row of report information
        /// </summary>
        public class ReportEntry
        {
            /// <summary>
            /// Identification number of the calibration row.
            /// </summary>
            /// <value>none</value>
            /// <returns>none</returns>
            public int ID { get; set; }
            public object Date { get; set; }
            public string Action { get; set; }
            public string Level { get; set; }
            public string SerialNumber { get; set; }
            public object CertificationDate { get; set; }
            public object Frequency { get; set; }
            public object RawValue { get; set; }
            public string DisplayedValue { get; set; }
        }

        public List<CalibrationHistoryPanelReportSection.ReportEntry> Storage = new List<ReportEntry>();

        /// <summary>
        /// Adds a new Calibration History row to the report.
        /// </summary>
        /// <param name="id">The identification number of the calibration row</param>
        /// <param name="date">The date of the calibration action</param>
        /// <param name="action">The calibration action that was performed</param>
        /// <param name="level">The calibration level</param>
        /// <param name="serialNumber">The serial number of the calibrator</param>
        /// <param name="certificationDate">The certification date of the calibrator</param>
        /// <param name="frequency">The calibration frequency</param>
        /// <param name="rawValue">The raw value of the row</param>
        /// <param name="displayedValue">The displayed value of the row</param>
        public void AddRecord(int id, object date, string action, string level,
                              string serialNumber, object certificationDate, object frequency,
                              object rawValue, string displayedValue)
        {
            ReportEntry entry = new ReportEntry
            {
                ID = id,
                Date = date,
                Action = action,
                Level = level,
                SerialNumber = serialNumber,
                CertificationDate = certificationDate,
                Frequency = frequency,
                RawValue = rawValue,
                DisplayedValue = displayedValue
            };
            Storage.Add(entry);
        }

        /// <summary>
        /// Extracts the data from the device object and writes it as XML to the XmlWriter.
        /// </summary>
        /// <param name="writer">XmlWriter in which data will be written</param>
        /// <remarks>none</remarks>
        public override void ExtractAsXML(XmlWriter writer)
        {
            foreach (ReportEntry entry in Storage)
            {
                writer.WriteStartElement(CHP_CalibrationHistoryPanelElementName);
                writer.WriteAttributeString(CHP_IdElementName, entry.ID.ToString());
                writer.WriteAttributeString(CHP_DateElementName, entry.Date.ToString());
                writer.WriteAttributeString(CHP_ActionElementName, entry.Action.ToString());
                writer.WriteAttributeString(CHP_LevelElementName, entry.Level);
                writer.WriteAttributeString(CHP_SerialNumberElementName, entry.SerialNumber);
                writer.WriteAttributeString(CHP_CertificationDateElementName, entry.CertificationDate.ToString());
                writer.WriteAttributeString(CHP_FrequencyElementName, entry.Frequency.ToString());
                writer.WriteAttributeString(CHP_RawElementName, entry.RawValue.ToString());
                writer.WriteAttributeString(CHP_RawTypeElementName, entry.RawValue.GetType().FullName);
                writer.WriteAttributeString(CHP_DisplayedElementName, entry.DisplayedValue);
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Parses the template element and reads the calibration history entries, populating
        /// the report object with those values.
        /// </summary>
        public override void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, string deviceModelType, bool bFromTemplate)
        {
            if (node == null)
                return;

            Storage.Clear();

            var cellElements = node.SelectNodes("allelin:Element", nsMgr);
            foreach (XmlElement childNode in cellElements)
            {
                int id = LoadAttribute(childNode, CHP_IdElementName, 0);
                object date = LoadAttribute<object>(childNode, CHP_DateElementName, "1/1/2000 0:0:00 AM");
                string action = LoadAttribute(childNode, CHP_ActionElementName, "Calibration");
                string level = LoadAttribute(childNode, CHP_LevelElementName, string.Empty);
                string serialNumber = LoadAttribute(childNode, CHP_SerialNumberElementName, string.Empty);
                object certDate = LoadAttribute<object>(childNode, CHP_CertificationDateElementName, "1/1/2000 0:0:00 AM");
                object freq = LoadAttribute<object>(childNode, CHP_FrequencyElementName, 0);

                AddRecord(id, date, action, level, serialNumber, certDate, freq, string.Empty, string.Empty);
            }
        }
    }
}
