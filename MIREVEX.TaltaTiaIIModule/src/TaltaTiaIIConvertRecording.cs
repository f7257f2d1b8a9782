/*
 * Turns a parsed recording into output tables: BuildTables copies the data sets, device type,
 * schema version, log managers and file names from the ParsedData into a CreateDataFileInfo, lets
 * NDX_DataReader.CreateFile build the readers from it, and then has every log manager clean up its
 * files before the readers are returned.
 */
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;


namespace MIREVEX.TaltaTiaIIModule
{
    /// <summary>
    /// This class is designed to convert a text-based recording to a ITempDataListener understandable
    /// table of information representing the media.
    /// </summary>
    public class TaltaTiaIIConvertRecording : IConvertRecording
    {
        /// <summary>
        /// This creates the entire triple table design for a temperature device recording.
        /// </summary>
        /// <param name="pd">The parsing results from IParseFiles::Parse</param>
        /// <param name="callback">The callback to invoke when logging of events occurs.</param>
        /// <returns>A set of tables to construct according to the data.</returns>
        public List<NDX_DataReader> BuildTables(ParsedData pd, LogNotificationMessageCallback callback)
        {
            // The file type is always Recording, and the device type enum is stored as its integer
            // value.
            CreateDataFileInfo cdfi = new CreateDataFileInfo()
            {
                DataSetList = pd.WorkingDataSets,
                DeviceID = (int) pd.DeviceType,
                SchemaVersion = pd.SchemaVersion,
                LogManagerList = pd.LogManagerList,
                OrigFileName = pd.FileName,
                NewFileNameList = pd.NewFileNameList,
                FileType = NDXFileType.Recording
            };
            List<NDX_DataReader> retval;
            try
            {
                retval = NDX_DataReader.CreateFile(cdfi, callback);
            }
            finally
            {
                //Clean up the files left by the log managers.
                foreach (ManageLogData mld in pd.LogManagerList)
                {
                    mld.CleanUpFiles();
                }
            }
            return retval;
        }
    }
}
