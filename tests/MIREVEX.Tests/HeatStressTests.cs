/*
 * Checks the heat-stress path from a printed TaltaTiaII report to the DAL and the calculators.
 * ParseFile turns the report text into a QTIIStorage. CreateSessionFile writes that storage into
 * tables and logged data and converts them into an NDX session file, which TaltaTiaIIDAL and
 * HeatStressHelper then read back. The third test builds a TaltaTia session the same way by hand
 * and feeds its logged WBGT to the stay-time calculator. AddSession, AddLog, NewLogManager and
 * Convert serve both conversions: a log manager comes from NewLogManager before AddLog fills it,
 * and Convert finishes it up before building.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;
using MIREVEX.GalviRen;
using MIREVEX.HeatStressFamilyModule;
using MIREVEX.TaltaTiaIIModule;
using Xunit;

namespace MIREVEX.Tests
{
    /// <summary>
    /// Joins the xUnit collection named by BaseDALTests.StaticTablesCollection, so these tests run
    /// one after another with that collection's other classes instead of in parallel with them;
    /// this class changes Settings.Default during a test.
    /// </summary>
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class HeatStressTests : IDisposable
    {
        /// <summary>
        /// The report is joined with CR LF. Its first line starts with two spaces and it ends in
        /// two NUL characters, yet the first test still expects the serial number and all five
        /// samples from it. Four rows share the minute 08:15, the fourth carries the HIGH alarm,
        /// and the fifth leaves the mold column empty.
        /// </summary>
        private static readonly string Report = string.Join("\r\n",
            "  Serial Number: Q2-4471",
            "Software Version Number: 3.10",
            "Start Time: 08:14",
            "End Time: 09:00",
            "Total Run Time: 00:46:00",
            "Alarm Level Setting: 100.4 oF",
            "Print Rate: 15 sec.",
            "",
            "CAL in degree C  @ Time ",
            "---------------  -------",
            "37.0  07:55",
            "37.5  08:05",
            "",
            "SAMPLED DATA",
            "Time    Ear           Mold          Oral          Alarm",
            "-----   -----         -----         -----         -----",
            Record("08:15", "37.12", "37.25", "37.50", ""),
            Record("08:15", "37.20", "37.30", "37.60", ""),
            Record("08:15", "37.40", "37.35", "37.70", ""),
            Record("08:15", "38.60", "37.40", "37.80", "HIGH"),
            Record("08:16", "37.00", "", "37.90", ""),
            "\0\0");

        /// <summary>
        /// Pads the time to 8 characters and each temperature to 14, so every row's columns line up
        /// under the "Time    Ear ..." header.
        /// </summary>
        private static string Record(string time, string ear, string mold, string oral, string alarm)
        {
            return time.PadRight(8) + ear.PadRight(14) + mold.PadRight(14) + oral.PadRight(14) + alarm;
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so every test writes into a temporary folder
        /// of its own.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "HeatStressTests_" + Guid.NewGuid().ToString("N"));

        public HeatStressTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Deletes the folder and all it holds; any failure to delete is swallowed so that
            // cleanup never fails a test.
            try { Directory.Delete(_folder, true); } catch { }
        }

        [Fact]
        public void PrintedReportIsParsedIntoRecordsSpreadByThePrintRate()
        {
            // The download time of 10:00 on the report's day is after the printed end time of
            // 09:00, so the session stays on that same day.
            QTIIStorage stor = TaltaTiaIIHelper.ParseFile(new DateTime(2024, 6, 3, 10, 0, 0), Report);

            Assert.Equal("Q2-4471", stor.SerialNumber);
            Assert.Equal("3.10", stor.FirmwareVersion);
            Assert.Equal(DeviceModelTypes.AlleNia_II, stor.DeviceType);
            Assert.Equal(TimeSpan.FromMinutes(46), stor.RunTime);
            // The alarm level is printed in degrees F and read as Celsius: (100.4 - 32) * 5 / 9 =
            // 38.0.
            Assert.Equal(38.0, stor.AlarmLevelSetting);
            Assert.Equal(15.0, stor.PrintRateSec);

            // the four samples of 08:15 fill the minute, the next one follows a print step later
            DateTime first = new DateTime(2024, 6, 3, 8, 15, 0);
            // With a 15 second print rate the samples land at 08:15:00, :15, :30 and :45, and the
            // 08:16 row lands at 08:16:00, that is, first plus 0 to 60 seconds in steps of 15.
            Assert.Equal(Enumerable.Range(0, 5).Select(i => first.AddSeconds(15 * i)), stor.Records.Select(r => r.EventTime));
            Assert.Equal(new[] { 37.12, 37.2, 37.4, 38.6, 37.0 }, stor.Records.Select(r => r.EarTemp));
            // The fifth row's empty mold column becomes InvalidTemperature instead of failing the
            // parse.
            Assert.Equal(TaltaTiaIIHelper.InvalidTemperature, stor.Records[4].MoldTemp);
            // An empty alarm column reads as 0 and the HIGH row as 4.
            Assert.Equal(new[] { 0, 0, 0, 4, 0 }, stor.Records.Select(r => r.Alarm));
            Assert.Equal(first, stor.StartDate);
            // StopDate comes out as 08:16:00, the fifth sample's time, and not as the printed End
            // Time of 09:00.
            Assert.Equal(first.AddMinutes(1), stor.StopDate);
            // The session name is the serial number followed by the start as yyyyMMdd_HHmmss.
            Assert.Equal("Q2-4471_20240603_081500", TaltaTiaIIHelper.GetSessionName(stor));

            // calibrations carry the session's date
            Assert.Equal(new[] { 37.0, 37.5 }, stor.Calibrations.Select(c => c.CalValue));
            // Each calibration's printed time of day, 07:55 and 08:05, is put on the session's
            // day.
            Assert.Equal(new[] { new DateTime(2024, 6, 3, 7, 55, 0), new DateTime(2024, 6, 3, 8, 5, 0) }, stor.Calibrations.Select(c => c.CalTime));

            // downloaded the next morning, before the printed end time: the session was the day before
            QTIIStorage nextDay = TaltaTiaIIHelper.ParseFile(new DateTime(2024, 6, 4, 7, 0, 0), Report);
            // Downloaded at 07:00 the next day, which is before the printed 09:00 end, the parse
            // puts the session on the previous day, so the start and the calibration times match
            // the first parse.
            Assert.Equal(first, nextDay.StartDate);
            Assert.Equal(new DateTime(2024, 6, 3, 7, 55, 0), nextDay.Calibrations[0].CalTime);

            // a print rate in minutes puts one sample on each minute
            QTIIStorage minutes = TaltaTiaIIHelper.ParseFile(new DateTime(2024, 6, 3, 10, 0, 0), Report.Replace("15 sec.", "2 min."));
            // With a 2 min. print rate the fifth sample keeps its printed minute, 08:16:00, and
            // does not follow a per-sample step.
            Assert.Equal(new DateTime(2024, 6, 3, 8, 16, 0), minutes.Records[4].EventTime);

            // Text without a sampled data table gives null, not an empty storage.
            Assert.Null(TaltaTiaIIHelper.ParseFile(DateTime.Now, "Serial Number: Q2-4471\nno samples"));
        }

        #region Session files, as the conversions build them

        /// <summary>
        /// AddLog numbers log measurements from 1 in the order they are added, so the ear log gets
        /// 1 because it is the only one CreateSessionFile adds.
        /// </summary>
        private const int EarLogMeasurementID = 1;

        /// <summary>
        /// Adds the device, the session and its one study of a heat-stress session to the tables.
        /// </summary>
        private static void AddSession(HeatStressTables tables, string serialNumber, DeviceModelTypes type, DateTime start, DateTime stop,
                                       out Guid sessionID, out Guid studyID)
        {
            tables.tblDevices.AddtblDevicesRow(serialNumber, serialNumber, (int)type, "1.00");
            sessionID = Guid.NewGuid();
            tables.tblSessions.AddtblSessionsRow(sessionID, serialNumber, start, stop, string.Empty, serialNumber, string.Empty,
                                                 string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
            studyID = Guid.NewGuid();
            // The study is a Log study. The cast applies before the multiplication, so the last
            // number is the length in whole seconds times 10: 60 * 10 = 600 for a one-minute
            // session.
            tables.tblStudies.AddtblStudiesRow(studyID, "Study", (int)EnumStudyType.Log, string.Empty, string.Empty, string.Empty,
                                               string.Empty, string.Empty, sessionID, 0, (int)(stop - start).TotalSeconds * 10, string.Empty);
        }

        /// <summary>
        /// Logs values (hundredths of a degree) of a measurement of a study on a meter, at milliseconds from the session's
        /// start.
        /// </summary>
        private static void AddLog(HeatStressTables tables, ManageLogData logManager, Guid studyID, MeasurementIDs measID, int meter,
                                   IEnumerable<double> values, IEnumerable<int> ticks)
        {
            // The ID follows the table's row count (1, then 2, and so on), and the log manager's
            // dictionaries are keyed by the same ID.
            int logMeasID = tables.tblLoggedHeatMeasurements.Count + 1;
            tables.tblLoggedHeatMeasurements.AddtblLoggedHeatMeasurementsRow(logMeasID, (int)measID, meter, studyID);
            // Each log starts at tick 0 with empty tick and flag lists, which the loop fills with
            // one entry per sample.
            logManager.StartTicks[logMeasID] = 0;
            logManager.Ticks[logMeasID] = new RLEList();
            logManager.Flags[logMeasID] = new RLEList();
            // Zip pairs values with ticks and stops at the shorter of the two sequences.
            foreach (var sample in values.Zip(ticks, (value, tick) => new { value, tick }))
            {
                // Hundredths of a degree stored as a short, e.g. 37.12 becomes 3712; a short holds
                // up to 32767, so values up to 327.67 degrees fit. The same value goes into both
                // arguments, and each entry gets ScaleFactor 2.
                short logValue = (short)Math.Round(sample.value * 100);
                logManager.AddLoggedData(logMeasID, logValue, logValue).ScaleFactor = 2;
                // Ticks are milliseconds from the session start and are added as deltas; every
                // sample gets flag 0.
                logManager.Ticks[logMeasID].AddDelta(sample.tick, true);
                logManager.Flags[logMeasID].AddValue(0);
            }
        }

        private static ManageLogData NewLogManager()
        {
            // AddLog indexes all three dictionaries, so they are set here before any log is added.
            return new ManageLogData
            {
                StartTicks = new Dictionary<int, int>(),
                Ticks = new Dictionary<int, RLEList>(),
                Flags = new Dictionary<int, RLEList>()
            };
        }

        /// <summary>
        /// Converts the tables and logged data of a downloaded file into its NDX session file.
        /// </summary>
        private static string Convert(IConvertRecording converter, string file, DeviceModelTypes type, DMSDataSet tables, ManageLogData logManager)
        {
            // FinishUp runs before the log manager goes into ParsedData, so the converter receives
            // it finished.
            logManager.FinishUp();
            var parsed = new ParsedData
            {
                FileName = file,
                DeviceType = type,
                SchemaVersion = 1,
                WorkingDataSets = new List<DMSDataSet> { tables },
                LogManagerList = new List<ManageLogData> { logManager },
                NewFileNameList = NDX_DataReader.ChangeToNDXFileNameList(file, 1)
            };
            // BuildTables receives one data set and one log manager; the first result's FileName
            // is the NDX file that the tests then load.
            return converter.BuildTables(parsed, null)[0].FileName;
        }

        /// <summary>
        /// The report's session: the alarm and print rate parameters, the ear temperature's maximum and its time, the
        /// calibrations and the logged ear temperatures.
        /// </summary>
        private string CreateSessionFile(QTIIStorage stor, string qt2File, out Guid sessionID, out Guid studyID)
        {
            // The report is written to the QT2 path first, so the original file exists beside the
            // session file it is converted into.
            File.WriteAllText(qt2File, Report);
            var tables = new TaltaTiaIITables();
            AddSession(tables, stor.SerialNumber, stor.DeviceType, stor.StartDate, stor.StopDate, out sessionID, out studyID);
            tables.tblSessionHeatParameters.AddtblSessionHeatParametersRow(sessionID, (int)ParameterIDs.AlarmLevelSetting, 0, stor.AlarmLevelSetting);
            // The print rate is stored as whole seconds: 15.0 becomes 15.
            tables.tblSessionHeatParameters.AddtblSessionHeatParametersRow(sessionID, (int)ParameterIDs.PrintRateSec, 0, (int)stor.PrintRateSec);

            // The ear maximum is the 38.60 sample at 08:15:45. It is stored as 3860 hundredths for
            // both the session and its study, and its time is stored as the integer from
            // Conversion.ConvertToUTC.
            DataRecord max = stor.Records.OrderByDescending(r => r.EarTemp).First();
            int maxTime = Conversion.ConvertToUTC(max.EventTime);
            tables.tblSessionHeatSummary.AddtblSessionHeatSummaryRow(sessionID, 0, (int)MeasurementIDs.EarTempMax, (int)Math.Round(max.EarTemp * 100));
            tables.tblSessionHeatSummary.AddtblSessionHeatSummaryRow(sessionID, 0, (int)MeasurementIDs.EarTempMaxTime, maxTime);
            tables.tblStudyHeatSummary.AddtblStudyHeatSummaryRow(studyID, 0, (int)MeasurementIDs.EarTempMax, (int)Math.Round(max.EarTemp * 100));
            for (int i = 0; i < stor.Calibrations.Count; i++)
            {
                // Calibrations are numbered from 1, and the cast to int drops the fraction: 37.0
                // and 37.5 are both stored as 37, which the DAL test reads back as 37.0 twice.
                tables.tblQTIICalibrationHistory.AddtblQTIICalibrationHistoryRow(i + 1, sessionID, (int)stor.Calibrations[i].CalValue,
                                                                                  stor.Calibrations[i].CalTime, string.Empty, false);
            }

            ManageLogData logManager = NewLogManager();
            DateTime start = stor.StartDate;
            // Each tick is the sample's time minus the start, in milliseconds: 0, 15000, 30000,
            // 45000 and 60000 for the five samples.
            AddLog(tables, logManager, studyID, MeasurementIDs.EarTemp, 0, stor.Records.Select(r => r.EarTemp),
                   stor.Records.Select(r => (int)(r.EventTime - start).TotalMilliseconds));
            return Convert(new TaltaTiaIIConvertRecording(), qt2File, stor.DeviceType, tables, logManager);
        }

        #endregion

        [Fact]
        public void ConvertedSessionIsAnsweredByTheHeatStressDAL()
        {
            QTIIStorage stor = TaltaTiaIIHelper.ParseFile(new DateTime(2024, 6, 3, 10, 0, 0), Report);
            string origFile = Path.Combine(_folder, "Q2-4471_20240603_100000.QT2");
            Guid sessionID, studyID;
            string ndxFile = CreateSessionFile(stor, origFile, out sessionID, out studyID);
            var dal = new TaltaTiaIIDAL();
            dal.LoadNDXFile(ndxFile, origFile, null);

            Assert.Equal(sessionID, dal.LoadSessionID());
            Assert.Equal(DeviceModelTypes.AlleNia_II, dal.FindDeviceType());
            Assert.Equal(HeatStressModule.HeatStressRosterGroupName, dal.FamilyCategoryName);
            // Both parameters were stored on the session; asking with the study's ID and false
            // still gives the print rate of 15.
            Assert.Equal(38.0, dal.GetSessionParameter(sessionID, ParameterIDs.AlarmLevelSetting, 0, string.Empty));
            Assert.Equal(15, dal.GetParameterValue(false, 0, studyID, (int)ParameterIDs.PrintRateSec));
            // No LogRate parameter was stored, so its lookup gives null.
            Assert.Null(dal.GetParameterValue(true, 0, sessionID, (int)ParameterIDs.LogRate));
            // Only meter 0 has data, so asking for meter 1's maximum throws
            // InvalidOperationException instead of returning a default.
            Assert.Equal(new List<int> { 0 }, dal.GetSessionAvailableMeters(sessionID, string.Empty));
            Assert.Equal(3860, dal.GetSessionMeasurementValue(sessionID, 0, MeasurementIDs.EarTempMax));
            Assert.Equal(3860, dal.GetStudyMeasurementValue(studyID, 0, MeasurementIDs.EarTempMax));
            Assert.Throws<InvalidOperationException>(() => dal.GetSessionMeasurementValue(sessionID, 1, MeasurementIDs.EarTempMax));

            // the roster's values in the units shown: degrees and the time of the maximum
            var measurements = dal.LoadSessionMeasurementInfo(sessionID);
            // The stored 3860 hundredths come back as 38.6 degrees, and the stored integer time
            // comes back as 08:15:45.
            Assert.Equal(38.6, (double)measurements["EarTempMax"][0][QBaseModule.INVALID_FILTER_ID].RawValue, 6);
            Assert.Equal(new DateTime(2024, 6, 3, 8, 15, 45), measurements["EarTempMaxTime"][0][QBaseModule.INVALID_FILTER_ID].RawValue);
            Dictionary<string, Dictionary<int, RosterEntryStorage>> parameters = dal.LoadSessionParameterInfo(sessionID);
            // The list holds exactly the two parameters CreateSessionFile stored, listed by name.
            Assert.Equal(new[] { "AlarmLevelSetting", "PrintRateSec" }, parameters.Keys.OrderBy(k => k));

            // the calibrations, and a calibrator given to one of them, kept in the session file
            Assert.Equal(new[] { 37.0, 37.0 }, dal.GetCalibrationHistory(sessionID).Select(c => c.Temperature));
            // Record 2 is the second calibration row, since IDs start at 1. A fresh DAL loading
            // the same file sees the new calibrator while the first row stays empty, so the update
            // is written into the session file.
            dal.UpdateCalibrationHistoryRecord(2, "CAL-77");
            var reloaded = new TaltaTiaIIDAL();
            reloaded.LoadNDXFile(ndxFile, origFile, null);
            Assert.Equal(new[] { string.Empty, "CAL-77" }, reloaded.GetCalibrationHistory(sessionID).Select(c => c.CalibratorSerialNumber));

            // the logged ear temperatures, for the log panels and the calculators
            var session = new Selection(Selection.SessionIndex, sessionID, "Session", Selection.StoredNodeType.Session, ndxFile);
            Assert.Equal(new HashSet<int> { EarLogMeasurementID }, dal.LoadLogMeasurentIdList(session));
            List<HeatStressHelper.LogData> logged = HeatStressHelper.GetLogData(dal, session, MeasurementIDs.EarTemp, 0);
            // The logged ticks come back as the samples' times, and the hundredths come back as
            // degrees that equal the parsed values once rounded to two places.
            Assert.Equal(stor.Records.Select(r => r.EventTime), logged.Select(l => l.TimeStamp));
            Assert.Equal(stor.Records.Select(r => r.EarTemp), logged.Select(l => Math.Round(l.Value, 2)));
            // OralTemp was never logged, so GetLogData gives null rather than an empty list.
            Assert.Null(HeatStressHelper.GetLogData(dal, session, MeasurementIDs.OralTemp, 0));
        }
        [Fact]
        public void StayTimesOfTheLoggedWBGTFollowTheACGIHWorkRestLimitsInEitherUnit()
        {
            // Builds a TaltaTia session by hand: WBGTIn is logged on meters 0 and 2 and wind speed
            // on TaltaTiaDAL.WindSensorMeter, with four samples one minute apart; the session is
            // then converted and loaded into a TaltaTiaDAL.
            DateTime start = new DateTime(2024, 7, 1, 13, 0, 0);
            string qtfFile = Path.Combine(_folder, "2024_07_01 HS3071 - 1.qtf");
            File.WriteAllBytes(qtfFile, new byte[] { 1, 2, 3 });
            var tables = new TaltaTiaTables();
            Guid sessionID, studyID;
            AddSession(tables, "HS3071", DeviceModelTypes.AlleNia_36, start, start.AddMinutes(3), out sessionID, out studyID);
            ManageLogData logManager = NewLogManager();
            double[] wbgt = { 27.0, 29.4, 31.2, 33.0 };
            int[] ticks = { 60000, 120000, 180000, 240000 };
            AddLog(tables, logManager, studyID, MeasurementIDs.WBGTIn, 0, wbgt, ticks);
            AddLog(tables, logManager, studyID, MeasurementIDs.WBGTIn, 2, wbgt, ticks);
            AddLog(tables, logManager, studyID, MeasurementIDs.WindSpeed, TaltaTiaDAL.WindSensorMeter, wbgt, ticks);
            string ndxFile = Convert(new TaltaTiaConvertRecording(), qtfFile, DeviceModelTypes.AlleNia_36, tables, logManager);
            var dal = new TaltaTiaDAL();
            dal.LoadNDXFile(ndxFile, qtfFile, null);
            var study = new Selection(Selection.StudyIndexStart, studyID, "Study", Selection.StoredNodeType.Study, ndxFile);

            // The wind sensor's log adds no sensor bar, so only the two WBGT meters are listed.
            Assert.Equal(new List<int> { 0, 2 }, dal.GetStudySensorBars(study));

            var storage = new StayTimeDataStorage
            {
                Calculation = StayTimeDataStorage.StayCalculation.ACGIH,
                SelectedMeasurement = MeasurementIDs.WBGTIn,
                SelectedSensorBar = 2,
                SelectedWorkerCondition = (int)StayTimeCalculatorPanel.WorkerCondition.ACCLIMATIZED,
                ClothingFactor = 0.5
            };
            // light, moderate, heavy and very heavy work at 27.5, 29.9, 31.7 and 33.5 degrees
            string[][] expected =
            {
                new[] { "100/0%", "100/0%", "75/25%", "50/50%" },
                new[] { "100/0%", "50/50%", "25/75%", "25/75%" },
                new[] { "50/50%", "0/100%", "0/100%", "0/100%" },
                new[] { "0/100%", "0/100%", "0/100%", "0/100%" }
            };
            // DMSTemperatureUnits is a shared setting, so its value is kept and restored in
            // finally even when an assertion fails.
            int units = Settings.Default.DMSTemperatureUnits;
            try
            {
                foreach (int unit in new[] { 1, 2 })
                {
                    Settings.Default.DMSTemperatureUnits = unit;
                    var data = new StayTimeCalculatorPanelCreator().GetStayTimeData(dal, study, storage);

                    // Six columns: the sample time, the adjusted WBGT, and one work/rest text for
                    // each column of the expected table.
                    Assert.Equal(6, data.Columns.Count);
                    Assert.Equal(ticks.Select(t => start.AddMilliseconds(t)), data.Rows.Select(r => (DateTime)r[0]));
                    // The clothing factor of 0.5 is added to each logged value, so 27.0 becomes
                    // 27.5 and 33.0 becomes 33.5, under both unit settings alike.
                    Assert.Equal(wbgt.Select(t => t + 0.5), data.Rows.Select(r => Math.Round((double)r[1], 2)));
                    Assert.Equal(expected, data.Rows.Select(r => r.Skip(2).Cast<string>().ToArray()));
                }
            }
            finally
            {
                Settings.Default.DMSTemperatureUnits = units;
            }

            // the bar that logged nothing gives no rows
            storage.SelectedSensorBar = 1;
            // Meter 1 logged nothing, so the table has no rows.
            Assert.Empty(new StayTimeCalculatorPanelCreator().GetStayTimeData(dal, study, storage).Rows);
        }
    }
}
