/*
 * Manages the location history through one shared instance created by GetManager. Each location is
 * stored as a "Location" element with a "Location" attribute in LocationHistory.xml under the root
 * directory, and maps to the one-column tblLocations table. The location string is both the key
 * and the only field, so entries are unique by name, ignoring case. When there is no file, nothing
 * is seeded and the rows currently held are saved to a new file.
 */
using View = System.Collections.Generic.List<MIREVEX.BaseDAL.HistoryManager.BaseHistoryRecord>;
using System.Resources;
using DMS.DataTables;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;

namespace MIREVEX.BaseDAL.HistoryManager
{
	public class LocationHistoryManager : BaseHistoryManager
	{
		private static readonly string _syncRoot = "SyncRoot";
		/// <summary>
		/// Created by GetManager; its LoadTable call reads nothing until the root directory is set.
		/// </summary>
		private static LocationHistoryManager _instance = null;

		public const string UntranslatedTitle = "Manage Locations";
		public const string UntranslatedEntryText = "Location";
		public const string DalMappingTable = "tblLocations";
		public static readonly string[] DalMappingColumns = new string[]
		{
			LocationInfo.LocationColumnName,
		};

		private const string LocationAttributeName = LocationInfo.LocationColumnName;
		private static readonly string _xmlFileName = "LocationHistory.xml";
		private static readonly string _xmlRootPath = "Location";

		public LocationHistoryManager() { }

		public static LocationHistoryManager GetManager()
		{
			// This lock and the base class's lock share one interned string, so the nested lock in
			// LoadTable is re-entered on the same thread.
			lock (_syncRoot)
			{
				if (_instance == null)
				{
					_instance = new LocationHistoryManager();
					_instance.LoadTable();
				}
				return _instance;
			}
		}
		protected override string XMLFileName
		{
			get { return System.IO.Path.Combine(_rootDirectory, _xmlFileName); }
		}
		public override System.Type RecordType
		{
			get { return typeof(LocationInfo); }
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
		protected override string ChildElementName
		{
			get { return _xmlRootPath; }
		}
		public override bool ShowSearchPanel
		{
			get { return true; }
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
				// Translates the attribute name, whose text equals UntranslatedEntryText.
				return MIREVEXLocalizer.TranslateString(LocationAttributeName);
			}
		}
		public override void SetProperties()
		{
			BaseHistoryRecord.SetProperties(typeof(LocationInfo));
		}
		protected override string GetKey(BaseHistoryRecord entry)
		{
			LocationInfo info = (LocationInfo)entry;
			return info.Location;
		}
		protected override bool IsValidEntry(BaseHistoryRecord entry)
		{
			LocationInfo info = entry as LocationInfo;
			// During loading, the check runs against the rows read so far, so an element "lab"
			// that comes after "Lab" is dropped.
			return info != null
				&& !string.IsNullOrEmpty(info.Location)
				&& (FindRecord(LocationAttributeName, info.Location) == null)
				;
		}
		protected override BaseHistoryRecord BuildEntry(System.Xml.XmlElement element)
		{
			LocationInfo info = (LocationInfo)MakeNewEntry();
			info.Location = LoadAttribute(element, LocationAttributeName, string.Empty);
			return info;
		}
		protected override BaseHistoryRecord MakeNewEntry(DMSDataRow row)
		{
			LocationInfo info = (LocationInfo)MakeNewEntry();
			// A null or DBNull column becomes an empty string.
			info.Location = (string)LoadRowValue(row, LocationAttributeName, string.Empty);
			return info;
		}
		public override object[] MakeDataRow(BaseHistoryRecord record)
		{
			LocationInfo info = (LocationInfo)record;
			return new object[] { info.Location };
		}
		protected override BaseHistoryRecord MakeNewEntry()
		{
			LocationInfo info = new LocationInfo();
			return info;
		}
		protected override void WriteEntryToXml(System.Xml.XmlWriter writer, BaseHistoryRecord entry)
		{
			LocationInfo info = (LocationInfo)entry;
			// Writes, for example, Location="Lab" onto the element that UpdateTable has opened.
			writer.WriteAttributeString(LocationAttributeName, info.Location);
		}

		protected override void UpdateWithDefaults()
		{
		}

	}
}
