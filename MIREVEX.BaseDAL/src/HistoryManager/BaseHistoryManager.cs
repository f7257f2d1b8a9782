/*
 * Keeps a sorted in-memory list of history records and saves it to an XML file under a shared root
 * directory. Subclasses supply the file name, the element name and the mapping between records,
 * XML elements and data rows. The file holds a ManagerData root, then an Info element with the UTC
 * save time, then one child element per record. Records are matched by KeyValue ignoring case, so
 * each key is added only once. Add and delete calls change only the list, and UpdateTable writes
 * it back. Several methods lock a string literal, which is interned and so is the same lock object
 * the other managers use.
 */
using View = System.Collections.Generic.List<MIREVEX.BaseDAL.HistoryManager.BaseHistoryRecord>;
using DMS.DataTables;
using BralaNex.Diagnostics;
using MIREVEX.CommonClasses;
using System.Xml;

namespace MIREVEX.BaseDAL.HistoryManager
{
	/// <summary>
	/// BaseHistoryManager
	/// </summary>
	public abstract class BaseHistoryManager
	{
		private const string ManagerHeader = "ManagerData";
		private const string InfoElementName = "Info";
		private const string SavedAttributeName = "UTCSaved";

		public static readonly string GetManagerMethodName = "GetManager";
		/// <summary>
		/// Shared by all managers; while it is empty, LoadTable reads nothing.
		/// </summary>
		protected static string _rootDirectory = string.Empty;
		private static string _syncRoot = "SyncRoot";

		/// <summary>
		/// Stays sorted when rows are added through AddUnique or AddRecordIfKeyColumnUnique;
		/// loading and UpdateTable(View) replace it in the order given.
		/// </summary>
		protected View _rows = new View();

		#region Manager Protocol

		public static void SetRootDirectory(string directoryName)
		{
			_rootDirectory = directoryName;
		}

		protected abstract string XMLFileName { get; }
		protected abstract string ChildElementName { get; }

		public System.Collections.IList LoadTable()
		{
			lock (_syncRoot)
			{
				// Loads only while the list is empty, so a file with no valid entries is read
				// again on each call.
				if (_rows.Count == 0 && _rootDirectory.Length > 0)
				{
					LoadEntriesFromXmlFile();
				}
			}
			return _rows;
		}

		/// <summary>
		/// Add a row if keycolumn value is not already in db, then update the given field
		/// </summary>
		public void AddUnique(string rootName, string rootText, string fieldNameToUpdate, string valueToUpdate)
		{
			lock (_syncRoot)
			{
				BaseHistoryRecord record = FindRecord(rootName, rootText);
				bool dirty = false;
				// Example: AddUnique("Location", "lab", "Location", "lab") on an empty list adds
				// one record and saves it. The same call made again finds that record, skips the
				// field update because the names match, and writes nothing.
				if (record == null)
				{
					record = MakeNewEntry();
					record.SetField(rootName, rootText);
					_rows.Add(record);
					_rows.Sort();
					dirty = true;
				}
				if (rootName != fieldNameToUpdate)
				{
					record.SetField(fieldNameToUpdate, valueToUpdate);
					dirty = true;
				}
				if (dirty)
				{
					UpdateTable();
				}
			}
		}
		/// <summary>
		/// Builds a record from the row and adds it only if its key is new; the file is not written
		/// here.
		/// </summary>
		public bool AddRowIfKeyColumnUnique(DMSDataRow dsRowToAdd)
		{
			BaseHistoryRecord entryToAdd = MakeNewEntry(dsRowToAdd);
			return AddRecordIfKeyColumnUnique(entryToAdd);
		}
		protected abstract BaseHistoryRecord BuildEntry(System.Xml.XmlElement element);
		protected abstract BaseHistoryRecord MakeNewEntry();
		protected abstract BaseHistoryRecord MakeNewEntry(DMSDataRow row);
		protected abstract void WriteEntryToXml(System.Xml.XmlWriter writer, BaseHistoryRecord entry);
		protected abstract string GetKey(BaseHistoryRecord entry);
		protected abstract bool IsValidEntry(BaseHistoryRecord entry);
		protected abstract void UpdateWithDefaults();

		public object FindValue(string keyColumnName, string keyColumnValue, string returnColumnName)
		{
			object value = null;
			lock (_syncRoot)
			{
				BaseHistoryRecord record = FindRecord(keyColumnName, keyColumnValue);
				if (record != null)
				{
					value = record.GetField(returnColumnName);
				}
			}
			return value;
		}

		#region ProtectedMethods
		protected string LoadAttribute(System.Xml.XmlElement element, string attributeName, string defaultValue)
		{
			if (element == null)
			{
				return defaultValue;
			}
			XmlAttribute attribute = element.Attributes[attributeName];
			string value = (attribute == null) ? defaultValue : attribute.Value;
			return value;
		}

		protected object LoadRowValue(DMSDataRow row, string columnName, object defaultValue)
		{
			object value = row[columnName];
			return (value == null || value == System.DBNull.Value) ? defaultValue : value;
		}
		#endregion
		#endregion

		#region Public Protocol
		public abstract System.Type RecordType { get; }
		public abstract string DalTableName { get; }
		public abstract string[] DalColumnNames { get; }
		public virtual bool ShowSearchPanel
		{
			get { return false; }
		}
		public abstract string Title { get; }
		public abstract string EntryText { get; }
		// return true if the given record may NOT be edited or deleted
		public virtual bool IsRecordReadonly(BaseHistoryRecord entry)
		{
			return false;
		}
		public abstract void SetProperties();
		public abstract object[] MakeDataRow(BaseHistoryRecord record);

