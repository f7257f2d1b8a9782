/*
 * Checks the metadata layer over converted session files. It covers searches by roster fields in a
 * folder and below it, selections built from a session file, the rebuilding and updating of the
 * per-folder metadata file, renames through SessionFiles, and the upgrade of an old roster file. A
 * static initializer writes a version 1 roster and points the settings at it; each test's
 * constructor then converts a NoisePro image into a session file in its own "Site A" folder. Find
 * collects every record that MetadataManager.LoadRecords hands to its callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.Config.Properties;
using MIREVEX.Metadata;
using MIREVEX.ModuleManager;
using MIREVEX.NoiseFamilyModule;
using SessionFinderControl;
using Xunit;

namespace MIREVEX.Tests
{
    /// <summary>
    /// Joins the collection named by BaseDALTests.StaticTablesCollection, so its tests run one
    /// after another with that collection's other classes; this class changes Settings.Default.
    /// </summary>
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class MetadataTests : IDisposable
    {
        #region The user's roster, as an earlier version of the program wrote it

        /// <summary>
        /// Runs once for the class on first use of the field; the constructor reads it, so the
        /// roster is in place before any test.
        /// </summary>
        private static readonly string RosterFile = WriteVersion1Roster();

        /// <summary>
        /// A version 1 roster file: the common group as the user set it (the session comments shown among the
        /// results), from before the file type field was added. The roster manager reads it when first used.
        /// </summary>
        private static string WriteVersion1Roster()
        {
            string folder = Path.Combine(Path.GetTempPath(), "MetadataTests_Roster_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "Roster.xml");

            // The current roster table is serialized under a Roster root marked Version 1 and then
            // cut back below.
            var doc = new XDocument(new XElement("Roster", new XAttribute("Version", 1)));
            using (XmlWriter writer = doc.Root.CreateWriter())
            {
                QBaseModule.GetRosterTable().Serialize(writer);
            }
            // The first group under the root is the common group. Its nested groups and its File
            // Type entry are removed, and the single session Comments entry is marked InResults;
            // Single throws unless exactly one such entry exists.
            XElement common = doc.Root.Element(RosterGroup.RosterGroupElementName);
            common.Elements(RosterGroup.RosterGroupElementName).Remove();
            common.Elements("RosterEntry").Where(e => (string)e.Attribute("Name") == "File Type").Remove();
            common.Elements("RosterEntry").Single(e => (string)e.Attribute("Name") == "Comments" && (string)e.Attribute("IsSession") == "True")
                .SetAttributeValue("InResults", "True");
            doc.Save(file);

            // The setting is process-wide and is not restored, so every later roster read in the
            // run uses this file.
            Settings.Default.RosterFileName = file;
            // Under Mono the module assemblies holding WPF controls don't give up their types to the manager's search.
            Dictionary<Type, RosterGroup> mapping = QModuleManager.BuildRosterGroupMapping();
            // Adds each of these four module types that the mapping lacks, with the roster table
            // QBaseModule finds for it, and leaves any entry already there.
            foreach (Type module in new[] { typeof(QBaseModule), typeof(AcousticModule), typeof(NoiseModule), typeof(NoiseProModule.NoiseProModule) })
            {
                if (!mapping.ContainsKey(module))
                {
                    mapping.Add(module, QBaseModule.FindRosterTable(module));
                }
            }
            return file;
        }

        #endregion

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "MetadataTests_" + Guid.NewGuid().ToString("N"));
        private readonly string _sessionFolder;
        private readonly string _ndx;

        /// <summary>
        /// A NoisePro session (one study, started at ModuleManagerTests.Start) converted into a session file in the
        /// folder "Site A" below the test's folder.
        /// </summary>
        public MetadataTests()
        {
            // Reading RosterFile triggers the static roster setup, and the check fails early if
            // the file was not written.
            Assert.True(File.Exists(RosterFile));
            _sessionFolder = Path.Combine(_folder, "Site A");
            Directory.CreateDirectory(_sessionFolder);
            // The DAL's FileName is the converted NDX file; Cleanup is called on the DAL once that
            // name is kept.
            ModuleStorage ms = ModuleManagerTests.ConvertImage(_folder, Path.Combine(_sessionFolder, ModuleManagerTests.SerialNumber + "_03062024_090000.nfd"));
            _ndx = ms.ModuleDAL.FileName;
            ms.ModuleDAL.Cleanup();
        }

        public void Dispose()
        {
            try { Directory.Delete(_folder, true); } catch { }
        }

        private static QueryRecord Query(string field, QueryOperation op, object value)
        {
            // Every condition is typed STRING and has an empty second argument, and its value is
            // turned into text by ToString, so a DateTime or a number is matched from that text.
            return new QueryRecord(field, string.Empty, ALLELIN_DataType.STRING, op, value.ToString());
        }

        private static List<QueryResultsRecord> Find(string folder, bool recursive, params QueryRecord[] queries)
        {
            var found = new List<QueryResultsRecord>();
            // Each callback adds that call's record values and returns true, so found gathers the
            // records of every folder searched.
            MetadataManager.LoadRecords(folder, recursive, queries, null, (records, dir) =>
            {
                found.AddRange(records.Values);
                return true;
            });
            return found;
        }

        [Fact]
        public void SessionsAreFoundInTheFolderAndBelowByTheirStartTime()
        {
            DateTime start = ModuleManagerTests.Start;
            // as the recent sessions are asked for: started within a day of the given time
            List<QueryResultsRecord> found = Find(_folder, true, Query("Start Time", QueryOperation.GE, start.AddHours(-24)));

            // The one session and its one study both match; Single fails if either is missing or
            // repeated.
            QueryResultsRecord session = found.Single(r => r.IsSession);
            QueryResultsRecord study = found.Single(r => !r.IsSession);
            Assert.Equal(ModuleManagerTests.SerialNumber + "_362024_070000", session.Name);
            Assert.Equal("Study 1", study.Name);
            // FileLocation holds only the file name, not the full path.
            Assert.Equal(Path.GetFileName(_ndx), session.FileLocation);
            Assert.Equal("Noise", session.FamilyName);
            Assert.Equal("NoisePro", session.DeviceName);
            Assert.Equal(NDXFileType.Recording, session.FileType);
            Assert.Equal(RosterManager.RosterVersion, session.RosterVersion);
            // the results' values in the roster's order, the session's comments among them as the user's roster says
            Assert.Equal("Session/Study Name", session.Data[0].FullName);
            Assert.Contains(session.Data, e => e.FullName == "Comments");
            // Meter 1's Lavg is compared to one decimal place.
            Assert.Equal(85.6, Convert.ToDouble(session.Data.Single(e => e.FullName == "Lavg-1").RawValue), 1);
            Assert.Equal(start, study.Data.Single(e => e.FullName == "Start Time").RawValue);

            // the folder's metadata is kept in a file beside the session (hidden on Windows)
            Assert.True(File.Exists(Path.Combine(_sessionFolder, MetadataManager.MetaDataFileName)));

            // Nothing started an hour or more after the session, and a non-recursive search of the
            // test folder misses the session that lies in Site A.
            Assert.Empty(Find(_folder, true, Query("Start Time", QueryOperation.GE, start.AddHours(1))));
            Assert.Empty(Find(_folder, false, Query("Start Time", QueryOperation.GE, start.AddHours(-24))));
        }

        [Fact]
        public void QueryMatchesASessionOnlyWhenEveryConditionHolds()
        {
            DateTime start = ModuleManagerTests.Start;
            QueryRecord serial = Query("Serial Number", QueryOperation.EQ, ModuleManagerTests.SerialNumber);

            // These searches cover Site A itself, without recursion.
            Assert.NotEmpty(Find(_sessionFolder, false, serial));
            Assert.NotEmpty(Find(_sessionFolder, false, Query("Name", QueryOperation.Like, "nxa%_0700%")));
            // NotLike with the same pattern finds nothing, because the one session matches it.
            Assert.Empty(Find(_sessionFolder, false, Query("Name", QueryOperation.NotLike, "nxa%_0700%")));
            // the text of a time or number is compared as one: meter 1's Lavg (85.6) is above 9, not above 90
            Assert.NotEmpty(Find(_sessionFolder, false, Query("Start Time", QueryOperation.LE, start)));
            // LE matches and LT does not, so the stored start equals the query's start exactly.
            Assert.Empty(Find(_sessionFolder, false, Query("Start Time", QueryOperation.LT, start)));
            Assert.NotEmpty(Find(_sessionFolder, false, Query("Start Time", QueryOperation.LT, new DateTime(2025, 1, 1))));
            // A Lavg of 85.6 is above 9 but not above 90.
            Assert.NotEmpty(Find(_sessionFolder, false, Query("Lavg", QueryOperation.GT, 9)));
            Assert.Empty(Find(_sessionFolder, false, Query("Lavg", QueryOperation.GT, 90)));

            // all conditions must hold; an unknown field never does; a condition without a field is left out
            Assert.Empty(Find(_sessionFolder, false, serial, Query("Start Time", QueryOperation.GT, start)));
            Assert.Empty(Find(_sessionFolder, false, Query("No Such Field", QueryOperation.NE, "x")));
            Assert.NotEmpty(Find(_sessionFolder, false, serial, new QueryRecord()));
        }

        [Fact]
        public void SelectionOfASessionFileHoldsItsStudiesAsTheSettingAsks()
        {
            bool alwaysShowStudies = Settings.Default.AlwaysShowStudies;
            try
            {
                Settings.Default.AlwaysShowStudies = false;
                // With AlwaysShowStudies off, the session selection has no children; switched on,
                // it holds the single study.
                Selection session = MetadataManager.GetSelection(_ndx);
                Assert.True(session.IsSession);
                Assert.Equal(ModuleManagerTests.SerialNumber + "_362024_070000", session.Name);
                Assert.Equal(_ndx, session.FileName);
                Assert.Empty(session.Children);

                Settings.Default.AlwaysShowStudies = true;
                Selection study = MetadataManager.GetSelection(_ndx).Children.Single();
                Assert.True(study.IsStudy);
                Assert.Equal("Study 1", study.Name);
            }
            finally
            {
                // The setting is shared, so it is restored in finally.
                Settings.Default.AlwaysShowStudies = alwaysShowStudies;
            }

            // A path with no file behind it gives null.
            Assert.Null(MetadataManager.GetSelection(Path.Combine(_sessionFolder, "Missing.ndx")));
        }

        [Fact]
        public void DamagedMetadataFileIsBuiltAgainFromTheSessionFiles()
        {
            string metadata = Path.Combine(_sessionFolder, MetadataManager.MetaDataFileName);
            // Plain text makes the metadata file unreadable, and Broken.ndx sits beside the real
            // session with the same text.
            File.WriteAllText(metadata, "not a session file");
            // a file that only looks like a session file is passed over
            File.WriteAllText(Path.Combine(_sessionFolder, "Broken.ndx"), "not a session file");

            DMS.DataTables.DMSDataSet set = MetadataManager.LoadDirectoryMetadata(_sessionFolder);

            // The rebuild keeps one table, named after the real session file, and leaves
            // Broken.ndx out.
            Assert.Equal(Path.GetFileNameWithoutExtension(_ndx), set.Tables.Single().TableName);
            var reloaded = new DMS.DataTables.DMSDataSet();
            // The rebuilt metadata is written back: loading the file again gives the same table
            // with the same row count.
            NDX_DataReader.LoadFileIntoDataSet(metadata, reloaded);
            Assert.Equal(set.Tables.Single().Rows.Count, reloaded.Tables.Single().Rows.Count);
        }

        [Fact]
        public void SessionEditedByTheUserIsFoundUnderItsNewValues()
        {
            // The first search makes the folder's metadata before the session is edited.
            Assert.NotEmpty(Find(_sessionFolder, false));

            ModuleStorage ms = QModuleManager.BuildAndLoadModule(_ndx);
            // The name is changed through one module load; a second load of the same file is then
            // passed to NotifyOfDataUpdated, which brings the folder's metadata up to date.
            ms.ModuleDAL.UpdateSessionValue(ms.ModuleDAL.LoadSessionID(), "Name", "Press shop");
            ms.ModuleDAL.Cleanup();
            ModuleStorage edited = QModuleManager.BuildAndLoadModule(_ndx);
            QBaseModule.NotifyOfDataUpdated(edited.ModuleDAL);
            edited.ModuleDAL.Cleanup();

            Assert.Equal("Press shop", Find(_sessionFolder, false, Query("Name", QueryOperation.EQ, "Press shop")).Single(r => r.IsSession).Name);

            // a folder whose metadata file is missing gets it built anew
            string metadata = Path.Combine(_sessionFolder, MetadataManager.MetaDataFileName);
            // With the metadata file deleted, the same notify call writes a new one.
            File.Delete(metadata);
            edited = QModuleManager.BuildAndLoadModule(_ndx);
            QBaseModule.NotifyOfDataUpdated(edited.ModuleDAL);
            edited.ModuleDAL.Cleanup();
            Assert.True(File.Exists(metadata));
        }

        [Fact]
        public void SessionFileRenamedInTheFinderHoldsAndIsFoundUnderItsNewName()
        {
            // a name that another file has is refused, the file kept
            File.WriteAllText(Path.Combine(_sessionFolder, "Taken.ndx"), string.Empty);
            // A name already taken in the folder is refused with IOException, and the file stays.
            Assert.Throws<IOException>(() => SessionFiles.Rename(_ndx, "Taken"));
            Assert.True(File.Exists(_ndx));
            // so is a name that the file-name rule refuses (the emptied name box's), the file and its session kept
            Assert.Throws<ArgumentException>(() => SessionFiles.Rename(_ndx, ""));
            string sessionName = ModuleManagerTests.SerialNumber + "_362024_070000";
            // After both refused renames, the session is still found by its original name in the
            // original file.
            Assert.Equal(Path.GetFileName(_ndx), Find(_sessionFolder, false, Query("Name", QueryOperation.EQ, sessionName)).Single(r => r.IsSession).FileLocation);

            // The rename moves the file to "Press shop.ndx", and the search then finds the session
            // by the new name at the new location.
            SessionFiles.Rename(_ndx, "Press shop");

            Assert.False(File.Exists(_ndx));
            QueryResultsRecord session = Find(_sessionFolder, false, Query("Name", QueryOperation.EQ, "Press shop")).Single(r => r.IsSession);
            Assert.Equal("Press shop.ndx", session.FileLocation);
        }

        [Fact]
        public void UserRosterIsUpgradedKeptAndWrittenBack()
        {
            // The NoisePro entry is there even though the version 1 file had no device groups.
            Assert.Contains("NoisePro", RosterManager.RosterMap.Keys);

            // the device's results: the common fields the user shows (the session comments too) and the measurements
            List<RosterEntryBase> results = RosterManager.GetSummaryRosterEntries("NoisePro");
            Assert.Contains(results, e => e.Name == "Comments" && e.IsSession);
            Assert.Contains(results, e => e is RosterEntryMeas && ((RosterEntryMeas)e).MeasID == MeasurementIDs.Lavg);
            // Fields such as SessionID are not among the results, and an unknown device name gives
            // an empty list, not null.
            Assert.DoesNotContain(results, e => e.Name == "SessionID");
            Assert.Empty(RosterManager.GetSummaryRosterEntries("No such device"));

            // the file is at the current version, with the fields the upgrade added and the user's choice
            XElement roster = XDocument.Load(RosterFile).Root;
            // The file on disk now carries the current version number instead of 1.
            Assert.Equal(RosterManager.RosterVersion.ToString(), (string)roster.Attribute("Version"));
            XElement common = roster.Elements(RosterGroup.RosterGroupElementName).Single(g => (string)g.Attribute("Name") == QBaseModule.RosterGroupName);
            // File Type, removed from the version 1 file, is back, and the roster version summary
            // entry is added; Comments keeps InResults True, and the NoisePro group is back below
            // the common group.
            Assert.Contains(common.Elements("RosterEntry"), e => (string)e.Attribute("Name") == "File Type");
            Assert.Contains(common.Elements("RosterEntry"), e => (string)e.Attribute("Name") == MetadataManager.RosterVersionNumberSummaryName);
            Assert.Equal("True", (string)common.Elements("RosterEntry").First(e => (string)e.Attribute("Name") == "Comments").Attribute("InResults"));
            Assert.Contains(common.Descendants(RosterGroup.RosterGroupElementName), g => (string)g.Attribute("Name") == "NoisePro");
        }
    }
}
