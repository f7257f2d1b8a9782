/*
 * Converts a parsed SoundExaminer session file (.SES) into session files: the file name, objects,
 * working data sets, log managers, logged records and study mapping go to a SoundExaminerSessionParser,
 * which writes the files for the recording's device type and schema version.
 */
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;

namespace MIREVEX.SoundExaminerModule
{
    public class SoundExaminerConvertRecording : IConvertRecording
    {
        public List<NDX_DataReader> BuildTables(ParsedData pd, LogNotificationMessageCallback callback)
        {
            SoundExaminerSessionParser parser = new SoundExaminerSessionParser(callback)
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
