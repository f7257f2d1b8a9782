/*
 * Plain holder for the inputs and results of building data files: datasets, device ID, original
 * and new file names, schema version, log managers and file type; it has no behaviour.
 */
using System.Collections.Generic;

using DMS.DataTables;

namespace MIREVEX.BaseDAL
{
	public class CreateDataFileInfo
	{
		public List<DMSDataSet> DataSetList;
		public int DeviceID;

		public List<string> NewFileNameList = new List<string>();
		public string OrigFileName = string.Empty;
		public int SchemaVersion;

		public List<ManageLogData> LogManagerList;
        public NDXFileType FileType;
	}
}
