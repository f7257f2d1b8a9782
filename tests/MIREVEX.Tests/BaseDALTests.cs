/*
 * Builds NDX session files in a fresh temporary folder and checks them through a small
 * module-style typed data set and DAL subclass, along with the accumulator, history-list,
 * run-length list, data-combiner and selection helpers. Most tests first call CreateSessionFile,
 * which writes a raw instrument file, logs four values through ManageLogData and converts both
 * into one combined NDX file. Load then reads that file into a new SessionDAL, whose MakeDataSet
 * hands back the typed SessionTables. Logged values are reached afterwards through OpenLogStream,
 * which uses the position and count stored in the first tblLoggedData row. Static lookup tables
 * and the history root directory are process-wide, so the class runs in a serialized collection
 * and each test instance uses its own folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.DataCombiners;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.CommonClasses;
using Xunit;

namespace MIREVEX.Tests
{
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class BaseDALTests : IDisposable
    {
        /// <summary>The tests that load session files share BaseDAL's static lookup tables, so they run one at a time.</summary>
        public const string StaticTablesCollection = "BaseDAL static tables";

        #region A module's typed data set and DAL, as the modules join BaseDAL

        /// <summary>
        /// Typed set standing in for a module's. The declared column order of tblSessions is relied
        /// on by the first test's ItemArray check and by the ordinal of 3 it expects for
        /// Accumulator.
        /// </summary>
        private class SessionTables : DMSDataSet
        {
            public readonly DMSDataTable tblSessions = new DMSDataTable("tblSessions");
            public readonly tblLoggedDataTable tblLoggedData = new tblLoggedDataTable();

            public SessionTables()
            {
                tblSessions.Columns.Add("QS_SessionID", typeof(Guid));
                tblSessions.Columns.Add("SessionName", typeof(string));
                tblSessions.Columns.Add("StartTime", typeof(DateTime));
                tblSessions.Columns.Add("Accumulator", typeof(decimal));
                // SummaryValue is typed object, so one column holds DBNull in the first row and a
                // double in the second. The first test expects 94.25 to come back as that double
                // after the round trip.
                tblSessions.Columns.Add("SummaryValue", typeof(object));
                tblSessions.Columns.Add("Location", typeof(string));
                Tables.Add(tblSessions);
                Tables.Add(tblLoggedData);
            }
        }

        /// <summary>
        /// NewRowFromBuilder makes the base table build tblLoggedDataRow instances, which is what
        /// lets the indexer cast each row to tblLoggedDataRow without an InvalidCastException.
        /// </summary>
        private class tblLoggedDataTable : DMSTypedTableBase<tblLoggedDataRow>
        {
            public tblLoggedDataTable()
            {
                TableName = "tblLoggedData";
                // These column positions fix the _data indices read by tblLoggedDataRow: the ID at
                // 0, SampleCount at 1 and LogDataPosition at 5. Inserting or reordering a column
                // shifts them.
                Columns.Add("QS_LogMeasurementID", typeof(int));
                Columns.Add("SampleCount", typeof(int));
                Columns.Add("Scale", typeof(int));
                Columns.Add("Digits", typeof(int));
                Columns.Add("LogDataType", typeof(int));
                Columns.Add("LogDataPosition", typeof(long));
            }

            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder)
            {
                return new tblLoggedDataRow(builder);
            }

            public tblLoggedDataRow this[int index]
            {
                get { return (tblLoggedDataRow)Rows[index]; }
            }
        }

        private class tblLoggedDataRow : DMSDataRow
        {
            public tblLoggedDataRow(DMSDataRowBuilder builder) : base(builder) { }
            /// <summary>
            /// The getters unbox directly, so a value of another boxed type, such as a long in
            /// SampleCount, would throw InvalidCastException.
            /// </summary>
            public int QS_LogMeasurementID { get { return (int)_data[0]; } }
            public int SampleCount { get { return (int)_data[1]; } }
            public long LogDataPosition { get { return (long)_data[5]; } }
        }

        /// <summary>
        /// MakeDataSet both returns the new typed set and keeps it in Tables, so after loading the
        /// tests can read typed rows without casting the base data set.
        /// </summary>
        private class SessionDAL : DAL
        {
            public SessionTables Tables;

            public override DMSDataSet MakeDataSet()
            {
                Tables = new SessionTables();
                return Tables;
            }

            /// <summary>
            /// Exposes the base class's UpdateOutputFile to the tests. The rows to change are
            /// picked by the UpdateRecordTest list, and one test passes an empty list against the
            /// header table.
            /// </summary>
            public void Update(string table, List<UpdateRecordTest> tests, string column, object value)
            {
                UpdateOutputFile(table, tests, column, value);
            }
        }

        #endregion

        /// <summary>
        /// The same key is used in the StartTicks, Ticks and Flags dictionaries and in the
        /// AddLoggedData calls, and the first test reads it back from the loaded tblLoggedData row.
        /// </summary>
        private const int LogMeasurementID = 7;
        /// <summary>
        /// Raw values: with the stream's scale factor of 10, the first value, 850, reads as 85.0.
        /// The edit test's expected arrays use the same raw units.
        /// </summary>
        private static readonly short[] LoggedValues = { 850, 862, 874, 901 };
        private static readonly Guid SessionID = new Guid("3f2504e0-4f89-11d3-9a0c-0305e82c3301");

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "BaseDALTests_" + Guid.NewGuid().ToString("N"));
        private readonly string _origFile;
        /// <summary>
        /// These exact bytes are compared after extraction, so any trailing bytes left from an
        /// older, longer file would fail that check.
        /// </summary>
        private readonly byte[] _original = Encoding.ASCII.GetBytes(new string('Q', 5000) + " session data");

        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own folder. _origFile
        /// is only a path until CreateSessionFile writes it.
        /// </summary>
        public BaseDALTests()
        {
            Directory.CreateDirectory(_folder);
            _origFile = Path.Combine(_folder, "Session1.ses");
        }

        public void Dispose()
        {
            // Errors from deleting the folder are ignored, so a leftover lock on a file does not
            // turn a passing test into a failure.
            try { Directory.Delete(_folder, true); } catch { }
        }

        /// <summary>
        /// Makes an instrument file and converts it into an NDX session file as the parsers do.
        /// </summary>
        private string CreateSessionFile()
        {
            // The first test expects this file to be gone and Session1.orig_ses to exist after
            // conversion, so every call writes it anew.
            File.WriteAllBytes(_origFile, _original);
            var dataSet = new SessionTables();
            // The first row uses the fixed SessionID and a DBNull summary. The second has a random
            // ID and a double summary, so the round trip is tested on both value shapes.
            dataSet.tblSessions.Rows.Add(SessionID, "Session 1", new DateTime(2020, 3, 4, 5, 6, 7), 123.456m, DBNull.Value, "Hall");
            dataSet.tblSessions.Rows.Add(Guid.NewGuid(), "Session 2", new DateTime(2020, 3, 5), 0.5m, 94.25, "Yard");

            var logManager = new ManageLogData
            {
                StartTicks = new Dictionary<int, int> { { LogMeasurementID, 0 } },
                Ticks = new Dictionary<int, RLEList> { { LogMeasurementID, new RLEList() } },
                Flags = new Dictionary<int, RLEList> { { LogMeasurementID, new RLEList() } }
            };
            // Four samples with tick values i * 60 (0, 60, 120, 180) and a flag of 1 only on the
            // third. The first test reads exactly these ticks and flags back, record by record.
            for (int i = 0; i < LoggedValues.Length; i++)
            {
                logManager.AddLoggedData(LogMeasurementID, LoggedValues[i], LoggedValues[i]);
                logManager.Ticks[LogMeasurementID].AddDelta(i * 60, true);
                logManager.Flags[LogMeasurementID].AddValue(i == 2 ? 1 : 0);
            }
            // The order is FinishUp after the last sample, then CreateFile, then CleanUpFiles, so
            // the manager's data is complete before the file is written and its files are cleaned
            // up only afterwards.
            logManager.FinishUp();

            var info = new CreateDataFileInfo
            {
                DataSetList = new List<DMSDataSet> { dataSet },
                DeviceID = 5,
                SchemaVersion = 2,
                LogManagerList = new List<ManageLogData> { logManager },
                OrigFileName = _origFile,
                NewFileNameList = NDX_DataReader.ChangeToNDXFileNameList(_origFile, 1),
                FileType = NDXFileType.Combined
            };
            List<NDX_DataReader> readers = NDX_DataReader.CreateFile(info, null);
            logManager.CleanUpFiles();
            // The first reader's FileName is the path that every test then loads.
            return readers[0].FileName;
        }

        private SessionDAL Load(string ndxFile)
        {
            var dal = new SessionDAL();
            dal.LoadNDXFile(ndxFile, _origFile, null);
            return dal;
        }

        private static LogDataStream OpenLogStream(SessionDAL dal, string ndxFile)
        {
            // Only the first logged-data row is used, since the session logs one measurement. Its
            // position and sample count locate that run inside the NDX file.
            tblLoggedDataRow row = dal.Tables.tblLoggedData[0];
            var stream = new LogDataStream(ndxFile, row.LogDataPosition, row.SampleCount);
            // The stream is opened here, so callers must close it, as the tests do with using and
            // with finally.
            stream.Open();
            return stream;
        }

        [Fact]
        public void SessionFileIsCreatedAndLoadsBackWithItsTablesRowsAndLoggedValues()
        {
            string ndxFile = CreateSessionFile();
            // Static tables come from the test assembly and stay loaded for the process. The
            // tblUnits table from them is checked below, with an int UnitID.
            DAL.LoadStaticTables(typeof(BaseDALTests).Assembly);

            SessionDAL dal = Load(ndxFile);

            // Conversion names the file after the original with an .ndx extension and moves the
            // original aside as .orig_ses. The header keeps the schema version 2, the Combined
            // file type and the device ID 5 set in CreateSessionFile.
            Assert.Equal(Path.Combine(_folder, "Session1.ndx"), ndxFile);
            Assert.False(File.Exists(_origFile));
            Assert.True(File.Exists(Path.Combine(_folder, "Session1.orig_ses")));
            Assert.Equal(2, dal.SchemaVersion);
            Assert.Equal(NDXFileType.Combined, dal.FileType);
            Assert.Equal(5, NDX_DataReader.FindDeviceID(ndxFile));

            DMSDataTable sessions = dal.Tables.tblSessions;
            Assert.Equal(2, sessions.Rows.Count);
            // ItemArray compares all six columns in declared order, including the exact decimal
            // 123.456 and DBNull for the empty summary.
            Assert.Equal(new object[] { SessionID, "Session 1", new DateTime(2020, 3, 4, 5, 6, 7), 123.456m, DBNull.Value, "Hall" }, sessions.Rows[0].ItemArray);
            Assert.Equal(94.25, sessions.Rows[1]["SummaryValue"]);
            Assert.Equal(3, sessions.Columns["Accumulator"].Ordinal);

            // The file holds the module's (empty) typed tblLoggedData and the one BaseDAL adds; both load
            // into the typed table as typed rows.
            Assert.Equal(1, dal.Tables.tblLoggedData.Rows.Count);
            Assert.Equal(LogMeasurementID, dal.Tables.tblLoggedData[0].QS_LogMeasurementID);
            Assert.Equal(LoggedValues.Length, dal.Tables.tblLoggedData[0].SampleCount);

            // The static tables are laid over the loaded set, with the column types of their XML.
            DMSDataTable units = dal.Tables.Tables["tblUnits"];
            Assert.Equal(typeof(int), units.Columns["UnitID"].DataType);
            Assert.Equal(new object[] { 2, "%" }, units.Rows[1].ItemArray);

            using (LogDataStream stream = OpenLogStream(dal, ndxFile))
            {
                Assert.Equal(LoggedValues.Length, stream.RecordCount);
                // A scale factor of 10 means raw 850 reads as 85.0. LogValue and EditedLogValue
                // start equal because nothing has been edited yet.
                Assert.Equal(10.0, stream.ScaleFactor);
                for (int i = 0; i < LoggedValues.Length; i++)
                {
                    LogDataRecord record = stream.ReadLogRecord(i);
                    Assert.Equal(i * 60, record.TickCount);
                    Assert.Equal(i == 2 ? 1 : 0, record.Flags);
                    Assert.Equal(LoggedValues[i], record.LogValue);
                    Assert.Equal(LoggedValues[i], record.EditedLogValue);
                }
            }

            // The working set is a deep copy; a module's typed set is filled from it.
            DMSDataSet copy = dal.WorkingDataSet;
            copy.Tables["tblSessions"].Rows[0]["SessionName"] = "changed";
            Assert.Equal("Session 1", sessions.Rows[0]["SessionName"]);
            var typed = new SessionTables();
            // PopulateFrom fills the typed set from the copy, so the changed name shows up there.
            // The logged rows arrive as tblLoggedDataRow, since the indexer cast succeeds.
            typed.PopulateFrom(copy);
            Assert.Equal("changed", typed.tblSessions.Rows[0]["SessionName"]);
            Assert.Equal(LoggedValues.Length, typed.tblLoggedData[0].SampleCount);
        }

        [Fact]
        public void OriginalFileIsExtractedAgainAndTemplateAndAttachmentsAreKeptInTheFile()
        {
            string ndxFile = CreateSessionFile();
            SessionDAL dal = Load(ndxFile);
            string extractFolder = Directory.CreateDirectory(Path.Combine(_folder, "extract")).FullName;
            string error = null;
            // A longer file of the same name is replaced, not overwritten in part.
            File.WriteAllBytes(Path.Combine(extractFolder, "Session1.ses"), new byte[_original.Length + 100]);

            // ExtractOriginalFile returns false and fills error on failure. error is passed as the
            // assertion message.
            Assert.True(dal.ExtractOriginalFile(extractFolder, ref error), error);
            Assert.Equal(_original, File.ReadAllBytes(Path.Combine(extractFolder, "Session1.ses")));

            dal.Template = "<Panels><Chart/></Panels>";
            string first = Path.Combine(_folder, "Gr\u00FC\u00DFe.txt");
            string second = Path.Combine(_folder, "notes.csv");
            File.WriteAllText(first, "alpha");
            File.WriteAllText(second, "beta,gamma");
            // An empty string means success. The name containing ü and ß checks that non-ASCII
            // file names survive storage.
            Assert.Equal(string.Empty, dal.AddAttachments(new[] { first, second }));

            // A freshly loaded DAL is used, so the list reflects what was written to the file.
            // Names lose their extension, and the file type is the extension in upper case.
            List<AttachmentStorage> attachments = Load(ndxFile).GetAttachmentList();
            Assert.Equal(new[] { "Gr\u00FC\u00DFe", "notes" }, attachments.ConvertAll(a => a.Name));
            Assert.Equal("CSV", attachments[1].FileType);

            string saved = Path.Combine(_folder, "saved.csv");
            Assert.Equal(string.Empty, dal.SaveAttachmentAsFile(1, saved));
            Assert.Equal("beta,gamma", File.ReadAllText(saved));
            Assert.Equal(string.Empty, dal.SaveAttachmentAsFile(0, saved));
            Assert.Equal("alpha", File.ReadAllText(saved));
            // An index past the two attachments returns an error text ending in the index itself
            // rather than throwing.
            Assert.EndsWith(": 5", dal.SaveAttachmentAsFile(5, saved));

            // Deleting index 0 moves notes to index 0. The reload then confirms this along with
            // the template and both session rows.
            Assert.Equal(string.Empty, dal.DeleteAttachement(0));
            SessionDAL reloaded = Load(ndxFile);
            Assert.Equal(new[] { "notes" }, reloaded.GetAttachmentList().ConvertAll(a => a.Name));
            File.Delete(saved);
            Assert.Equal(string.Empty, reloaded.SaveAttachmentAsFile(0, saved));
            Assert.Equal("beta,gamma", File.ReadAllText(saved));
            Assert.Equal("<Panels><Chart/></Panels>", reloaded.Template);
            Assert.Equal(2, reloaded.Tables.tblSessions.Rows.Count);
        }

        [Fact]
        public void ColumnValueIsUpdatedInPlaceForTheMatchingRowsOnly()
        {
            string ndxFile = CreateSessionFile();
            SessionDAL dal = Load(ndxFile);
            var tests = new List<UpdateRecordTest> { new UpdateRecordTest { ColName = "SessionName", Value = "Session 2" } };

            // Only the row whose SessionName equals "Session 2" gets Location set to Roof, and row
            // 0 keeps Hall. The second call targets the header table with no tests, and its
            // SchemaVersion becomes 9.
            dal.Update("tblSessions", tests, "Location", "Roof");
            dal.Update(NDX_DataReader.NDXHeaderName, new List<UpdateRecordTest>(), "SchemaVersion", 9);

            Assert.Equal("Roof", dal.Tables.tblSessions.Rows[1]["Location"]);
            // Reloading shows that the changes were written to the NDX file and not only to the
            // in-memory table.
            SessionDAL reloaded = Load(ndxFile);
            Assert.Equal("Hall", reloaded.Tables.tblSessions.Rows[0]["Location"]);
            Assert.Equal("Roof", reloaded.Tables.tblSessions.Rows[1]["Location"]);
            Assert.Equal(9, reloaded.SchemaVersion);
        }

        [Fact]
        public void LoggedValuesAreEditedAndResetBesideTheOriginals()
        {
            string ndxFile = CreateSessionFile();
            SessionDAL dal = Load(ndxFile);
            LogDataStream stream = OpenLogStream(dal, ndxFile);
            try
            {
                // Each pair is a record index and a new raw value. Only EditedLogValue changes to
                // 700; LogValue keeps 862.
                stream.UpdateLogData(new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(1, 700) });
                Assert.Equal(700, stream.ReadLogRecord(1).EditedLogValue);
                Assert.Equal(LoggedValues[1], stream.ReadLogRecord(1).LogValue);

                var points = new IndexedPoint[LoggedValues.Length];
                for (int i = 0; i < points.Length; i++)
                {
                    // Each point carries the tick as X, the edited value divided by the scale
                    // factor as Y, and the record index, so point 1 starts at Y 70.0.
                    points[i] = new IndexedPoint(i * 60, stream.ReadLogRecord(i).EditedLogValue / stream.ScaleFactor, i);
                }
                points[2].IsSelected = points[3].IsSelected = true;
                points[2].Y = 60.0;
                points[3].Y = 61.5;
                // Points 2 and 3 are selected, and their Y values times the scale factor of 10
                // become 600 and 615. Records 0 and 1 read 850 and 700 afterwards.
                stream.UpdateLogData(points, 0);

                Assert.Equal(new[] { 850, 700, 600, 615 }, EditedValues(stream));

                points[3].IsSelected = false;
                points[1].IsSelected = true;
                // With points 1 and 2 selected, the reset restores their edited values to the
                // originals 862 and 874, while the unselected point 3 keeps 615. Point 1's OrigY
                // is set to 862 / 10 = 86.2, and record 3's LogValue stays 901.
                stream.ResetLogData(points, 0);

                Assert.Equal(new[] { 850, 862, 874, 615 }, EditedValues(stream));
                Assert.Equal(86.2, points[1].OrigY, 6);
                Assert.Equal(LoggedValues[3], stream.ReadLogRecord(3).LogValue);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>
        /// Reads the EditedLogValue of every record in order, so a whole run can be compared at
        /// once.
        /// </summary>
        private static int[] EditedValues(LogDataStream stream)
        {
            var values = new int[stream.RecordCount];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = stream.ReadLogRecord(i).EditedLogValue;
            }
            return values;
        }

        [Fact]
        public void FileWithAWrongMagicNumberAndAnUnknownTableAreRefused()
        {
            string ndxFile = CreateSessionFile();
            string badFile = Path.Combine(_folder, "Bad.ndx");
            byte[] bytes = File.ReadAllBytes(ndxFile);
            // Flipping every bit of the first byte makes the loader refuse the file with an
            // "Invalid NDX file" message. A missing file also throws.
            bytes[0] ^= 0xFF;
            File.WriteAllBytes(badFile, bytes);

            Exception invalid = Assert.Throws<Exception>(() => Load(badFile));
            Assert.Contains("Invalid NDX file", invalid.Message);
            Assert.Throws<Exception>(() => Load(Path.Combine(_folder, "Missing.ndx")));

            var reader = new NDX_DataReader(ndxFile);
            // A plain DMSDataSet is enough for reading tables by name. SelectTable matches names
            // regardless of case and throws "Unknown table: " followed by the name when none
            // matches.
            reader.LoadFile(new DMSDataSet(), _origFile, null);
            Assert.Equal("tblSessions", reader.SelectTable("TBLSESSIONS").TableName);
            Exception unknown = Assert.Throws<Exception>(() => reader.SelectTable("tblNoSuchTable"));
            Assert.Equal("Unknown table: tblNoSuchTable", unknown.Message);
        }

        [Fact]
        public void AccumulatorGivesAverageTwaDoseAndProjectionsForBothExchangeRates()
        {
            // 4 hours logged once a minute, half at 80 dB and half at 90 dB; 5 dB exchange, 90 dB criterion.
            var levels = new double[240];
            for (int i = 0; i < levels.Length; i++)
            {
                levels[i] = i < 120 ? 80.0 : 90.0;
            }
            // With a 5 dB exchange, the level factor is q = 5 / log10(2) ≈ 16.61. RunCount is 4 *
            // 3600, matching the 240 one-minute samples.
            var osha = new Accumulator { ExchangeRate = 5, CriterionLevel = 90, CountRate = 1, RunCount = 4 * 3600 };
            osha.BuildAccumulatorFromDataSeries(levels, 60);

            // Average = 16.61 · log10((10^(80/16.61) + 10^(90/16.61)) / 2) ≈ 86.61, and TWA =
            // 86.61 + 16.61 · log10(4/8) ≈ 81.61. Dose is 2 h at 80 dB out of an allowed 32 h
            // (6.25%) plus 2 h at 90 dB out of 8 h (25%), so 31.25%. Projected to 8 h this doubles
            // to 62.5%, whose TWA is again 86.61.
            Assert.Equal(86.61, osha.Average, 2);
            Assert.Equal(81.61, osha.TWA, 2);
            Assert.Equal(31.25, osha.Dose, 4);
            Assert.Equal(62.5, osha.ProjectedDose, 4);
            Assert.Equal(62.5, osha.Dose8, 4);
            Assert.Equal(86.61, osha.ProjectedTWA, 2);

            // 2 hours at 88 dB with the 3 dB exchange rate (taken as 3.01) and an 85 dB criterion.
            var niosh = new Accumulator { ExchangeRate = 3, CriterionLevel = 85, CountRate = 1, RunCount = 2 * 3600 };
            // The NaN sample is expected to leave the average at 88. With q = 3.01 / log10(2) ≈
            // 10, TWA = 88 + 10 · log10(2/8) ≈ 81.98. The allowed time at 88 dB is 8 / 2^(3/3.01)
            // ≈ 4.01 h, so 2 h gives about 49.9% and 8 h about 199.5%.
            niosh.BuildAccumulatorFromDataSeries(new[] { 88.0, 88.0, double.NaN }, 3600);

            // ExchangeRate still reads 3, even though the results follow 3.01.
            Assert.Equal(3, niosh.ExchangeRate);
            Assert.Equal(88.0, niosh.Average, 4);
            Assert.Equal(81.98, niosh.TWA, 4);
            Assert.InRange(niosh.Dose, 49.85, 49.9);
            Assert.InRange(niosh.ProjectedDose, 199.4, 199.6);

            // Device accumulators: 12 or 16 bytes, least significant bit worth 2^-16.
            Assert.Equal(513m, Accumulator.MakeAccumulatorValue(new byte[] { 0, 0, 1, 2, 0, 0, 0, 0, 0, 0, 0, 0 }));
            Assert.Equal(513.25m, Accumulator.MakeAccumulatorValue(osha.ConvertAccumulatorToBytes(513.25m)));
            Assert.Throws<Exception>(() => Accumulator.MakeAccumulatorValue(new byte[5]));
        }

        [Fact]
        public void HistoryListsAreSavedToXmlReadBackAndSynchronizedWithSessionTables()
        {
            // The root directory is static and shared by the history managers. FindManager is
            // expected to return the same user manager by its mapping table name.
            QHistoryManager.SetRootDirectory(_folder);
            UserHistoryManager users = UserHistoryManager.GetManager();
            CalibratorHistoryManager calibrators = CalibratorHistoryManager.GetManager();
            CertificationHistoryManager certifications = CertificationHistoryManager.GetManager();
            Assert.Same(users, QHistoryManager.FindManager(UserHistoryManager.DalMappingTable));

            // With an empty middle name, the lookup below matches "Ada Lovelace" with a single
            // space, while "Grace B Hopper" includes the middle name.
            users.AddRecord(new UserRecord("7", "Ada", string.Empty, "Lovelace"));
            users.UpdateTable();
            calibrators.AddRecord(new CalibratorRecord { CalibratorName = "Bench", SerialNumber = "QIF0001", CalibratorModelTypeID = 3, FirmwareRev = "1.2" });
            calibrators.UpdateTable();
            certifications.AddRecord(new CertificationInfo("NP1234", new DateTime(2020, 1, 2), "C-1", "Lab"));
            // Both certifications share the same first value and are both kept, in the order
            // added.
            certifications.AddRecord(new CertificationInfo("NP1234", new DateTime(2021, 1, 2), "C-2", "Lab"));
            certifications.UpdateTable();

            var sessionTables = new DMSDataSet();
            DMSDataTable tblUsers = sessionTables.Tables.Add(UserHistoryManager.DalMappingTable);
            foreach (string column in UserHistoryManager.DalMappingColumns)
            {
                tblUsers.Columns.Add(column, typeof(string));
            }
            tblUsers.Rows.Add("9", "Grace", "B", "Hopper");
            // Synchronizing works in both directions: the session table gains Ada next to Grace,
            // and the user history gains Grace with ID 9.
            QHistoryManager.SynchronizeTables(sessionTables);
            Assert.Equal(2, tblUsers.Rows.Count);

            // Setting the root again is expected to make the managers read back from their XML
            // files, so the lookups below check what was saved.
            QHistoryManager.SetRootDirectory(_folder);

            Assert.True(File.Exists(Path.Combine(_folder, "UserHistory.xml")));
            Assert.Equal("7", users.FindValue(UserRecord.UserNameFieldName, "Ada Lovelace", UserRecord.UserIDFieldName));
            Assert.Equal("9", users.FindValue(UserRecord.UserNameFieldName, "Grace B Hopper", UserRecord.UserIDFieldName));
            Assert.Equal("3", calibrators.FindValue("SerialNumber", "QIF0001", "CalibratorModelTypeID"));
            Assert.Equal(new[] { "C-1", "C-2" }, certifications.Rows.ConvertAll(r => ((CertificationInfo)r).CertificationNumber));
            // Model type 3 resolves to a model name this test never adds, so the model types list
            // is expected to bring entries of its own.
            Assert.Equal("QC-10", CalibratorModelTypesHistoryManager.GetManager().FindValue("CalibratorModelTypeID", "3", "ModelName"));
        }

        [Fact]
        public void LoggedRunsAndCombinedPointsKeepTheValuesAndFlagsOfTheirSamples()
        {
            // A tick list cleared for reuse counts as a new one does; a flag list gives the value of each record.
            var fresh = new RLEList();
            var reused = new RLEList();
            // The reused list gets two deltas and is then cleared. Afterwards it must give the
            // same string as a fresh list fed the same three deltas.
            reused.AddDelta(0, true);
            reused.AddDelta(60, true);
            reused.Clear();
            foreach (RLEList ticks in new[] { fresh, reused })
            {
                ticks.AddDelta(0, false);
                ticks.AddDelta(10, true);
                ticks.AddDelta(20, true);
            }
            Assert.Equal(fresh.ToString(), reused.ToString());

            var flags = new RLEList();
            // An empty flag list answers 0 for record 0. After the values 0, 0 and 4, record 2
            // reads 4.
            Assert.Equal(0, flags.FindValue(0));
            flags.AddValue(0);
            flags.AddValue(0);
            flags.AddValue(4);
            Assert.Equal(4, flags.FindValue(2));

            // Two samples make one point, which keeps the flag of either.
            foreach (IDataCombiner combiner in new IDataCombiner[] { new AveragingDataCombiner(2), new IntegratingDataCombiner(2, 3) })
            {
                // The first call's result is not checked. The second sample completes the
                // two-sample point, so Accumlate returns true. Both samples are 80, so the point
                // is 80 whatever the second arguments do, and the overload flag of the second
                // sample wins over the none flag of the first.
                combiner.Accumlate(80.0, 1.0, DataLoggingFlags.DLF_DATA_NONE);
                Assert.True(combiner.Accumlate(80.0, 2.0, DataLoggingFlags.DLF_OVERLOAD));
                SampledLogData point = combiner.GetValue();
                Assert.Equal(80.0, point.Value, 6);
                Assert.Equal(DataLoggingFlags.DLF_OVERLOAD, point.Flag);
            }
        }

        [Fact]
        public void SelectionIsWrittenToXmlAndReadBack()
        {
            var id = Guid.NewGuid();
            // Stored as a study node with index 2 and a file name. The test checks that the ID,
            // index, name and study type come back.
            var selection = new Selection(2, id, "Morning shift", Selection.StoredNodeType.Study, "Session1.ndx");
            var text = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(text))
            {
                // Serialize writes inside a Node element opened by the test, and Deserialize is
                // given that same element.
                writer.WriteStartElement("Node");
                selection.Serialize(writer);
                writer.WriteEndElement();
            }
            var document = new XmlDocument();
            document.LoadXml(text.ToString());

            Selection read = Selection.Deserialize(document.DocumentElement);

            Assert.Equal(id, read.ID);
            Assert.Equal(2, read.StudyIndex);
            Assert.Equal("Morning shift", read.Name);
            Assert.True(read.IsStudy);
            // Passing the first child of Node instead of Node itself yields null rather than an
            // exception.
            Assert.Null(Selection.Deserialize((XmlElement)document.DocumentElement.FirstChild));
        }
    }
}
