/*
 * Reads binary session files through a BinaryReader and routes what it finds: logged-data objects
 * are buffered per study tag in _studyLogRecords, and every other object is kept in ObjectList for
 * derived parsers. Loading must come first, and every load rejects a file whose leading word is
 * not one of the two accepted values before the object loop runs. CreateReader then lets a derived
 * class fill data tables through BuildDataSet, using the device, session, feature-code and study
 * helpers, which all write into the table set held in _currentTable. It finally names one output
 * file per dataset or per study mapping, passes everything to NDX_DataReader.CreateFile and
 * deletes the temporary log files.
 */
namespace MIREVEX.BaseModule
{
    #region Using Directives
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;

    using MIREVEX.BaseDAL;
    using MIREVEX.SESObjectLibrary;
    using MIREVEX.Localizer;

    using DMS.DataTables;
    using DS_MIREVEX = BaseTables;

    using BralaNex.Diagnostics;
    #endregion

    /// <summary>
    /// The base versions of BlankTables and BuildDataSet return null and do nothing, so table rows
    /// are only produced when a derived class supplies both.
    /// </summary>
    public class SESParser
    {
        #region Constants
        /// <summary>
        /// Accepted values of the file's first 16-bit word as BinaryReader reads it, in
        /// little-endian order; any other value makes the load methods throw, while
        /// RetrieveObjectHeaders returns an empty list instead.
        /// </summary>
        private const ushort SES_FILE_TYPE = 0x0200;
        private const ushort SND_FILE_TYPE = 0x0400;
        #endregion

        #region Private fields
        /// <summary>
        /// Receives notifications through ShowEvent and is also passed to NDX_DataReader.CreateFile
        /// when output files are written; it may be null.
        /// </summary>
        private MIREVEX.BaseDAL.LogNotificationMessageCallback _callback;
        private List<SESObject> _objectList;
        #endregion
        
        #region Public fields
        /// <summary>
        /// Each entry pairs with a working dataset; CreateReader creates one of each when
        /// WorkingDataSets is empty and deletes every entry's temporary files after writing.
        /// </summary>
        public List<ManageLogData> LogManagerList = new List<ManageLogData>();
        /// <summary>
        /// When StudyMapping is empty, the number of datasets here sets how many output file names
        /// ChangeToNDXFileNameList produces.
        /// </summary>
        public List<DMSDataSet> WorkingDataSets = new List<DMSDataSet>();
        public string FileName = string.Empty;
        #endregion

        #region Constructors
        public SESParser(MIREVEX.BaseDAL.LogNotificationMessageCallback callback)
        {
            _callback = callback;
        }
        #endregion

        #region Properties
        /// <summary>
        /// When it has entries, each entry produces one output file name in CreateReader, replacing
        /// the default names.
        /// </summary>
        private StudyMapping _studyMapping = new StudyMapping();

        protected virtual DMSDataSet BlankTables { get { return null; } }

        public virtual void BuildDataSet(string fileName, List<SESObject> objList) { }

        public List<SESObject> ObjectList
        {
            get { return _objectList; }
            set { _objectList = value; }
        }

        public StudyMapping StudyMapping
        {
            get { return _studyMapping; }
            set { _studyMapping = value; }
        }

        public ManageLogData StudyLogRecords
        {
            get { return _studyLogRecords; }
            set { _studyLogRecords = value; }
        }
        #endregion

        #region Protected properties
        /// <summary>
        /// Replaced on every parse and again when CreateReader builds tables; the parse methods
        /// send logged readings to _studyLogRecords, not to this manager.
        /// </summary>
        protected ManageLogData _logManager = new MIREVEX.BaseDAL.ManageLogData();
        protected ManageLogData _studyLogRecords;
        /// <summary>
        /// Holds the table set that the device, session, feature-code and study helpers cast to
        /// BaseTables, so it must be set before any of them runs.
        /// </summary>
        protected DMSDataSet _currentTable;
        #endregion

