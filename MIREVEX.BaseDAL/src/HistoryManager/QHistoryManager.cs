/*
 * Finds every history manager when the type is first used and routes work to each one by its DAL
 * table name. The static constructor loads each DLL next to the executing assembly, calls the
 * static GetManager of each concrete BaseHistoryManager subclass and registers the instance; a DLL
 * that fails is skipped. Setting the root directory then loads every manager's XML file.
 * SynchronizeTables merges a returned DataSet with the local lists in both directions.
 */
using View = System.Collections.Generic.List<MIREVEX.BaseDAL.HistoryManager.BaseHistoryRecord>;
using DMS.DataTables;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace MIREVEX.BaseDAL.HistoryManager
{
	public class QHistoryManager
	{
		private static string _syncRoot = "SyncRoot";
		private static Dictionary<string, BaseHistoryManager> _historyTables = new Dictionary<string, BaseHistoryManager>();

		static QHistoryManager()
		{
			System.Type managerType = typeof(BaseHistoryManager);
			string exeDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			foreach (string dllPath in Directory.GetFiles(exeDir, "*.dll"))
			{
				try
				{
					Assembly a = Assembly.LoadFrom(dllPath);
					System.Type[] types = a.GetTypes();
					foreach (System.Type t in types)
					{
						if (!t.IsAbstract && managerType.IsAssignableFrom(t))
						{
							// GetManager runs before any root directory may be set, so its
							// LoadTable reads nothing; SetRootDirectory loads the files later.
							BaseHistoryManager instance = (BaseHistoryManager)t.InvokeMember(BaseHistoryManager.GetManagerMethodName, BindingFlags.InvokeMethod, null, null, new object[] { });
							instance.SetProperties();
							// A duplicate table name makes Add throw, and the catch below skips
							// the rest of that DLL's types.
							_historyTables.Add(instance.DalTableName, instance);
						}
					}
				}
				catch
				{
					// didn't work, don't worry about it
				}
			}
		}

		public static List<BaseHistoryManager> HistoryTables
		{
			// Returns a copy, so changing the list does not change the registry.
			get { return new List<BaseHistoryManager>(_historyTables.Values); }
		}

		public static void SetRootDirectory(string directoryName)
		{
			lock (_syncRoot)
			{
				BaseHistoryManager.SetRootDirectory(directoryName);

				foreach (BaseHistoryManager manager in _historyTables.Values)
				{
					manager.LoadEntriesFromXmlFile();
				}
			}
		}

		public static bool IsOwnedTable(string tableName)
		{
			bool result;
			lock (_syncRoot)
			{
				result = _historyTables.ContainsKey(tableName);
			}
			return result;

		}

		public static BaseHistoryManager FindManager(string tableName)
		{
			BaseHistoryManager manager = null;
			lock (_syncRoot)
			{
				_historyTables.TryGetValue(tableName, out manager);
			}
			return manager;
		}

		/// <summary>
		/// Take newly-returned DataSet and pull any new entries from it, also repopulate its matching tables
		/// </summary>
		public static void SynchronizeTables(DMSDataSet ds)
		{
			lock (_syncRoot)
			{
				// pull new entries from sync table
				foreach (BaseHistoryManager manager in _historyTables.Values)
				{
					DMSDataTable dsTable = ds.Tables[manager.DalTableName];
					if (dsTable != null)
					{
						bool dirty = false;
						// Only rows whose key is new, ignoring case, are added.
						foreach (DMSDataRow row in dsTable.Rows)
						{
							if (manager.AddRowIfKeyColumnUnique(row))
							{
								dirty = true;
							}
						}
						if (dirty)
						{
							manager.UpdateTable();
						}
					}
				}
				// push local tables to sync table
				foreach (BaseHistoryManager manager in _historyTables.Values)
				{
					DMSDataTable dsTable = ds.Tables[manager.DalTableName];
					if (dsTable != null)
					{
						// The pull above has already run, so rows that came in from the DataSet
						// are in manager.Rows before this table is cleared and refilled. Example:
						// local A plus DataSet B leaves A and B on both sides.
						dsTable.Rows.Clear();
						foreach (BaseHistoryRecord entry in manager.Rows)
						{
							dsTable.Rows.Add(manager.MakeDataRow(entry));
						}
					}
				}
			}
		}

		/// <summary>
		/// Unlike FindManager, it throws for an unknown name and takes no lock.
		/// </summary>
		private static BaseHistoryManager FindTable(string tableName)
		{
			BaseHistoryManager result;
			_historyTables.TryGetValue(tableName, out result);
			if (result == null)
			{
				throw new System.InvalidOperationException("Unknown table: '" + tableName + "'");
			}
			return result;
		}
	}
}
