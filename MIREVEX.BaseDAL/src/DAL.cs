/*
 * Front end over one NDX_DataReader. Static reference tables are read once from embedded XML
 * resources into a shared dataset and merged into every file that is loaded. Each load runs the
 * same order: make a dataset (virtual, so subclasses supply their own), load the file into it,
 * merge the static tables, then synchronise history tables. Most properties and the attachment
 * methods hand back defaults or localized messages when no reader is set. FileName, IsReadonly,
 * DeviceModeTypeID, WorkingDataSet and UpdateOutputFile use the reader without a check, so a load
 * must come first.
 */
using System;
using System.IO;
using System.Reflection;

using DMS.DataTables;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.Localizer;
using System.Collections.Generic;

namespace MIREVEX.BaseDAL
{
	public class DAL
	{
		#region variables

		protected NDX_DataReader _ndxReader;
		/// <summary>
		/// Shared by all instances; filled by LoadStaticTables and handed to each reader after it
		/// loads.
		/// </summary>
		private static DMSDataSet _staticTables = new DMSDataSet();
		#endregion

		#region properties

		public string FileName
		{
			get { return _ndxReader.FileName; }
		}

		public bool IsReadonly
		{
			get { return _ndxReader.IsReadonly; }
		}

		/// <summary>
		/// Casts the reader's integer DeviceID with no range check, so unknown IDs become
		/// undeclared enum values.
		/// </summary>
		public DeviceModelTypes DeviceModeTypeID
		{
			get { return (DeviceModelTypes)_ndxReader.DeviceID; }
		}

		public DMSDataSet WorkingDataSet
		{
			get { return _ndxReader.WorkingDataSet; }
		}

		public DateTime FileCreationDate
		{
			get
			{
				DateTime result = DateTime.MinValue;

				if (_ndxReader != null)
				{
					result = _ndxReader.GetCreationDate();
				}

				return result;
			}
		}

		public NDXFileType FileType
		{
			get
			{
				// Recording is reported when nothing is loaded.
				NDXFileType fileType = NDXFileType.Recording;
				if (_ndxReader != null)
				{
					fileType = _ndxReader.FileType;
				}

				return fileType;
			}
		}

		public int SessionIndex
		{
			get
			{
				// -1 marks "no file loaded".
				int result = -1;
				if (_ndxReader != null)
				{
					result = _ndxReader.SessionIndex;
				}

				return result;
			}
		}

		public int SchemaVersion
		{
			get
			{
				int result = -1;
				if (_ndxReader != null)
				{
					result = _ndxReader.SchemaVersion;
				}

				return result;
			}
		}

		public string Template
		{
			get
			{
				string result = string.Empty;
				if (_ndxReader != null)
				{
					result = _ndxReader.Template;
				}

				return result;
			}
			// With no reader loaded the assignment is ignored.
			set
			{
				if (_ndxReader != null)
				{
					_ndxReader.Template = value;
				}
			}
		}

		public string OrigFileName
		{
			get
			{
				string fileName = string.Empty;
				if (_ndxReader != null)
				{
					fileName = _ndxReader.OriginalFile;
				}

				return fileName;
			}
		}
		#endregion

		/// <summary>
		/// Override point used by both loading paths, so a subclass controls the dataset type that
		/// files are read into.
		/// </summary>
		public virtual DMSDataSet MakeDataSet()
		{
			return (new DMSDataSet());
		}
		#region user methods

