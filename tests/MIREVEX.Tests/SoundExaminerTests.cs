/*
 * Tests the SoundExaminer import path end to end by building a session file byte by byte and
 * loading it through the module manager into an acoustic data layer, then checking session and
 * study summaries, calibrations and logged data streams. Other tests show that a meter not in
 * sound level meter mode is refused without leaving an index file, that a setup file round-trips
 * through write and read, and that a meter's file listing reply is split into entries. Each test
 * instance gets its own temporary folder, which is set as the history root before the static
 * tables load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.BaseModule;
using MIREVEX.ModuleManager;
using MIREVEX.SESObjectLibrary;
using MIREVEX.SoundExaminerModule;
using MIREVEX.SoundExaminerModule.Communication;
using MIREVEX.SoundExaminerModule.DataFiles;
using Xunit;

namespace MIREVEX.Tests
{
    /// <summary>
    /// Sharing the static tables collection keeps these tests from running in parallel with others
    /// that touch the same static tables, the history root and the module list.
    /// </summary>
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class SoundExaminerTests : IDisposable
    {
        /// <summary>
        /// Reinterprets the bit pattern as -32768; a logged value equal to this is treated as
        /// invalid and is dropped from its stream.
        /// </summary>
        private const short Invalid = unchecked((short)0x8000);
        private static readonly DateTime Start = new DateTime(2024, 10, 7, 9, 0, 0);
        // each logged record: the Leq, then the Lmax (tenths of a dB); study 1 has 6 records of 0.5 s (the second
        // one's Leq invalid), study 2 four
        private static readonly short[][] Logged =
        {
            new short[] { 850, 880, Invalid, 885, 849, 879, 860, 901, 848, 870, 851, 872 },
            new short[] { 910, 950, 912, 955, 905, 940, 909, 945 }
        };
        /// <summary>
        /// The GUID suffix gives each test instance its own folder, so files written by one test
        /// never collide with another's.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SoundExaminerTests_" + Guid.NewGuid().ToString("N"));

        public SoundExaminerTests()
        {
            Directory.CreateDirectory(_folder);
            // Points history output into the test folder, so files written while loading a session
            // land where Dispose removes them.
            QHistoryManager.SetRootDirectory(_folder);
            BaseModuleDAL.LoadStaticTables();
            // Under Mono the module assemblies holding WPF controls don't give up their types to the manager's search.
            if (QModuleManager.ModuleFromDeviceType(DeviceModelTypes.SoundExaminer) == null)
            {
                // The module is only added when the lookup fails, so repeated test instances don't
                // register it twice.
                QModuleManager.Modules.Add(new SoundExaminerModule.SoundExaminerModule());
            }
        }

        public void Dispose()
        {
            // Errors are swallowed, so a file still held open can't fail a test during cleanup.
            try { Directory.Delete(_folder, true); } catch { }
        }

        #region A SoundExaminer session file as the meter writes it

        /// <summary>
        /// A 96-bit accumulator (16 bits below the point) of the given energy sum.
        /// </summary>
        private static Accumulator12Packed Accumulator(ulong energy)
        {
            // Shifting by 16 places the sum above the 16 fractional bits, and the low eight bytes
            // fill the accumulator's first eight fields; bytes beyond the eighth are not set, and
            // any sum of 2^48 or more loses its high bits.
            byte[] bytes = BitConverter.GetBytes(energy << 16);
            return new Accumulator12Packed { _Acc0 = bytes[0], _Acc1 = bytes[1], _Acc2 = bytes[2], _Acc3 = bytes[3], _Acc4 = bytes[4], _Acc5 = bytes[5], _Acc6 = bytes[6], _Acc7 = bytes[7] };
        }

        /// <summary>
        /// Offsets in seconds from the fixed start, so At(120) is 09:02:00 and At(-120) is
        /// 08:58:00.
        /// </summary>
        private static SPDate At(int seconds)
        {
            return new SPDate { Value = Start.AddSeconds(seconds) };
        }

        /// <summary>
        /// Two studies (10 samples a second) of a meter at 3 dB without threshold, A weighted, fast, peak C: 3 s at
        /// 85.0 dB over the 58.0 dB floor, then 2 s at 91.0 dB starting two minutes later; a calibration and a
        /// verification; Leq and Lmax logged every 0.5 s, study 1 in two blocks, the second one's records overloaded.
        /// </summary>
        private string WriteSessionFile(byte meterMode)
        {
            // The objects are serialized in list order; the two summaries' accumulators divided by
            // run times 30 and 20 give 512 and 2048, which is what the Leq assertions rely on.
            var objects = new List<SESObject>
            {
                new SerialNumberObject { SerialNumber = "SE1234" },
                new RevisionObject { FirmwareRevision = "R1.2" },
                new SLMConfig2Object { MeterMode = meterMode, SampleCountPerSecond = 10, RangeCeiling = 140 },
                new MeterConfigObject { MeterNumber = 1, RMSWeighting = MeterConfigObject.Weighting.A, PeakWeighting = MeterConfigObject.Weighting.C, TimeResponse = MeterConfigObject.Response.Fast, ExchangeRate = 3, CriterionLevel = 85, UpperLimitLevel = 115, ProjectionTime = 8 },
                new MicrophoneObject { Floor = 580 },
                new CalibrationObject { Date = At(-120), Level = 1140 },
                new CalibrationVerificationObject { Date = At(300), Level = 1139 },
                new StudyInfoObject { StudyTag = 1, StartTime = At(0), RunTime = 30 },
                new StudyInfoObject { StudyTag = 2, StartTime = At(120), RunTime = 20 },
                new MeterSummaryObject { StudyTag = 1, MeterNumber = 1, MaxLevel = 901, MaxTime = At(2), MinLevel = 702, MinTime = At(1), PeakLevel = 1203, PeakTime = At(2), Accumulator = Accumulator(30 * 512), Overload = 3 },
                new MeterSummaryObject { StudyTag = 2, MeterNumber = 1, MaxLevel = 955, MaxTime = At(121), MinLevel = 750, MinTime = At(120), PeakLevel = 1190, PeakTime = At(121), Accumulator = Accumulator(20 * 2048) },
                new EnhancedLoggingDefinition { DataLoggingInterval = 500, Measurements = { new LOG_MEAS_DEF { Measurement = LoggingMeasurement.LMA }, new LOG_MEAS_DEF { Measurement = LoggingMeasurement.LMax } } },
                new EnhancedLoggedDataObject { StudyTag = 1, PacketSize = 2, StreamOffset = 0, Status = 0, Data = Logged[0].Take(4).Select(v => (ushort)v).ToArray() },
                new EnhancedLoggedDataObject { StudyTag = 1, PacketSize = 2, StreamOffset = 1, Status = 1, Data = Logged[0].Skip(4).Select(v => (ushort)v).ToArray() },
                new EnhancedLoggedDataObject { StudyTag = 2, PacketSize = 2, StreamOffset = 0, Status = 0, Data = Logged[1].Select(v => (ushort)v).ToArray() },
            };
            // The fixed header and the "SE" tag come before the objects; the test checks only that
            // the parser reports a SoundExaminer device from them.
            var file = new List<byte> { 0x00, 0x02, 0x00, 0x01 };
            file.AddRange(Encoding.ASCII.GetBytes("SE\0"));
            foreach (SESObject o in objects)
            {
                file.AddRange(o.ToBuffer());
            }
            // The session name is taken from this file name without its extension, and the index
            // file is written beside it with the .ndx extension.
            string path = Path.Combine(_folder, "S1_SE1234_07102024_090500.SES");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        #endregion

        [Fact]
        public void SessionFileBecomesASessionFileWithItsSummariesAndLoggedData()
        {
            // Meter mode 0 is accepted as sound level meter mode; the refusal test passes 1.
            string sesFile = WriteSessionFile(0);

            ModuleStorage ms = QModuleManager.BuildAndLoadModule(sesFile);
            Assert.False(ModuleStorage.IsNullOrEmpty(ms));
            Assert.IsType<SoundExaminerModule.SoundExaminerModule>(ms.Module);
            var dal = (AcousticModuleDAL)ms.ModuleDAL;
            Assert.Equal(Path.ChangeExtension(sesFile, ".ndx"), dal.FileName);
            Guid session = dal.LoadSessionID();
            Guid[] studies = dal.LoadStudyIDList(session).ToArray();
            Assert.Equal(2, studies.Length);

            Assert.Equal(DeviceModelTypes.SoundExaminer, dal.FindDeviceType());
            Assert.Equal("S1_SE1234_07102024_090500", dal.GetSessionName(session));
            Assert.Equal(Start, dal.FindStartTime(true, session));
            // Study 2 starts at 120 s and its run time of 20 ends it 2 s later, giving 122 s.
            Assert.Equal(Start.AddSeconds(122), dal.FindStopTime(true, session));
            Assert.Equal(3, Convert.ToInt32(dal.GetParameterValue(true, 0, session, (int)ParameterIDs.Exchange_Rate)));
            // The log rate is the logging definition's 500 ms interval.
            Assert.Equal(500, Convert.ToInt32(dal.GetParameterValue(true, 0, session, (int)ParameterIDs.LogRate)));
            Assert.Equal((int)ResponseIDs.Fast, Convert.ToInt32(dal.GetParameterValue(true, 0, session, (int)ParameterIDs.ResponseID)));

            // the session sums its studies' accumulators: 58 + 10 log10((30 * 512 + 20 * 2048) / 50) dB
            Assert.Equal(885, Convert.ToInt32(dal.GetSummaryValueByMeter(true, session, MeasurementIDs.Leq, 0)));
            // 58 + 10 log10(15360 / 30) = 58 + 10 log10(512) ≈ 85.09 dB, stored in tenths as 850.
            Assert.Equal(850, Convert.ToInt32(dal.GetSummaryValueByMeter(false, studies[0], MeasurementIDs.Leq, 0)));
            // 58 + 10 log10(40960 / 20) = 58 + 10 log10(2048) ≈ 91.1 dB, or 911.
            Assert.Equal(911, Convert.ToInt32(dal.GetSummaryValueByMeter(false, studies[1], MeasurementIDs.Leq, 0)));
            // a fast meter's extremes under the fast IDs, the session's the highest of its studies; overload per mille
            Assert.Equal(955, Convert.ToInt32(dal.GetSummaryValueByMeter(true, session, MeasurementIDs.Lafmx, 0)));
            Assert.Equal(901, Convert.ToInt32(dal.GetSummaryValueByMeter(false, studies[0], MeasurementIDs.Lafmx, 0)));
            // Study 1's peak of 1203 beats study 2's 1190, so the session keeps it.
            Assert.Equal(1203, Convert.ToInt32(dal.GetSummaryValueByMeter(true, session, MeasurementIDs.Lcpk, 0)));
            // Study 1's 3 overloads over the session's total run time of 50 gives 60 per mille,
            // while over study 1's own 30 it gives 100.
            Assert.Equal(60, Convert.ToInt32(dal.GetSummaryValueByMeter(true, session, MeasurementIDs.OLPercent, 0)));
            Assert.Equal(100, Convert.ToInt32(dal.GetSummaryValueByMeter(false, studies[0], MeasurementIDs.OLPercent, 0)));

            // The calibration at -120 s sorts before the verification at 300 s, giving false then
            // true.
            Assert.Equal(new[] { false, true }, dal.GetCalibrationHistory(session).OrderBy(c => c.Date).Select(c => c.IsVerification));

            // the logged Leq and Lmax of each study: ticks of 0.5 s from the study's start, in milliseconds
            for (int s = 0; s < 2; s++)
            {
                // Selects one study of the loaded index file, so the log measurement IDs come from
                // that study alone.
                var selection = new Selection(0, studies[s], "Study " + (s + 1), Selection.StoredNodeType.Study, dal.FileName);
                // the Leq, then the Lmax, as the logging definition lists them
                int[] logs = dal.LoadLogMeasurentIdList(selection).OrderBy(id => id).ToArray();
                Assert.Equal(2, logs.Length);
                for (int m = 0; m < 2; m++)
                {
                    using (LogDataStream stream = dal.LoadLoggedDataEntry(logs[m]).Stream)
                    {
                        // The stream must be opened before its record count and records are read.
                        stream.Open();
                        // an invalid value is left out, its record's time and status with it
                        int[] kept = Enumerable.Range(0, Logged[s].Length / 2).Where(i => Logged[s][2 * i + m] != Invalid).ToArray();
                        Assert.Equal(kept.Length, stream.RecordCount);
                        // Start ticks are milliseconds from the session start: 0 for study 1 and
                        // 120000 for study 2, which starts two minutes later.
                        Assert.Equal(s * 120000, stream.StartTick);
                        LogDataRecord[] records = Enumerable.Range(0, kept.Length).Select(i => stream.ReadLogRecord(i)).ToArray();
                        // The values come back in tenths exactly as logged; study 1's Leq stream
                        // has 5 records because record 1 is invalid, while its Lmax stream has all
                        // 6.
                        Assert.Equal(kept.Select(i => (int)Logged[s][2 * i + m]), records.Select(r => r.EditedLogValue));
                        // Record i of the study ends at 500 * (i + 1) ms, so the first one is at
                        // 500 and study 1's dropped record leaves a gap from 500 to 1500.
                        Assert.Equal(kept.Select(i => 500 * (i + 1)), records.Select(r => r.TickCount));
                        // Records 2 to 5 of study 1 came from the block whose status is 1, so they
                        // carry flag 1; every other record carries 0.
                        Assert.Equal(kept.Select(i => s == 0 && i >= 2 ? 1 : 0), records.Select(r => r.Flags));
                    }
                }
            }
            // Releases the data layer once the streams are closed.
            dal.Cleanup();
        }

        [Fact]
        public void SessionFileOfAMeterNotInSoundLevelMeterModeIsRefused()
        {
            // Meter mode 1 makes the converter refuse the session after parsing succeeds.
            string sesFile = WriteSessionFile(1);
            ParsedData pd = new SESFileParser().ParseFile(sesFile, null);
            Assert.Equal(DeviceModelTypes.SoundExaminer, pd.DeviceType);

            var ex = Assert.Throws<SESException>(() => new SoundExaminerConvertRecording().BuildTables(pd, null));
            Assert.Contains("Meter mode not set to SLM", ex.Message);
            // The module manager returns null for the refused file instead of passing the
            // exception on.
            Assert.Null(QModuleManager.BuildAndLoadModule(sesFile));
            // The refusal happens before any index file is created beside the session file.
            Assert.False(File.Exists(Path.ChangeExtension(sesFile, ".ndx")));
        }

        [Fact]
        public void SetupFileIsWrittenAndReadBack()
        {
            string fileName = Path.Combine(_folder, "setup.cfg");
            var setup = new SESetupFile { FileName = fileName };
            // Objects are written in the order they are added, and the reader returns them in that
            // same order.
            setup.SetupFile.SoundExaminerSetupFileData.Add(new SLMConfig2Object { SampleCountPerSecond = 10, RangeCeiling = 130 });
            setup.SetupFile.SoundExaminerSetupFileData.Add(new MeterConfigObject { MeterNumber = 1, RMSWeighting = MeterConfigObject.Weighting.C, TimeResponse = MeterConfigObject.Response.Slow, ExchangeRate = 5, CriterionLevel = 90, IntegrationThreshold = 80 });
            setup.SetupFile.SoundExaminerSetupFileData.Add(new EnhancedLoggingDefinition { DataLoggingInterval = 1000, Measurements = { new LOG_MEAS_DEF { Measurement = LoggingMeasurement.Peak } } });
            setup.Write();

            var read = new SESetupFile { FileName = fileName };
            read.ReadAndParse();
            Assert.Equal(DeviceModelTypes.SoundExaminer, read.ParsedData.DeviceType);
            Assert.Equal(new[] { typeof(SLMConfig2Object), typeof(MeterConfigObject), typeof(EnhancedLoggingDefinition) }, read.ParsedData.ObjectList.Select(o => o.GetType()));
            Assert.Equal(130, ((SLMConfig2Object)read.ParsedData.ObjectList[0]).RangeCeiling);
            var meter = (MeterConfigObject)read.ParsedData.ObjectList[1];
            Assert.Equal(MeterConfigObject.Weighting.C, meter.RMSWeighting);
            // The threshold set as IntegrationThreshold reads back through Threshold as 80.
            Assert.Equal(80, meter.Threshold);
            var logging = (EnhancedLoggingDefinition)read.ParsedData.ObjectList[2];
            Assert.Equal(1000u, logging.DataLoggingInterval);
            Assert.Equal(LoggingMeasurement.Peak, logging.Measurements.Single().Measurement);

            // a file of another kind gives no setup
            File.WriteAllText(fileName, "not a setup");
            // Parsing the same instance again replaces its earlier result, so ParsedData becomes
            // null instead of keeping the first setup.
            read.ReadAndParse();
            Assert.Null(read.ParsedData);
        }

        [Fact]
        public void MetersFileListingIsReadIntoItsEntries()
        {
            // the DIRD reply: 40 bytes an entry (name, size, seconds since 1970), then CR LF
            var reply = new List<byte>();
            // Each entry is 32 bytes of zero-padded ASCII name, a 4-byte int size and 4 bytes of
            // unsigned seconds, which makes 40 bytes.
            foreach (var file in new[] { new { Name = "S1.SES", Size = 5120, Time = At(0) }, new { Name = "S2.SES", Size = 256, Time = At(3600) } })
            {
                byte[] name = new byte[32];
                Encoding.ASCII.GetBytes(file.Name).CopyTo(name, 0);
                reply.AddRange(name);
                reply.AddRange(BitConverter.GetBytes(file.Size));
                // At(3600) becomes 3600 seconds more than At(0), so it is read back as exactly one
                // hour later.
                reply.AddRange(BitConverter.GetBytes((uint)(file.Time.Value - new DateTime(1970, 1, 1)).TotalSeconds));
            }
            // The CR LF brings the reply to 2 * 40 + 2 = 82 bytes.
            reply.AddRange(new byte[] { 0x0D, 0x0A });

            var listing = new CommandDataFiles();
            listing.ReceiveData.AddRange(reply);
            Assert.True(listing.VerifyReceiveData());
            // The argument 2 matches the two entries written above.
            var entries = (SoundExaminerFileEntry[])listing.FormatReceiveData(2);
            Assert.Equal(new[] { "S1.SES", "S2.SES" }, entries.Select(e => e.File));
            Assert.Equal(new[] { 5120, 256 }, entries.Select(e => e.Size));
            Assert.Equal(new[] { Start, Start.AddHours(1) }, entries.Select(e => e.Date));

            // a listing cut short is no whole number of entries
            listing.ReceiveData.RemoveRange(60, 20);
            // Removing 20 bytes leaves 62, and the 60 bytes before CR LF are not a multiple of 40,
            // so verification fails.
            Assert.False(listing.VerifyReceiveData());
        }
    }
}