        #region Public methods
        //------------------------------------------------------------
        // SESParser.LoadObjects
        //
        // Parse a .ses data file, looking for study records and
        // data record.
        //
        // Entry: fileName = a .ses data file.
        //
        // Return: <void>
        //------------------------------------------------------------
        public void LoadObjects(string fileName)
        {
            // A fresh store for each file keeps readings from an earlier load out of this one;
            // ProcessLogData needs it to exist before parsing starts.
            _studyLogRecords = new ManageLogData();

            FileName = fileName;
            using (FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open,
                                                            System.IO.FileAccess.Read))
            {
                // An empty file skips parsing, but FinishUp still runs on the new, empty store.
                if (fs.Length > 0)
                {
                    BinaryReader reader = new System.IO.BinaryReader(fs);
                    // Peeks at the first word only, then rewinds so LoadHeader reads the header
                    // from byte 0 again.
                    ushort header = reader.ReadUInt16();
                    fs.Position = 0;

                    if ((header != SES_FILE_TYPE) && (header != SND_FILE_TYPE))
                    {
                        throw new SESException("Unsupported SES file of type: 0x" + QBitConverter.UInt16SwapEndianess(header).ToString("x4"));
                    }

                    // The stream is closed before FinishUp completes the buffered readings.
                    ParseObjects(fileName, reader);
                }
            }

            // Complete the data points just added to our log data
            _studyLogRecords.FinishUp();
        }

        //------------------------------------------------------------
        // SESParser.LoadStudyInfo
        //
        // Just open the ses file and read in the study information.
        //
        // Entry: fileName = a .ses data file.
        //
        // Return: <void>
        //------------------------------------------------------------
        public static List<RawStudyInfo> LoadStudyInfo(string fileName)
        {
            // Does not touch any instance state, so it can list a file's studies without loading
            // it.
            List<RawStudyInfo> studies = new List<RawStudyInfo>();

            using (FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                if (fs.Length > 0)
                {
                    BinaryReader reader = new System.IO.BinaryReader(fs);
                    ushort header = reader.ReadUInt16();
                    fs.Position = 0;

                    if ((header != SES_FILE_TYPE) && (header != SND_FILE_TYPE))
                    {
                        throw new SESException("Unsupported SES file of type: 0x" + QBitConverter.UInt16SwapEndianess(header).ToString("x4"));
                    }

                    // Get the data file version
                    SESHeader sh = new SESHeader();

                    if (!sh.LoadHeader(reader))
                    {
                        throw new System.ApplicationException("Not a valid PELDERIO/Norvale datafile -- " + fileName);
                    }

                    int version = sh.DataFileVersion;

                    long filesize = reader.BaseStream.Length;
                    
                    // Only study-info objects are kept; every other object is read and discarded,
                    // so the whole file is scanned.
                    while (reader.BaseStream.Position < filesize)
                    {
                        byte[] buffer = null;

                        SESObject sesobj = SESObject.LoadObject(reader, ref buffer);
                        if (sesobj != null)
                        {
                            if (sesobj is StudyInfoObject)
                            {
                                StudyInfoObject so = (StudyInfoObject)sesobj;
                                // Names are numbered from 1 while Index counts from 0, so the
                                // third study object found gets Index 2 and the name "Study 3",
                                // with the word translated.
                                string name = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("Study") + " " + (studies.Count + 1).ToString();
                                RawStudyInfo info = new RawStudyInfo { Index = studies.Count, Name = name, OrigName = name, StartTime = so.StartTime.Value };
                                studies.Add(info);
                            }
                        }
                    }
                }
            }

            return studies;
        }

        /// <summary>
        /// Unlike the file overload, it neither creates _studyLogRecords nor calls FinishUp, and it
        /// leaves FileName unchanged; logged readings go into whatever store is already set.
        /// </summary>
        public void LoadObjects(MemoryStream stream)
        {
            if (stream.Length > 0)
            {
                BinaryReader reader = new System.IO.BinaryReader(stream);
                ushort header = reader.ReadUInt16();
                // Rewinds so parsing starts from byte 0, whatever position the stream had when
                // passed in.
                stream.Position = 0;

                if ((header != SES_FILE_TYPE) && (header != SND_FILE_TYPE))
                {
                    throw new SESException("Unsupported SES file of type: 0x" + QBitConverter.UInt16SwapEndianess(header).ToString("x4"));
                }

                ParseObjects(stream, reader);
            }
        }

