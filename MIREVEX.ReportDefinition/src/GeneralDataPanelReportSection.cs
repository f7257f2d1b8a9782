using System;
using System.Collections.Generic;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses;

namespace MIREVEX.ReportDefinition
{
    public class GeneralDataPanelReportSection : BaseReportSection
    {
        #region XML hardcoding

        const string GDP_GeneralDataPanelElementName = "Item";
        const string GDP_IsMeasurementElementName = "IsMeasurement";
        const string GDP_IsMeasurementTypeElementName = "IsMeasurementType";
        const string GDP_IdElementName = "ID";
        const string GDP_IdTypeElementName = "IDType";
        const string GDP_NameElementName = "Name";
        const string GDP_MeterElementName = "Meter";
        const string GDP_MeterTypeElementName = "MeterType";
        const string GDP_MeterNameElementName = "MeterName";
        const string GDP_FilterElementName = "Filter";
        const string GDP_FilterTypeElementName = "FilterType";
        const string GDP_FilterNameElementName = "FilterName";
        const string GDP_FilterNameTypeElementName = "FilterNameType";
        const string GDP_RawTypeElementName = "RawType";
        const string GDP_RawElementName = "Raw";
        const string GDP_DisplayedElementName = "Display";
        #endregion

        /// <summary>
        /// Contains a single row of report information
        /// </summary>
        public class ReportEntry
        {
            /// <summary>
            /// Determines whether or not the row is a measurement row or a setting row.  Measurements are captured from a device
            /// while the settings are simply information about the device that can be captured from the device object
            /// </summary>
            public bool IsMeasurement { get; set; }
            /// <summary>
            /// Identification number of the measurement type associated with the report row.
            /// </summary>
            /// <value>none</value>
            /// <returns>none</returns>
            public int ID { get; set; }
            /// <summary>
            /// The name of the measurement type that is being reported (i.e. Leq, LZpk, LAmax)
            /// </summary>
            /// <value>none</value>
            /// <returns>none</returns>
            public string Name { get; set; }
            /// <summary>
            /// The meter of the measurement type that is being reported
            /// </summary>
            public object Meter { get; set; }
            public string MeterName { get; set; }
            /// <summary>
            /// The filter that has been applied to the measurement type.
            /// </summary>
            /// <value>none</value>
            /// <returns>none</returns>
            public object Filter { get; set; }
            public object FilterName { get; set; }
            /// <summary>
            /// The raw values associated with the row information.
            /// </summary>
            /// <value>none</value>
            /// <returns>none</returns>
            public object RawValue { get; set; }
            /// <summary>
            /// The translated/displayable value of a row that is converted to a displayable string.  Typically, the
            /// raw value associated with the row is put through a translator to make it ready for a GUI's consumption.
            /// </summary>
            /// <value>none</value>
            /// <returns>none</returns>
            public string DisplayedValue { get; set; }
        }

        public List<GeneralDataPanelReportSection.ReportEntry> Storage = new List<ReportEntry>();

