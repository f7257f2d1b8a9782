/*
 * Turns a parsed heat-stress monitor recording (.qtf) into its session files: the parsed data sets
 * and logged data go to NDX_DataReader.CreateFile, then the log managers clean up their files.
 */
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;

namespace MIREVEX.GalviRen
{
    public class TaltaTiaConvertRecording : IConvertRecording
    {
        public List<NDX_DataReader> BuildTables(ParsedData pd, LogNotificationMessageCallback callback)
        {
            CreateDataFileInfo cdfi = new CreateDataFileInfo()
            {
                DataSetList = pd.WorkingDataSets,
                DeviceID = (int)pd.DeviceType,
                SchemaVersion = pd.SchemaVersion,
                LogManagerList = pd.LogManagerList,
                OrigFileName = pd.FileName,
                NewFileNameList = pd.NewFileNameList,
                FileType = NDXFileType.Recording
            };
            List<NDX_DataReader> readers;
            try
            {
                readers = NDX_DataReader.CreateFile(cdfi, callback);
            }
            finally
            {
                foreach (ManageLogData mld in pd.LogManagerList)
                {
                    mld.CleanUpFiles();
                }
            }
            return readers;
        }
    }
}