        public void CleanUp()
        {
            // Does nothing when no file has been loaded through LoadObjects(string).
            if (_studyLogRecords != null)
            {
                _studyLogRecords.CleanUpFiles();
            }
        }

        /// <summary>
        /// Writes the parsed data as SQL CE files and returns a reader for each file created.
        /// </summary>
        public System.Collections.Generic.List<NDX_DataReader> CreateReader(
            int deviceID, int schemaVersion)
        {
            // Tables are built only once; a second call reuses WorkingDataSets and LogManagerList
            // as they are.
            if (WorkingDataSets == null || WorkingDataSets.Count == 0)
            {
                // _currentTable must be assigned before BuildDataSet, because the row helpers
                // BuildDataSet uses write into it; FinishUp then completes the log data added
                // while building.
                _currentTable = this.BlankTables;
                WorkingDataSets = new List<DMSDataSet>(new DMSDataSet[] { _currentTable });
                _logManager = new MIREVEX.BaseDAL.ManageLogData();
                LogManagerList = new List<ManageLogData>(new ManageLogData[] { _logManager });
                this.BuildDataSet(this.FileName, this._objectList);
                _logManager.FinishUp();
            }

            // Default names come from FileName and the dataset count, and they are kept only when
            // no study mapping is set.
            List<string> fileNameList = NDX_DataReader.ChangeToNDXFileNameList(FileName, WorkingDataSets.Count);
            if (StudyMapping != null && this.StudyMapping.Count > 0)
            {
                string folder = System.IO.Path.GetDirectoryName(FileName);
                string origFileName = System.IO.Path.GetFileName(FileName);
                // Groups mapping entries by their upper-cased target name, so names that differ
                // only in case count as duplicates; each group's list holds 0, 1, 2 and so on, one
                // number per entry.
                Dictionary<string, List<int>> fileNameCount = new Dictionary<string, List<int>>();
                for (int i = 0; i < this.StudyMapping.Count; i++)
                {
                    SessionConversionInfo info = this.StudyMapping[i];
                    // An entry with no new session name falls back to the original file name.
                    string fileName = (string.IsNullOrEmpty(info.NewSessionName) ? origFileName : info.NewSessionName).ToUpper();
                    List<int> list = null;
                    fileNameCount.TryGetValue(fileName, out list);
                    if (list == null)
                    {
                        list = new List<int>();
                        fileNameCount.Add(fileName, list);
                    }
                    list.Add(list.Count());
                }
                foreach(List<int> list in fileNameCount.Values)
                {
                    // A name used only once gets an empty list, so it is written without a session
                    // suffix.
                    if (list.Count == 1)
                    {
                        list.Clear();
                    }
                }
                fileNameList = new List<string>();
                foreach (SessionConversionInfo info in this.StudyMapping)
                {
                    // Example: entries "A", "" and "a" with original "X.SES" give the groups A
                    // with 0 and 1, and X.SES with 0, which is cleared; the first entry gets
                    // suffix 0, the second stays "X.SES", and the third keeps its own case with
                    // suffix 1.
                    string name = string.IsNullOrEmpty(info.NewSessionName) ? origFileName : info.NewSessionName;
                    string nameUpper = name.ToUpper();
                    List<int> list = fileNameCount[nameUpper];
                    if (list.Count > 0)
                    {
                        int id = list[0];
                        list.RemoveAt(0);
                        name = NDX_DataReader.AppendSessionToName(name, id);
                    }
                    // Every output file goes into the folder of the source file.
                    fileNameList.Add(Path.Combine(folder, name));
                }
            }

            CreateDataFileInfo dataFileInfo = new CreateDataFileInfo()
            {
                DataSetList = WorkingDataSets,                
                DeviceID = deviceID,                
                SchemaVersion = schemaVersion,
                LogManagerList = LogManagerList,
                OrigFileName = FileName,
                NewFileNameList = fileNameList,
                FileType = NDXFileType.Recording
            };

            System.Collections.Generic.List<NDX_DataReader> readers = NDX_DataReader.CreateFile(dataFileInfo, _callback);
            // Temporary log files are deleted only after CreateFile has returned, for every log
            // manager and for the per-study store.
            foreach (var logData in LogManagerList)
            {
                logData.CleanUpFiles();
            }
            if (_studyLogRecords != null)
            {
                _studyLogRecords.CleanUpFiles();
            }

            return readers;
        }
        
