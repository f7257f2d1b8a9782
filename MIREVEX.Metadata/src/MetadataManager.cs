using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DMS.DataTables;

using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.ModuleManager;
using MIREVEX.Config;
using MIREVEX.Config.Properties;
using MIREVEX.CommonClasses;
using MIREVEX.Mediator;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.Localizer;

using BralaNex.Diagnostics;


namespace MIREVEX.Metadata
{
    /// <summary>
    /// This class manages the files used to locate previously created study and session data files.  The file that
    /// it maintains is 'hidden' and its name ends with '.metadata.dms'.  Do not excecute functions on this class 
    /// based on an open data file.  Always perform queries on a closed set of files.  Before executing Load
    /// functions, use 'RefreshDirectoryMetadata()' and re-build the metadata files if the data might have changed.
    /// </summary>
    public class MetadataManager
    {
        public delegate bool ClientStatusCallback(string filename, string message);
        public delegate bool RecordFoundCallback(Dictionary<Guid, QueryResultsRecord> fieldData, string foundDir);

        public const string RosterVersionNumberSummaryName = "Roster Version Number";

        public static readonly string MetaDataFileName = "_mirevex.metadata" + NDX_DataReader.NDXDatabaseExtension;
        public static readonly int MetaDataSchemaVersion = 0;

        static readonly string TypeColumnName = "Type";
        static readonly string IsSessionColumnName = "IsSession";
        static readonly string IDColumnName = "ID";
        static readonly string NameColumnName = "Name";
        static readonly string EntryIDColumnName = "EntryID";
        static readonly string RawValueColumnName = "RawValue";
        static readonly string UnitsColumnName = "Units";
        static readonly string MeterColumnName = "Meter";
        static readonly string FilterColumnName = "Filter";
        static readonly string ParentSessionIDColumnName = "ParentSessionID";

        static readonly DMSDataColumn[] MetaDataColumns = new DMSDataColumn[] {
            new DMSDataColumn(TypeColumnName, typeof(string)), new DMSDataColumn(IsSessionColumnName, typeof(bool)),
            new DMSDataColumn(IDColumnName, typeof(Guid)), new DMSDataColumn(NameColumnName, typeof(string)),
            new DMSDataColumn(EntryIDColumnName, typeof(int)), new DMSDataColumn(RawValueColumnName, typeof(object)),
            new DMSDataColumn(UnitsColumnName, typeof(string)), new DMSDataColumn(MeterColumnName, typeof(int)),
            new DMSDataColumn(FilterColumnName, typeof(int)), new DMSDataColumn(ParentSessionIDColumnName, typeof(Guid)) };

        internal static readonly int IsSessionPos = 1;
        internal static readonly int IdPos = 2;
        internal static readonly int NamePos = 3;
        internal static readonly int RawValuePos = 5;
        internal static readonly int UnitsPos = 6;
        internal static readonly int MeterPos = 7;
        internal static readonly int FilterPos = 8;
        internal static readonly int ParentSessionIDPos = 9;

        static MessageMediator _mediator = MessageMediator.Instance;

        static MetadataManager()
        {
            QBaseModule.OnUserDataUpdated += QBaseModule_OnUserDataUpdated;
        }

        /// <summary>
        /// Update a directory's metadata file
        /// </summary>
        /// <param name="directoryName"></param>
        /// <param name="recursiveSearch"></param>
        public static void RefreshDirectoryMetadata(String directoryName, bool recursiveSearch)
        {
            // recursively clean up subdirectories
            if (recursiveSearch)
            {
                string[] subdirList = Directory.GetDirectories(directoryName);
                foreach (string subdir in subdirList)
                {
                    RefreshDirectoryMetadata(subdir, recursiveSearch);
                }
            }

            // now deal with my own directory
            BuildDirectoryMetadataFile(directoryName);
        }