		// sanity-check the entry list before it is saved
		protected virtual void SanityCheckRows()
		{
		}

		/// <summary>
		/// String values match ignoring case, and other values are compared with Equals on the
		/// field value; the first match or null is returned.
		/// </summary>
		public BaseHistoryRecord FindRecord(string fieldName, object fieldValue)
		{
			BaseHistoryRecord record = null;
			if (fieldValue is string)
			{
				string fieldText = (string)fieldValue;
				record = _rows.Find(entry => string.Compare(entry.GetField(fieldName), fieldText, true) == 0);
			}
			else
			{
				record = _rows.Find(entry => entry.GetField(fieldName).Equals(fieldValue));
			}
			return record;
		}

		public System.Collections.Generic.List<BaseHistoryRecord> Rows
		{
			get { return _rows; }
		}

		public int RecordCount
		{
			get { return _rows.Count; }
		}

		/// <summary>
		/// Returns a fresh entry from the subclass; the entry is not put into Rows.
		/// </summary>
		public BaseHistoryRecord AddNewRecord()
		{
			BaseHistoryRecord record = MakeNewEntry();
			return record;
		}

		public void AddRowDataToTable(DMS.DataTables.DMSDataRow row)
		{
			if (AddRowIfKeyColumnUnique(row))
			{
				UpdateTable();
			}
		}

		public bool AddRecord(BaseHistoryRecord record)
		{
			return AddRecordIfKeyColumnUnique(record);
		}

		/// <summary>
		/// Removes the record whose key matches ignoring case; the change stays in memory until
		/// UpdateTable runs.
		/// </summary>
		public void DeleteRecord(BaseHistoryRecord record)
		{
			BaseHistoryRecord entry = FindRecordByKey(record);
			if (entry != null)
			{
				_rows.Remove(entry);
			}
		}


		public void LoadEntriesFromXmlFile()
		{
			// With no file, the subclass defaults are added to the current list and saved, so the
			// read below loads them back.
			if (!System.IO.File.Exists(XMLFileName))
			{
				UpdateWithDefaults();
				UpdateTable();
			}
			string xpath = string.Format(@"/{0}/{1}", ManagerHeader, ChildElementName);
			// Starting from an empty list lets IsValidEntry drop any later element whose key was
			// already loaded.
			_rows = new View();
			XmlDocument doc = new XmlDocument();
			// Stops the parser from resolving external references.
			doc.XmlResolver = null;
			try
			{
				doc.Load(XMLFileName);
				XmlElement root = doc.DocumentElement;
				XmlNodeList entryList = root.SelectNodes(xpath);
				BaseHistoryRecord entry;
				foreach (XmlElement element in entryList)
				{
					entry = BuildEntry(element);
					if (IsValidEntry(entry))
					{
						_rows.Add(entry);
					}
				}
			}
			catch (System.Exception ex)
			{
				// A load error is shown, and the rows read before the error are kept.
				ExTrace.ShowException(ex);
			}
		}

		public void ReloadTable()
		{
			LoadEntriesFromXmlFile();
		}

		public void UpdateTable(View list)
		{
			_rows = list;
			// Lets subclasses fix the rows before they are saved, such as assigning IDs.
			SanityCheckRows();
			UpdateTable();
		}
		public void UpdateTable()
		{
			// The document is built in memory first, so the file is opened and overwritten only
			// after every entry has been written without error.
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			XmlWriterSettings settings = new XmlWriterSettings() { Indent = true, };
			using (XmlWriter writer = XmlWriter.Create(new StringWriterWithEncoding(result, System.Text.Encoding.UTF8), settings))
			{
				writer.WriteStartDocument();
				writer.WriteStartElement(ManagerHeader);
				writer.WriteStartElement(InfoElementName);
				writer.WriteAttributeString(SavedAttributeName, System.DateTime.UtcNow.ToString());
				writer.WriteEndElement();
				if (_rows != null)
				{
					foreach (BaseHistoryRecord entry in _rows)
					{
						writer.WriteStartElement(ChildElementName);
						WriteEntryToXml(writer, entry);
						writer.WriteEndElement();
					}
				}
				writer.WriteEndDocument();
			}
			using (System.IO.StreamWriter sw = new System.IO.StreamWriter(XMLFileName, false))
			{
				sw.Write(result.ToString());
			}
			// Any failure of the security call is ignored once the file has been saved.
			try
			{
				DMSFileSecurity.AddFileSecurityAllUsers(XMLFileName);
			}
			catch
			{
				// don't worry 'bout it
			}
		}
		#endregion

		#region protected utilities

		// return true if and only if added
		private bool AddRecordIfKeyColumnUnique(BaseHistoryRecord entry)
		{
			BaseHistoryRecord matchingRecord = FindRecordByKey(entry);
			if (matchingRecord == null)
			{
				Rows.Add(entry);
				// Sorting after each add keeps Rows in the records' own order.
				Rows.Sort();
			}
			return matchingRecord == null;
		}

		private BaseHistoryRecord FindRecordByKey(BaseHistoryRecord entry)
		{
			BaseHistoryRecord matchingRecord = null;
			// Keys are compared ignoring case, so "Lab" and "LAB" count as the same record; the
			// scan stops at the first hit.
			string keyValueToAdd = entry.KeyValue;
			foreach (BaseHistoryRecord r in Rows)
			{
				string keyValueExisting = r.KeyValue;
				if (string.Compare(keyValueToAdd, keyValueExisting, true) == 0)
				{
					matchingRecord = r;
					break;
				}
			}
			return matchingRecord;
		}
		#endregion
	}

}
