/*
 * Converts a parsed instrument download into data files. BuildTables copies the parsed data sets,
 * device type, schema version, log managers and file names into a CreateDataFileInfo marked as a
 * data file, and has NDX_DataReader.CreateFile build the files and return their readers. After
 * that it asks every log manager to clean up its files. That cleanup runs after CreateFile
 * returns, and also if CreateFile throws.
 */
using System.Collections.Generic;

using MIREVEX.BaseDAL;  // NDX Builder

using MIREVEX.BaseModule;
using INTERFACE = MIREVEX.BaseModule.Interfaces;

namespace MIREVEX.NoiseProModule
{
   public class NPConvertRecording : INTERFACE.IConvertRecording
   {
      /// <summary>
      /// Build the readers from the read files.
      /// </summary>
      public List<NDX_DataReader> BuildTables(ParsedData pd, LogNotificationMessageCallback callback)
      {
         CreateDataFileInfo createInfo = new CreateDataFileInfo();
         createInfo.DataSetList = pd.WorkingDataSets;
         createInfo.DeviceID = (int)pd.DeviceType;
         createInfo.SchemaVersion = pd.SchemaVersion;
         createInfo.LogManagerList = pd.LogManagerList;
         createInfo.OrigFileName = pd.FileName;
         createInfo.NewFileNameList = pd.NewFileNameList;
         createInfo.FileType = NDXFileType.Recording;

         // Build the files now.
         List<NDX_DataReader> readerList;
         try
         {
            readerList =
               NDX_DataReader.CreateFile(createInfo, callback);
         }
         finally
         {
            // Give back the garbage produced while creating the records for the tables.
            foreach (ManageLogData lmd in pd.LogManagerList)
               lmd.CleanUpFiles();
         }

         return readerList;
      }
   }
}
