/*
 * Converts a parsed device recording into data readers. It copies the file name, object list,
 * working data sets, log managers, study log records and study mapping into a new
 * SLMSessionParser, then asks the parser for readers built for the recording's device type and
 * schema version.
 */
using MIREVEX.BaseDAL;
using System.Collections.Generic;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;

namespace MIREVEX.SoundProModule
{
    public class SLMConvertRecording : IConvertRecording
    {
        public List<NDX_DataReader> BuildTables(ParsedData pd, LogNotificationMessageCallback callback)
        {
            SLMSessionParser parser = new SLMSessionParser(callback)
            {
                FileName = pd.FileName,
                ObjectList = pd.ObjectList,
                WorkingDataSets = pd.WorkingDataSets,
                LogManagerList = pd.LogManagerList,
                StudyLogRecords = pd.StudyLogRecords,
                StudyMapping = pd.StudyMapping
            };

               return parser.CreateReader((int)pd.DeviceType, pd.SchemaVersion);
	    }
    }
}
