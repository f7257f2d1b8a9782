using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.EdgeModule;
using MIREVEX.SESObjectLibrary;
using Xunit;

namespace MIREVEX.Tests
{
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class EdgeTests : IDisposable
    {
        private static readonly DateTime Start = new DateTime(2024, 9, 2, 7, 30, 0);
        // logged Leq of meter 1, one record every 10 s of the 60 s study (tenths of a dB)
        private static readonly short[] LoggedLeq = { 851, 862, 843, 870, 855, 849 };
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "EdgeTests_" + Guid.NewGuid().ToString("N"));

        public EdgeTests()
        {
            Directory.CreateDirectory(_folder);
            BaseModuleDAL.LoadStaticTables();
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch { }
        }

        #region An Edge session file as the instrument writes it

        /// <summary>
        /// A 96-bit accumulator (16 bits below the point) of the given energy sum.
        /// </summary>
        private static Accumulator12Packed Accumulator(ulong energy)
        {
            byte[] bytes = BitConverter.GetBytes(energy << 16);
            return new Accumulator12Packed { _Acc0 = bytes[0], _Acc1 = bytes[1], _Acc2 = bytes[2], _Acc3 = bytes[3], _Acc4 = bytes[4], _Acc5 = bytes[5], _Acc6 = bytes[6], _Acc7 = bytes[7] };
        }

        private static ushort Swapped(short value)
        {
            return (ushort)(((value >> 8) & 0xff) | ((value << 8) & 0xff00));
        }