        //
        // We'll read the data file once and save its objects and file positions of each of those 
        // objects. We'll be able to test for the selection range and quickly discard any object
        // that doesn't fit the date range.
        //
        public static List<SESObjectHeader> RetrieveObjectHeaders(string fileName, List<long> filePositions, 
                                                                  ref int version)
        {
            // Reads every object once and returns only its header, while the caller's
            // filePositions list receives where each object starts; the version comes back through
            // the ref parameter.
            List<SESObjectHeader> retList = new System.Collections.Generic.List<SESObjectHeader>();

            using (FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Open, 
                                                            System.IO.FileAccess.Read))
            {
                if (fs.Length > 0)
                {
                    BinaryReader reader = new System.IO.BinaryReader(fs);
                    ushort header = reader.ReadUInt16();
                    fs.Position = 0;

                    // An unrecognised leading word returns an empty list and leaves version
                    // unchanged instead of throwing.
                    if ((header == SES_FILE_TYPE) || (header == SND_FILE_TYPE))
                    {
                        // Get the data file version
                        SESHeader sh = new SESHeader();

                        if (!sh.LoadHeader(reader))
                        {
                            throw new System.ApplicationException("Not a valid PELDERIO/Norvale datafile -- " + fileName);
                        }

                        version = sh.DataFileVersion;
                        long filesize = fs.Length;

                        while (fs.Position < filesize)
                        {
                            // The offset is recorded before the object is loaded, so when
                            // LoadObject returns null and the loop stops, filePositions holds one
                            // more entry than the returned list.
                            long filePosition = fs.Position;
                            filePositions.Add(filePosition);

                            byte[] buffer = null;
                            SESObject sesobj = SESObject.LoadObject(reader, ref buffer);
                            if (sesobj == null)
                            {
                                break;
                            }
                            retList.Add(sesobj.Header);
                        }
                    }
                }
            }

