using System;
using System.Xml;
using System.IO;

using MIREVEX.Localizer;
using DMS.DataTables;

namespace MIREVEX.BaseDAL.HistoryManager
{
    /// <summary>
    /// CertificationHistoryManager class
    /// </summary>
    public class CertificationHistoryManager : BaseHistoryManager
    {
        private static readonly string _syncRoot = "SyncRoot";
        private static CertificationHistoryManager _instance = null;

        public const string UntranslatedTitle = "Manage Certifications";

        public const string UntranslatedEntryText = "Certification";

        public const string DalMappingTable = "tblCertifications";

        public static readonly string[] DalMappingColumns = new string[]
		{
			DeviceSerialNumberColumnName,
			CertificationNumberAttributeName,
			CertificationDateAttributeName,
			PerformedByAttributeName
		};

        private static readonly string _xmlFileName = "CertificationHistory.xml";
        private static readonly string _xmlRootPath = "Certification";
        private const string DeviceIDAttributeName = "SerialNumber";
        private const string DeviceSerialNumberColumnName = "DeviceSerialNumber";
        private const string CertificationDateAttributeName = "CertificationDate";
        private const string CertificationNumberAttributeName = "CertificationNumber";
        private const string PerformedByAttributeName = "PerformedBy";

        /// <summary>
        /// CertificationHistoryManager constructor
        /// </summary>
        private CertificationHistoryManager()
            : base()
        {

        }

        /// <summary>
        /// Gets the type of the records handled by this manager
        /// </summary>
        public override Type RecordType
        {
            get
            {
                return typeof(CertificationInfo);
            }
        }

        /// <summary>
        /// Get a CertificationHistoryManager instance
        /// </summary>
        /// <returns></returns>
        public static CertificationHistoryManager GetManager()
        {
            lock (_syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new CertificationHistoryManager();

                    _instance.LoadTable();
                }
            }

            return _instance;
        }

        /// <summary>
        /// get the XML file name and path
        /// </summary>
        protected override string XMLFileName
        {
            get
            {
                string FileName = System.IO.Path.Combine(_rootDirectory, _xmlFileName);
                return FileName;
            }
        }

        /// <summary>
        /// XML root path to the Child Element
        /// </summary>
        protected override string ChildElementName
        {
            get
            {
                return _xmlRootPath;
            }
        }

        /// <summary>
        /// Gets the database table name
        /// </summary>
        public override string DalTableName
        {
            get
            {
                return DalMappingTable;
            }
        }

        /// <summary>
        /// Gets collaborating dll's data table columns
        /// </summary>
        public override string[] DalColumnNames
        {
            get
            {
                return DalMappingColumns;
            }
        }

        /// <summary>
        /// get the manager title string
        /// </summary>
        public override string Title
        {
            get
            {
                return MIREVEXLocalizer.TranslateString(UntranslatedTitle);
            }
        }

        /// <summary>
        /// Gets the Untranslated Entry Text
        /// </summary>
        public override string EntryText
        {
            get
            {
                return MIREVEXLocalizer.TranslateString(UntranslatedEntryText);
            }
        }

        /// <summary>
        /// Sets the record properties for the certification record type.
        /// </summary>
        public override void SetProperties()
        {
            BaseHistoryRecord.SetProperties(typeof(CertificationInfo));
        }

        /// <summary>
        /// get the key of the XmlNode represented this BaseHistoryRecord
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        protected override string GetKey(BaseHistoryRecord entry)
        {
            CertificationInfo CertificationRecord = (CertificationInfo)entry;

            return CertificationRecord.DeviceSerialNumber.ToString();
        }

        /// <summary>
        /// check if entry is valid
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        protected override bool IsValidEntry(BaseHistoryRecord entry)
        {
            CertificationInfo TestInfo = entry as CertificationInfo;
            if (TestInfo == null)
                return false;

            // device serial number must not be empty and must not already be recorded
            if (TestInfo.DeviceSerialNumber == string.Empty ||
                FindRecord(DeviceIDAttributeName, TestInfo.DeviceSerialNumber.ToString()) != null)
                return false;

            return true;
        }

        /// <summary>
        /// Builds the entry.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        protected override BaseHistoryRecord BuildEntry(XmlElement element)
        {
            CertificationInfo Entry = (CertificationInfo)MakeNewEntry();

            Entry.DeviceSerialNumber = LoadAttribute(element, DeviceIDAttributeName, String.Empty);
            Entry.CertificationDate = Convert.ToDateTime(LoadAttribute(element, CertificationDateAttributeName, DateTime.MinValue.ToString()));
            Entry.CertificationNumber = LoadAttribute(element, CertificationNumberAttributeName, String.Empty);
            Entry.PerformedBy = LoadAttribute(element, PerformedByAttributeName, String.Empty);

            return Entry;
        }

        /// <summary>
        /// Creates a new certification record from a data row
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        protected override BaseHistoryRecord MakeNewEntry(DMSDataRow row)
        {
            CertificationInfo Entry = (CertificationInfo)MakeNewEntry();

            Entry.DeviceSerialNumber = (string)LoadRowValue(row, DeviceSerialNumberColumnName, String.Empty);
            Entry.CertificationDate = (DateTime)LoadRowValue(row, CertificationDateAttributeName, DateTime.MinValue);
            Entry.CertificationNumber = (string)LoadRowValue(row, CertificationNumberAttributeName, String.Empty);
            Entry.PerformedBy = (string)LoadRowValue(row, PerformedByAttributeName, String.Empty);
            return Entry;
        }

        /// <summary>
        /// Makes the data row based on the history record for use in writing the result
        /// to the database.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <returns></returns>
        public override object[] MakeDataRow(BaseHistoryRecord record)
        {
            CertificationInfo Entry = (CertificationInfo)record;

            object[] RowValues = new object[]
			{
				/* From attrDeviceSerialNumber */ Entry.DeviceSerialNumber, 
				/* From attrCertificationNumber */ Entry.CertificationNumber, 
				/* From attrCertificationDate */ Entry.CertificationDate, 
				/* From attrPerformedBy */ Entry.PerformedBy,
			};

            return RowValues;
        }

        /// <summary>
        /// create a new entry
        /// </summary>
        /// <returns></returns>
        protected override BaseHistoryRecord MakeNewEntry()
        {
            CertificationInfo NewInfo = new CertificationInfo();

            return NewInfo;
        }

        /// <summary>
        /// override this method to provide the writeing of each child record.
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="entry"></param>
        protected override void WriteEntryToXml(XmlWriter writer, BaseHistoryRecord entry)
        {
            CertificationInfo CertificationRecord = (CertificationInfo)entry;

            writer.WriteAttributeString(DeviceIDAttributeName, CertificationRecord.DeviceSerialNumber.ToString());
            writer.WriteAttributeString(CertificationDateAttributeName, CertificationRecord.CertificationDate.ToString());
            writer.WriteAttributeString(CertificationNumberAttributeName, CertificationRecord.CertificationNumber);
            writer.WriteAttributeString(PerformedByAttributeName, CertificationRecord.PerformedBy);
        }

        /// <summary>
        /// No need to provide any defaults
        /// </summary>
        protected override void UpdateWithDefaults()
        {
        } 
    }
}
