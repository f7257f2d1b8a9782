/*
 * Reads a session file of the SoundPro and SoundExaminer meters and the Edge dosimeters (.SES) into
 * its objects (SESParser.LoadObjects) for the module's converter, which builds the tables from them.
 * The meter is told by its features record: an Edge file's names an Edge personality, a SoundPro
 * file has one (DL or SE by its DL flag), a SoundExaminer file has none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.SESObjectLibrary;

namespace MIREVEX.ModuleManager
{
    /// <summary>
    /// Both entry points load a SESParser and pass it to MakeParsedData. Only the tables-free
    /// object list and the log records go on to the module's converter.
    /// </summary>
    public class SESFileParser
    {
        /// <summary>
        /// Any exception from LoadObjects is reported through the callback, and the method returns
        /// null.
        /// </summary>
        public ParsedData ParseFile(string fileName, LogNotificationMessageCallback callback)
        {
            SESParser parser = new SESParser(callback);
            try
            {
                parser.LoadObjects(fileName);
            }
            catch (Exception ex)
            {
                ShowEvent(callback, fileName, "Failed to load file: " + ex.Message);
                return null;
            }
            return MakeParsedData(parser, fileName);
        }

        public ParsedData ParseStream(MemoryStream stream, LogNotificationMessageCallback callback)
        {
            // The stream path supplies its own ManageLogData. It calls FinishUp on it only after a
            // successful load.
            SESParser parser = new SESParser(callback) { StudyLogRecords = new ManageLogData() };
            try
            {
                parser.LoadObjects(stream);
            }
            catch (Exception ex)
            {
                // A stream has no file name, so the report uses an empty one.
                ShowEvent(callback, string.Empty, "Failed to load file: " + ex.Message);
                return null;
            }
            parser.StudyLogRecords.FinishUp();
            return MakeParsedData(parser, string.Empty);
        }

        /// <summary>
        /// The data sets and log lists are left empty because the converter builds the tables from
        /// ObjectList. The schema version follows the detected device type.
        /// </summary>
        private static ParsedData MakeParsedData(SESParser parser, string fileName)
        {
            DeviceModelTypes deviceType = FindDeviceType(parser.ObjectList);
            return new ParsedData()
            {
                FileName = fileName,
                DeviceType = deviceType,
                SchemaVersion = QModuleManager.FindInstrumentSchemaVersion(deviceType),
                ObjectList = parser.ObjectList,
                StudyLogRecords = parser.StudyLogRecords,
                WorkingDataSets = new List<DMSDataSet>(),
                LogManagerList = new List<ManageLogData>()
            };
        }

        /// <summary>
        /// The checks run in order: no features record means SoundExaminer, Edge gives Edge,
        /// EdgeNoise or EdgeOctave gives Edge_eg_5, and anything else is decided by the DL flag.
        /// </summary>
        private static DeviceModelTypes FindDeviceType(List<SESObject> objList)
        {
            MeterFeaturesObject features = SESParser.FindSingleObject<MeterFeaturesObject>(objList);
            if (features == null)
            {
                return DeviceModelTypes.SoundExaminer;
            }
            if (features.Personality == (byte)SLMPersonalities.Edge)
            {
                return DeviceModelTypes.Edge;
            }
            if (features.Personality == (byte)SLMPersonalities.EdgeNoise || features.Personality == (byte)SLMPersonalities.EdgeOctave)
            {
                return DeviceModelTypes.Edge_eg_5;
            }
            return features.IsDL ? DeviceModelTypes.SoundPro_DL : DeviceModelTypes.SoundPro_SE;
        }

        private static void ShowEvent(LogNotificationMessageCallback callback, string fileName, string message)
        {
            // Without a callback, the failure is dropped silently, and only the null result shows
            // it.
            if (callback != null)
            {
                callback(LogNotificationType.ExtractError, fileName, message, -1);
            }
        }
    }
}