        /// <summary>
        /// One 60 s study (10 samples a second) of two meters: meter 1 at 3 dB without threshold (its energy gives a
        /// level of 85.0 dB over the 58.0 dB floor), meter 2 at 5 dB with an 80 dB threshold (83.0 dB); a
        /// calibration, and meter 1's Leq logged every 10 s.
        /// </summary>
        private string WriteSessionFile(byte personality)
        {
            var objects = new SESObject[]
            {
                new SerialNumberObject { SerialNumber = "EG1234" },
                new RevisionObject { FirmwareRevision = "R2.1J" },
                new SLMConfig2Object { MeterMode = (byte)MeterMode.Slm, SampleCountPerSecond = 10, Range = 0, RangeCeiling = 140 },
                new MeterConfigObject { MeterNumber = 1, RMSWeighting = MeterConfigObject.Weighting.A, PeakWeighting = MeterConfigObject.Weighting.C, TimeResponse = MeterConfigObject.Response.Slow, ExchangeRate = 3, CriterionLevel = 85, UpperLimitLevel = 115, ProjectionTime = 8 },
                new MeterConfigObject { MeterNumber = 2, RMSWeighting = MeterConfigObject.Weighting.A, PeakWeighting = MeterConfigObject.Weighting.C, TimeResponse = MeterConfigObject.Response.Slow, ExchangeRate = 5, CriterionLevel = 90, UpperLimitLevel = 115, ProjectionTime = 8, IntegrationThreshold = 80 },
                new MeterFeaturesObject { Personality = personality },
                new CalibrationObject { Date = new SPDate { Value = Start.AddMinutes(-2) }, Level = 1140 },
                new StudyInfoObject { StudyTag = 1, StartTime = new SPDate { Value = Start }, RunTime = 600 },
                new MeterSummaryObject { StudyTag = 1, MeterNumber = 1, MaxLevel = 901, MaxTime = new SPDate { Value = Start.AddSeconds(20) }, MinLevel = 702, MinTime = new SPDate { Value = Start.AddSeconds(5) }, PeakLevel = 1203, PeakTime = new SPDate { Value = Start.AddSeconds(31) }, Accumulator = Accumulator(600 * 512), Overload = 30 },
                new MeterSummaryObject { StudyTag = 1, MeterNumber = 2, MaxLevel = 901, MaxTime = new SPDate { Value = Start.AddSeconds(20) }, MinLevel = 702, MinTime = new SPDate { Value = Start.AddSeconds(5) }, PeakLevel = 1203, PeakTime = new SPDate { Value = Start.AddSeconds(31) }, Accumulator = Accumulator(600 * 32) },
                new LoggingConfigObject { DataLoggingInterval = 10, Measurements = { new LoggingConfigObject.MeasurementEntry { Meter = 0, Channel = 0, Measurement = LoggingMeasurement.Leq } } },
                // each record: the status word (the overload flag set on the fourth), then the Leq, both high byte first
                new LoggingDataObject { StudyTag = 1, PacketSize = 1, StreamOffset = 0, Data = LoggedLeq.SelectMany((v, i) => new[] { Swapped((short)(i == 3 ? 1 : 0)), Swapped(v) }).ToArray() },
            };
            var file = new List<byte> { 0x00, 0x02, 0x00, 0x01 };
            file.AddRange(Encoding.ASCII.GetBytes("EDGE\0"));
            foreach (SESObject o in objects)
            {
                file.AddRange(o.ToBuffer());
            }
            string path = Path.Combine(_folder, "EG1234_20240902_073000.ses");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// The file as the module manager hands it to the module's converter: its objects and logged data read.
        /// </summary>
        private static ParsedData Parse(string sesFile)
        {
            var reader = new SESParser(null);
            reader.LoadObjects(sesFile);
            return new ParsedData
            {
                FileName = sesFile,
                DeviceType = DeviceModelTypes.Edge,
                SchemaVersion = EdgeDAL.EdgeSchemaVersion,
                ObjectList = reader.ObjectList,
                StudyLogRecords = reader.StudyLogRecords,
                LogManagerList = new List<ManageLogData>(),
                WorkingDataSets = new List<DMS.DataTables.DMSDataSet>()
            };
        }

        #endregion

        [Fact]
        public void EdgeSessionFileIsConvertedIntoAnNDXFileWithItsStudySummariesAndLog()
        {
            string sesFile = WriteSessionFile((byte)SLMPersonalities.Edge);
            List<NDX_DataReader> readers = new EdgeConvertRecording().BuildTables(Parse(sesFile), null);

            string ndxFile = Assert.Single(readers).FileName;
            Assert.Equal(Path.ChangeExtension(sesFile, ".ndx"), ndxFile, true);
            var dal = new EdgeDAL();
            dal.LoadNDXFile(ndxFile, sesFile, null);

            Guid sessionID = dal.LoadSessionID();
            Guid studyID = dal.LoadStudyIDList(sessionID).Single();
            Dictionary<string, object> session = dal.LoadSessionSummaryInfo(sessionID);
            Assert.Equal("EG1234_20240902_073000", session[BaseModuleDAL.NameSummaryName]);
            Assert.Equal(Start, session[BaseModuleDAL.StartTimeSessionSummaryName]);
            Assert.Equal(TimeSpan.FromMinutes(1), session[BaseModuleDAL.RunTimeSessionSummaryName]);
            Assert.Equal("EG1234", session[BaseModuleDAL.DeviceSerialNumberSessionSummaryName]);
            Assert.Equal("R2.1J", session[BaseModuleDAL.DeviceFirmwareRevSessionSummaryName]);
            Assert.Equal("Edge", session[BaseModuleDAL.DeviceModelTypeSessionSummaryName]);
            Assert.Equal("Study 1", dal.LoadStudySummaryInfo(studyID)[BaseModuleDAL.NameSummaryName]);

            // meter 1 integrates at 3 dB without threshold (Leq), meter 2 at 5 dB (Lavg); levels in tenths of a dB
            foreach (bool isSession in new[] { true, false })
            {
                Guid id = isSession ? sessionID : studyID;
                Assert.Equal(850, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Leq, 0)));
                Assert.Equal(830, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Lavg, 1)));
                Assert.Null(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Lavg, 0));
                Assert.Equal(600, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Rtime, 0)));
                Assert.Equal(50, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.OLPercent, 0)));
                Assert.Equal(901, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Lasmx, 0)));
                Assert.Equal(1203, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Lcpk, 1)));
            }

            var parameters = dal.LoadSessionParameterInfo(sessionID);
            Assert.Equal(850, Convert.ToInt32(parameters[ParameterIDs.CriterionLevel.ToString()][0].RawValue));
            Assert.Equal(900, Convert.ToInt32(parameters[ParameterIDs.CriterionLevel.ToString()][1].RawValue));
            Assert.Equal(5, Convert.ToInt32(parameters[ParameterIDs.Exchange_Rate.ToString()][1].RawValue));
            Assert.Equal(10, Convert.ToInt32(parameters[ParameterIDs.LogRate.ToString()][0].RawValue));

            CalibrationHistoryEntry calibration = Assert.Single(dal.GetCalibrationHistory(sessionID));
            Assert.Equal(Start.AddMinutes(-2), calibration.Date);
            Assert.False(calibration.IsVerification);

            LoggedDataStorage logged = Assert.Single(dal.LoadLoggedData(null));
            using (LogDataStream stream = logged.Stream)
            {
                stream.Open();
                Assert.Equal(LoggedLeq.Length, stream.RecordCount);
                Assert.Equal(LoggedLeq.Select(v => (int)v), Enumerable.Range(0, LoggedLeq.Length).Select(i => stream.ReadLogRecord(i).EditedLogValue));
            }
        }

        [Fact]
        public void SessionFileOfAnotherMetersPersonalityIsRefused()
        {
            string sesFile = WriteSessionFile(0);

            var ex = Assert.Throws<SESException>(() => new EdgeConvertRecording().BuildTables(Parse(sesFile), null));
            Assert.Contains("personality", ex.Message);
        }
    }
}
