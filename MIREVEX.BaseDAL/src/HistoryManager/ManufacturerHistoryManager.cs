/*
 * Manages the manufacturer history through one shared instance. Each "Manufacturer" element in
 * ManufacturerHistory.xml stores an ID and a name as attributes, and maps to the two-column
 * tblManufacturers table. Names are the keys, so uniqueness and sorting go by name, ignoring case,
 * while IDs are numbers assigned above the largest existing ID. New entries start with ID -1 until
 * SanityCheckRows numbers them. A missing file is seeded with the entry whose ID is
 * QuestManufacturerID, and IsRecordReadonly then protects that entry.
 */
using View = System.Collections.Generic.List<MIREVEX.BaseDAL.HistoryManager.BaseHistoryRecord>;
using System.Resources;
using DMS.DataTables;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;

namespace MIREVEX.BaseDAL.HistoryManager
{
	public class ManufacturerHistoryManager : BaseHistoryManager
	{
		private static readonly string _syncRoot = "SyncRoot";
		private static ManufacturerHistoryManager _instance   = null;

		public const string UntranslatedTitle = "Manage Manufacturers";
		public const string UntranslatedEntryText = "Manufacturer";
		public const string DalMappingTable = "tblManufacturers";
		public static readonly string[] DalMappingColumns = new string[]
		{
			ManufacturerInfo.ManufacturerIDColumnName,
			ManufacturerInfo.ManufacturerNameColumnName,
		};
		public const string ManufacturerIDColumnName = ManufacturerInfo.ManufacturerIDColumnName;
		public const string ManufacturerNameColumnName = ManufacturerInfo.ManufacturerNameColumnName;
		public static readonly int QuestManufacturerID = 1;
		public static readonly string QuestManufacturerName = "Sample Instruments Corp.";

		private static readonly string _xmlFileName = "ManufacturerHistory.xml";
		private static readonly string _xmlRootPath = "Manufacturer";

		private static readonly string ManufacturerIDAttributeName = ManufacturerIDColumnName;
		private static readonly string ManufacturerNameAttributeName = ManufacturerNameColumnName;

		/// <summary>
		/// Private, so GetManager is the only way to get an instance.
		/// </summary>
		private ManufacturerHistoryManager()
		{
		}
		public static ManufacturerHistoryManager GetManager()
		{
			lock (_syncRoot)
			{
				if (_instance == null)
				{
					_instance = new ManufacturerHistoryManager();
					_instance.LoadTable();
				}
				return _instance;
			}
		}

		protected override string XMLFileName
		{
			get { return System.IO.Path.Combine(_rootDirectory, _xmlFileName); }
		}
		protected override string ChildElementName
		{
			get { return _xmlRootPath; }
		}
		public override System.Type RecordType
		{
			get { return typeof(ManufacturerInfo); }
		}
		public override string DalTableName
		{
			get
			{
				return DalMappingTable;
			}
		}
		public override string[] DalColumnNames
		{
			get
			{
				return DalMappingColumns;
			}
		}
		public override string Title
		{
			get
			{
				return MIREVEXLocalizer.TranslateString(UntranslatedTitle);
			}
		}
		public override string EntryText
		{
			get
			{
				return MIREVEXLocalizer.TranslateString(UntranslatedEntryText);
			}
		}
		public override bool IsRecordReadonly(BaseHistoryRecord entry)
		{
			ManufacturerInfo info = (ManufacturerInfo)entry;
			// Only an entry with ID 1, such as the seeded one, is read-only.
			return info.ManufacturerID == QuestManufacturerID;
		}

		public override void SetProperties()
		{
			BaseHistoryRecord.SetProperties(typeof(ManufacturerInfo));
		}

		protected override string GetKey(BaseHistoryRecord entry)
		{
			ManufacturerInfo info = (ManufacturerInfo)entry;
			return info.ManufacturerName;
		}

		protected override bool IsValidEntry(BaseHistoryRecord entry)
		{
			ManufacturerInfo info = entry as ManufacturerInfo;
			// Checked while loading, against the rows already read, so a repeated name is dropped.
			return info != null
				&& !string.IsNullOrEmpty(info.ManufacturerName)
				&& (FindRecord(ManufacturerNameAttributeName, info.ManufacturerName) == null)
				;
		}

		protected override BaseHistoryRecord BuildEntry(System.Xml.XmlElement element)
		{
			ManufacturerInfo info = (ManufacturerInfo)MakeNewEntry();
			// A missing ID attribute reads as 0. A non-numeric one makes Convert throw, which ends
			// the load in LoadEntriesFromXmlFile with only the rows read before it.
			info.ManufacturerID = System.Convert.ToInt32(LoadAttribute(element, ManufacturerIDAttributeName, "0"));
			info.ManufacturerName = LoadAttribute(element, ManufacturerNameAttributeName, string.Empty);
			return info;
		}


		protected override BaseHistoryRecord MakeNewEntry(DMSDataRow row)
		{
			ManufacturerInfo info = (ManufacturerInfo)MakeNewEntry();
			// The unboxing cast needs an int column; null or DBNull gives 0.
			info.ManufacturerID = (int)LoadRowValue(row, ManufacturerIDAttributeName, 0);
			info.ManufacturerName = (string)LoadRowValue(row, ManufacturerNameAttributeName, string.Empty);
			return info;
		}

		public override object[] MakeDataRow(BaseHistoryRecord record)
		{
			ManufacturerInfo info = (ManufacturerInfo)record;
			return new object[] { info.ManufacturerID, info.ManufacturerName };
		}

		protected override void SanityCheckRows()
		{
			// Example: IDs 1, 4, -1, -1 give next = 4, so the two new rows get 5 and 6. With only
			// -1 rows, next stays 1 and they get 2 and 3.
			int next = 1;
			foreach (ManufacturerInfo info in _rows)
			{
				next = System.Math.Max(next, info.ManufacturerID);
			}
			foreach (ManufacturerInfo info in _rows)
			{
				if (info.ManufacturerID == -1)
				{
					info.ManufacturerID = ++next;
				}
			}
		}

		protected override BaseHistoryRecord MakeNewEntry()
		{
			// -1 marks an ID that has not been assigned yet; SanityCheckRows replaces it.
			return new ManufacturerInfo() { ManufacturerID = -1 };
		}

		protected override void WriteEntryToXml(System.Xml.XmlWriter writer, BaseHistoryRecord entry)
		{
			ManufacturerInfo info = (ManufacturerInfo)entry;
			writer.WriteAttributeString(ManufacturerIDAttributeName, info.ManufacturerID.ToString());
			writer.WriteAttributeString(ManufacturerNameAttributeName, info.ManufacturerName);
		}

		protected override void UpdateWithDefaults()
		{
			ManufacturerInfo info = new ManufacturerInfo()
			{
				ManufacturerID = QuestManufacturerID,
				ManufacturerName = QuestManufacturerName
			};
			// Added to the current list, which LoadEntriesFromXmlFile then saves and reads back.
			_rows.Add(info);
		}

		#region Public utility methods
		public System.Collections.Generic.Dictionary<int, ManufacturerInfo> MakeDictionaryByID()
		{
			LoadTable();
			System.Collections.Generic.Dictionary<int, ManufacturerInfo> result = new System.Collections.Generic.Dictionary<int, ManufacturerInfo>();
			foreach (ManufacturerInfo entry in _rows)
			{
				// Dictionary.Add throws if two rows share the same ID.
				result.Add(entry.ManufacturerID, entry);
			}
			return result; 
		}
		#endregion
	}
}
