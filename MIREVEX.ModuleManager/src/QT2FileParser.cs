/*
 * Reads the printed report of a TaltaTia II (.QT2, text) into the tables of one session with one
 * study. The report's clock times are dated by the download, which the file's name gives
 * (serial_yyyyMMdd_HHmmss, as the download names it) or else the file's time. The session carries
 * the alarm level and print rate, the highest and lowest ear, mold and oral temperatures with their
 * times (hundredths of a degree Centigrade; times as UTC seconds), the calibrations, and each
 * temperature's samples logged at their time from the session's start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses;
using MIREVEX.HeatStressFamilyModule;
using MIREVEX.Localizer;
using MIREVEX.TaltaTiaIIModule;

namespace MIREVEX.ModuleManager
{
    /// <summary>
    /// _tables and _logManager hold the output of one ParseFile call. AddTemperature writes into
    /// them, so they must be created before it runs, and each ParseFile call replaces them.
    /// </summary>
    public class QT2FileParser
    {
        /// <summary>
        /// The time is taken from the last 15 characters of the file name without its extension.
        /// </summary>
        private const string DownloadTimeFormat = "yyyyMMdd_HHmmss";
        /// <summary>
        /// Every row this parser writes uses meter 0.
        /// </summary>
        private const int Meter = 0;
        private const int ScaleFactor = 2;

        private TaltaTiaIITables _tables;
        private ManageLogData _logManager;

        /// <summary>
        /// Returns null, after reporting through the callback if one is given, when the report
        /// cannot be parsed.
        /// </summary>
        public ParsedData ParseFile(string fileName, LogNotificationMessageCallback callback)
        {
            // The whole file is read as text, and the download time is passed in so the report's
            // clock times can be given a date.
            QTIIStorage stor = TaltaTiaIIHelper.ParseFile(FindDownloadTime(fileName), File.ReadAllText(fileName));
            if (stor == null)
            {
                if (callback != null)
                {
                    callback(LogNotificationType.ExtractError, fileName,
                        MIREVEXLocalizer.TranslateString("Failed to load file") + ": " + TaltaTiaIIHelper.SampledDataKey, -1);
                }
                return null;
            }

            _tables = new TaltaTiaIITables();
            _logManager = new ManageLogData()
            {
                StartTicks = new Dictionary<int, int>(),
                Ticks = new Dictionary<int, RLEList>(),
                Flags = new Dictionary<int, RLEList>()
            };

            _tables.tblDevices.AddtblDevicesRow(stor.SerialNumber, stor.SerialNumber, (int)stor.DeviceType, stor.FirmwareVersion);
            Guid sessionID = Guid.NewGuid();
            _tables.tblSessions.AddtblSessionsRow(sessionID, stor.SerialNumber, stor.StartDate, stor.StopDate, string.Empty,
                TaltaTiaIIHelper.GetSessionName(stor), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty);
            Guid studyID = Guid.NewGuid();
            // The cast applies to TotalSeconds before multiplying by 10. A session of 3600.7 s
            // gives 3600, so this stores 36000.
            _tables.tblStudies.AddtblStudiesRow(studyID, MIREVEXLocalizer.TranslateString("Study") + " 1", (int)EnumStudyType.Log,
                string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, sessionID, 0,
                (int)(stor.StopDate - stor.StartDate).TotalSeconds * 10, string.Empty);

            _tables.tblSessionHeatParameters.AddtblSessionHeatParametersRow(sessionID, (int)ParameterIDs.AlarmLevelSetting, Meter, stor.AlarmLevelSetting);
            _tables.tblSessionHeatParameters.AddtblSessionHeatParametersRow(sessionID, (int)ParameterIDs.PrintRateSec, Meter, (int)stor.PrintRateSec);

            // Calibration rows are numbered from 1 in the order the report lists them.
            for (int i = 0; i < stor.Calibrations.Count; i++)
            {
                _tables.tblQTIICalibrationHistory.AddtblQTIICalibrationHistoryRow(i + 1, sessionID, (int)stor.Calibrations[i].CalValue,
                    stor.Calibrations[i].CalTime, string.Empty, false);
            }

            // Only a temperature with valid samples gets a logged series. If ear has none, mold
            // takes log measurement 1.
            AddTemperature(stor, sessionID, studyID, r => r.EarTemp, MeasurementIDs.EarTemp,
                MeasurementIDs.EarTempMax, MeasurementIDs.EarTempMaxTime, MeasurementIDs.EarTempMin, MeasurementIDs.EarTempMinTime);
            AddTemperature(stor, sessionID, studyID, r => r.MoldTemp, MeasurementIDs.MoldTemp,
                MeasurementIDs.MoldTempMax, MeasurementIDs.MoldTempMaxTime, MeasurementIDs.MoldTempMin, MeasurementIDs.MoldTempMinTime);
            AddTemperature(stor, sessionID, studyID, r => r.OralTemp, MeasurementIDs.OralTemp,
                MeasurementIDs.OralTempMax, MeasurementIDs.OralTempMaxTime, MeasurementIDs.OralTempMin, MeasurementIDs.OralTempMinTime);
            // FinishUp runs once, after all three series have been added.
            _logManager.FinishUp();

            return new ParsedData()
            {
                FileName = fileName,
                DeviceType = stor.DeviceType,
                SchemaVersion = TaltaTiaIIModule.TaltaTiaIIModule.GetSchemaVersion(),
                WorkingDataSets = new List<DMSDataSet> { _tables },
                LogManagerList = new List<ManageLogData> { _logManager }
            };
        }

        /// <summary>
        /// The download time in the file's name, else the time the file was written.
        /// </summary>
        private static DateTime FindDownloadTime(string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            DateTime downloadTime;
            // The length check keeps Substring from throwing on short names. A failed parse falls
            // back to the file's local last-write time.
            if (name.Length >= DownloadTimeFormat.Length &&
                DateTime.TryParseExact(name.Substring(name.Length - DownloadTimeFormat.Length), DownloadTimeFormat,
                    CultureInfo.InvariantCulture, DateTimeStyles.None, out downloadTime))
            {
                return downloadTime;
            }
            return File.GetLastWriteTime(fileName);
        }

        /// <summary>
        /// A temperature's extremes (session and study) and its logged samples; the report's missing
        /// values are left out.
        /// </summary>
        private void AddTemperature(QTIIStorage stor, Guid sessionID, Guid studyID, Func<DataRecord, double> value,
            MeasurementIDs logged, MeasurementIDs max, MeasurementIDs maxTime, MeasurementIDs min, MeasurementIDs minTime)
        {
            // A single pass finds both extremes. The strict comparisons keep the first record on
            // ties: for 36.5, 37.0, 37.0 the highest is the second record.
            DataRecord highest = null;
            DataRecord lowest = null;
            List<DataRecord> valid = new List<DataRecord>();
            foreach (DataRecord record in stor.Records)
            {
                // The InvalidTemperature marker is matched exactly, and such records are neither
                // summarised nor logged.
                if (value(record) == TaltaTiaIIHelper.InvalidTemperature)
                {
                    continue;
                }
                valid.Add(record);
                if (highest == null || value(record) > value(highest))
                {
                    highest = record;
                }
                if (lowest == null || value(record) < value(lowest))
                {
                    lowest = record;
                }
            }
            // When a temperature has no valid value, it gets neither summary rows nor a log
            // series.
            if (valid.Count == 0)
            {
                return;
            }

            // The array holds (measurement ID, value) pairs: the extremes in hundredths (37.25
            // becomes 3725) and their times as UTC seconds.
            int[] summary = { (int)max, ToHundredths(value(highest)), (int)maxTime, Conversion.ConvertToUTC(highest.EventTime),
                              (int)min, ToHundredths(value(lowest)), (int)minTime, Conversion.ConvertToUTC(lowest.EventTime) };
            // This writes four identical rows each to the session summary and the study summary.
            for (int i = 0; i < summary.Length; i += 2)
            {
                _tables.tblSessionHeatSummary.AddtblSessionHeatSummaryRow(sessionID, Meter, summary[i], summary[i + 1]);
                _tables.tblStudyHeatSummary.AddtblStudyHeatSummaryRow(studyID, Meter, summary[i], summary[i + 1]);
            }

            // The table starts empty for each file, so IDs run 1, 2, 3 in the order temperatures
            // are added.
            int logMeasurementID = _tables.tblLoggedHeatMeasurements.Count + 1;
            _tables.tblLoggedHeatMeasurements.AddtblLoggedHeatMeasurementsRow(logMeasurementID, (int)logged, Meter, studyID);
            // Ticks are stored as deltas from the session start, so the series starts at 0.
            _logManager.StartTicks[logMeasurementID] = 0;
            _logManager.Ticks[logMeasurementID] = new RLEList();
            _logManager.Flags[logMeasurementID] = new RLEList();
            foreach (DataRecord record in valid)
            {
                // The cast to short limits logged values to ±32767 hundredths.
                short logValue = (short)ToHundredths(value(record));
                _logManager.AddLoggedData(logMeasurementID, logValue, logValue).ScaleFactor = ScaleFactor;
                // A sample 90 s after StartDate adds a delta of 90000 ms.
                _logManager.Ticks[logMeasurementID].AddDelta((int)(record.EventTime - stor.StartDate).TotalMilliseconds, true);
                // Every sample gets flag 0.
                _logManager.Flags[logMeasurementID].AddValue(0);
            }
        }

        private static int ToHundredths(double degrees)
        {
            // Math.Round rounds to the nearest value, with ties going to the even number; 37.256
            // gives 3725.6, which rounds to 3726.
            return (int)Math.Round(degrees * 100);
        }
    }
}