        /// <summary>
        /// Adds a new General Data Panel row to the report.
        /// </summary>
        /// <param name="isMeasurement">true if the row is a measurement</param>
        /// <param name="id">The identification number of the measurement row</param>
        /// <param name="name">The name of the row (i.e. Leq, LCpk, LSxS)</param>
        /// <param name="meter">The meter that will be applied to the row</param>
        /// <param name="filter">The filter that will be applied to the row</param>
        /// <param name="rawValue">The raw value of the row</param>
        /// <param name="displayedValue">The displayed value of the row</param>
        public void AddRecord(bool isMeasurement, int id, string name, object meter, string meterName, object filter, object filterName, object rawValue, string displayedValue)
        {
            ReportEntry entry = new ReportEntry
            {
                IsMeasurement = isMeasurement,
                ID = id,
                Name = name,
                Meter = meter,
                MeterName = meterName,
                Filter = filter,
                FilterName = filterName,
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
                writer.WriteStartElement(GDP_GeneralDataPanelElementName);
                writer.WriteAttributeString(GDP_IsMeasurementElementName, entry.IsMeasurement.ToString());
                writer.WriteAttributeString(GDP_IsMeasurementTypeElementName, entry.IsMeasurement.GetType().FullName);

                writer.WriteAttributeString(GDP_IdElementName, entry.ID.ToString());
                writer.WriteAttributeString(GDP_IdTypeElementName, entry.ID.GetType().FullName);

                writer.WriteAttributeString(GDP_NameElementName, entry.Name);

                writer.WriteAttributeString(GDP_MeterElementName, entry.Meter.ToString());
                writer.WriteAttributeString(GDP_MeterTypeElementName, entry.Meter.GetType().FullName);
                writer.WriteAttributeString(GDP_MeterNameElementName, entry.MeterName == string.Empty ? "--" : entry.MeterName);

                if (entry.Filter != null && Convert.ToInt32(entry.Filter) != 0)
                {
                    writer.WriteAttributeString(GDP_FilterElementName, entry.Filter.ToString());
                    writer.WriteAttributeString(GDP_FilterTypeElementName, entry.Filter.GetType().FullName);
                    writer.WriteAttributeString(GDP_FilterNameElementName, Convert.ToString(entry.FilterName));
                    writer.WriteAttributeString(GDP_FilterNameTypeElementName, entry.FilterName.GetType().ToString());
                }
                writer.WriteAttributeString(GDP_RawElementName, entry.RawValue.ToString());
                writer.WriteAttributeString(GDP_RawTypeElementName, entry.RawValue.GetType().FullName);
                writer.WriteAttributeString(GDP_DisplayedElementName, entry.DisplayedValue);
                writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Parses the template element and looks for elements qualified with the family type, meters, filters, etc and populates
        /// the report object with those values.
        /// </summary>
        public override void ParseTemplateSectionElements(XmlElement node, XmlNamespaceManager nsMgr, string deviceModelType, bool bFromTemplate)
        {
            if (node == null)
                return;

            string meterFilter = string.Empty;
            if(this.AvailableMeters.Count > 0)
            {
                foreach (int meter in this.AvailableMeters)
                    meterFilter += "@Meter='" + meter + "' or ";
                meterFilter = meterFilter.Remove(meterFilter.Length - 4, 4);
                meterFilter = " and (" + meterFilter + ")";
            }

            if (deviceModelType == DeviceModelTypes.BackgroundMonitor.ToString())
                meterFilter = meterFilter.Replace("Meter='0'", "Meter='-1'");

            string modelFilter = string.Empty;
            if (deviceModelType == DeviceModelTypes.NoisePro.ToString() || deviceModelType == DeviceModelTypes.NoisePro_DL.ToString() ||
                deviceModelType == DeviceModelTypes.NoisePro_DLX.ToString() || deviceModelType == DeviceModelTypes.NoisePro_DLX_1.ToString())
            {
                modelFilter = " and ( count(@Model)=0 or contains( @Model, 'NoisePro' ) )";
            }
            else if (deviceModelType == DeviceModelTypes.Edge_eg_5.ToString() || deviceModelType == DeviceModelTypes.Edge.ToString())
            {
                modelFilter = " and ( count(@Model)=0 or contains( @Model, 'Edge' ) )";
            }
            else if (deviceModelType == DeviceModelTypes.SoundPro_SE.ToString() ||deviceModelType == DeviceModelTypes.SoundPro_DL.ToString() ||deviceModelType == DeviceModelTypes.SoundPro_DLX.ToString()) 
            {
                modelFilter = " and ( count(@Model)=0 or contains( @Model, 'SoundPro' ) )";
            }

            string xpath;
            if (!bFromTemplate)
                xpath = "allelin:Element[@Family='" + Family + "'" + meterFilter + modelFilter + "]";
            else
                xpath = "allelin:Element[@Family='" + Family + "'" + meterFilter + modelFilter + " and not(@QuickReport='False')]";
            Storage.Clear();

            XmlNodeList cellElements = node.SelectNodes(xpath, nsMgr);

            foreach (XmlElement childNode in cellElements)
            {
                string category = LoadAttribute(childNode, "Category", string.Empty);
                int id              = LoadAttribute(childNode, GDP_IdElementName, 0);
                string name         = LoadAttribute(childNode, GDP_NameElementName, string.Empty);
                int filterMeterID   =LoadAttribute(childNode, GDP_MeterElementName, -1);
                FilterIDs meterFilterID =
                    (deviceModelType == DeviceModelTypes.SoundPro_DL.ToString() && filterMeterID == 0) ?
                    FilterIDs.A_Weighting :
                    LoadAttribute(childNode, GDP_FilterElementName, FilterIDs.NotSpecified);
                string model = LoadAttribute(childNode, "Model", string.Empty);

                AddRecord(category == "M", id, name, filterMeterID, filterMeterID == -1 ? "--" : (filterMeterID+1).ToString(), meterFilterID, meterFilterID.ToString(), string.Empty, string.Empty);
            }
        }
    }
}
