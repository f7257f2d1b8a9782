/*
 * Tests of the noise family's data access, run against a real session file. The constructor writes
 * a small .ses file holding one study object into a fresh temporary folder. TestNoiseSessionParser
 * turns that file into a session file with one dosimeter session of two meters. Each test opens
 * that file in a new TestNoiseDAL and checks what the DAL derives from it: statistics and
 * exceedance from the histogram, the what-if snapshot, calibration history, and the values the
 * noise roster collects. Dispose deletes the folder again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DMS.DataTables;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.NoiseFamilyModule;
using MIREVEX.SESObjectLibrary;
using Xunit;

namespace MIREVEX.Tests
{
    /// <summary>
    /// xUnit runs the classes of one collection one after another, so the static tables this
    /// constructor reloads are not swapped by another test class while these tests run.
    /// </summary>
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class AcousticFamilyTests : IDisposable
    {
        #region A noise module's session parser, DAL and module, as the modules derive them

        /// <summary>
        /// The lowest histogram level, in tenths of a dB: bin i holds the samples at Floor + i, so
        /// bin 1 is 801 (80.1 dB).
        /// </summary>
        private const int Floor = 800;
        // samples per 0.1 dB bin above the floor (80.0 dB): 25 at 80.1, 50 at 80.2, 25 at 80.4
        private static readonly int[] Histogram = { 0, 25, 50, 0, 25 };

        /// <summary>
        /// Writes one dosimeter session with two meters: its settings, summary values, histogram, calibrations, and
        /// one study.
        /// </summary>
        private class TestNoiseSessionParser : AcousticSessionParser
        {
            /// <summary>
            /// Set by BuildDataSet while the constructor parses the .ses file; the tests read both
            /// afterwards.
            /// </summary>
            public Guid SessionID;
            public Guid StudyID;
            /// <summary>
            /// A histogram is filed under this ID with every bin at zero, to check how the DAL
            /// handles a histogram without samples.
            /// </summary>
            public readonly Guid EmptyHistogramID = Guid.NewGuid();

            public TestNoiseSessionParser() : base(null) { }

            protected override DMSDataSet BlankTables
            {
                get { return new NoiseTables(); }
            }

            public override void BuildDataSet(string fileName, List<SESObject> objList)
            {
                // The single study object the constructor wrote; its start time dates the session,
                // the study and both calibrations.
                StudyInfoObject study = FindSingleObject<StudyInfoObject>(objList);
                DateTime start = study.StartTime.Value;
                string serialNumber = GetDeviceSerialNumber("NP0042", "1.10", DeviceModelTypes.NoisePro_DLX);
                SessionID = AddSessionToDatabase(serialNumber, 1, "Shift", string.Empty, start, start.AddHours(8));
                StudyID = CreateStudy(SessionID, "Study 1", "Press shop", 0, 288000, 1);

                // Meter 0 gets three parameters and meter 1 one; ProjectionTime is filed under
                // meter -1, yet the what-if test finds it among meter 0's parameters.
                AddSessionParameter(SessionID, ParameterIDs.DosimeterSettingName, 0, "OSHA HC");
                AddSessionParameter(SessionID, ParameterIDs.CriterionLevel, 0, 850);
                AddSessionParameter(SessionID, ParameterIDs.CriterionTime, 0, 8);
                AddSessionParameter(SessionID, ParameterIDs.DosimeterSettingName, 1, "OSHA PEL");
                AddSessionParameter(SessionID, ParameterIDs.ProjectionTime, -1, 480);
                // Values are stored in tenths: the DAL and roster show Lavg 853 as 85.3 and Dose
                // 425 as 42.5; meter 1 gets only Lavg, so its other values stay empty in the
                // roster.
                AddSessionSummaryValue(SessionID, MeasurementIDs.Lavg, 0, FilterIDs.NotSpecified, 853);
                AddSessionSummaryValue(SessionID, MeasurementIDs.Leq, 0, FilterIDs.NotSpecified, 861);
                AddSessionSummaryValue(SessionID, MeasurementIDs.Dose, 0, FilterIDs.NotSpecified, 425);
                AddSessionSummaryValue(SessionID, MeasurementIDs.TWA, 0, FilterIDs.NotSpecified, 812);
                AddSessionSummaryValue(SessionID, MeasurementIDs.Lavg, 1, FilterIDs.NotSpecified, 791);
                // Shows in the roster as the study's Lavg of 84.0.
                AddStudySummaryValue(StudyID, MeasurementIDs.Lavg, 0, FilterIDs.NotSpecified, 840);

                // 100 samples in all (25 + 50 + 25), so each sample is one percent in the
                // statistics and exceedance checks.
                AddSessionStatistics(SessionID, Histogram, Floor);
                AddSessionStatistics(EmptyHistogramID, new int[5], Floor);

                // The first calibration is not a verification and the second is; the calibration
                // test updates record 1 and expects it first in the history.
                InsertCalibration(SessionID, false, start.AddMinutes(-5), "CAL-1", 1000, 1140);
                // The certification row added next lists CAL-9, the serial number the calibration
                // test switches record 1 to, and supplies the certification date that test checks.
                InsertCalibration(SessionID, true, start.AddHours(8), "CAL-1", 1000, 1140);
                ((AcousticTables)_currentTable).tblCertifications.AddtblCertificationsRow("CAL-9", "C-77", new DateTime(2024, 1, 15), "Lab");
            }
        }

        private class TestNoiseDAL : AcousticModuleDAL
        {
            public override string FamilyType { get { return "Noise"; } }
        }

        /// <summary>
        /// The overrides return null, false or nothing; MakeEmptyDAL supplies the DAL type these
        /// tests load.
        /// </summary>
        private class TestNoiseModule : NoiseModule
        {
            public TestNoiseModule() : base("Test dosimeter", null, null, "MIREVEX.Tests", "Test.png") { }
            public override IDownloadManager DownloadManager { get { return null; } }
            public override string RosterName { get { return "Test dosimeter"; } }
            public override int SchemaVersion { get { return 1; } }
            public override ISetupInfo SetupPanel { get { return null; } }
            public override bool SupportsDeviceType(DeviceModelTypes modelType) { return false; }
            public override HPDHelper HPDEvaulation(BaseModuleDAL dal, bool isSession, Guid ID) { return null; }
            public override string GetDefaultTemplateName(DeviceModelTypes deviceTypeID) { return null; }
            public override string GetSystemTemplateName(DeviceModelTypes deviceTypeID) { return null; }
            public override string GetSystemTemplate(DeviceModelTypes deviceTypeID) { return null; }
            public override void SetDefaultTemplateName(DeviceModelTypes deviceTypeID, string templateName) { }
            public override string GetDefaultTemplate(DeviceModelTypes deviceTypeID) { return null; }
            public override BaseModuleDAL MakeEmptyDAL() { return new TestNoiseDAL(); }
            public override List<DeviceImageAndInfo> ModelList { get { return null; } }
        }

        #endregion

        /// <summary>
        /// Fixed, so the calibration dates can be checked exactly against it.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 6, 3, 7, 0, 0);
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and session
        /// file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "AcousticFamilyTests_" + Guid.NewGuid().ToString("N"));
        private readonly TestNoiseSessionParser _parser = new TestNoiseSessionParser();
        private readonly string _ndxFile;

        public AcousticFamilyTests()
        {
            Directory.CreateDirectory(_folder);
            QHistoryManager.SetRootDirectory(_folder);
            // the module's lookup tables over those another test may have laid last
            BaseModuleDAL.LoadStaticTables();
            // Four leading bytes, then the NUL-terminated name, then the serialized study object.
            var file = new List<byte> { 0x00, 0x02, 0x00, 0x01 };
            file.AddRange(Encoding.ASCII.GetBytes("TEST\0"));
            file.AddRange(new StudyInfoObject { StudyTag = 1, StartTime = new SPDate { Value = Start }, RunTime = 288000 }.ToBuffer());
            string sesFile = Path.Combine(_folder, "Shift.ses");
            File.WriteAllBytes(sesFile, file.ToArray());

            _parser.LoadObjects(sesFile);
            // Single() fails the constructor unless exactly one file comes out; LoadSession opens
            // that file.
            _ndxFile = _parser.CreateReader(5, 2).Single().FileName;
        }

        public void Dispose()
        {
            // Failures are ignored, so a file still held open cannot fail a test during cleanup.
            try { Directory.Delete(_folder, true); } catch { }
        }

        /// <summary>
        /// A new DAL on each call, so a test can read back what another DAL instance wrote into the
        /// file.
        /// </summary>
        private TestNoiseDAL LoadSession()
        {
            var dal = new TestNoiseDAL();
            dal.LoadNDXFile(_ndxFile, null, null);
            return dal;
        }

        private Selection Session
        {
            get { return new Selection(0, _parser.SessionID, "Shift", Selection.StoredNodeType.Session, _ndxFile); }
        }

        [Fact]
        public void SessionHistogramBecomesTheStatisticsAndExceedanceOfTheSessionFile()
        {
            TestNoiseDAL dal = LoadSession();

            // statistics: the percent of samples at each level (tenths of a dB) that has any
            Assert.Equal(new[] { "25%, 801 dB", "50%, 802 dB", "25%, 804 dB" },
                         dal.MakeStatisticsTable(true, _parser.SessionID).Select(s => s.ToString()));

            // and as the "what if" panel rebuilds a dose from it: every level from the whole dB below the lowest on
            int baseValue = 0;
            // The counts come back bin by bin from the floor, including the empty bin 3; baseValue
            // is the floor in whole dB, 800 / 10 = 80.
            Assert.Equal(new uint[] { 0, 25, 50, 0, 25 }, dal.BuildStatisticsList(Session, 0, ref baseValue));
            Assert.Equal(80, baseValue);

            // exceedance: the level (dB) exceeded by each percent of the samples, highest level first
            List<ExceedanceTableInfo> exceedance = dal.GetExceedanceStorage(_parser.SessionID, 0);
            Assert.Equal(new[] { 80.4, 80.2, 80.1 }, exceedance.Select(e => e.DBValue).Distinct());
            Assert.Equal(Enumerable.Range(1, 100), exceedance.Select(e => e.Percent).OrderBy(p => p));
            // Each percent from 1 to 100 appears once: 1–25 give 80.4, 26–75 give 80.2, and 76–100
            // give 80.1, following the counts from the highest bin down.
            Assert.Equal(Enumerable.Repeat(80.4, 25).Concat(Enumerable.Repeat(80.2, 50)).Concat(Enumerable.Repeat(80.1, 25)),
                         exceedance.OrderBy(e => e.Percent).Select(e => e.DBValue));
            Assert.Equal(200, dal.GetExceedanceCount());

            // a histogram without samples leaves every exceedance level at 0
            Assert.All(dal.GetExceedanceStorage(_parser.EmptyHistogramID, 0), e => Assert.Equal(0.0, e.DBValue));
            // No bin has samples, so no statistics line is produced.
            Assert.Empty(dal.MakeStatisticsTable(true, _parser.EmptyHistogramID));
        }

        [Fact]
        public void WhatIfSnapshotAndCalibrationHistoryOfTheSession()
        {
            TestNoiseDAL dal = LoadSession();

            // the what-if summary of a meter (tenths of a dB shown as dB), its parameters and the session's meters
            WhatIfDataStorage whatIf = dal.GetWhatIfSnapshotData(Session, 0, 10.0);
            // Only Dose, Lavg and TWA appear, in that order; Leq, though stored for meter 0, is
            // not part of the summary.
            Assert.Equal(new[] { "Dose", "Lavg", "TWA" }, whatIf.Summary.Select(s => s.MeasurementID.ToString()));
            // Each stored value divided by the 10.0 passed in: 425 → 42.5, 853 → 85.3, 812 → 81.2.
            Assert.Equal(new[] { 42.5, 85.3, 81.2 }, whatIf.Summary.Select(s => s.RawValue));
            Assert.All(whatIf.Summary, s => Assert.Equal("--", s.NewValue));
            Assert.Equal(new[] { "CriterionTime", "ProjectionTime" }, whatIf.Parameters.Select(p => p.ParameterID.ToString()).OrderBy(p => p));
            Assert.Equal(480.0, whatIf.Parameters.Single(p => p.ParameterID == ParameterIDs.ProjectionTime).ParameterValue);
            // One entry for each of the session's meters, numbered from 1 for meters 0 and 1.
            Assert.Equal(new[] { 1, 2 }, whatIf.DosimeterList);

            // a calibration takes the calibrator's new serial number, in the session file too, and with it the
            // calibrator's certification date (one date for the whole history)
            dal.UpdateCalibrationHistoryRecord(1, "CAL-9");
            // Read through a new DAL from the file, so this shows the serial number change reached
            // the file.
            List<CalibrationHistoryEntry> history = LoadSession().GetCalibrationHistory(_parser.SessionID);
            Assert.Equal(new[] { "CAL-9", "CAL-1" }, history.Select(h => h.CalibratorSerialNumber));
            Assert.Equal(new[] { false, true }, history.Select(h => h.IsVerification));
            Assert.Equal(new[] { Start.AddMinutes(-5), Start.AddHours(8) }, history.Select(h => h.Date));
            Assert.All(history, h => Assert.Equal(new DateTime(2024, 1, 15), h.CertificationDate));

            // No record has number 99.
            Assert.Throws<InvalidOperationException>(() => dal.UpdateCalibrationHistoryRecord(99, "CAL-9"));
        }

        [Fact]
        public void NoiseRosterTakesEachMetersValuesFromTheSessionFile()
        {
            // the noise roster is a child of the acoustic one, a child of the common one
            RosterGroup noise = QBaseModule.FindRosterTable(typeof(NoiseModule));
            Assert.Equal("Noise", noise.Name);
            Assert.Equal(typeof(AcousticModule), noise.ParentType);
            Assert.Equal(typeof(QBaseModule), QBaseModule.FindRosterTable(noise.ParentType).ParentType);

            var records = new Dictionary<string, object>();
            // Keys each value as "session|study, measurement name, meter", e.g. "session Lavg 1".
            QBaseModule.AddRecordCallback collect = (table, type, isSession, id, name, entryID, rawValue, units, meter, filter, parent) =>
                records[string.Format("{0} {1} {2}", isSession ? "session" : "study", name, meter)] = rawValue;
            new TestNoiseModule().PopulateTableFromEntries(null, noise.Entries, LoadSession(), "Roster", collect);

            Assert.Equal("OSHA HC", records["session SettingName 0"]);
            Assert.Equal("OSHA PEL", records["session SettingName 1"]);
            Assert.Equal(85.3, records["session Lavg 0"]);
            Assert.Equal(86.1, records["session LEQ 0"]);
            Assert.Equal(42.5, records["session Dose 0"]);
            Assert.Equal(81.2, records["session TWA 0"]);
            // Not divided by ten like the measurements; converted because only the number is
            // compared.
            Assert.Equal(850, Convert.ToInt32(records["session CriterionLevel 0"]));
            Assert.Equal(79.1, records["session Lavg 1"]);
            Assert.Equal(84.0, records["study Lavg 0"]);
            // Only the session was given a setting name, yet the study reports meter 0's setting
            // as well.
            Assert.Equal("OSHA HC", records["study SettingName 0"]);

            // a value the meter did not record stays empty
            Assert.Equal(string.Empty, records["session Dose 1"]);
        }
    }
}
