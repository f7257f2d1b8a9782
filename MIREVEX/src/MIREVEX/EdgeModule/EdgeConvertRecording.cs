/*
 * Turns parsed session data into table readers: BuildTables copies the parsed fields into an
 * EdgeSessionParser wired to the log callback.
 */
using System.Collections.Generic;
using MIREVEX.BaseDAL;

using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule;
using MIREVEX.EdgeParserObjects;
using MIREVEX.EdgeModule;

namespace MIREVEX.EdgeModule
{
    public class EdgeConvertRecording :IConvertRecording
    {

        public List<NDX_DataReader> BuildTables(ParsedData pd, LogNotificationMessageCallback callback)
        {
            EdgeSessionParser parser = new EdgeSessionParser(callback)
            {
                FileName = pd.FileName,
                ObjectList = pd.ObjectList,
                WorkingDataSets = pd.WorkingDataSets,
                LogManagerList = pd.LogManagerList,
                StudyLogRecords = pd.StudyLogRecords,
                StudyMapping = pd.StudyMapping
            };
            // The readers are built for the device type, passed as an int, and the schema version.
            List<NDX_DataReader> readers = parser.CreateReader((int)pd.DeviceType,pd.SchemaVersion);
            return readers;
        }

    }


}