		/// <summary>
		/// Reads every manifest resource whose name ends in ".xml" and copies each of its tables
		/// into the shared set. Any exception from reading or adding is swallowed, and tables
		/// already added from that resource stay.
		/// </summary>
		public static void LoadStaticTables(Assembly assem)
		{
			Stream stream;
			DMSDataSet ds;
			foreach (string name in assem.GetManifestResourceNames())
			{
				if (name.EndsWith(".xml"))
				{
					try
					{
						using (stream = assem.GetManifestResourceStream(name))
						{
							ds = new DMSDataSet();
							ds.ReadXml(stream);
						}
						foreach (DMSDataTable table in ds.Tables)
						{
							_staticTables.Tables.Add(table.Copy());
						}
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Treats DBNull.Value the same as null, for values taken from data rows.
		/// </summary>
		public static bool IsNull(object obj)
		{
			return (obj == null || obj == DBNull.Value);
		}

		/// <summary>
		/// A missing file sends an ExtractError notification first and then throws. On success, the
		/// DownloadComplete notice goes out only after the static tables and history
		/// synchronisation are done. Notifications pass -1 as the percentage.
		/// </summary>
		public void LoadNDXFile(string ndxFileName, string origFileName, LogNotificationMessageCallback callback)
		{
			if (File.Exists(ndxFileName))
			{
				DMSDataSet ds = this.MakeDataSet();
				this._ndxReader = DAL.LoadNDXFile(ndxFileName, origFileName, ds, callback);
				this._ndxReader.LoadStaticTables(_staticTables);
				QHistoryManager.SynchronizeTables(ds);
				ShowEvent(callback,
				 LogNotificationType.DownloadComplete,
				  origFileName, "Load complete", -1);
			}
			else
			{
				string error = "NDX File does not exist: " + ndxFileName;
				ShowEvent(callback, LogNotificationType.ExtractError,
				  origFileName, error, -1);
				throw new Exception(error);
			}
		}

		/// <summary>
		/// Adopts a reader that is already loaded and runs the same merge and synchronise steps; no
		/// file check and no notification happen here.
		/// </summary>
		public void LoadNDXFile(NDX_DataReader reader, LogNotificationMessageCallback callback)
		{
			this._ndxReader = reader;
			this._ndxReader.LoadStaticTables(_staticTables);
			QHistoryManager.SynchronizeTables(WorkingDataSet);
		}

		/// <summary>
		/// Loads a separate dataset without replacing this instance's reader. The NDX file name is
		/// used as the original name and no callback is passed.
		/// </summary>
		public DMSDataSet LoadDataSetFromFile(string ndxFileName)
		{
			DMSDataSet ds = MakeDataSet();
			NDX_DataReader ndx = new NDX_DataReader(ndxFileName);
			ndx.LoadFile(ds, ndxFileName, null);
			ndx.LoadStaticTables(_staticTables);
			QHistoryManager.SynchronizeTables(ds);
			return ds;
		}

		/// <summary>
		/// Returns false with a localized message when no file is loaded.
		/// </summary>
		public bool ExtractOriginalFile(string directory, ref string errorMessage)
		{
			bool extracted = false;
			if (_ndxReader != null)
			{
				extracted = _ndxReader.ExtractOriginalFile(directory, ref errorMessage);
			}
			else
			{
				errorMessage = MIREVEXLocalizer.TranslateString("NDX Subsystem not setup correctly");
			}

			return extracted;
		}

		/// <summary>
		/// Returns an empty list, never null, when nothing is loaded.
		/// </summary>
		public List<AttachmentStorage> GetAttachmentList()
		{
			List<AttachmentStorage> attachments;
			if (_ndxReader != null)
			{
				attachments = _ndxReader.GetAttachmentList();
			}
			else
			{
				attachments = new List<AttachmentStorage>();
			}

			return attachments;
		}

		public string AddAttachments(string[] fileNames)
		{
			string status;
			if (_ndxReader != null)
			{
				status = _ndxReader.AddAttachments(fileNames); ;
			}
			else
			{
				status = MIREVEXLocalizer.TranslateString("Data not setup to load attachments");
			}

			return status;
		}

		public string SaveAttachmentAsFile(int index, string fileName)
		{
			string status;
			if (_ndxReader != null)
			{
				status = _ndxReader.SaveAttachmentAsFile(index, fileName); ;
			}
			else
			{
				status = MIREVEXLocalizer.TranslateString("Data not setup to save attachments");
			}

			return status;
		}

		public string DeleteAttachement(int index)
		{
			string status;
			if (_ndxReader != null)
			{
				status = _ndxReader.DeleteAttachment(index);
			}
			else
			{
				status = MIREVEXLocalizer.TranslateString("Data not setup to delete attachments");
			}

			return status;
		}

		#endregion

		#region private methods

		#region LoadNDX

		/// <summary>
		/// Wraps one column change, guarded by tests, into the per-table dictionary the reader
		/// expects; the table name becomes the only key.
		/// </summary>
		protected void UpdateOutputFile(string tablename, List<UpdateRecordTest> tests, string name,
			object newValue)
		{
			var rebuildList = new List<RebuildRecordStorage>();
			rebuildList.Add(new RebuildRecordStorage(tests, name, newValue));
			var columnUpdates = new Dictionary<string, List<RebuildRecordStorage>>();
			columnUpdates.Add(tablename, rebuildList);
			this._ndxReader.UpdateOutputFile(columnUpdates);
		}

		/// <summary>
		/// A callback exception is caught and dropped, so it cannot interrupt loading.
		/// </summary>
		private static void ShowEvent(LogNotificationMessageCallback callback,
		LogNotificationType eventType, string fileName, string message, int percent)
		{
			if (callback != null)
			{
				try
				{
					callback(eventType, fileName, message, percent);
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Static helper that the public LoadNDXFile uses after the file-existence check.
		/// </summary>
		private static NDX_DataReader LoadNDXFile(string ndxFileName, string origFileName, DMSDataSet ds, LogNotificationMessageCallback callback)
		{
			NDX_DataReader reader = new NDX_DataReader(ndxFileName);
			reader.LoadFile(ds, origFileName, callback);
			return reader;
		}
		#endregion
		#endregion
	}
}
