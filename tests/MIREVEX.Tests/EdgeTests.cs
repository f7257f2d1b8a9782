/*
 * Tests the Edge module end to end. Session files built from SES objects are converted to NDX
 * files and read back through EdgeDAL. A scripted dock of instruments, served through the ftd2xx
 * driver interface, exercises device enumeration, XModem download and setup transfer, and the
 * firmware updater. Each test gets its own temp folder and reloads the static tables. Dock
 * registers a callback that answers every write to a bay through an Instrument object, and Dispose
 * removes the docks whenever a callback was registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using ALLELIN.EdgeUpdater;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.Config.Properties;
using MIREVEX.EdgeModule;
using MIREVEX.EdgeModule.Communication;
using MIREVEX.EdgeParserObjects;
using MIREVEX.ModuleManager;
using MIREVEX.SESObjectLibrary;
using Xunit;

namespace MIREVEX.Tests
{
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class EdgeTests : IDisposable
    {
        /// <summary>
        /// Session start; calibration time, summary times and expected times are offsets from it.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 9, 2, 7, 30, 0);
        // logged Leq of meter 1, one record every 10 s of the 60 s study (tenths of a dB)
        private static readonly short[] LoggedLeq = { 851, 862, 843, 870, 855, 849 };
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "EdgeTests_" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// xunit runs the tests from shadow copies of the assemblies, away from the FTDI driver's stand-in built beside
        /// them (not on Windows): loaded here by its path (RTLD_NOW), it is what Mono then finds under its soname for
        /// ftd2xx.dll.
        /// </summary>
        static EdgeTests()
        {
            // The library is opened only when it was built beside the assemblies, so dlopen is
            // never called where the file is absent.
            string standIn = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "libftd2xx.so");
            if (File.Exists(standIn))
                dlopen(standIn, 2);
        }

        public EdgeTests()
        {
            Directory.CreateDirectory(_folder);
            // The static tables are reloaded before each test, ahead of any conversion or DAL
            // call.
            BaseModuleDAL.LoadStaticTables();
        }

        public void Dispose()
        {
            // _answer is set only by Dock, so docks are removed only after a test registered one.
            if (_answer != null)
                FTD2XX_RemoveDocks();
            try { Directory.Delete(_folder, true); } catch { }
        }

        #region An Edge session file as the instrument writes it

        /// <summary>
        /// A 96-bit accumulator (16 bits below the point) of the given energy sum.
        /// </summary>
        private static Accumulator12Packed Accumulator(ulong energy)
        {
            // Shifting by 16 puts the energy above the 16 fractional bits; BitConverter gives the
            // bytes least significant first on a little-endian machine, and only the low 8 of the
            // 12 bytes are filled. Example: 600 × 512 = 307200 = 0x4B000 becomes 0x4B0000000.
            byte[] bytes = BitConverter.GetBytes(energy << 16);
            return new Accumulator12Packed { _Acc0 = bytes[0], _Acc1 = bytes[1], _Acc2 = bytes[2], _Acc3 = bytes[3], _Acc4 = bytes[4], _Acc5 = bytes[5], _Acc6 = bytes[6], _Acc7 = bytes[7] };
        }

        private static ushort Swapped(short value)
        {
            // Swaps the two bytes so a value stored as a data word reads high byte first: 851
            // (0x0353) becomes 0x5303; the masks keep a negative value's sign bits out.
            return (ushort)(((value >> 8) & 0xff) | ((value << 8) & 0xff00));
        }

        /// <summary>
        /// One 60 s study (10 samples a second) of two meters: meter 1 at 3 dB without threshold (its energy gives a
        /// level of 85.0 dB over the 58.0 dB floor), meter 2 at 5 dB with an 80 dB threshold (83.0 dB); a
        /// calibration, and meter 1's Leq logged every 10 s.
        /// </summary>
        private string WriteSessionFile(byte personality)
        {
            // Mean energy per sample: meter 1 has 600·512 / 600 = 512 = 2^9, nine doublings at 3
            // dB, 27 dB above 58.0, so 85.0 dB (850); meter 2 has 32 = 2^5, five doublings at 5
            // dB, 25 dB, so 83.0 dB (830).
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
            return WriteSessionFile(objects);
        }

        private string WriteSessionFile(IEnumerable<SESObject> objects)
        {
            // The same header words as the base module's session file, then the null-terminated
            // tag "EDGE" and each object's buffer in the given order.
            var file = new List<byte> { 0x00, 0x02, 0x00, 0x01 };
            file.AddRange(Encoding.ASCII.GetBytes("EDGE\0"));
            foreach (SESObject o in objects)
            {
                file.AddRange(o.ToBuffer());
            }
            // The file's base name becomes the session name when no mapping renames it, and the
            // NDX is written beside it with the .ndx extension.
            string path = Path.Combine(_folder, "EG1234_20240902_073000.ses");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        /// <summary>
        /// The file as the module manager hands it to the module's converter: its objects and logged data read.
        /// </summary>
        private static ParsedData Parse(string sesFile)
        {
            // A plain SESParser only loads the objects and study log records; the log manager and
            // data set lists are handed over empty.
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
            // One NDX reader comes back for the one session; the second argument is null in every
            // call here.
            List<NDX_DataReader> readers = new EdgeConvertRecording().BuildTables(Parse(sesFile), null);

            string ndxFile = Assert.Single(readers).FileName;
            // The NDX path is the .ses path with the extension changed; the last argument makes
            // the comparison ignore case.
            Assert.Equal(Path.ChangeExtension(sesFile, ".ndx"), ndxFile, true);
            var dal = new EdgeDAL();
            dal.LoadNDXFile(ndxFile, sesFile, null);

            Guid sessionID = dal.LoadSessionID();
            Guid studyID = dal.LoadStudyIDList(sessionID).Single();
            Dictionary<string, object> session = dal.LoadSessionSummaryInfo(sessionID);
            Assert.Equal("EG1234_20240902_073000", session[BaseModuleDAL.NameSummaryName]);
            Assert.Equal(Start, session[BaseModuleDAL.StartTimeSessionSummaryName]);
            // RunTime 600 at 10 samples a second is 60 s.
            Assert.Equal(TimeSpan.FromMinutes(1), session[BaseModuleDAL.RunTimeSessionSummaryName]);
            Assert.Equal("EG1234", session[BaseModuleDAL.DeviceSerialNumberSessionSummaryName]);
            Assert.Equal("R2.1J", session[BaseModuleDAL.DeviceFirmwareRevSessionSummaryName]);
            Assert.Equal("Edge", session[BaseModuleDAL.DeviceModelTypeSessionSummaryName]);
            Assert.Equal("Study 1", dal.LoadStudySummaryInfo(studyID)[BaseModuleDAL.NameSummaryName]);

            // meter 1 integrates at 3 dB without threshold (Leq), meter 2 at 5 dB (Lavg); levels in tenths of a dB
            foreach (bool isSession in new[] { true, false })
            {
                // Each check runs for the session and for the study; the session holds only this
                // study, so their summaries agree.
                Guid id = isSession ? sessionID : studyID;
                Assert.Equal(850, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Leq, 0)));
                Assert.Equal(830, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Lavg, 1)));
                // Meter 1 (index 0) integrates at 3 dB without threshold and has only an Leq, so
                // its Lavg is null.
                Assert.Null(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Lavg, 0));
                // The run time summary equals the study's RunTime of 600.
                Assert.Equal(600, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Rtime, 0)));
                // 30 overloaded samples of 600 are 5 %, stored as 50.
                Assert.Equal(50, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.OLPercent, 0)));
                Assert.Equal(901, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Lasmx, 0)));
                // Meter 2's peak comes from its own summary object, which holds the same values as
                // meter 1's.
                Assert.Equal(1203, Convert.ToInt32(dal.GetSummaryValueByMeter(isSession, id, MeasurementIDs.Lcpk, 1)));
            }

            var parameters = dal.LoadSessionParameterInfo(sessionID);
            // Criterion levels 85 and 90 dB are stored in tenths, 850 and 900, one entry per meter
            // in meter order; the log rate is the 10 s logging interval.
            Assert.Equal(850, Convert.ToInt32(parameters[ParameterIDs.CriterionLevel.ToString()][0].RawValue));
            Assert.Equal(900, Convert.ToInt32(parameters[ParameterIDs.CriterionLevel.ToString()][1].RawValue));
            Assert.Equal(5, Convert.ToInt32(parameters[ParameterIDs.Exchange_Rate.ToString()][1].RawValue));
            Assert.Equal(10, Convert.ToInt32(parameters[ParameterIDs.LogRate.ToString()][0].RawValue));

            // The one calibration object becomes one history entry at its own date, two minutes
            // before the start.
            CalibrationHistoryEntry calibration = Assert.Single(dal.GetCalibrationHistory(sessionID));
            Assert.Equal(Start.AddMinutes(-2), calibration.Date);
            Assert.False(calibration.IsVerification);

            LoggedDataStorage logged = Assert.Single(dal.LoadLoggedData(null));
            using (LogDataStream stream = logged.Stream)
            {
                stream.Open();
                Assert.Equal(LoggedLeq.Length, stream.RecordCount);
                // The byte-swapped words come back as the original Leq values, six records for
                // six, with the status words not among them.
                Assert.Equal(LoggedLeq.Select(v => (int)v), Enumerable.Range(0, LoggedLeq.Length).Select(i => stream.ReadLogRecord(i).EditedLogValue));
            }
        }

        /// <summary>
        /// Meter 1 flat and meter 2 A weighted, alike otherwise, both logging their Leq, also give the logged C-A. A
        /// record whose meter 1 Leq is invalid is left out of it, and each record kept has its own flags.
        /// </summary>
        [Fact]
        public void LoggedCMinusALeavesOutAnInvalidRecordAndKeepsTheFlagsOfTheOthers()
        {
            // 0x8000 does not fit a short, so unchecked wraps it to -32768; it is the third
            // record's meter 1 Leq.
            short[] meter1Leq = { 871, 880, unchecked((short)0x8000), 890, 875, 869 };
            string sesFile = WriteSessionFile(new SESObject[]
            {
                new SerialNumberObject { SerialNumber = "EG1234" },
                new RevisionObject { FirmwareRevision = "R2.1J" },
                new SLMConfig2Object { MeterMode = (byte)MeterMode.Slm, SampleCountPerSecond = 10, Range = 0, RangeCeiling = 140 },
                new MeterConfigObject { MeterNumber = 1, RMSWeighting = MeterConfigObject.Weighting.Flat, PeakWeighting = MeterConfigObject.Weighting.C, TimeResponse = MeterConfigObject.Response.Slow, ExchangeRate = 3, CriterionLevel = 85, UpperLimitLevel = 115, ProjectionTime = 8 },
                new MeterConfigObject { MeterNumber = 2, RMSWeighting = MeterConfigObject.Weighting.A, PeakWeighting = MeterConfigObject.Weighting.C, TimeResponse = MeterConfigObject.Response.Slow, ExchangeRate = 3, CriterionLevel = 85, UpperLimitLevel = 115, ProjectionTime = 8 },
                new MeterFeaturesObject { Personality = (byte)SLMPersonalities.Edge, Features = (long)MeasurementOptions.UserDefinedWeighting },
                new StudyInfoObject { StudyTag = 1, StartTime = new SPDate { Value = Start }, RunTime = 600 },
                new MeterSummaryObject { StudyTag = 1, MeterNumber = 1, Accumulator = Accumulator(600 * 512) },
                new MeterSummaryObject { StudyTag = 1, MeterNumber = 2, Accumulator = Accumulator(600 * 512) },
                new LoggingConfigObject { DataLoggingInterval = 10, Measurements = { new LoggingConfigObject.MeasurementEntry { Meter = 0, Measurement = LoggingMeasurement.Leq }, new LoggingConfigObject.MeasurementEntry { Meter = 1, Measurement = LoggingMeasurement.Leq } } },
                // each record: the status word (the overload flag set on the fourth), meter 1's Leq, meter 2's
                new LoggingDataObject { StudyTag = 1, PacketSize = 2, StreamOffset = 0, Data = LoggedLeq.SelectMany((v, i) => new[] { Swapped((short)(i == 3 ? 1 : 0)), Swapped(meter1Leq[i]), Swapped(v) }).ToArray() },
            });
            var dal = new EdgeDAL();
            dal.LoadNDXFile(Assert.Single(new EdgeConvertRecording().BuildTables(Parse(sesFile), null)).FileName, sesFile, null);

            // The C-A stream is the last when ordered by log measurement ID.
            LoggedDataStorage cMinusA = dal.LoadLoggedData(null).OrderBy(l => l.QS_LogMeasurementID).Last();
            using (LogDataStream stream = cMinusA.Stream)
            {
                stream.Open();
                LogDataRecord[] records = Enumerable.Range(0, stream.RecordCount).Select(i => stream.ReadLogRecord(i)).ToArray();
                // Records are stamped (i+1)·100 ticks, ten seconds each, so the missing tick 300
                // is the third record, left out for its meter 1 Leq.
                Assert.Equal(new[] { 100, 200, 400, 500, 600 }, records.Select(r => r.TickCount));
                // The fourth record (tick 400) keeps the overload flag from its status word; the
                // others have none.
                Assert.Equal(new[] { 0, 0, 1, 0, 0 }, records.Select(r => r.Flags));
            }
        }

        [Fact]
        public void SessionFileOfAnotherMetersPersonalityIsRefused()
        {
            // Personality 0 is not an Edge personality; the converter throws SESException with a
            // message naming the personality.
            string sesFile = WriteSessionFile(0);

            var ex = Assert.Throws<SESException>(() => new EdgeConvertRecording().BuildTables(Parse(sesFile), null));
            Assert.Contains("personality", ex.Message);
        }

        /// <summary>
        /// A downloaded session file as the module manager reads it: an Edge eg 5 told by the file's personality, whose
        /// Edge converter names the session file and its study as the session download dispatcher maps them.
        /// </summary>
        [Fact]
        public void ModuleManagerTellsAnEdgeSessionFileAndItIsConvertedUnderTheNamesGiven()
        {
            string sesFile = WriteSessionFile((byte)SLMPersonalities.EdgeNoise);
            // SESFileParser tells the model from the personality: EdgeNoise gives Edge_eg_5.
            ParsedData pd = new SESFileParser().ParseFile(sesFile, null);
            Assert.Equal(DeviceModelTypes.Edge_eg_5, pd.DeviceType);
            // Renames the session and study index 0; the NDX file then takes the new session name.
            pd.StudyMapping = new StudyMapping { new SessionConversionInfo { NewSessionName = "Line 3", StudyConversion = { new StudyConversionInfo { StudyIndex = 0, NewStudyName = "Morning" } } } };

            string ndxFile = Assert.Single(new EdgeConvertRecording().BuildTables(pd, null)).FileName;

            Assert.Equal(Path.Combine(_folder, "Line 3.ndx"), ndxFile, true);
            var dal = new EdgeDAL();
            dal.LoadNDXFile(ndxFile, sesFile, null);
            Guid sessionID = dal.LoadSessionID();
            Assert.Equal("Line 3", dal.GetSessionName(sessionID));
            Assert.Equal("Morning", dal.GetStudyName(dal.LoadStudyIDList(sessionID).Single()));
            Assert.Equal("Edge eg 5", dal.LoadSessionSummaryInfo(sessionID)[BaseModuleDAL.DeviceModelTypeSessionSummaryName]);
        }

        #region A dock with scripted instruments, on the FTDI driver's stand-in (stubs/FTD2XX)

        private const byte SOH = 0x01, STX = 0x02, EOT = 0x04, ACK = 0x05, NAK = 0x15;

        /// <summary>
        /// An instrument in a bay: answers the identity commands, clears its memory, sends its memory (getdata, on
        /// the receiver's NAK, 1K blocks) and its setup (getcfg, 128-byte blocks) by XModem and takes a setup
        /// (setcfg). The program's XModem acknowledges with 0x05, so the instrument does too. Given a Monitor, the
        /// instrument answers each command by it instead: its loader's monitor, which the firmware updater drives.
        /// </summary>
        private class Instrument
        {
            public string SerialNumber = "EG1234";
            /// <summary>
            /// Answered to pb; personality 4 is what enumeration lists as Eg5.
            /// </summary>
            public string Personality = "4";
            /// <summary>
            /// Sent on getdata and emptied by cleardata; with nothing in it the first NAK gets EOT
            /// at once.
            /// </summary>
            public byte[] Memory = new byte[0];
            /// <summary>
            /// Sent on getcfg and rebuilt block by block on setcfg.
            /// </summary>
            public byte[] Setup = new byte[0];
            /// <summary>
            /// Adds 1 to every block's checksum so each block fails the receiver's check.
            /// </summary>
            public bool CorruptBlocks;
            /// <summary>
            /// Writes the block number where its complement belongs, so the two never match.
            /// </summary>
            public bool CorruptNumbers;
            /// <summary>
            /// When set, every write goes to it as ASCII text and its return is the whole answer.
            /// </summary>
            public Func<string, byte[]> Monitor;
            /// <summary>
            /// Blocks of the transfer in progress; null when there is none.
            /// </summary>
            private List<byte[]> _blocks;
            /// <summary>
            /// Index of the block to send next: ACK advances it, NAK leaves it for a resend.
            /// </summary>
            private int _next;
            /// <summary>
            /// True from setcfg until the EOT that ends the incoming setup.
            /// </summary>
            private bool _takingSetup;

            public byte[] Answer(byte[] written)
            {
                if (Monitor != null)
                    return Monitor(Encoding.ASCII.GetString(written));
                switch (Encoding.ASCII.GetString(written))
                {
                    case "rev\r": return Encoding.ASCII.GetBytes("R2.1J\r\n");
                    case "qs\r": return Encoding.ASCII.GetBytes(SerialNumber + "\r\n");
                    case "getident\r": return Encoding.ASCII.GetBytes("Line 3\r\n");
                    case "pb\r": return Encoding.ASCII.GetBytes("PB " + Personality + "\r\n");
                    case "cleardata\r": Memory = new byte[0]; return Encoding.ASCII.GetBytes("OK\r\n");
                    // getdata answers nothing, because the receiver starts the transfer with a NAK
                    // handled below; getcfg sends its first block at once.
                    case "getdata\r": Send(Memory, 1024, STX); return null;
                    case "getcfg\r": Send(Setup, 128, SOH); return NextBlock();
                    // setcfg clears the stored setup and answers NAK to ask for the first block.
                    case "setcfg\r": _takingSetup = true; Setup = new byte[0]; return new[] { NAK };
                }
                if (_takingSetup)
                {
                    // A full block is 132 bytes: SOH, number, complement, 128 payload bytes and
                    // the checksum; only the payload is appended, and the block is acknowledged.
                    if (written.Length == 132 && written[0] == SOH)
                    {
                        Setup = Setup.Concat(written.Skip(3).Take(128)).ToArray();
                        return new[] { ACK };
                    }
                    // Any other write during a setup, EOT included, is acknowledged; only EOT ends
                    // the setup.
                    _takingSetup = written[0] != EOT;
                    return new[] { ACK };
                }
                // During a transfer, ACK moves to the next block and NAK resends the current one;
                // after the last block comes EOT, and the ACK of that EOT ends the transfer.
                if (_blocks != null && written.Length == 1 && (written[0] == NAK || written[0] == ACK))
                {
                    _next += written[0] == ACK ? 1 : 0;
                    return NextBlock();
                }
                // Any other write gets no answer.
                return null;
            }

            private void Send(byte[] data, int size, byte header)
            {
                // Each call replaces any earlier transfer and starts again from the first block.
                _blocks = new List<byte[]>();
                _next = 0;
                for (int offset = 0; offset < data.Length; offset += size)
                {
                    // Block numbers start at 1 and wrap past 255 as a byte.
                    byte number = (byte)(_blocks.Count + 1);
                    // The payload is cut to size and padded with 0x1A: 100 bytes of memory make
                    // one 1024-byte payload ending in 924 pad bytes.
                    byte[] payload = data.Skip(offset).Take(size).Concat(Enumerable.Repeat((byte)0x1A, size)).Take(size).ToArray();
                    // Checksum is the payload's byte sum modulo 256.
                    byte checksum = (byte)(payload.Sum(b => b) + (CorruptBlocks ? 1 : 0));
                    // Layout: header, number, its one's complement (0xFE for block 1), payload,
                    // checksum; 1028 bytes for an STX block, 132 for an SOH block.
                    _blocks.Add(new[] { header, number, (byte)(CorruptNumbers ? number : ~number) }.Concat(payload).Concat(new[] { checksum }).ToArray());
                }
            }

            private byte[] NextBlock()
            {
                if (_next < _blocks.Count)
                    return _blocks[_next];
                if (_next == _blocks.Count)
                    return new[] { EOT };
                // Past EOT the transfer is over; dropping the list makes later NAK or ACK bytes go
                // unanswered.
                _blocks = null;
                return null;
            }
        }

        /// <summary>
        /// What the instrument in a bay answers to the bytes written to it: at most capacity bytes into answer; their count.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int BayAnswer(int bay, IntPtr written, uint count, IntPtr answer, uint capacity);

        /// <summary>
        /// Registers a dock with its serial number, description, vendor and product IDs, a bit mask
        /// of occupied bays and the callback that answers each bay's writes.
        /// </summary>
        [DllImport("ftd2xx.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void FTD2XX_AddDock(string serialNumber, string description, uint vendorID, uint productID, uint bays, BayAnswer answer);

        /// <summary>
        /// Removes every registered dock; called in Dispose and between the two docks of one test.
        /// </summary>
        [DllImport("ftd2xx.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void FTD2XX_RemoveDocks();

        [DllImport("libdl.so.2")]
        private static extern IntPtr dlopen(string fileName, int flags);

        // the dock's answer function, kept alive while the stand-in holds it
        private BayAnswer _answer;

        /// <summary>
        /// A five-bay Edge dock (product 7) on the driver's stand-in with the instruments in the given bays.
        /// </summary>
        private void Dock(params Instrument[] bays)
        {
            // Copies the written bytes out of native memory, asks the bay's instrument, cuts the
            // answer to the capacity and copies it back, returning its length; no answer returns
            // 0.
            _answer = (bay, written, count, answer, capacity) =>
            {
                byte[] bytes = new byte[count];
                Marshal.Copy(written, bytes, 0, bytes.Length);
                byte[] answered = (bays[bay].Answer(bytes) ?? new byte[0]).Take((int)capacity).ToArray();
                Marshal.Copy(answered, 0, answer, answered.Length);
                return answered.Length;
            };
            // One bit per non-null bay: Dock(null, a, null, b) gives 2 + 8 = 10, bays 1 and 3. The
            // callback is held in _answer first so it stays referenced while registered.
            FTD2XX_AddDock("FT5BAY01", "Edge Dock 5", 0x130C, 7, (uint)Enumerable.Range(0, bays.Length).Where(b => bays[b] != null).Sum(b => 1 << b), _answer);
        }

        #endregion

        [Fact]
        public void DocksAreEnumeratedWithTheInstrumentsInTheirBays()
        {
            var edge5 = new Instrument();
            var unknown = new Instrument { SerialNumber = "EG5678", Personality = "9" };
            // Instruments in bays 1 and 3; null entries are empty bays.
            Dock(null, edge5, null, unknown);
            USBDevices found = null;
            var done = new ManualResetEventSlim();
            EnumDevicesEventHandler handler = (sender, e) => { found = e.enumDevices; done.Set(); };
            // EnumDevicesComplete is static, so the handler is removed in finally; detection
            // reports through it, and the test waits up to 30 s.
            USBComm.EnumDevicesComplete += handler;
            try
            {
                new EDGComm().DetectUSBDevices();
                Assert.True(done.Wait(30000));
            }
            finally
            {
                USBComm.EnumDevicesComplete -= handler;
            }

            USBDevice charger = Assert.Single(found);
            Assert.Equal("FT5BAY01", charger.SerialNumber);
            Assert.Equal(EdgeChargerTypes.EdgeChargerFiveBay, charger.ChargerType);
            // Five bays for the five-bay dock, occupied where Dock placed an instrument.
            Assert.Equal(new[] { false, true, false, true, false }, charger.OccupiedBays);
            Assert.Equal(2, charger.EdgeDevices.Count);
            EdgeDevice device = charger.EdgeDevices[0];
            // The alternate identifier joins the getident answer and the serial number in
            // parentheses; personality 4 gives Eg5.
            Assert.Equal(new object[] { 1, "EG1234", "R2.1J", "Line 3(EG1234)", EdgeModelTypes.Eg5, EdgeDeviceStatus.Ready },
                         new object[] { device.BayId, device.SerialNumber, device.Rev, device.AlternateIdentifier, device.ModelID, device.DeviceStatus });
            // an instrument of an unknown personality is listed by its bay, not ready
            EdgeDevice other = charger.EdgeDevices[1];
            // Bay index 3 shows as bay 4 in the serial-number text.
            Assert.Equal(new object[] { 3, "bay 4 EG5678", EdgeModelTypes.Unknown, EdgeDeviceStatus.NotReady },
                         new object[] { other.BayId, other.SerialNumber, other.ModelID, other.DeviceStatus });
        }

        /// <summary>
        /// The file a download writes, whole XModem blocks with the last one padded, converts as the program converts it.
        /// </summary>
        [Fact]
        public void InstrumentMemoryIsDownloadedByXModemClearedAndConverted()
        {
            // The memory holds a whole Edge session file, under 1024 bytes, so it goes in a single
            // block.
            byte[] memory = File.ReadAllBytes(WriteSessionFile((byte)SLMPersonalities.Edge));
            var instrument = new Instrument { Memory = memory };
            Dock(instrument);
            string file = Path.Combine(_folder, "download.ses");

            var xmodem = new XModem();
            // Bay 0 of the dock whose serial number is FT5BAY01.
            Assert.True(xmodem.Open(0, "FT5BAY01"));
            Assert.Equal(XModem.RetrieveFileResult.Success, xmodem.RetrieveFile(file));
            // ClearData returns the instrument's raw answer; the instrument empties its memory, so
            // the next retrieval finds no blocks and gets EOT at once.
            Assert.Equal("OK\r\n", Encoding.ASCII.GetString(xmodem.ClearData()));
            // nothing left: the transfer ends at once and leaves no file
            Assert.Equal(XModem.RetrieveFileResult.NoData, xmodem.RetrieveFile(file + "2"));
            xmodem.Close("FT5BAY01");

            byte[] downloaded = File.ReadAllBytes(file);
            // The file holds the whole padded block: the session bytes, then 0x1A padding.
            Assert.Equal(1024, downloaded.Length);
            Assert.Equal(memory, downloaded.Take(memory.Length));
            Assert.Empty(instrument.Memory);
            Assert.False(File.Exists(file + "2"));

            var dal = new EdgeDAL();
            // The downloaded file goes through SESFileParser and the Edge converter; its trailing
            // padding leaves the levels and log as in the direct conversion.
            dal.LoadNDXFile(Assert.Single(new EdgeConvertRecording().BuildTables(new SESFileParser().ParseFile(file, null), null)).FileName, file, null);
            Guid sessionID = dal.LoadSessionID();
            Assert.Equal(850, Convert.ToInt32(dal.GetSummaryValueByMeter(true, sessionID, MeasurementIDs.Leq, 0)));
            Assert.Equal(830, Convert.ToInt32(dal.GetSummaryValueByMeter(true, sessionID, MeasurementIDs.Lavg, 1)));
            using (LogDataStream stream = Assert.Single(dal.LoadLoggedData(null)).Stream)
            {
                stream.Open();
                Assert.Equal(LoggedLeq.Select(v => (int)v), Enumerable.Range(0, stream.RecordCount).Select(i => stream.ReadLogRecord(i).EditedLogValue));
            }
        }

        [Fact]
        public void DownloadOfBlocksThatFailTheirChecksumIsAbandoned()
        {
            // Every checksum is off by one, so the download ends in Error and writes no file.
            Dock(new Instrument { Memory = new byte[100], CorruptBlocks = true });
            string file = Path.Combine(_folder, "download.ses");

            var xmodem = new XModem();
            Assert.True(xmodem.Open(0, "FT5BAY01"));
            Assert.Equal(XModem.RetrieveFileResult.Error, xmodem.RetrieveFile(file));
            xmodem.Close("FT5BAY01");
            Assert.False(File.Exists(file));
            // nor is a download whose block numbers don't match their complements written
            FTD2XX_RemoveDocks();
            // The first dock was removed, so this one registers afresh under the same serial
            // number; its block numbers stand where their complements belong.
            Dock(new Instrument { Memory = new byte[100], CorruptNumbers = true });
            xmodem = new XModem();
            Assert.True(xmodem.Open(0, "FT5BAY01"));
            Assert.Equal(XModem.RetrieveFileResult.Error, xmodem.RetrieveFile(file));
            xmodem.Close("FT5BAY01");
            Assert.False(File.Exists(file));
            // a bay of a dock that isn't there doesn't open
            Assert.False(new XModem().Open(0, "NODOCK"));
        }

        [Fact]
        public void SetupFileIsWrittenReadBackAndSentToAnInstrument()
        {
            string path = Path.Combine(_folder, "setup.su");
            var setup = new EGSetupFile { FileName = path };
            setup.SU.Meter2.ExchangeRate = 5;
            setup.SU.Meter2.CriterionLevel = 90;
            setup.SU.Meter3.UpperLimitLevel = 115;
            setup.SU.Alarm1.Hour = 7;
            setup.SU.Alarm1.Runtime._Byte0 = 30;
            setup.Write();

            // file type 3, version 1, three meters of four bytes, two alarms of nine
            byte[] image = File.ReadAllBytes(path);
            // 2 + 3·4 + 2·9 = 32 bytes.
            Assert.Equal(32, image.Length);
            Assert.Equal(new byte[] { 3, 1 }, image.Take(2));
            var read = new EGSetupFile { FileName = path };
            read.Read();
            Assert.Equal(new object[] { (byte)5, (byte)90, (byte)115, (byte)7, (byte)30 },
                         new object[] { read.SU.Meter2.ExchangeRate, read.SU.Meter2.CriterionLevel, read.SU.Meter3.UpperLimitLevel, read.SU.Alarm1.Hour, read.SU.Alarm1.Runtime._Byte0 });

            // sent to an instrument in one 128-byte block, and read back from it
            var instrument = new Instrument();
            Dock(instrument);
            var xmodem = new XModem();
            Assert.True(xmodem.Open(0, "FT5BAY01"));
            // SendSetup sends the 32 bytes in one 128-byte block padded with zeros, so the
            // instrument stores the image and 96 zero bytes.
            Assert.True(xmodem.SendSetup(image));
            Assert.Equal(image.Concat(new byte[96]), instrument.Setup);
            // fetched over an older, longer file, which it replaces whole
            string fetched = Path.Combine(_folder, "fetched.su");
            // A longer, 64-byte file is written first; after GetConfig the file holds just the 32
            // setup bytes, neither the 128 sent nor the old tail.
            File.WriteAllBytes(fetched, new byte[64]);
            Assert.Equal(XModem.RetrieveFileResult.Success, xmodem.GetConfig(fetched));
            xmodem.Close("FT5BAY01");
            Assert.Equal(image, File.ReadAllBytes(fetched));

            // a file of another size is refused
            File.WriteAllBytes(path, new byte[31]);
            // Read accepts only the 32-byte size; 31 bytes throw a plain Exception.
            Assert.Throws<Exception>(() => new EGSetupFile { FileName = path }.Read());
        }

        /// <summary>
        /// Updater view for the tests: hands out a fixed two-record firmware image with version
        /// R30A, keeps every dump message for checking and ignores the other calls.
        /// </summary>
        private class UpdaterView : IEdgeUpdaterView
        {
            public readonly List<string> Dump = new List<string>();
            public string[] LoadFirmwareFromSource(PlatformType type, string deviceSerialNumber, int bayIndex, ref string firmwareVersion)
            {
                firmwareVersion = "R30A";
                return new[] { "S00600004844521B", "S9030000FC" };
            }
            public void ProcessStartedCrawling() { }
            public void AddDumpString(string message) { Dump.Add(message); }
            public void SetBayNoteText(int bayID, string noteText) { }
            public void SetBayRevText(int bayID, string revText) { }
            public void SetBayProgress(int bayID, int progress) { }
            public void SetBaySNText(int bayID, string snText) { }
            public void ProcessCompletedCrawling() { }
            public void UpdateEdgeView() { }
        }

        [Fact]
        public void FirmwareOfAModelIsTakenFromTheUpdateListing()
        {
            // One file per line with its version, separated by a space or a tab; only eg4 and eg5
            // files are listed.
            File.WriteAllText(Path.Combine(_folder, "edge.txt"), "eg4_r21j.srec 2.1J\r\neg5_r30a.srec\tr3.0a\r\n");
            File.WriteAllText(Path.Combine(_folder, "eg5_r30a.srec"), "S00600004844521B\r\nS9030000FC\r\n");
            var view = new UpdaterView();
            var controller = new EdgeUpdateController(view);
            string url = Settings.Default.EdgeProductUpdateURL;
            try
            {
                // The update URL points at the listing as a file URI, so the controller reads it
                // from the temp folder; the setting is restored in finally.
                Settings.Default.EdgeProductUpdateURL = new Uri(Path.Combine(_folder, "edge.txt")).AbsoluteUri;
                string version;
                string path = controller.GetSRecordFileFromServer(out version, EdgeModelTypes.Eg5);
                // The version is reported upper-cased, R3.0A from r3.0a, and the named S-record
                // file is fetched with its lines intact.
                Assert.Equal("R3.0A", version);
                Assert.Equal(new[] { "S00600004844521B", "S9030000FC" }, File.ReadAllLines(path));

                // no firmware of the model in the listing
                Assert.Equal(string.Empty, controller.GetSRecordFileFromServer(out version, EdgeModelTypes.Eg5a));
                // For Eg5a an empty path comes back, and the view's last dump message reports the
                // content as corrupt.
                Assert.Contains("Content file corrupt", view.Dump.Last());
            }
            finally
            {
                Settings.Default.EdgeProductUpdateURL = url;
            }
            // Matching uses the whole model prefix: an eg5a_ file matches Eg5a but not Eg5, even
            // though eg5 begins eg5a.
            Assert.True(controller.CheckForFirmwareFileModelMatch("eg5a_r31b.srec", EdgeModelTypes.Eg5a));
            Assert.False(controller.CheckForFirmwareFileModelMatch("eg5a_r31b.srec", EdgeModelTypes.Eg5));
            // Unknown has no file prefix and throws ApplicationException.
            Assert.Throws<ApplicationException>(() => controller.GetFirmwareFilenamePrefix(EdgeModelTypes.Unknown));
        }

        [Fact]
        public void UpdateGivesUpEnteringTheMonitorOfAUnitThatKeepsReportingABootFailure()
        {
            // Shared with the crawl thread: the script sets CrawlCancel and the test polls
            // CrawlCompleted.
            var crawl = new CRAWL_CONTEXT();
            int entries = 0;
            Dock(new Instrument
            {
                Monitor = command =>
                {
                    // "=\r" gets the monitor prompt, "=mon\r" counts a monitor entry, a bare "="
                    // gets the asterisk reply this test uses for a boot failure, and the erase
                    // sets the cancel flag and returns 200 zero bytes.
                    switch (command)
                    {
                        case "=\r": return Encoding.ASCII.GetBytes("R7B>");
                        case "=mon\r": ++entries; return null;
                        case "=": return Encoding.ASCII.GetBytes("*\r\n");
                        // the user closes the updater while the unit is erased
                        case "e": crawl.CrawlCancel = true; return new byte[200];
                    }
                    return null;
                }
            });
            var controller = new EdgeUpdateController(new UpdaterView());
            controller.InitCrawlContext(crawl);
            // Crawling runs in the background; the test waits up to 60 s for CrawlCompleted.
            controller.StartCrawling(crawl);

            Assert.True(SpinWait.SpinUntil(() => crawl.CrawlCompleted, 60000));
            // The updater enters the monitor five times before giving up, and the cancel set
            // during the erase is reported as the final status.
            Assert.Equal(5, entries);
            Assert.Equal("ProgErr: User Cancelled.", crawl.CrawlStatusText);
        }

        [Fact]
        public void UpdateOfAUnitThatDoesNotAnswerTheEraseIsNotShownAsDone()
        {
            var crawl = new CRAWL_CONTEXT();
            // the unit's monitor answers its prompt but sends nothing back after the erase command
            Dock(new Instrument { Monitor = command => command == "=\r" || command == "=" ? Encoding.ASCII.GetBytes("R7B>") : null });
            // Only the two prompt commands get an answer, so nothing comes back after the erase
            // command.
            var controller = new EdgeUpdateController(new UpdaterView());
            controller.InitCrawlContext(crawl);
            controller.StartCrawling(crawl);

            Assert.True(SpinWait.SpinUntil(() => crawl.CrawlCompleted, 60000));
            // The bay's presence state ends as a communication error rather than as done.
            Assert.Equal(DevicePresentState.EdgeCommError, crawl.Dock[0].IsPresent);
        }
    }
}
