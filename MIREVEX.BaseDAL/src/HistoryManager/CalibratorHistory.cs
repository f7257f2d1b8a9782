/*
 * Defines two record types and a singleton manager for each: calibrator model types keyed by a
 * numeric ID, and calibrators keyed by serial number. Each manager maps its record's four fields
 * to XML attributes with the same names as the DAL columns. It builds records from XML elements or
 * data rows and turns them back into XML attributes or four-value rows in column order. GetManager
 * creates each manager once under a lock and calls LoadTable on it. New model types start with ID
 * -1 until SanityCheckRows renumbers them. ID 1 is the read-only unknown model, which the defaults
 * seed and which calibrators take as their default model type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using MIREVEX.CommonClasses;
using DMS.DataTables;

namespace MIREVEX.BaseDAL.HistoryManager
{
    /// <summary>
    /// Class to represent Calibrator Model type information record
    /// </summary>
    public class CalibratorModelTypesInfo : BaseHistoryRecord
    {
        protected override Type MyType
        {
            get
            {
                return typeof(CalibratorModelTypesInfo);
            }
        }

        /// <summary>
        /// Each setter passes these names to NotifyPropertyChanged, and each name is spelled the
        /// same as its property.
        /// </summary>
        public const string CalibratorModelTypeIDColumnName = "CalibratorModelTypeID";
        public const string ModelNameColumnName = "ModelName";
        public const string ManufacturerIDColumnName = "ManufacturerID";
        public const string QuestPartNumberColumnName = "QuestPartNumber";

        #region Properties
        private int _calibratorModelTypeID;

        /// <summary>
        /// Setting this value through the property raises a change notification, but the
        /// four-argument constructor writes the fields directly and raises none.
        /// </summary>
        public int CalibratorModelTypeID
        {
            get { return _calibratorModelTypeID; }
            set 
            {
                _calibratorModelTypeID = value;
                this.NotifyPropertyChanged(CalibratorModelTypeIDColumnName);
            }
        }

        private string _modelName = string.Empty;

        [EditorSettings("Name:", 0, 10, 6, 60, 120)]
        [TDisplayName("Model Name")]
        public string ModelName
        {
            get { return _modelName; }
            set 
            {
                _modelName = value;
                this.NotifyPropertyChanged(ModelNameColumnName);
            }
        }

        private int _manufacturerID;

        /// <summary>
        /// Stored as a foreign key; the attribute names the manufacturers table together with its
        /// ID and display-name columns.
        /// </summary>
        [TDisplayName("Manufacturer")]
        [EditorSettings("Mfg:", 0, 210, 6, 60, 320)]
        [DalMapping("tblManufacturers", "ManufacturerID", "ManufacturerName", "Manage Manufacturers")]
        public int ManufacturerID
        {
            get { return _manufacturerID; }
            set 
            {
                _manufacturerID = value;
                this.NotifyPropertyChanged(ManufacturerIDColumnName);
            }
        }

        private string _questPartNumber = string.Empty;

        [EditorSettings("P/N:", 1, 330, 6, 60, 120)]
        [TDisplayName("Quest Part Number")]
        public string QuestPartNumber
        {
            get { return _questPartNumber; }
            set 
            {
                _questPartNumber = value;
                this.NotifyPropertyChanged(QuestPartNumberColumnName);
            }
        }

        #endregion 

        #region IHistoryRecord Members

        /// <summary>
        /// The key is the numeric ID as text, so it matches what the manager's GetKey returns for
        /// the same record.
        /// </summary>
        public override string KeyValue
        {
            get
            {
                return _calibratorModelTypeID.ToString();
            }
        }

        #endregion

        /// <summary>
        /// Orders model types by numeric ID. The cast throws InvalidCastException if obj is a
        /// different record type.
        /// </summary>
        protected override int ChildCompareTo(Object obj)
        {
            CalibratorModelTypesInfo CMTInfo = (CalibratorModelTypesInfo)obj;

            return _calibratorModelTypeID.CompareTo(CMTInfo._calibratorModelTypeID);
        }

        #region Public Methods

        /// <summary>
        /// Chains to the full constructor with ID 0, empty strings and manufacturer 0, so IsEmpty
        /// is true for a record built this way.
        /// </summary>
        public CalibratorModelTypesInfo()
            : this(0, string.Empty, 0, string.Empty)
        {
        }

        public CalibratorModelTypesInfo(int calibratorModelTypeID,
                                string modelName,
                                int manufacturerID,
                                string questPartNumber
                                )
        {
            _calibratorModelTypeID = calibratorModelTypeID;
            _modelName = modelName;
            _manufacturerID = manufacturerID;
            _questPartNumber = questPartNumber;
        }

        /// <summary>
        /// The ID is left out on purpose, so a record counts as empty whatever ID it holds,
        /// including the -1 that MakeNewEntry assigns.
        /// </summary>
        public override bool IsEmpty
        {
            get 
            {
                return 
                       string.IsNullOrEmpty(_modelName) &&
                       _manufacturerID == 0 &&
                       string.IsNullOrEmpty(_questPartNumber);
            }
        }

        /// <summary>
        /// The model name is the text shown for this record, for example "AC-300".
        /// </summary>
        public override string ToString()
        {
            return _modelName;
        }

        #endregion Public Methods

    }

    /// <summary>
    /// Manager for Calibrator Model Types
    /// </summary>
    public class CalibratorModelTypesHistoryManager : BaseHistoryManager
    {
        #region Member Variables

        /// <summary>
        /// Both managers lock on a string with the same literal value.
        /// </summary>
        private static readonly string _syncRoot = "SyncRoot";
        private static CalibratorModelTypesHistoryManager _instance = null;

        public const string UntranslatedTitle = "Manage Calibrator Model Types";
        public const string UntranslatedEntryText = "Calibrator Model Type";
        public const string DalMappingTable = "tblCalibratorModelTypes";

        /// <summary>
        /// The order here must match the order of values in MakeDataRow.
        /// </summary>
        public static readonly string[] DalMappingColumns =  new[] { "CalibratorModelTypeID", "ModelName", "ManufacturerID", "QuestPartNumber"};

        //Specified in the XML file:
        private static readonly string _xmlFileName = "CalibratorModelTypesHistory.xml";
        /// <summary>
        /// The element name that XML entries for this table are read from and written to.
        /// </summary>
        private static readonly string _xmlRootPath = "CalibratorTypes";

        /// <summary>
        /// The XML attribute names equal the DAL column names, so BuildEntry, WriteEntryToXml and
        /// the row loader all use one set of constants.
        /// </summary>
        private const string CalibratorTypeIDAttributeName = "CalibratorModelTypeID";
        private const string ModelNameAttributeName = "ModelName";
        private const string ManufacturerIDAttributeName = "ManufacturerID";
        private const string QuestPartNumberAttributeName = "QuestPartNumber";

        /// <summary>
        /// CalbratorModelTypeID for Unknown Calibrator.  Entered through Edit.
        /// </summary>
        public static readonly int UnknownCalibratorID = 1;

        #endregion Member Variables

        #region Constructors

        private CalibratorModelTypesHistoryManager()
            : base()
        {
        }

        /// <summary>
        /// Only the first call constructs the manager and calls LoadTable, and it does this inside
        /// the lock. Every later call returns that same instance.
        /// </summary>
        public static CalibratorModelTypesHistoryManager GetManager()
        {
            lock (_syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new CalibratorModelTypesHistoryManager();
                    _instance.LoadTable();
                }
                    
                return _instance;
            }
        }

        #endregion Constructors
   
        #region BaseHistoryManager Members

        /// <summary>
        /// _rootDirectory comes from the base class, so the file sits in the shared history
        /// directory.
        /// </summary>
        protected override string XMLFileName
        {
            get { return Path.Combine(_rootDirectory, _xmlFileName); }
        }

        protected override string ChildElementName
        {
            get
            {
                return _xmlRootPath;
            }
        }

        public override Type RecordType
        {
            get
            {
                return typeof(CalibratorModelTypesInfo);
            }
        }

        /// <summary>
        /// Name of the DAL table.
        /// </summary>
        public override string DalTableName
        {
            get
            {
                return DalMappingTable;
            }
        }

        /// <summary>
        /// String array of column names used to query the DAL
        /// </summary>
        public override string[] DalColumnNames
        {
            get
            {
                return DalMappingColumns;
            }
        }

        /// <summary>
        /// String containing the title of the dialog
        /// </summary>
        public override string Title
        {
            // The title is translated again on every read, so it follows the current localizer
            // language.
            get { return MIREVEX.Localizer.MIREVEXLocalizer.TranslateString(UntranslatedTitle); }
        }

        /// <summary>
        /// String containing the name of an entry
        /// </summary>
        public override string EntryText
        {
            get { return MIREVEX.Localizer.MIREVEXLocalizer.TranslateString(UntranslatedEntryText); }
        }

        /// <summary>
        /// Only the entry with ID 1 is read-only, which protects the "Unknown Calibrator" model
        /// that calibrators use as their default type.
        /// </summary>
        public override bool IsRecordReadonly(BaseHistoryRecord entry)
        {
            CalibratorModelTypesInfo CMTInfo = (CalibratorModelTypesInfo)entry;

            return CMTInfo.CalibratorModelTypeID == UnknownCalibratorID;
        }

        public override void SetProperties()
        {
            BaseHistoryRecord.SetProperties(typeof(CalibratorModelTypesInfo));
        }

        /// <summary>
        /// Returns the same value as the record's KeyValue.
        /// </summary>
        protected override string GetKey(BaseHistoryRecord entry)
        {
            CalibratorModelTypesInfo calModTypesInfo = (CalibratorModelTypesInfo)entry;

            return calModTypesInfo.CalibratorModelTypeID.ToString();
        }

        /// <summary>
        /// Accepts the entry only if it is a model-type record and FindRecord finds no existing
        /// record with the same ID. A cast failure yields false rather than throwing.
        /// </summary>
        protected override bool IsValidEntry(BaseHistoryRecord entry)
        {
            CalibratorModelTypesInfo calModTypesInfo = entry as CalibratorModelTypesInfo;

            bool ret = calModTypesInfo != null
                       && this.FindRecord(CalibratorTypeIDAttributeName, calModTypesInfo.CalibratorModelTypeID.ToString()) == null;

            return ret;
        }

        /// <summary>
        /// MakeNewEntry first sets the ID to -1, and the value parsed from the element then
        /// overwrites it.
        /// </summary>
        protected override BaseHistoryRecord BuildEntry(XmlElement element)
        {
            CalibratorModelTypesInfo entry = (CalibratorModelTypesInfo)MakeNewEntry();

            // A missing ID attribute becomes 0, not -1, so SanityCheckRows does not renumber it.
            // Convert.ToInt32 throws FormatException on non-numeric text.
            entry.CalibratorModelTypeID = Convert.ToInt32(LoadAttribute(element, CalibratorTypeIDAttributeName, "0"));
            entry.ModelName = LoadAttribute(element, ModelNameAttributeName, string.Empty);
            entry.ManufacturerID = Convert.ToInt32(LoadAttribute(element, ManufacturerIDAttributeName, "0"));
            entry.QuestPartNumber = LoadAttribute(element, QuestPartNumberAttributeName, string.Empty);

            return entry;
        }

        /// <summary>
        /// The direct casts need the row to hold a boxed Int32 and a string in these columns; any
        /// other stored type throws InvalidCastException.
        /// </summary>
        protected override BaseHistoryRecord MakeNewEntry(DMS.DataTables.DMSDataRow row)
        {
            CalibratorModelTypesInfo entry = (CalibratorModelTypesInfo)MakeNewEntry();

            entry.CalibratorModelTypeID = (int)LoadRowValue(row, CalibratorTypeIDAttributeName, 0);
            entry.ModelName = (string)LoadRowValue(row, ModelNameAttributeName, string.Empty);
            entry.ManufacturerID= (int)LoadRowValue(row, ManufacturerIDAttributeName, 0);
            entry.QuestPartNumber = (string)LoadRowValue(row, QuestPartNumberAttributeName, string.Empty);

            return entry;
        }

        /// <summary>
        /// The values follow DalMappingColumns order: ID, model name, manufacturer ID, part number.
        /// </summary>
        public override object[] MakeDataRow(BaseHistoryRecord record)
        {
            CalibratorModelTypesInfo entry = (CalibratorModelTypesInfo)record;

            object[] ret = new object[]
            {
                entry.CalibratorModelTypeID,
                entry.ModelName,
                entry.ManufacturerID,
                entry.QuestPartNumber
            };

            return ret;

        }

        /// <summary>
        /// Make sure we don't conflict with an existing index
        /// </summary>
        protected override void SanityCheckRows()
        {
            // Dig out the highest existing index.  Start at 1 in case this is empty
            int highestIndex = 1;
            // First pass: find the largest ID, starting from 1 so that new IDs never go below 2,
            // even when no row has a positive ID.
            foreach (CalibratorModelTypesInfo row in _rows)
            {
                highestIndex = Math.Max(highestIndex, row.CalibratorModelTypeID);
            }

            // Ok.  Anything with a negative index because it was newly added gets the next higher number.
            foreach (CalibratorModelTypesInfo row in _rows)
            {
                // Second pass: only rows still marked -1, the new entries, are given IDs. Other
                // values, including 0, are left as they are.
                if (row.CalibratorModelTypeID == -1)
                {
                    // Pre-increment hands out consecutive IDs above the highest one. For example,
                    // with IDs 1 to 4 and two new rows, the new rows get 5 and 6.
                    row.CalibratorModelTypeID = ++highestIndex;
                }
            }
        }

        /// <summary>
        /// The -1 marks the entry as not yet numbered until SanityCheckRows gives it a real ID.
        /// </summary>
        protected override BaseHistoryRecord MakeNewEntry()
        {
            CalibratorModelTypesInfo calModTypesInfo = new CalibratorModelTypesInfo();

            // initialize some values
            calModTypesInfo.CalibratorModelTypeID = -1;

            return calModTypesInfo;
        }

        /// <summary>
        /// Writes the four attributes under the same names that BuildEntry reads, so a record
        /// survives a save and reload unchanged.
        /// </summary>
        protected override void WriteEntryToXml(XmlWriter writer, BaseHistoryRecord entry)
        {
            CalibratorModelTypesInfo calibratorModelTypesInfo = (CalibratorModelTypesInfo)entry;

            writer.WriteAttributeString(CalibratorTypeIDAttributeName, calibratorModelTypesInfo.CalibratorModelTypeID.ToString());
            writer.WriteAttributeString(ModelNameAttributeName, calibratorModelTypesInfo.ModelName);
            writer.WriteAttributeString(ManufacturerIDAttributeName, calibratorModelTypesInfo.ManufacturerID.ToString());
            writer.WriteAttributeString(QuestPartNumberAttributeName, calibratorModelTypesInfo.QuestPartNumber);
        }

        /// <summary>
        /// Seeds four model types with fixed IDs 1 to 4 and manufacturer ID 1. ID 1 must stay the
        /// unknown model because IsRecordReadonly and CalibratorRecord's default depend on it.
        /// </summary>
        protected override void UpdateWithDefaults()
        {
            List<CalibratorModelTypesInfo> calibratorsList = new List<CalibratorModelTypesInfo>()  
            {
                new CalibratorModelTypesInfo(1, "Unknown Calibrator", 1, string.Empty),
                new CalibratorModelTypesInfo(2, "AC-300", 1, string.Empty),
                new CalibratorModelTypesInfo(3, "QC-10", 1, string.Empty),
                new CalibratorModelTypesInfo(4, "QC-20", 1, string.Empty)
            };
            
            foreach (CalibratorModelTypesInfo record in calibratorsList)
            {
                // Appends to _rows without clearing it or checking for records that already exist.
                _rows.Add(record);
            }
        }

        #endregion BaseHistoryManager Members
    }

    /// <summary>
    /// Class to represent calibrator information record
    /// </summary>
    public class CalibratorRecord : BaseHistoryRecord
    {
        protected override Type MyType
        {
            get
            {
                return typeof(CalibratorRecord);
            }
        }

        /// <summary>
        /// These names match the property names and the DAL column names used by
        /// CalibratorHistoryManager.
        /// </summary>
        public const string CalibratorNameColumnName = "CalibratorName";
        public const string SerialNumberColumnName = "SerialNumber";
        public const string CalibratorModelTypeIDColumnName = "CalibratorModelTypeID";
        public const string FirmwareRevColumnName = "FirmwareRev";

        #region Properties

        private string _calibratorName = string.Empty;

        [TDisplayName("Calibrator Name")]
        [EditorSettings("Name:", 0, 10, 6, 60, 120)]
        public string CalibratorName
        {
            get { return _calibratorName; }
            set 
            {
                _calibratorName = value;
                this.NotifyPropertyChanged(CalibratorNameColumnName);
            }
        }

        private string _serialNumber = string.Empty;

        [EditorSettings("S/N:", 0, 310, 6, 60, 120)]
        [TDisplayName("Serial Number")]
        public string SerialNumber
        {
            get { return _serialNumber; }
            set 
            {
                _serialNumber = value;
                this.NotifyPropertyChanged(SerialNumberColumnName);
            }
        }

        /// <summary>
        /// The default is the unknown model type rather than 0, and IsEmpty relies on that same
        /// value.
        /// </summary>
        private int _calibratorModelTypeID = CalibratorModelTypesHistoryManager.UnknownCalibratorID;

        /// <summary>
        /// The table, key column and title here must match CalibratorModelTypesHistoryManager's
        /// DalMappingTable, its ID and name columns, and its UntranslatedTitle.
        /// </summary>
        [TDisplayName("Calibrator Model Type")]
        [DalMapping("tblCalibratorModelTypes", "CalibratorModelTypeID", "ModelName", "Manage Calibrator Model Types")]
        [EditorSettings("Model:", 1, 10, 6, 60, 300)]
        public int CalibratorModelTypeID
        {
            get { return _calibratorModelTypeID; }
            set 
            {
                _calibratorModelTypeID = value;
                this.NotifyPropertyChanged(CalibratorModelTypeIDColumnName);
            }
        }

        private string _firmwareRev = string.Empty;

        [EditorSettings("Rev:", 1, 310, 6, 60, 120)]
        [TDisplayName("Firmware Rev")]
        public string FirmwareRev
        {
            get { return _firmwareRev; }
            set 
            {
                _firmwareRev = value;
                this.NotifyPropertyChanged(FirmwareRevColumnName);
            }
        }

        #endregion 

        public CalibratorRecord()
            : base()
        {
        }

        #region IHistoryRecord Members

        /// <summary>
        /// Calibrators are keyed by serial number, so two records with the same serial number have
        /// the same key.
        /// </summary>
        public override string KeyValue
        {
            get
            {
                return _serialNumber;
            }
        }

        #endregion

        /// <summary>
        /// Compares serial numbers ignoring case, so "ab12" and "AB12" sort as equal.
        /// </summary>
        protected override int ChildCompareTo(Object obj)
        {
            CalibratorRecord calInfo = (CalibratorRecord)obj;

            return String.Compare(_serialNumber, calInfo._serialNumber, true);
        }

        /// <summary>
        /// A record with no text fields and the default unknown model type counts as empty. Any
        /// other model type makes it non-empty.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return 
                     String.IsNullOrEmpty(_calibratorName) && 
                     String.IsNullOrEmpty(_serialNumber) &&
                     _calibratorModelTypeID == CalibratorModelTypesHistoryManager.UnknownCalibratorID &&
                     String.IsNullOrEmpty(_firmwareRev);
            }
        }

        public override string ToString()
        {
            return _serialNumber;
        }

    }

    /// <summary>
    /// Manager for calibrators
    /// </summary>
    public class CalibratorHistoryManager : BaseHistoryManager
    {
        private static readonly string _syncRoot = "SyncRoot";
        private static CalibratorHistoryManager _instance = null;

        /// <summary>
        /// Has the same value as the record's SerialNumberColumnName and the private
        /// SerialNumberAttributeName.
        /// </summary>
        public static readonly string SerialNumberColumnName = "SerialNumber";

        public const string UntranslatedTitle = "Manage Calibrators";
        public const string UntranslatedEntryText = "Calibrator";
        public const string DalMappingTable = "tblCalibrators";

        public static readonly string[] DalMappingColumns =  new[] { "CalibratorName", "SerialNumber", "CalibratorModelTypeID", "FirmwareRev"};

        //Specified in the XML file:
        private static readonly string _xmlFileName = "CalibratorHistory.xml";
        private static readonly string _xmlRootPath = "Calibrator";

        private const string CalibratorNameAttributeName = "CalibratorName";
        private const string SerialNumberAttributeName = "SerialNumber";
        private const string CalibratoreModelTypeIDAttributeName = "CalibratorModelTypeID";
        private const string FirmwareRevAttributeName = "FirmwareRev";

        private CalibratorHistoryManager()
            : base()
        {
        }

        /// <summary>
        /// Only the first call constructs the manager and calls LoadTable, inside the lock; every
        /// later call returns that same instance.
        /// </summary>
        public static CalibratorHistoryManager GetManager()
        {
            lock (_syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new CalibratorHistoryManager();
                    _instance.LoadTable();
                }

                return _instance;
            }
        }

        #region BaseHistoryManager Members

        protected override string XMLFileName
        {
            get { return Path.Combine(_rootDirectory, _xmlFileName); }
        }

        protected override string ChildElementName
        {
            get
            {
                return _xmlRootPath;
            }
        }

        public override Type RecordType
        {
            get
            {
                return typeof(CalibratorRecord);
            }
        }

        /// <summary>
        /// Name of the DAL table.
        /// </summary>
        public override string DalTableName
        {
            get
            {
                return DalMappingTable;
            }
        }

        /// <summary>
        /// String array of column names used to query the DAL
        /// </summary>
        public override string[] DalColumnNames
        {
            get
            {
                return DalMappingColumns;
            }
        }

        /// <summary>
        /// String containing the title of the dialog
        /// </summary>
        public override string Title
        {
            get { return MIREVEX.Localizer.MIREVEXLocalizer.TranslateString(UntranslatedTitle); }
        }

        /// <summary>
        /// String containing the name of an entry
        /// </summary>
        public override string EntryText
        {
            get { return MIREVEX.Localizer.MIREVEXLocalizer.TranslateString(UntranslatedEntryText); }
        }

        public override void SetProperties()
        {
            BaseHistoryRecord.SetProperties(typeof(CalibratorRecord));
        }

        protected override string GetKey(BaseHistoryRecord entry)
        {
            CalibratorRecord calInfo = (CalibratorRecord)entry;
            return calInfo.SerialNumber;
        }

        /// <summary>
        /// Accepts the entry only if it is a calibrator record and FindRecord finds no existing
        /// record with the same serial number.
        /// </summary>
        protected override bool IsValidEntry(BaseHistoryRecord entry)
        {
            CalibratorRecord calInfo = entry as CalibratorRecord;

            bool ret = calInfo != null
                       && this.FindRecord(SerialNumberAttributeName, calInfo.SerialNumber) == null;

            return ret;
        }

        /// <summary>
        /// Unlike the model-type manager, no ID placeholder is needed, because the key is the
        /// serial number read from the element.
        /// </summary>
        protected override BaseHistoryRecord BuildEntry(XmlElement element)
        {
            CalibratorRecord entry = (CalibratorRecord)MakeNewEntry();

            entry.CalibratorName = LoadAttribute(element, CalibratorNameAttributeName, string.Empty);
            entry.SerialNumber = LoadAttribute(element, SerialNumberAttributeName, string.Empty);
            // A missing model-type attribute gives 0, not the unknown-model ID 1 that a new record
            // starts with, so such a record is not empty under IsEmpty.
            entry.CalibratorModelTypeID = Convert.ToInt32(LoadAttribute(element, CalibratoreModelTypeIDAttributeName, "0"));
            entry.FirmwareRev = LoadAttribute(element, FirmwareRevAttributeName, string.Empty);

            return entry;
        }

        /// <summary>
        /// The string and Int32 casts need the row columns to hold exactly those types, or an
        /// InvalidCastException is thrown.
        /// </summary>
        protected override BaseHistoryRecord MakeNewEntry(DMS.DataTables.DMSDataRow row)
        {
            CalibratorRecord entry = (CalibratorRecord)MakeNewEntry();

            entry.CalibratorName = (string)LoadRowValue(row, CalibratorNameAttributeName, string.Empty);
            entry.SerialNumber = (string)LoadRowValue(row, SerialNumberAttributeName, string.Empty);
            entry.CalibratorModelTypeID = (int)LoadRowValue(row, CalibratoreModelTypeIDAttributeName, 0);
            entry.FirmwareRev = (string)LoadRowValue(row, FirmwareRevAttributeName, string.Empty);

            return entry;
        }

        /// <summary>
        /// The values follow DalMappingColumns order: name, serial number, model type ID, firmware
        /// revision.
        /// </summary>
        public override object[] MakeDataRow(BaseHistoryRecord record)
        {

            CalibratorRecord entry = (CalibratorRecord)record;

            object[] ret = new object[]
            {
                entry.CalibratorName,
                entry.SerialNumber,
                entry.CalibratorModelTypeID,
                entry.FirmwareRev
            };

            return ret;

        }

        /// <summary>
        /// The new record starts with empty strings and the unknown model type, which is the state
        /// IsEmpty treats as empty.
        /// </summary>
        protected override BaseHistoryRecord MakeNewEntry()
        {
            CalibratorRecord entry = new CalibratorRecord();
  
            return entry;
        }

        protected override void WriteEntryToXml(XmlWriter writer, BaseHistoryRecord entry)
        {
            CalibratorRecord calibratorinfo = (CalibratorRecord)entry;

            writer.WriteAttributeString(CalibratorNameAttributeName, calibratorinfo.CalibratorName);
            writer.WriteAttributeString(SerialNumberAttributeName, calibratorinfo.SerialNumber);
            writer.WriteAttributeString(CalibratoreModelTypeIDAttributeName, calibratorinfo.CalibratorModelTypeID.ToString());
            writer.WriteAttributeString(FirmwareRevAttributeName, calibratorinfo.FirmwareRev);
        }

        /// <summary>
        /// No calibrators are seeded, so a new table starts with no rows.
        /// </summary>
        protected override void UpdateWithDefaults()
        {
            //No defaults
            return;
        }
        #endregion BaseHistoryManager Members

    }
}