        /// <summary>
        /// Create or load a metadata data set for the specified directory.  This function may attempt to build a
        /// metadata file if it is missing or old.
        /// </summary>
        /// <param name="directoryName">The directory name from which to load metadata.</param>
        /// <returns>A data set built from the specified directory's metadata file.</returns>
        public static DMSDataSet LoadDirectoryMetadata(string directoryName)
        {
            DMSDataSet loadedTable = null;
            string ndxname = Path.Combine(directoryName, MetaDataFileName);
            bool fileIsGood = false;
            try
            {
                FileInfo lookForFile = new FileInfo(ndxname);
                // if this file exists, load it up
                if (lookForFile.Exists)
                {
                    try
                    {
                        {
                            loadedTable = new DMSDataSet();
                            NDX_DataReader.LoadFileIntoDataSet(ndxname, loadedTable);
                            fileIsGood = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception e)
            {
                ExTrace.WriteLineIfEx(true, string.Format("Error - An exception occurred calling FileInfo constructor with metadata file '{0}':", ndxname),
                    false, true, true);
                ExTrace.ShowException(e);
            }

            // if 'the file is good', we can use it.
            // otherwise, try to re-generate it
            if (!fileIsGood)
            {
                loadedTable = BuildDirectoryMetadataFile(directoryName);
            }

            return loadedTable;
        }

        /// <summary>
        /// Load the metadata for the specified directory search on each record and return items that match the specified query criteria.
        /// Each item that matches is added to the results collection in query order.
        /// </summary>
        /// <param name="directoryName">The name of the directory to search.</param>
        /// <param name="recursiveSearch">If true the search is performed in the specified directory as well as all sub directories.</param>
        /// <param name="queryRecord">An array of key value pairs specifying a query field name, comparison operator, and a matching value.</param>
        /// <returns></returns>
        public static void LoadRecords(String directoryName, bool recursiveSearch, QueryRecord[] queryList, ClientStatusCallback statusCallback, RecordFoundCallback foundCallback)
        {
            // If doing a recursive search do it first.
            if (recursiveSearch)
            {
                string[] subdirList = Directory.GetDirectories(directoryName);

                foreach (string subdir in subdirList)
                {
                    SendClientStatus(statusCallback, subdir, "Searching directory");  // this may be ignored.
                    LoadRecords(subdir, recursiveSearch, queryList, statusCallback, foundCallback);
                }
            }

            // now deal with my own directory

            object[] callbackData = new object[4] { directoryName, queryList, statusCallback, foundCallback };

            LoadRecords(callbackData);
        }

        /// <summary>
        /// Load the metadata for the specified directory search on each record and return items that match the specified query criteria.
        /// Each item that matches is added to the results collection in query order.
        /// </summary>
        /// <param name="directoryName">The name of the directory to search.</param>
        /// <param name="queryRecord">An array of key value pairs specifying a query field name, comparison operator, and a matching value.</param>
        /// <param name="results">This collection of results contains string arrays representing the file name, metadata tablename (i.e, session name) and
        /// an ID string for the found item.  The ID string value can be defined in the array of queryRecords.</param>
        public static void LoadRecords(String directoryName, QueryRecord[] queryList, ClientStatusCallback statusCallback, RecordFoundCallback foundCallback)
        {
            object[] callbackData = new object[4] { directoryName, queryList, statusCallback, foundCallback };

            LoadRecords(callbackData);
        }

        /// <summary>
        /// Get studies that are associated with the specified session or study file name.  If the passed file is 
        /// a study, this returns an empty list.
        /// </summary>
        /// <param name="sessionFilename">The session file to look up studies.</param>
        /// <returns>A list of studies that are associated with the specified session.</returns>
        public static List<Selection> GetChildStudies(string sessionFilename)
        {
            int itemCount = 1;

            List<Selection> returnList = new List<Selection>();
            FileInfo sesFile = new FileInfo(sessionFilename);
            DMSDataSet dataDirectory = MetadataManager.LoadDirectoryMetadata(sesFile.DirectoryName);
            string sesIdent = Path.GetFileNameWithoutExtension(sessionFilename);

            if (dataDirectory.Tables.Contains(sesIdent))
            {
                DMSDataTable metadata = dataDirectory.Tables[sesIdent];

                Guid targetSessionID = Guid.Empty;

                // first pass, find the session ID
                foreach (DMSDataRow row in metadata.Rows)
                {
                    bool isSession = (bool)row[MetadataManager.IsSessionPos];
                    if (isSession)
                    {
                        targetSessionID = (Guid)row[MetadataManager.IdPos];
                        break;
                    }
                }

                if (targetSessionID != Guid.Empty)
                {
                    // second pass, compile a list of names that correspond to each study
                    Dictionary<Guid, string> idName = new Dictionary<Guid, string>();
                    foreach (DMSDataRow row in metadata.Rows)
                    {
                        bool isSession = (bool)row[MetadataManager.IsSessionPos];
                        if (!isSession)
                        {
                            Guid rowTypeID = (Guid)row[MetadataManager.IdPos];
                            if ((string)row[NamePos] == "Name" && !idName.ContainsKey(rowTypeID))
                            {
                                idName.Add(rowTypeID, (string)row[MetadataManager.RawValuePos]);
                            }
                        }
                    }

                    // third pass, find the studies
                    Dictionary<Guid, Selection> returnDict = new Dictionary<Guid, Selection>();
                    foreach (DMSDataRow row in metadata.Rows)
                    {
                        bool isSession = (bool)row[MetadataManager.IsSessionPos];
                        if (!isSession)
                        {
                            Guid rowTypeID = (Guid)row[MetadataManager.IdPos];
                            Guid rowParentID = (Guid)row[ParentSessionIDPos];

                            // if this is a child of the target and we haven't seen this one already
                            if (rowParentID == targetSessionID && !returnDict.ContainsKey(rowTypeID))
                            {
                                string name;
                                idName.TryGetValue(rowTypeID, out name);
                                Selection newSelection = new Selection(itemCount++, rowTypeID, string.IsNullOrEmpty(name)?"STUDY":name, Selection.StoredNodeType.Study, sessionFilename);
                                returnDict.Add(rowTypeID, newSelection);
                            }
                        }
                    }

                    returnList.AddRange(returnDict.Values);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Find the selection information associated with the specified data file.
        /// NOTE: There might be multiple selections in a session file representing multiple 
        /// studies.  If more than one study exists, the first one will be returned and the others are
        /// linked on 'children' of the returned entry.  If zero studies are in the
        /// session file, zero children will be returned.  If exactly one study is present, its
        /// ID is copied as the root selection to make server-side evaluation easier.
        /// </summary>
        /// <param name="ndxFileName">The data file name to locate</param>
        /// <returns> Returns null if no matches are positively found. </returns>
        public static Selection GetSelection(string sessionFilename)
        {
            FileInfo sesFile;
            try
            {
                sesFile = new FileInfo(sessionFilename);
                if (!sesFile.Exists)
                {
                    ExTrace.WriteLineIfEx(true, string.Format("Error - The specified session NDX file does not exist: '{0}'", sessionFilename),
                        false, true, true);
                    return null;
                }
            }
            catch (Exception e)
            {
                ExTrace.WriteLineIfEx(true, string.Format("Error - An exception occurred calling FileInfo constructor with the specified session NDX, '{0}':", sessionFilename),
                    false, true, true);
                ExTrace.ShowException(e);
                return null;
            }

            Selection returnSelection = null;

            DMSDataSet dataDirectory = MetadataManager.LoadDirectoryMetadata(sesFile.DirectoryName);
            
            // This can happen if the NDX file could not be loaded (bad password, bad file, etc.)
            if (null == dataDirectory)
                return null;

            string sesIdent = Path.GetFileNameWithoutExtension(sessionFilename);

            if (dataDirectory.Tables.Contains(sesIdent))
            {
                DMSDataTable metadata = dataDirectory.Tables[sesIdent];

                foreach (DMSDataRow row in metadata.Rows)
                {
                    bool isSession = (bool)row[MetadataManager.IsSessionPos];
                    if (isSession && (string)row[MetadataManager.NamePos] == "Name")
                    {
                        returnSelection = new Selection(0, (Guid)row[MetadataManager.IdPos], (string)row[MetadataManager.RawValuePos],
                            Selection.StoredNodeType.Session, sessionFilename, MetadataManager.GetChildStudies(sessionFilename));
                        break;
                    }
                }
            }

            // if there is only one child, copy it to the top level selection ID and 
            // get rid of it as a child to make server-side evaluation easier
            if (returnSelection != null && !Settings.Default.AlwaysShowStudies)
            {
                if (returnSelection.Children.Count == 1)
                {
                    returnSelection.Children.Clear();
                }
            }

            return returnSelection;
        }

        /// <summary>
        /// Load metadata associated with the specified file
        /// </summary>
        /// <param name="ndxFileName"></param>
        /// <returns></returns>
        private static DMSDataTable LoadMetadata(string ndxFileName)
        {
            DeviceModelTypes devType = (DeviceModelTypes)NDX_DataReader.FindDeviceID(ndxFileName);
            QBaseModule module = QModuleManager.ModuleFromDeviceType(devType);
            BaseModuleDAL dal = module.MakeEmptyDAL();
            dal.LoadNDXFile(ndxFileName, ndxFileName, null);

            string name = Path.GetFileNameWithoutExtension(ndxFileName);
            DMSDataTable returnTable = MetadataManager.BuildMetaDataTable(dal, name);

            return returnTable;
        }

        /// <summary>
        /// create a metadata file for the specified directory.
        /// </summary>
        /// <param name="directoryName">The directory to generate metadata from.</param>
        /// <returns></returns>
        private static DMSDataSet BuildDirectoryMetadataFile(string directoryName)
        {
            // create a data set for the set of files
            string ndxname = Path.Combine(directoryName, MetaDataFileName);

            // create a new data set
            DMSDataSet newFindSet = new DMSDataSet();

            string[] files = Directory.GetFiles(directoryName, "*" + NDX_DataReader.NDXDatabaseExtension);

            foreach (string file in files)
            {
                if (file != ndxname)
                {
                    try
                    {
                        DMSDataTable metaDataTable = LoadMetadata(file);
                        newFindSet.Tables.Add(metaDataTable);
                    }
                    catch
                    {
                    }
                }
            }

            CreateDataFileInfo newFile =
                new CreateDataFileInfo() { DataSetList = new List<DMSDataSet>() { newFindSet },
                OrigFileName = ndxname, SchemaVersion = MetadataManager.MetaDataSchemaVersion, NewFileNameList = new List<string> { ndxname },
                FileType = NDXFileType.Metadata };

            NDX_DataReader.CreateFile(newFile, null);

            // Ensure that this new file is hidden so that it doesn't confuse find/backup/restore functions.
            FileInfo finfo = new FileInfo(ndxname);
            finfo.Attributes = FileAttributes.Hidden | FileAttributes.Archive;

            return newFindSet;
        }

        /// <summary>
        /// Load the metadata for the specified directory search on each record and return items that match the specified query criteria.
        /// Each item that matches is added to the results collection in query order.  Item 0 is the directory to use.  Item 1 is an array of key value pairs specifying a query field name, comparison operator, and a matching value.
        /// </summary>
        private static void LoadRecords(object state)
        {
            string directoryName = (string)((object[])state)[0];
            QueryRecord[] queryList = (QueryRecord[])((object[])state)[1];
            ClientStatusCallback statCallback = (ClientStatusCallback)((object[])state)[2];
            RecordFoundCallback foundCallback = (RecordFoundCallback)((object[])state)[3];

            SendClientStatus(statCallback, directoryName, "Loading metadata");

            DMSDataSet dataDirectory = MetadataManager.LoadDirectoryMetadata(directoryName);
            foreach (DMSDataTable metadata in dataDirectory.Tables)
            {
                SendClientStatus(statCallback, directoryName, "Scanning file: " + metadata.TableName);

                // execute a query and figure out if it matches.
                bool matched = QueryComparer.PerformQuery(metadata, queryList);

                // if matched, process selections
                if (matched)
                {
                    Dictionary<Guid, QueryResultsRecord> fieldData = MetadataManager.MakeSelectionList(metadata);
                    MetadataManager.SendClientRecordFound(foundCallback, fieldData, directoryName);
                }
            }
        }

        /// <summary>
        /// Must be called in background thread!
        /// NOTE: It apears that the first 18 fields are all contained, in order of the roster, in the data directory metadata.
        /// NOTE: These elements are in the order of the Roster.
        /// </summary>
        /// <param name="table">Data to convert in to results records.</param>
        /// <returns>A dictionary of Selection elements where the key is the session ID.</returns>
        private static Dictionary<Guid, QueryResultsRecord> MakeSelectionList(DMSDataTable table)
        {
            string devName = FindDeviceName(table);
            FieldSelection[] resultsItems = LoadResultsItems(devName);

            Dictionary<Guid, QueryResultsRecord> returnList = new Dictionary<Guid, QueryResultsRecord>();

            foreach (DMSDataRow row in table.Rows)
            {
                Guid TypeID = (Guid)row[MetadataManager.IdPos];
                string theRoster = (string)row[MetadataManager.NamePos]; // case sensitive!
                object theRawValue = row[MetadataManager.RawValuePos];
                bool isSession = (bool)row[MetadataManager.IsSessionPos];
                int theMeter = (int)row[MetadataManager.MeterPos];
                FilterIDs theFilter = (FilterIDs)row[MetadataManager.FilterPos];
                String theUnits = (string)row[MetadataManager.UnitsPos];

                QueryResultsRecord theNewRecord = null;
                returnList.TryGetValue(TypeID, out theNewRecord);
                if (theNewRecord == null)
                {
                    theNewRecord = new QueryResultsRecord();
                    returnList.Add(TypeID, theNewRecord);
                }
                theNewRecord.IsSession = isSession;

                switch (theRoster)
                {
                    case "Name":
                        theNewRecord.Name = (String)theRawValue;
                        break;

                    case "SessionID":
                        theNewRecord.ID = (Guid)theRawValue;
                        break;

                    case "StudyID":
                        theNewRecord.ID = (Guid)theRawValue;
                        break;

                    case "FileName":
                        theNewRecord.FileLocation = (String)theRawValue;
                        break;

                    case "FamilyName":
                        theNewRecord.FamilyName = (String)theRawValue;
                        break;

                    case "InstrumentName":
                        theNewRecord.DeviceName = (String)theRawValue;
                        break;

                    case "File Type":
                        theNewRecord.FileType = (NDXFileType)theRawValue;
                        break;

                    case MetadataManager.RosterVersionNumberSummaryName:
                        theNewRecord.RosterVersion = (int)theRawValue;
                        break;

                    default:
                        break;
                }

                foreach (FieldSelection rosEntry in resultsItems)
                {
                    // NOTE: Make sure we test isSession on this one!
                    if (rosEntry.Matches(theRoster, theMeter, theFilter, isSession))
                    {
                        RosterEntryStorage newEntry = new RosterEntryStorage()
                        {
                            Name = rosEntry.FieldName,
                            PrettyName = rosEntry.PrettyName,
                            MeterID = theMeter,
                            FilterID = theFilter,
                            RawValue = theRawValue,
                            Units = theUnits
                        };
                        theNewRecord.Data.Add(newEntry);
                        
                        break;
                    }
                }
            }

            foreach (QueryResultsRecord record in returnList.Values)
            {
                record.SortBy(resultsItems);
            }

            return returnList;
        }

        /// <summary>
        /// Find the instrument name recorded in the specified table.
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private static string FindDeviceName(DMSDataTable table)
        {
            string deviceName = string.Empty;
            foreach (DMSDataRow row in table.Rows)
            {
                string entryName = (string)row[MetadataManager.NamePos];
                if (entryName == "InstrumentName")
                {
                    object rawValue = row[MetadataManager.RawValuePos];
                    deviceName = (string)rawValue;
                    break;
                }
            }

            return deviceName;
        }

        private static FieldSelection[] LoadResultsItems(string deviceName)
        {
            List<FieldSelection> fieldSelections = new List<FieldSelection>();

            List<RosterEntryBase> resultsEntries = RosterManager.GetSummaryRosterEntries(deviceName);
            foreach (RosterEntryBase rebase in resultsEntries)
            {
                FieldSelection selec =
                    new FieldSelection
            {
                FieldName = rebase.Name,
                PrettyName = MIREVEXLocalizer.TranslateString(rebase.PrettyName),
                IsSession = rebase.IsSession,
                MeterID = QBaseModule.INVALID_METER_ID,
                FilterID = QBaseModule.INVALID_FILTER_ID
            };

                // else it should be a measurement
                if (rebase is RosterEntryMeas)
                {
                    RosterEntryMeas meas = (RosterEntryMeas)rebase;
                    selec.MeterID = meas.MeterID;
                    selec.FilterID = meas.FilterID;
                }
                else if (rebase is RosterEntryParam)
                {
                    RosterEntryParam param = (RosterEntryParam)rebase;
                    selec.MeterID = param.MeterID;
                }

                fieldSelections.Add(selec);
            }

            return fieldSelections.ToArray();
        }

        private static bool SendClientStatus(ClientStatusCallback statusCallback, string fileName, string message)
        {
            bool success = false;
            if (null != statusCallback)
            {
                try
                {
                    success = statusCallback(fileName, message);
                }
                catch
                {
                }
            }
            return success;
        }

        private static bool SendClientRecordFound(RecordFoundCallback foundCallback, Dictionary<Guid, QueryResultsRecord> results, string foundDir)
        {
            bool success = false;
            if (null != foundCallback)
            {
                try
                {
                    success = foundCallback(results, foundDir);
                }
                catch
                {
                }
            }
            return success;
        }

        /// <summary>
        /// Build a DMSDataTable with critical values for the specified data file.  This includes device name, file name, ID, and other attributes.  This data is 
        /// used to allow queries to be processed on sets of valid data files as a combined group.
        /// </summary>
        /// <param name="filename">The data file to look in.</param>
        /// <returns>A constructed table.</returns>
        private static DMSDataTable BuildMetaDataTable(BaseModuleDAL dal, String tableName)
        {
            DeviceModelTypes devType = dal.FindDeviceType();
            QBaseModule module = QModuleManager.ModuleFromDeviceType(devType);
            string rosterName = module.RosterName;

            // find the roster
            RosterGroup group = RosterManager.RosterMap[rosterName];

            // get full list of scannable systems data items
            List<RosterEntryBase> entryList = new List<RosterEntryBase>();
            for (RosterGroup active = group; active != null; active = active.ParentGroup)
            {
                entryList.InsertRange(0, active.Entries);
            }

            // initialize the data table
            DMSDataTable returnTable = new DMSDataTable();
            returnTable.TableName = tableName;
            foreach (DMSDataColumn newCol in MetadataManager.MetaDataColumns)
            {
                returnTable.Columns.Add(newCol.ColumnName, newCol.DataType);
            }

            // append all source data frrom the module
            QBaseModule.AddRecordCallback callback = new QBaseModule.AddRecordCallback(AddRecord);
            module.PopulateTableFromEntries(returnTable, entryList, dal, tableName, callback);

            // append module version number
            AddRecord(returnTable, "Info", true, dal.LoadSessionID(), RosterVersionNumberSummaryName, 0, 3, string.Empty, QBaseModule.INVALID_METER_ID, QBaseModule.INVALID_FILTER_ID, Guid.Empty);
            return returnTable;
        }

        static void QBaseModule_OnUserDataUpdated(BaseModuleDAL dal)
        {
            string fileName = dal.FileName;
            string tableName = Path.GetFileNameWithoutExtension(fileName);
            DMSDataTable newMetadataTable = BuildMetaDataTable(dal, tableName);
            string directoryName = Path.GetDirectoryName(fileName);
            string metaDataFileName = Path.Combine(directoryName, MetadataManager.MetaDataFileName);

            DMSDataSet metaDataSet = MetadataManager.LoadDirectoryMetadata(directoryName);

            // remove old set, if it exists and add the new one
            metaDataSet.Tables.Remove(tableName);
            metaDataSet.Tables.Add(newMetadataTable);

            CreateDataFileInfo newFile =
                new CreateDataFileInfo()
                {
                    DataSetList = new List<DMSDataSet>() { metaDataSet },
                    OrigFileName = metaDataFileName,
                    SchemaVersion = MetadataManager.MetaDataSchemaVersion,
                    NewFileNameList = new List<string>() { metaDataFileName },
                    FileType = NDXFileType.Metadata
                };

            // create it and remind QSessionFinder to update prior results
            NDX_DataReader.CreateFile(newFile, null);
            _mediator.SendMessage(new UpdateSessionFinderFoldersCommand(new System.Collections.Specialized.StringCollection { directoryName }));
        }

        /// <summary>
        /// Append an item to the specified table
        /// </summary>
        /// <param name="table">The active table.</param>
        /// <param name="type">The type of measurement or parameter, Movement of Loose Parts, Speed Trigger, or Decibels for example</param>
        /// <param name="isSession">If true, this is a session (global) value otherwise it is tied to a study</param>
        /// <param name="entryName">The roster entry name, which may be longer than the pretty name.</param>
        /// <param name="entryID">Roster entry identification, this will allow the pretty name to be looked up.</param>
        /// <param name="rawValue">The extracted 'data' value for this item, this can be any of the values in 'DMSDataType'.</param>
        /// <param name="units">The units for the 'data'.</param>
        /// <param name="meter">The 'lcoation' for this value.</param>
        /// <param name="filter">The filter associated with this item.</param>
        private static void AddRecord(DMSDataTable table, string type, bool isSession, Guid ID, string entryName, int entryID, object rawValue, string units, int meter, FilterIDs filter, Guid parentSessionID)
        {
            // NOTE: If you add arguments to this function, remember to create new columns in MetaDataColumns!
            object[] row = new object[] { type, isSession, ID, entryName, entryID, rawValue, units, meter, (int)filter, parentSessionID };
            table.Rows.Add(row);
        }
    }
}
