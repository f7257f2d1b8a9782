/*
 * Describes one pending column update: the column name, the new value and the UpdateRecordTest
 * conditions attached to it. DAL.UpdateOutputFile groups these by table name before handing them
 * to the reader.
 */
using System.Collections.Generic;

namespace MIREVEX.BaseDAL
{
	public class RebuildRecordStorage
	{
		public List<UpdateRecordTest> Tests;
		public string ColName;
        public object NewValue;

		public RebuildRecordStorage()
		{
			Tests = new List<UpdateRecordTest>();
			ColName = string.Empty;
			NewValue = null;
		}

		public RebuildRecordStorage(string colName, object value)
		{
			Tests = new List<UpdateRecordTest>();
			ColName = colName;
			NewValue = value;
		}

		public RebuildRecordStorage(UpdateRecordTest urt, string colName, object value)
		{
			Tests = new List<UpdateRecordTest>();
			Tests.Add(urt);
			ColName = colName;
			NewValue = value;
		}

		/// <summary>
		/// Keeps the caller's list itself rather than a copy, so later changes to that list show
		/// here; the other constructors create their own list.
		/// </summary>
		public RebuildRecordStorage(List<UpdateRecordTest> urt, string colName, object value)
		{
			Tests = urt;
			ColName = colName;
			NewValue = value;
		}
	}
}