            return retList;
        }
        #endregion

        #region Private methods
        //
        // This function will parse through an SES file.  It stores all
        // non-data related information into objects
        //
        private void ParseObjects(string fileName, BinaryReader reader)
        {
            // Both collections are replaced, so nothing from an earlier parse survives.
            _objectList = new List<SESObject>();    // Reset our object list
            _logManager = new ManageLogData();      // Reset our log data file

            // Get the data file version
            SESHeader sh = new SESHeader();

            if (!sh.LoadHeader(reader))
            {
                throw new System.ApplicationException("Not a valid PELDERIO/Norvale datafile -- " + fileName);
            }

            int version = sh.DataFileVersion;
            long filesize = reader.BaseStream.Length;
            while (reader.BaseStream.Position < filesize)
            {
                byte[] buffer = null;

                SESObject sesobj = SESObject.LoadObject(reader, ref buffer);

                if (sesobj != null)
                {
                    Type type = sesobj.GetType();
                    // Any object implementing ILoggedDataObject is stored only as raw bytes in the
                    // study store; all others are kept as objects for BuildDataSet.
                    if (typeof(ILoggedDataObject).IsAssignableFrom(type))
                    {
                        ILoggedDataObject ldo = (ILoggedDataObject)sesobj;
                        ProcessLogData(ldo, buffer);
                    }
                    else
                    {
                        _objectList.Add(sesobj);
                    }
                }
            }
        }

        private void ParseObjects(MemoryStream stream, BinaryReader reader)
        {
            _objectList = new List<SESObject>();   // Reset our object list
            _logManager = new ManageLogData();

            // Get the data file version
            SESHeader sh = new SESHeader();

            if (!sh.LoadHeader(reader))
            {
                throw new System.ApplicationException("Not a valid PELDERIO/Norvale datafile");
            }

            int version = sh.DataFileVersion;
            long filesize = reader.BaseStream.Length;
            while (reader.BaseStream.Position < filesize)
            {
                byte[] buffer = null;

                SESObject sesobj = SESObject.LoadObject(reader, ref buffer);

                if (sesobj != null)
                {
                    Type type = sesobj.GetType();
                    if (typeof(ILoggedDataObject).IsAssignableFrom(type))
                    {
                        ILoggedDataObject ldo = (ILoggedDataObject)sesobj;
                        ProcessLogData(ldo, buffer);
                    }
                    else
                    {
                        _objectList.Add(sesobj);
                    }
                }
            }
        }

        private void ProcessLogData(ILoggedDataObject ldo, byte[] buffer)
        {
            // StudyTag picks the storage bucket, and buffer holds the object's raw bytes filled in
            // by LoadObject through its ref argument.
            int studyIndex = ldo.StudyTag;
            _studyLogRecords.AddLogDataBuffer(studyIndex, ldo.ObjectType, buffer);
        }   
        #endregion

        #region Helper Methods
        //
        // Helper method to quickly return objects
        // of a certain type from our list of SES objects
        //
        public static T FindSingleObject<T>(List<SESObject> objList) where T : SESObject
        {
            // Returns the first match in list order, or null when none matches; IsInstanceOfType
            // means derived types of T also match.
            T retObj = null;
            Type type = typeof(T);
            for (int i = 0; i < objList.Count; ++i)
            {
                SESObject obj = objList[i];
                if (type.IsInstanceOfType(obj))
                {
                    retObj = (T)obj;
                    break;
                }
            }

            return retObj;
        }

        public static List<T> FindMultipleObjects<T>(List<SESObject> objList) where T : SESObject
        {
            // Keeps list order and returns an empty list, never null, when nothing matches.
            var retList = new List<T>();
            Type type = typeof(T);
            for (int i = 0; i < objList.Count; ++i)
            {
                SESObject obj = objList[i];
                if (type.IsInstanceOfType(obj))
                {
                    retList.Add((T)obj);
                }
            }

            return retList;
        }
        #endregion

        #region Protected Methods
        protected string Translate(string message)
        {
            return MIREVEXLocalizer.TranslateString(message);
        }

        protected LoggedDataCollection GetFirstLogData()
        {
            // Uses the first entry that Storage enumerates; with no stored studies the result is
            // LoggedDataCollection.Empty.
            LoggedDataCollection ldc = LoggedDataCollection.Empty;
            if (_studyLogRecords.Storage.Count > 0)
            {
                KeyValuePair<int, LogDataStorage> kvp = _studyLogRecords.Storage.First();
                int studyIndex = kvp.Key;
                LogDataStorage lds = kvp.Value;
                ldc = new LoggedDataCollection(studyIndex, lds.TempFileName, lds.RecordCount);
            }
            return ldc;
        }

        protected LoggedDataCollection GetLogDataCollection(int studyID)
        {
            LogDataStorage lds = null;
            // A study with no stored readings gets a fresh LogDataStorage, so the result carries
            // that storage's default file name and count instead of being null.
            _studyLogRecords.Storage.TryGetValue(studyID, out lds);
            if (lds == null)
            {
                lds = new LogDataStorage();
            }

            LoggedDataCollection ldc = new LoggedDataCollection(studyID, lds.TempFileName, lds.RecordCount);
            return ldc;
        }

        protected T GetEmptyStructure<T>()
        {
            // Builds a new T from an all-zero unmanaged block of its marshalled size, so every
            // marshalled field ends up zero; T may be a class with a defined layout or a struct.
            int iSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(T));
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(iSize);
            byte[] buffer = new byte[iSize];
            buffer.Initialize();
            System.Runtime.InteropServices.Marshal.Copy(buffer, 0, ptr, iSize);
            T obj = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, typeof(T));
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(ptr);
            return obj;
        }

        protected void ShowEvent(MIREVEX.BaseDAL.LogNotificationType eventType, string message)
        {
            // A progress of -1 marks a message without a progress value.
            this.ShowEvent(eventType, message, -1);
        }


        protected void ShowEvent(MIREVEX.BaseDAL.LogNotificationType eventType, string message, int progress)
        {
            if (_callback != null)
            {
                string localizedMessage = message;
                // Any exception the callback throws is swallowed, so a failing listener does not
                // stop parsing.
                try
                {
                    _callback(eventType, this.FileName, localizedMessage, progress);
                }
                catch { }
            }
        }
        #endregion

        #region Helper Methods
        protected void ValidateDateTime(DateTime dt, string timeTypePrompt, int studyIndex)
        {
        }
        #endregion

        #region MIREVEX 4.0 Methods
        protected string GetDeviceSerialNumber(string serialNumber, string firmwareRev, 
                                               MIREVEX.BaseDAL.Enumerations.DeviceModelTypes modelType)
        {
            // Only an empty string is replaced; the same value becomes both the device name and
            // the serial number, and each call adds another device row.
            if (serialNumber == string.Empty)
            {
                serialNumber = "unknown_sn";
            }
            this.AddDeviceToDatabase(serialNumber, serialNumber, firmwareRev, modelType);
            return serialNumber;
        }

        private string AddDeviceToDatabase(string deviceName, string serialNumber, string firmwareRev,
                                           MIREVEX.BaseDAL.Enumerations.DeviceModelTypes dmt)
        {
            DS_MIREVEX.tblDevicesRow row = null;
            // _currentTable must already hold a BaseTables instance, which the cast requires.
            BaseTables currentTable = (BaseTables)this._currentTable;
            // A missing firmware revision is stored as the literal text "null".
            row = currentTable.tblDevices.AddtblDevicesRow(deviceName, serialNumber, (int)dmt,
                                                        string.IsNullOrEmpty(firmwareRev) ? "null" : firmwareRev);
            return serialNumber;
        }

        public Guid AddSessionToDatabase(string serialNumber, int seviceSessionID, string sessionName, string comments,
            DateTime dtStart, DateTime dtStop)
        {
            DS_MIREVEX.tblSessionsRow row = null;
            BaseTables currentTable = (BaseTables)this._currentTable;
            // Each call adds a new session row under a new Guid, which callers pass to
            // SetFeatureCode and CreateStudy to link rows to the session.
            Guid g = Guid.NewGuid();
            row = currentTable.tblSessions.AddtblSessionsRow(g, serialNumber, dtStart, dtStop,                                                            
                comments, sessionName, string.Empty, string.Empty, string.Empty,
                string.Empty, string.Empty, string.Empty, string.Empty);
            return g;
        }

        public void SetFeatureCode(System.Guid sessionID, long featureCode)
        {
            DS_MIREVEX.tblFeatureCodeRow row = null;
            BaseTables currentTable = (BaseTables)this._currentTable;
            // Adds one feature-code row linked to the given session Guid.
            row = currentTable.tblFeatureCode.AddtblFeatureCodeRow(sessionID, featureCode);
        }

        public Guid CreateStudy(
            System.Guid sessionID, string Name, string Location, int StartTickCount, int StopTickCount,
            int DeviceStudyID)
        {
            DS_MIREVEX.tblStudiesRow row = null;
            BaseTables currentTable = (BaseTables)this._currentTable;
            Guid g = Guid.NewGuid();
            // The study row is tied to sessionID and holds its name and location, with zero and
            // empty strings in the columns this method has no values for; its new Guid is returned
            // for later rows.
            row = currentTable.tblStudies.AddtblStudiesRow(g, Name, 0, string.Empty, string.Empty,
                string.Empty, string.Empty, Location, sessionID, StartTickCount, StopTickCount, string.Empty);
            return g;
        }

        /// <summary>
        /// Delegate shapes for adding accumulator, measurement and summary values keyed by a row
        /// Guid, measurement ID and meter number.
        /// </summary>
        protected delegate void AddDBAccumulator(System.Guid ID, MIREVEX.BaseDAL.Enumerations.MeasurementIDs measurementID, int meter,
             MIREVEX.BaseDAL.Enumerations.FilterIDs filterID, byte[] data);

        protected delegate void AddDBMeasurement(System.Guid ID, MIREVEX.BaseDAL.Enumerations.MeasurementIDs measurementID, int meter, int measValue);

        protected delegate void AddDBSummary(System.Guid ID, MIREVEX.BaseDAL.Enumerations.MeasurementIDs measurementID, int meter,
            MIREVEX.BaseDAL.Enumerations.FilterIDs filterID, int summaryValue);

        #endregion
    }
}
