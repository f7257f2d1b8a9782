/*
 * Tests the base module's path from an instrument session file to an NDX file and back out through
 * a module DAL, along with roster serialization, setup-image parsing through SPFile, panel
 * storage, a row sorter and the STI calculation. A minimal parser subclass builds one session, one
 * study and its logged samples from the parsed objects. A minimal DAL subclass reads the NDX file
 * that parser writes. The first test runs them in order: write the session file, load its objects,
 * create the reader, then load the NDX into the DAL. Each test instance works in its own temp
 * folder, created in the constructor and deleted on Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.DataFiles;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.SESObjectLibrary;
using Xunit;

namespace MIREVEX.Tests
{
    /// <summary>
    /// Shares the BaseDAL tests' collection, so xUnit runs these tests one at a time with those,
    /// never in parallel, since both use the same static tables.
    /// </summary>
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class BaseModuleTests : IDisposable
    {
        #region A module's session parser and DAL, as the modules derive them

        /// <summary>
        /// Key under which the parser stores its samples in every log-manager dictionary; the test
        /// expects the single logged-data storage to carry this ID.
        /// </summary>
        private const int LogMeasurementID = 11;
        /// <summary>
        /// Study start in ticks of a tenth of a second, as the division by 10.0 in BuildDataSet
        /// shows: 600 ticks put the study 60 s after the session start, hence the expected Start
        /// plus one minute.
        /// </summary>
        private const int StudyStartTicks = 600;

        /// <summary>
        /// Builds the session, its device and one study with its logged samples from the parsed objects.
        /// </summary>
        private class TestSessionParser : SESParser
        {
            /// <summary>
            /// Filled in by BuildDataSet and compared by the test with what the DAL reads back from
            /// the NDX file.
            /// </summary>
            public Guid SessionID;
            public Guid StudyID;

            public TestSessionParser() : base(null) { }

            /// <summary>
            /// Gives the parser a fresh, empty BaseTables set to build the session into.
            /// </summary>
            protected override DMSDataSet BlankTables
            {
                get { return new BaseTables(); }
            }

            /// <summary>
            /// Takes the one serial-number and study-info object from the parsed list, registers
            /// the device and session, creates the study under the session's ID, then hands the
            /// samples and their ticks to the log manager.
            /// </summary>
            public override void BuildDataSet(string fileName, List<SESObject> objList)
            {
                SerialNumberObject serial = FindSingleObject<SerialNumberObject>(objList);
                StudyInfoObject study = FindSingleObject<StudyInfoObject>(objList);
                DateTime start = study.StartTime.Value;

                // Firmware revision and model are fixed here; the session summary later reports
                // them as "2.01" and "SoundPro DL" beside the file's serial number.
                string serialNumber = GetDeviceSerialNumber(serial.SerialNumber, "2.01", DeviceModelTypes.SoundPro_DL);
                // Session end is (600 + RunTime) ticks after start: with RunTime 36000 that is
                // 36600 / 10 = 3660 s, the 61 minutes FindStopTime returns for the session.
                SessionID = AddSessionToDatabase(serialNumber, 1, "Session A", "first run", start, start.AddSeconds((StudyStartTicks + study.RunTime) / 10.0));
                // The study spans ticks 600 to 36600, from one minute to 61 minutes after the
                // session start.
                StudyID = CreateStudy(SessionID, "Study 1", "Yard", StudyStartTicks, StudyStartTicks + (int)study.RunTime, 1);

                // one logged sample a second, as the study's logged-data objects hold them
                var ticks = new RLEList();
                // One zero flag per sample, kept in step with the tick list.
                var flags = new RLEList();
                int count = 0;
                // Only blocks tagged with this study's tag are visited; the two blocks
                // WriteSessionFile writes hold two values each, giving four samples.
                foreach (ILoggedDataObject block in GetLogDataCollection(study.StudyTag))
                {
                    foreach (ushort value in block.Data)
                    {
                        // The same unsigned sample, cast to short, fills both value arguments; the
                        // test's values stay well below 32767.
                        _logManager.AddLoggedData(LogMeasurementID, (short)value, (short)value);
                        // count is not reset between blocks, so ticks run on across them in steps
                        // of 10 (one second): 0, 10, 20, 30 for the four samples.
                        ticks.AddDelta(10 * count++, true);
                        flags.AddValue(0);
                    }
                }
                // Every dictionary is keyed by the same log measurement ID so samples, start tick,
                // ticks and flags line up; the start tick 600 comes back as the stream's
                // StartTick.
                _logManager.LogDataType = LoggingDataType.INT16;
                _logManager.StartTicks = new Dictionary<int, int> { { LogMeasurementID, StudyStartTicks } };
                _logManager.Ticks = new Dictionary<int, RLEList> { { LogMeasurementID, ticks } };
                _logManager.Flags = new Dictionary<int, RLEList> { { LogMeasurementID, flags } };
            }
        }

        /// <summary>
        /// Fills in only what BaseModuleDAL leaves abstract, with fixed answers, so the test
        /// exercises the base class's own loading and summary code.
        /// </summary>
        private class TestModuleDAL : BaseModuleDAL
        {
            public override string FamilyCategoryName { get { return "Sound"; } }
            public override string FamilyType { get { return "Sound"; } }
            /// <summary>
            /// Reports a single meter, number 0, for any session and lookup table.
            /// </summary>
            public override List<int> GetSessionAvailableMeters(Guid sessionID, string lookUpTable) { return new List<int> { 0 }; }
            protected override int LoadStudyMaxLogPoints(Guid studyID, HashSet<int> logMeasIDList) { return 0; }
            /// <summary>
            /// Ignores the ID and returns the first study of the loaded session, which is enough
            /// while the NDX holds one study.
            /// </summary>
            public override Guid LoadStudyIDFromLogMeasurementID(int logMeasurementID) { return LoadStudyIDList(LoadSessionID()).First(); }
        }

        #endregion

        /// <summary>
        /// Session start written into the study info; every expected time in the first test is an
        /// offset from it.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 3, 5, 8, 30, 15);
        /// <summary>
        /// Split two per logging block in the session file and expected back in this order as
        /// edited values.
        /// </summary>
        private static readonly ushort[] LoggedValues = { 612, 655, 701, 689 };
        /// <summary>
        /// xUnit constructs the class afresh for each test, so a GUID-named folder keeps the tests'
        /// files apart.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "BaseModuleTests_" + Guid.NewGuid().ToString("N"));

        public BaseModuleTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Delete errors are swallowed so a file still held open cannot fail a test whose
            // assertions passed.
            try { Directory.Delete(_folder, true); } catch { }
        }

        /// <summary>
        /// A session file as the instrument writes it: header, serial number, a study and its logged samples.
        /// </summary>
        private string WriteSessionFile()
        {
            // The leading header words come before a null-terminated ASCII tag and then each
            // object's serialized buffer; a file with different header words is refused, as
            // SessionFileOfAnotherTypeIsRefused checks.
            var file = new List<byte> { 0x00, 0x02, 0x00, 0x01 };
            file.AddRange(Encoding.ASCII.GetBytes("TEST\0"));
            file.AddRange(new SerialNumberObject { SerialNumber = "SP1234" }.ToBuffer());
            file.AddRange(new StudyInfoObject { StudyTag = 1, StartTime = new SPDate { Value = Start }, RunTime = 36000 }.ToBuffer());
            // The samples are split over two logging objects of one study tag, at stream offsets 0
            // and 1, and the test expects them joined in that order.
            file.AddRange(new LoggingDataObject { StudyTag = 1, PacketSize = 1, StreamOffset = 0, Data = LoggedValues.Take(2).ToArray() }.ToBuffer());
            file.AddRange(new LoggingDataObject { StudyTag = 1, PacketSize = 1, StreamOffset = 1, Data = LoggedValues.Skip(2).ToArray() }.ToBuffer());
            // The .ses name decides the NDX name: Session1.ndx in the same folder.
            string path = Path.Combine(_folder, "Session1.ses");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        [Fact]
        public void SessionFileIsParsedIntoAnNDXFileThatTheModuleDALAnswersFrom()
        {
            string sesFile = WriteSessionFile();
            var parser = new TestSessionParser();
            // LoadObjects comes first; CreateReader works from the objects it loaded and returns a
            // reader on the NDX file it wrote.
            parser.LoadObjects(sesFile);
            List<NDX_DataReader> readers = parser.CreateReader(5, 2);

            // One session file gives one NDX reader.
            Assert.Single(readers);
            string ndxFile = readers[0].FileName;
            Assert.Equal(Path.Combine(_folder, "Session1.ndx"), ndxFile);
            // Among the non-null parsed objects only the serial number and study info remain; the
            // logging blocks are not in the list.
            Assert.Equal(new[] { typeof(SerialNumberObject), typeof(StudyInfoObject) }, parser.ObjectList.Where(o => o != null).Select(o => o.GetType()));

            var dal = new TestModuleDAL();
            dal.LoadNDXFile(ndxFile, sesFile, null);

            // The IDs the parser generated survive the write to and the read from the NDX file.
            Assert.Equal(parser.SessionID, dal.LoadSessionID());
            Assert.Equal(parser.SessionID, dal.LoadSessionIDFromStudyID(parser.StudyID));

            Dictionary<string, object> session = dal.LoadSessionSummaryInfo(parser.SessionID);
            Assert.Equal("Session A", session[BaseModuleDAL.NameSummaryName]);
            Assert.Equal(Start, session[BaseModuleDAL.StartTimeSessionSummaryName]);
            Assert.Equal(TimeSpan.FromHours(1), session[BaseModuleDAL.RunTimeSessionSummaryName]);
            Assert.Equal("SP1234", session[BaseModuleDAL.DeviceSerialNumberSessionSummaryName]);
            Assert.Equal("2.01", session[BaseModuleDAL.DeviceFirmwareRevSessionSummaryName]);
            Assert.Equal("SoundPro DL", session[BaseModuleDAL.DeviceModelTypeSessionSummaryName]);

            Dictionary<string, object> study = dal.LoadStudySummaryInfo(parser.StudyID);
            Assert.Equal("Study 1", study[BaseModuleDAL.NameSummaryName]);
            Assert.Equal("Session A", study[BaseModuleDAL.ParentSessionNameSummaryName]);
            // Study start is 600 ticks / 10 = 60 s after the session start.
            Assert.Equal(Start.AddMinutes(1), study[BaseModuleDAL.StartTimeSessionSummaryName]);

            // The flag picks whether the ID is a session (true) or a study (false), as the calls
            // below pair them.
            Assert.Equal(Start.AddMinutes(1), dal.FindStartTime(false, parser.StudyID));
            Assert.Equal(Start.AddMinutes(61), dal.FindStopTime(false, parser.StudyID));
            Assert.Equal(Start.AddMinutes(61), dal.FindStopTime(true, parser.SessionID));
            Assert.Equal("Yard", dal.LoadStudySummaryInfo(parser.StudyID)[BaseModuleDAL.LocationSummaryName]);

            // A null filter returns every logged-data storage; only the one under LogMeasurementID
            // exists.
            List<LoggedDataStorage> logged = dal.LoadLoggedData(null);
            Assert.Single(logged);
            Assert.Equal(LogMeasurementID, logged[0].QS_LogMeasurementID);
            using (LogDataStream stream = logged[0].Stream)
            {
                // Opened before RecordCount and ReadLogRecord are used; the using block disposes
                // the stream afterward.
                stream.Open();
                Assert.Equal(LoggedValues.Length, stream.RecordCount);
                Assert.Equal(StudyStartTicks, stream.StartTick);
                // Samples come back as ints equal to the unsigned values written, in file order.
                Assert.Equal(LoggedValues.Select(v => (int)v), Enumerable.Range(0, LoggedValues.Length).Select(i => stream.ReadLogRecord(i).EditedLogValue));
                // These are the deltas BuildDataSet added, relative to StartTick 600.
                Assert.Equal(new[] { 0, 10, 20, 30 }, Enumerable.Range(0, LoggedValues.Length).Select(i => stream.ReadLogRecord(i).TickCount));
            }
        }

        [Fact]
        public void SessionFileOfAnotherTypeIsRefused()
        {
            string path = Path.Combine(_folder, "Other.ses");
            // Five bytes whose header differs from the session file's; the instance loader and the
            // static study-info reader each reject it with SESException.
            File.WriteAllBytes(path, new byte[] { 0x00, 0x07, 0x00, 0x01, 0x00 });

            Assert.Throws<SESException>(() => new TestSessionParser().LoadObjects(path));
            Assert.Throws<SESException>(() => SESParser.LoadStudyInfo(path));
        }

        [Fact]
        public void RosterIsWrittenAndReadBackEntryByEntry()
        {
            // One entry of each kind, info, measurement and parameter, each with its own extra
            // fields to round-trip.
            var roster = new List<RosterEntryBase>
            {
                new RosterEntryInfo { Name = "UserName", PrettyName = "User Name", FieldType = ALLELIN_DataType.STRING, IsSession = true, InResults = true },
                new RosterEntryMeas { Name = "Lavg", PrettyName = "LAVG", FieldType = ALLELIN_DataType.DOUBLE, IsSession = false, MeasID = MeasurementIDs.Lavg, MeterID = 1, FilterID = FilterIDs.A_Weighting },
                new RosterEntryParam { Name = "ExchangeRate", PrettyName = "Exchange Rate", FieldType = ALLELIN_DataType.INT32, IsSession = true, ParamID = ParameterIDs.Exchange_Rate, MeterID = 0 }
            };
            var xml = new StringBuilder();
            // Each entry writes its own element under one Roster root; disposing the writer
            // flushes everything into the builder before it is read.
            using (XmlWriter writer = XmlWriter.Create(xml))
            {
                writer.WriteStartElement("Roster");
                roster.ForEach(entry => entry.Serialize(writer));
                writer.WriteEndElement();
            }

            var read = new List<RosterEntryBase>();
            XPathNavigator nav = new XPathDocument(new StringReader(xml.ToString())).CreateNavigator();
            // Selects every entry element by the shared element name and lets the factory pick the
            // subclass.
            foreach (XPathNavigator entry in nav.Select("/Roster/" + RosterEntryBase.RosterEntryElementName))
            {
                read.Add(RosterEntryCreator.FactoryMethod(entry));
            }

            // Types, order and text form all survive the round trip.
            Assert.Equal(roster.Select(r => r.GetType()), read.Select(r => r.GetType()));
            Assert.Equal(roster.Select(r => r.ToString()), read.Select(r => r.ToString()));
            var meas = (RosterEntryMeas)read[1];
            Assert.Equal(new object[] { MeasurementIDs.Lavg, 1, FilterIDs.A_Weighting, false, ALLELIN_DataType.DOUBLE },
                         new object[] { meas.MeasID, meas.MeterID, meas.FilterID, meas.IsSession, meas.FieldType });
            Assert.True(((RosterEntryInfo)read[0]).InResults);
            Assert.Equal(ParameterIDs.Exchange_Rate, ((RosterEntryParam)read[2]).ParamID);

            // The stored values show with their units, meter and filter
            var storage = new RosterEntryStorage { PrettyName = "LAVG", MeterID = 1, FilterID = FilterIDs.A_Weighting, RawValue = 85.2, Units = "dB" };
            // MeterID 1 shows as 2 in the full name, followed by the filter; the copy constructor
            // keeps the fields FullName uses.
            Assert.Equal("LAVG-2 A_Weighting", new RosterEntryStorage(storage).FullName);
            // The raw value and units are joined by a space.
            Assert.Equal("85.2 dB", storage.DisplayValue);
            // An invalid meter ID and filter OFF add nothing to the name.
            Assert.Equal("Curve", RosterEntryStorage.MakeFullName("Curve", QBaseModule.INVALID_METER_ID, FilterIDs.OFF));
            // With units "ID" the value below is shown bare.
            storage.Units = "ID";
            Assert.Equal("85.2", storage.DisplayValue);

            // An entry whose Type the factory does not know.
            XPathNavigator unknown = new XPathDocument(new StringReader("<RosterEntry Type=\"Other\" />")).CreateNavigator();
            // The navigator starts at the document root; moving to the first child hands the
            // factory the element itself.
            unknown.MoveToFirstChild();
            // Assert.Throws matches the exact type, so the factory throws a plain Exception here.
            Assert.Throws<Exception>(() => RosterEntryCreator.FactoryMethod(unknown));
        }

        #region A setup image read through SPFile

        /// <summary>
        /// Sequential with one-byte packing: two ushorts and an 8-byte array make 12 bytes with no
        /// padding, the size of the record in SetupImage.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        private class SetupRecord
        {
            public ushort ExchangeRate;
            public ushort CriterionLevel;
            /// <summary>
            /// SizeConst fixes the array at 8 bytes, so marshalling copies exactly that many for
            /// the name.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Name;
        }

        /// <summary>
        /// A setup image: file type and version words, the setup record, and a checksum word (the sum of the record's
        /// bytes).
        /// </summary>
        private class TestSetupFile : SPFile
        {
            /// <summary>
            /// Set by Parse; null until it runs.
            /// </summary>
            public SetupRecord Record;

            /// <summary>
            /// Reads the 12 record bytes after the 4-byte header and the 2-byte checksum after
            /// them; throws ChecksumException when the big-endian checksum differs from the
            /// record's byte sum.
            /// </summary>
            public override void Parse()
            {
                int size = Marshal.SizeOf(typeof(SetupRecord));
                byte[] data = ReadFile(4, size);
                Record = (SetupRecord)CopyBytesToStructure(ref data, 0, typeof(SetupRecord));
                byte[] checksum = ReadFile(2);
                // Example: the good image's record bytes sum to 475 (0x01DB), stored as 0x01,
                // 0xDB; the bad image stores 476 and fails here. Twelve bytes sum to at most 3060,
                // which fits the 16-bit word.
                if (((checksum[0] << 8) | checksum[1]) != data.Sum(b => b))
                {
                    throw new ChecksumException("Setup checksum mismatch");
                }
            }

            /// <summary>
            /// Copies a record from any offset of a buffer, including one shorter than a record.
            /// </summary>
            public SetupRecord RecordAt(byte[] data, int offset)
            {
                return (SetupRecord)CopyBytesToStructure(ref data, offset, typeof(SetupRecord));
            }
        }

        private static byte[] SetupImage(bool goodChecksum)
        {
            // Exchange rate 3 and criterion 90 as low-byte-first ushorts, matching a little-endian
            // machine's struct layout, then an 8-byte zero-padded name.
            byte[] record = { 3, 0, 90, 0, (byte)'S', (byte)'H', (byte)'I', (byte)'F', (byte)'T', 0, 0, 0 };
            // A bad checksum is one more than the true sum.
            int sum = record.Sum(b => b) + (goodChecksum ? 0 : 1);
            // The header words read big-endian give type 5 and version 2, as GetFileType and
            // GetFileVersion return; the image is 4 + 12 + 2 = 18 bytes.
            return new byte[] { 0x00, 0x05, 0x00, 0x02 }.Concat(record).Concat(new[] { (byte)(sum >> 8), (byte)sum }).ToArray();
        }

        [Fact]
        public void SetupImageIsReadAndCheckedAndABadOneRefused()
        {
            string path = Path.Combine(_folder, "setup.spt");
            File.WriteAllBytes(path, SetupImage(true));
            // Read from disk through FileName; Open must succeed before the header and record are
            // read.
            var setup = new TestSetupFile { FileName = path };
            Assert.True(setup.Open());
            Assert.Equal(5, setup.GetFileType());
            Assert.Equal(2, setup.GetFileVersion());
            setup.Parse();
            setup.Close();
            Assert.Equal(3, setup.Record.ExchangeRate);
            Assert.Equal(90, setup.Record.CriterionLevel);
            // The name is zero-padded to 8 bytes, so the trailing nulls are trimmed.
            Assert.Equal("SHIFT", Encoding.ASCII.GetString(setup.Record.Name).TrimEnd('\0'));

            // With UseMemoryStream set, Parse reads the in-memory image with no call to Open.
            var bad = new TestSetupFile { UseMemoryStream = true, MemoryStream = new MemoryStream(SetupImage(false)) };
            Assert.Throws<ChecksumException>(() => bad.Parse());

            // Ten bytes hold the header and only 6 of the 12 record bytes, so the record read runs
            // past the end and throws a plain Exception with this message.
            var truncated = new TestSetupFile { UseMemoryStream = true, MemoryStream = new MemoryStream(SetupImage(true).Take(10).ToArray()) };
            Assert.Equal("An attempt was made to read beyond the end of the file", Assert.Throws<Exception>(() => truncated.Parse()).Message);
            // A missing file makes Open return false rather than throw.
            Assert.False(new TestSetupFile { FileName = Path.Combine(_folder, "missing.spt") }.Open());

            // A record cut short after its offset is read as far as it goes, and the rest of it is zero
            SetupRecord shortRecord = new TestSetupFile().RecordAt(SetupImage(true).Take(10).ToArray(), 4);
            // From offset 4 only 6 bytes remain: 3,0 and 90,0 fill both ushorts and S, H start the
            // name; the other six name bytes stay zero.
            Assert.Equal(new object[] { (ushort)3, (ushort)90, "SH" },
                         new object[] { shortRecord.ExchangeRate, shortRecord.CriterionLevel, Encoding.ASCII.GetString(shortRecord.Name).TrimEnd('\0') });
        }

        #endregion

        [Fact]
        public void ExclusiveEntriesFallBackToTheFirstAndTheStoredListIsKept()
        {
            // Two entries of one exclusive group; the second is the one shown at first.
            var meter1 = new MutExclusiveStorageData(0, "1", false, "Meter");
            var meter2 = new MutExclusiveStorageData(1, "2", true, "Meter");
            var storage = new PanelStorageCollection(null);
            // The title adds a title entry at index 0 ahead of the two meters.
            storage.SetStorage(new List<BasePanelEntry> { meter1, meter2 }, "Meters");

            // The user switches the shown meter off: the first one is shown and selected instead
            meter2.IsEnabled = false;
            int selected = -1;
            // With no entry of the group enabled, ManageList returns true, enables the first entry
            // and sets selected to its index 0.
            Assert.True(storage.ManageList(ref selected));
            Assert.Equal(0, selected);
            Assert.True(meter1.IsEnabled);

            // Storing the collection's own list again keeps its entries, behind the title
            storage.SetStorage(storage.PanelEntries);
            // Re-storing the list with its title included leaves the title first and the two
            // meters after it in order, with no second title.
            Assert.Equal(new BasePanelEntry[] { meter1, meter2 }, storage.PanelEntries.Skip(1));
        }

        [Fact]
        public void GeneralDataRowsWithoutAValueSortBeforeTheOthers()
        {
            // Two rows with a value and two without, one empty and one null.
            var rows = new[] { "85.2", "", "70.1", null }.Select(v => new GDPStorageData { DisplayedValue = v }).ToList();
            // Typed as IComparer so List.Sort takes it and the test can call Compare directly.
            IComparer<GDPStorageData> byValue = new EnabledDataSorter(2, true);
            rows.Sort(byValue);

            // The empty and null rows compare equal to each other and sort ahead of both numbers.
            Assert.Equal(0, byValue.Compare(rows[0], rows[1]));
            // The rows with values follow in ascending order.
            Assert.Equal(new[] { "70.1", "85.2" }, rows.Skip(2).Select(r => r.DisplayedValue));
        }

        [Fact]
        public void SpeechTransmissionIndexFollowsTheModulationOfTheBands()
        {
            // Seven octave bands, all at a speech level of 70 dB.
            double[] speech = { 70, 70, 70, 70, 70, 70, 70 };
            // Fourteen equal modulation depths, two per band, as STIPA uses.
            Func<double, double[]> modulation = m => Enumerable.Repeat(m, 14).ToArray();

            // Full modulation in every band is perfect transmission, for either weighting; none is none.
            Assert.Equal(1.0, STIPA_MTF.CalculateSTI(modulation(1.0), speech, null, true), 3);
            // The same with the other weighting flag; null for the noise levels means no noise is
            // given.
            Assert.Equal(1.0, STIPA_MTF.CalculateSTI(modulation(1.0), speech, null, false), 3);
            Assert.Equal(0.0, STIPA_MTF.CalculateSTI(modulation(0.0), speech, null, true), 3);

            // Noise as loud as the speech halves the modulation that arrives: 0 dB, half way on the index.
            double withNoise = STIPA_MTF.CalculateSTI(modulation(1.0), speech, speech, true);
            // Noise equal to speech gives S/N 0 dB, so the depth m becomes 1/(1+10^0) = 0.5; the
            // apparent S/N 10·log10(0.5/0.5) = 0 dB maps to (0+15)/30 = 0.5, and the range allows
            // slightly less.
            Assert.InRange(withNoise, 0.48, 0.5);
            // The call leaves the caller's speech levels unchanged even after using them as noise
            // levels.
            Assert.Equal(70.0, speech[0]);
        }
    }
}
