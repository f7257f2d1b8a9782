/*
 * Holds, as public fields with no behaviour, one file's name, device model type and schema
 * version, together with its object list, log-manager records, study mapping, working datasets and
 * new file names.
 */
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.SESObjectLibrary;
using DMS.DataTables;

namespace MIREVEX.BaseModule
{
    public class ParsedData
    {
        public string FileName;
        public DeviceModelTypes DeviceType;
        public int SchemaVersion;
        public List<SESObject> ObjectList;
        public ManageLogData StudyLogRecords;
        public StudyMapping StudyMapping;
        public List<ManageLogData> LogManagerList;
        public List<DMSDataSet> WorkingDataSets;
        public List<string> NewFileNameList;
    }
}
