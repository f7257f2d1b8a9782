/*
 * Abstract base for device modules that keeps each module's identity (name, converter, panel
 * creator, family, resource assembly name and icon) and offers shared services, while derived
 * modules supply device-specific behavior through abstract members. A static roster group lists
 * the common session and study fields, and FindRosterTable finds a derived type's own roster by
 * reflection. PopulateTableFromEntries walks a list of roster entries against a BaseModuleDAL. It
 * emits the session's records first, then each study's, and passes every value to a
 * caller-supplied AddRecordCallback, loading summary, measurement and parameter data lazily once
 * per session or study. Static NotifyOfDataUpdated sends a DAL to subscribers and drops any that
 * throw, and helpers cover pack-URI images, embedded resources, template files and HPD averages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;           // for Encoding
using System.Windows.Media.Imaging;
using System.Reflection;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.BaseModule.Interfaces;
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.BaseDAL.Enumerations;
using BralaNex.Diagnostics;
using MIREVEX.Config.Properties;

namespace MIREVEX.BaseModule
{
	public abstract class QBaseModule
	{
        /// <summary>
        /// Must equal the name of the public static roster method, as with GetRosterTable below.
        /// FindRosterTable looks the method up by this string, so renaming one without the other
        /// makes that lookup return null.
        /// </summary>
        private const string GetRosterMethodName = "GetRosterTable";

        /// <summary>
        /// Meter ID given to records that belong to no meter, such as the fixed Info records and
        /// the summary entries built in this class.
        /// </summary>
        public static readonly int INVALID_METER_ID = -1;
        /// <summary>
        /// Filter ID given to records with no filter, including every Param record.
        /// </summary>
        public static readonly FilterIDs INVALID_FILTER_ID = FilterIDs.NotSpecified;
        public static readonly string _naString = "--";


        public static readonly string RosterGroupName = "Common";
        /// <summary>
        /// Single roster returned by every call to GetRosterTable. It is filled once in the static
        /// constructor, and because the same instance is handed out, a change made through one
        /// caller is seen by all others.
        /// </summary>
        private static RosterGroup Roster = new RosterGroup(RosterGroupName);

        #region public static event OnUserDataUpdated(BaseModuleDAL)

        public delegate void UserDataUpdatedCallback(BaseModuleDAL dal);
        /// <summary>
        /// Raised through NotifyOfDataUpdated, which calls each subscriber separately and
        /// unsubscribes any that throw.
        /// </summary>
        public static event UserDataUpdatedCallback OnUserDataUpdated;

        #endregion

        #region Roster Table

        /// <summary>
        /// Runs once, before the class is first used, and defines the common columns: 17 session
        /// entries (IsSession true) and 12 study entries (IsSession false). Names such as "Name" or
        /// "FamilyName" appear in both scopes and are told apart only by IsSession. The first five
        /// entries of each scope are flagged InResults and the rest are not.
        /// </summary>
        static QBaseModule()
        {
            Roster.ParentType = null;
            Roster.Entries = new List<RosterEntryBase>
            {
                new RosterEntryInfo() { Name = "Name",           FieldType = ALLELIN_DataType.STRING,   PrettyName = "Session/Study Name",        IsSession = true, InResults = true},
                new RosterEntryInfo() { Name = "Start Time",     FieldType = ALLELIN_DataType.DATETIME, PrettyName = "Start Time",   IsSession = true, InResults = true},
                new RosterEntryInfo() { Name = "Stop Time",      FieldType = ALLELIN_DataType.DATETIME, PrettyName = "Stop Time",    IsSession = true, InResults = true},
                new RosterEntryInfo() { Name = "Run Time",       FieldType = ALLELIN_DataType.TIMESPAN,  PrettyName = "Run Time",     IsSession = true,  InResults = true},
                new RosterEntryInfo() { Name = "FileName",       FieldType = ALLELIN_DataType.STRING,   PrettyName = "File Name",     IsSession = true, InResults = true},

                new RosterEntryInfo() { Name = "SessionID",      FieldType = ALLELIN_DataType.GUID,     PrettyName = "ID",                    IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "FamilyName",     FieldType = ALLELIN_DataType.STRING,   PrettyName = "Family",                IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "Device Name",    FieldType = ALLELIN_DataType.STRING,   PrettyName = "Device",                IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "Comments",       FieldType = ALLELIN_DataType.STRING,   PrettyName = "Comments",              IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "InstrumentName", FieldType = ALLELIN_DataType.STRING,   PrettyName = "Device",                IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "Created Date",   FieldType = ALLELIN_DataType.DATETIME, PrettyName = "Created Date",         IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "File Type",      FieldType = ALLELIN_DataType.INT32,      PrettyName = "File Type",             IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "Serial Number",  FieldType = ALLELIN_DataType.STRING,   PrettyName = "Serial Number",         IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "Model Type",     FieldType = ALLELIN_DataType.STRING,   PrettyName = "Model Name",            IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "Device Firmware Rev",FieldType = ALLELIN_DataType.STRING,   PrettyName = "Firmware Revison",      IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "CompanyName",    FieldType = ALLELIN_DataType.STRING,   PrettyName = "Company",               IsSession = true, InResults = false},
                new RosterEntryInfo() { Name = "Description",    FieldType = ALLELIN_DataType.STRING,   PrettyName = "Description",           IsSession = true, InResults = false},

                new RosterEntryInfo() { Name = "Name",           FieldType = ALLELIN_DataType.STRING,   PrettyName = "Session/Study Name",        IsSession = false, InResults = true},
                new RosterEntryInfo() { Name = "Start Time",     FieldType = ALLELIN_DataType.DATETIME,  PrettyName = "Start Time",   IsSession = false, InResults = true},
                new RosterEntryInfo() { Name = "Stop Time",      FieldType = ALLELIN_DataType.DATETIME,  PrettyName = "Stop Time",    IsSession = false, InResults = true},
                new RosterEntryInfo() { Name = "Run Time",       FieldType = ALLELIN_DataType.TIMESPAN, PrettyName = "Run Time",     IsSession = false, InResults = true},
                new RosterEntryInfo() { Name = "FileName",       FieldType = ALLELIN_DataType.STRING,   PrettyName = "File Name",     IsSession = false, InResults = true},

                new RosterEntryInfo() { Name = "StudyID",        FieldType = ALLELIN_DataType.GUID,     PrettyName = "ID",                    IsSession = false, InResults = false},
                new RosterEntryInfo() { Name = "FamilyName",     FieldType = ALLELIN_DataType.STRING,   PrettyName = "Family",                IsSession = false, InResults = false},
                new RosterEntryInfo() { Name = "Device Name",    FieldType = ALLELIN_DataType.STRING,   PrettyName = "Device",                IsSession = false, InResults = false},
                new RosterEntryInfo() { Name = "Comments",       FieldType = ALLELIN_DataType.STRING,   PrettyName = "Comments",              IsSession = false, InResults = false},
                new RosterEntryInfo() { Name = "InstrumentName", FieldType = ALLELIN_DataType.STRING,   PrettyName = "Device",                IsSession = false, InResults = false},
                new RosterEntryInfo() { Name = "ParentSession",  FieldType = ALLELIN_DataType.STRING,   PrettyName = "Parent Session",        IsSession = false, InResults = false},
                new RosterEntryInfo() { Name = "ParentSessionID",FieldType = ALLELIN_DataType.GUID,     PrettyName = "Parent Session ID",     IsSession = false, InResults = false},
            };
        }
        #endregion

        /// <summary>
        /// Only stores its arguments. moduleName is the assembly name used to build pack URIs in
        /// IconLocation and LoadImage, and iconName is a file under that assembly's Images folder.
        /// </summary>
        public QBaseModule(string name, IConvertRecording recording, IPanelCreator panelCreator, FamilyTypes family, string moduleName, string iconName)
        {
            _name = name;
            _recording = recording;
            _panelCreator = panelCreator;
            _family = family;
            _moduleName = moduleName;
            _iconName = iconName;
        }

        /// <summary>
        /// Chains to the six-argument constructor, which sets every field.
        /// </summary>
        public QBaseModule(string name, IConvertRecording recording, IPanelCreator panelCreator, FamilyTypes family, string moduleName, string iconName, BaseModuleDAL dal) :
                this(name, recording, panelCreator, family, moduleName, iconName)
        {
        }

        /// <summary>
        /// Returns the same static instance each time. A derived module can declare its own public
        /// static method with this name so that FindRosterTable finds it.
        /// </summary>
        public static RosterGroup GetRosterTable()
        {
            return Roster;
        }

        //
        // These methods must be called within the derived module.
        //
        public static RosterGroup FindRosterTable(Type type)
        {
            // Better use a string constant here of the method name since the method
            // should already alphabetized first by name
            MethodInfo gTableInfo = type.GetMethod(GetRosterMethodName);

            // Stays null when the type has no public method named by GetRosterMethodName, so
            // callers must handle a null result.
            RosterGroup tables = null;
            if (gTableInfo != null)
            {
                // Invoked with a null target and no arguments, so the method found must be static
                // and parameterless. Its result is cast to RosterGroup.
                tables = (RosterGroup)gTableInfo.Invoke(null, new object[] { });
            }
            return tables;
        }

        /// <summary>
        /// Builds the data set through a new DAL instance; derived modules may override this.
        /// </summary>
        public virtual DMSDataSet MakeDataSet()
        {
            return new DAL().MakeDataSet();
        }

        // The abstract objects are those things that are device specific and because of that the
        // device specific classes are required to defined.
        public abstract IDownloadManager DownloadManager { get; }
        public abstract string RosterName { get; }
        public abstract int SchemaVersion { get; }
        public abstract ISetupInfo SetupPanel { get; }
        public abstract bool SupportsDeviceType(DeviceModelTypes modelType);
        /// <summary>
        /// Supplies the HPD helper for one record; isSession says whether ID names a session or a
        /// study.
        /// </summary>
        public abstract HPDHelper HPDEvaulation(BaseModuleDAL dal, bool isSession, System.Guid ID);

        /// <summary>
        /// Per-model template lookups. SelectTemplateName and LoadALLELINTemplate below are helpers
        /// available to implementations.
        /// </summary>
        public abstract string GetDefaultTemplateName(DeviceModelTypes deviceTypeID);
        public abstract string GetSystemTemplateName(DeviceModelTypes deviceTypeID);
        public abstract string GetSystemTemplate(DeviceModelTypes deviceTypeID);

        public abstract void SetDefaultTemplateName(DeviceModelTypes deviceTypeID, string templateName);
        public abstract string GetDefaultTemplate(DeviceModelTypes deviceTypeID);

        /// <summary>
        /// Must return measurement data nested as measurement name (the MeasurementIDs value's
        /// ToString), then meter ID, then filter ID. PopulateSessionInfo walks exactly these three
        /// levels and treats a missing key at any level as no value.
        /// </summary>
        protected abstract Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> LoadSessionMeasurementInfo(BaseModuleDAL dal, Guid sessionID);
        /// <summary>
        /// Nested as parameter name (the ParameterIDs value's ToString), then meter ID, with no
        /// filter level. PopulateStudyInfo also calls this, passing the parent session's ID.
        /// </summary>
        protected abstract Dictionary<string, Dictionary<int, RosterEntryStorage>> LoadSessionParameterInfo(BaseModuleDAL dal, Guid sessionID);
        /// <summary>
        /// Same shape as the session measurement data, but for one study; PopulateStudyInfo uses
        /// it.
        /// </summary>
        protected abstract Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> LoadStudyMeasurementInfo(BaseModuleDAL dal, Guid studyID);

        /// <summary>
        /// Signature of the per-record sink used by PopulateTableFromEntries. entryID gets 0 for
        /// Info records and the numeric MeasurementIDs or ParameterIDs value for Meas and Param
        /// records. parentSessionID is Guid.Empty for session records and the owning session's ID
        /// for study records.
        /// </summary>
        public delegate void AddRecordCallback(DMSDataTable table, string type, bool isSession, System.Guid ID, string entryName, int entryID, object rawValue, string units, int meter, FilterIDs filter, System.Guid parentSessionID);

		// create a dummy version of the DAL that doesn't cross
		// assembly boundaries
		public abstract BaseModuleDAL MakeEmptyDAL();

        // object used in the communication center to add all the different models
        public abstract List<DeviceImageAndInfo> ModelList { get; }

		// most modules will not support this function
		public virtual bool IsCombinableType { get { return false; } }
		/// <summary>
		/// By default two DALs are reported as not combinable, and the other combine members below
		/// do nothing or return null.
		/// </summary>
		public virtual bool CombinableDataRule(BaseModuleDAL srcDal, BaseModuleDAL destDal) { return false; }
		public virtual void CombineData(string name, bool isSession, System.Guid destSessionID, System.Guid srcSessionID, System.Guid srcStudyID) { }
		public virtual BaseModuleDAL SetCombinedDataSession(BaseModuleDAL dal) { return null; }
		public virtual BaseModuleDAL BuildCombinedSessionFile(BaseModuleDAL dal) { return null; }

		string _name;
		public virtual string Name { get { return _name; } }
		
		IConvertRecording _recording;
		public virtual IConvertRecording Converter { get { return _recording; } }
		
		IPanelCreator _panelCreator;
		public virtual IPanelCreator PanelCreator { get { return _panelCreator; } }
		
		FamilyTypes _family;
		public virtual FamilyTypes Family { get { return _family; } }

		private string _moduleName = string.Empty;
		private string _iconName;
		public string IconLocation
		{
			get
			{
				string location = string.Format("pack://application:,,,/{0};component/{1}", _moduleName, "Images/" + _iconName);
				return location;
			}
		}

        protected BitmapImage LoadImage(string imageName)
        {
            // Unlike IconLocation, imageName is used exactly as given, with no Images folder
            // prefix added.
            string imageLocation = string.Format("pack://application:,,,/{0};component/{1}", _moduleName, imageName);
            BitmapImage image = new BitmapImage();
            try
            {
                image.BeginInit();
                // OnLoad reads the whole image during EndInit, and IgnoreImageCache makes each
                // call decode the resource again instead of reusing a cached copy.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.UriSource = new Uri(imageLocation);
                image.EndInit();
            }
            catch ( Exception ex )
            {
                // A load failure is only traced. The BitmapImage object is still returned, so
                // callers get an object rather than null.
                Trace.WriteLine(ex.ToString());
            }
            return image;
        }

        // utility function to grab a resource from an assembly.
        protected static string LoadResourceFromAssembly(Assembly assem, string resourceName)
        {
            try
            {
                // Reads the manifest resource and decodes it as UTF-8. Any exception, including
                // the one from a missing resource whose stream is null, returns an empty string
                // instead of propagating.
                Stream stream = assem.GetManifestResourceStream(resourceName);
                int iBytes = (int)stream.Length;
                byte[] bytes = new byte[iBytes];
                stream.Read(bytes, 0, iBytes);
                return Encoding.UTF8.GetString(bytes);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the text of an XML template file from the configured panel templates folder. It
        /// falls back to defaultTemplate when the folder setting is empty, templateFileName is
        /// empty, the file is absent or the read fails.
        /// </summary>
        protected static string LoadALLELINTemplate(string templateFileName, string defaultTemplate)
        {
            string template = defaultTemplate;
            string panelTemplatesFolder = Settings.Default.GetPanelTemplatesFolder();
            if (!string.IsNullOrEmpty(panelTemplatesFolder))
            {
                // The extension is forced to .xml, so "Basic.tpl" in folder F becomes F\Basic.xml.
                string filepath = Path.Combine(panelTemplatesFolder, Path.ChangeExtension(templateFileName, ".xml"));
                if (!string.IsNullOrEmpty(templateFileName) && File.Exists(filepath))
                {
                    try
                    {
                        template = File.ReadAllText(filepath);
                    }
                    catch (Exception ex)
                    {
                        // Read errors are traced and the default template is kept.
                        ExTrace.WriteLineIf(true, "Failed to read template from file '" + templateFileName + "': " + ex.Message);
                    }
                }
            }
            else
            {
                ExTrace.WriteLineIf(true, "Failed to read template from file '" + templateFileName + "': Error getting panel templates folder");
            }

            return template;
        }

        protected string SelectTemplateName(string defaultTemplateName, string defaultDefaultTemplateName)
        {
            // Falls back when the first name is null or empty. For example, ("", "Std") returns
            // "Std" and ("Mine", "Std") returns "Mine".
            if (string.IsNullOrEmpty(defaultTemplateName))
            {
                return defaultDefaultTemplateName;
            }
            return defaultTemplateName;
        }

        /// <summary>
        /// The HPD is treated as null if the average is out of range
        /// (greater than 32767 or less than -32768).
        /// We want to match that while processing data.
        /// </summary>
        /// <param name="average">the average to test</param>
        /// <returns>Null if the average is not valid</returns>
        protected object ValidateHPDAverage(object average)
        {
            // Don't let null through
            if ( average == null ) return average;

            // The conversion to int is used only for the range test. When the value is in range,
            // the original object is returned, not the converted int. For example, 40000 gives
            // null and -500 is returned unchanged.
            int avg = Convert.ToInt32(average);
            if ((avg > 32767 || avg < -32768))
            {
                average = null;
            }
            return average;
        }

        /// <summary>
        /// Adds the session's and each of its studies' roster entries
        /// through the record callback.
        /// </summary>
        public void PopulateTableFromEntries(DMSDataTable table, List<RosterEntryBase> rosterEntries, BaseModuleDAL dal, string tableName, QBaseModule.AddRecordCallback arc)
        {
            // Session records are added before any study records, and studies follow the order of
            // the ID list the DAL returns.
            Guid sessionID = dal.LoadSessionID();
            // Add the session's information
            PopulateSessionInfo(sessionID, table, rosterEntries, dal, arc);

            // Grab all the appropriate data.
            List<Guid> studyIDs = dal.LoadStudyIDList(sessionID);

            // Loop through each of the studies for this session.
            foreach (Guid studyID in studyIDs)
            {
                PopulateStudyInfo(studyID, sessionID, table, rosterEntries, dal, arc);
            }
        }

        public static void NotifyOfDataUpdated(BaseModuleDAL dal)
        {
            // With no subscribers there is nothing to call.
            if (OnUserDataUpdated == null) return;

            List<UserDataUpdatedCallback> failedCallbackList = new List<UserDataUpdatedCallback>();
            // Each delegate in the invocation list is called on its own, so one subscriber
            // throwing does not stop the rest. For example, with three subscribers where the
            // second throws, the first and third still receive the DAL and only the second is
            // unsubscribed.
            Delegate[] functionList = OnUserDataUpdated.GetInvocationList();
            foreach (Delegate action in functionList)
            {
                UserDataUpdatedCallback callback = (UserDataUpdatedCallback)action;
                try
                {
                    callback(dal);
                }
                catch
                {
                    // The delegate object was never released because the object that subscribed
                    // to the event no longer exists or has been disposed. Its better to clean those
                    // objects up the next time around then during the iteration of the Function list.
                    failedCallbackList.Add(callback);
                }
            }

            foreach (UserDataUpdatedCallback failedCallback in failedCallbackList)
            {
                OnUserDataUpdated -= failedCallback;
            }
        }

        /// <summary>
        /// Emits four fixed Info records, then one record for each session-scoped roster entry. The
        /// three lookups start null and are loaded on first need, so each is read at most once per
        /// call, and not at all if no entry of that class appears.
        /// </summary>
        private void PopulateSessionInfo(Guid sessionID, DMSDataTable table, List<RosterEntryBase> rosterEntries, BaseModuleDAL dal, QBaseModule.AddRecordCallback arc)
        {
            Dictionary<string, RosterEntryStorage> sessionSummaryInfo = null;
            Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> measurementInfo = null;
            Dictionary<string, Dictionary<int, RosterEntryStorage>> parameterInfo = null;

            // get some session data that is not in the summary table
            AddRecord(arc, table, "Info", true, sessionID, "SessionID", 0, sessionID, string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, System.Guid.Empty);
            // Only the file-name part of the DAL's path is recorded, so a path ending in
            // "\data\run1.xyz" gives "run1.xyz".
            string fileName = Path.GetFileName(dal.FileName);
            AddRecord(arc, table, "Info", true, sessionID, "FileName", 0, fileName, string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, System.Guid.Empty);
            AddRecord(arc, table, "Info", true, sessionID, "FamilyName", 0, Family.ToString(), string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, System.Guid.Empty);
            AddRecord(arc, table, "Info", true, sessionID, "InstrumentName", 0, Name, string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, System.Guid.Empty);

            for (int rowIndex = 0; rowIndex < rosterEntries.Count; rowIndex++)
            {
                RosterEntryBase rosterRow = rosterEntries[rowIndex];
                // Study-scoped entries are skipped here; PopulateStudyInfo handles them.
                if (!rosterRow.IsSession) continue;
                
                int meterID = INVALID_METER_ID;
                FilterIDs filterID = INVALID_FILTER_ID;
                // Defaults used when a lookup finds nothing. Meas and Param records are still
                // added, with an empty string value and no units.
                object result = string.Empty;
                string units = string.Empty;
                RosterEntryStorage storage = null;

                switch (rosterRow.ClassIDName)
                {
                    case "Info":
                        {
                            if (sessionSummaryInfo == null)
                            {
                                sessionSummaryInfo = LoadSessionSummaryInfo(dal, sessionID);
                            }

                            sessionSummaryInfo.TryGetValue(rosterRow.Name, out storage);
                            int prettyID = 0;
                            // An Info entry missing from the summary data is skipped entirely:
                            // continue moves on to the next roster entry. Meas and Param entries,
                            // by contrast, are always added.
                            if (storage == null) continue;
                            AddRecord(arc, table, rosterRow.ClassIDName, rosterRow.IsSession, sessionID, rosterRow.Name, prettyID, storage.RawValue, storage.Units, INVALID_METER_ID, INVALID_FILTER_ID, System.Guid.Empty);
                            break;
                        }

                    case "Meas":
                        {
                            // The cast requires every entry whose ClassIDName is "Meas" to be a
                            // RosterEntryMeas; otherwise InvalidCastException reaches the caller.
                            RosterEntryMeas rowMeas = (RosterEntryMeas)rosterRow;
                            if (measurementInfo == null)
                            {
                                measurementInfo = LoadSessionMeasurementInfo(dal, sessionID);
                            }

                            MeasurementIDs measID = ((RosterEntryMeas)rosterRow).MeasID;
                            int prettyID = (int)measID;
                            meterID = rowMeas.MeterID;
                            filterID = rowMeas.FilterID;
                            Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>> meterData = null;
                            // Lookup goes measurement name, then the entry's meter ID, then its
                            // filter ID. For example, data holding only meter 1 leaves an entry
                            // for meter 2 with the empty default value.
                            measurementInfo.TryGetValue(measID.ToString(), out meterData);
                            if (meterData != null)
                            {
                                Dictionary<FilterIDs, RosterEntryStorage> filterData = null;
                                meterData.TryGetValue(meterID, out filterData);
                                if (filterData != null)
                                {
                                    filterData.TryGetValue(filterID, out storage);
                                    if (storage != null)
                                    {
                                        result = storage.RawValue;
                                        units = storage.Units;
                                    }
                                }
                            }
                            AddRecord(arc, table, rosterRow.ClassIDName, rosterRow.IsSession, sessionID, rosterRow.Name, prettyID, result, units, meterID, filterID, System.Guid.Empty);
                            break;
                        }

                    case "Param":
                        {
                            // The cast requires every entry whose ClassIDName is "Param" to be a
                            // RosterEntryParam.
                            RosterEntryParam rowParam = (RosterEntryParam)rosterRow;

                            if (parameterInfo == null)
                            {
                                parameterInfo = LoadSessionParameterInfo(dal, sessionID);
                            }
                            
                            ParameterIDs paramID = ((RosterEntryParam)rosterRow).ParamID;
                            int prettyID = (int)paramID;
                            meterID = rowParam.MeterID;
                            Dictionary<int, RosterEntryStorage> meterStorage = null;
                            parameterInfo.TryGetValue(paramID.ToString(), out meterStorage);
                            if (meterStorage != null)
                            {
                                meterStorage.TryGetValue(meterID, out storage);
                                if (storage != null)
                                {
                                    result = storage.RawValue;
                                    units = storage.Units;
                                }
                            }
                            // Param storage has no filter level, so Param records are always added
                            // with INVALID_FILTER_ID.
                            AddRecord(arc, table, rosterRow.ClassIDName, rosterRow.IsSession, sessionID, rosterRow.Name, prettyID, result, units, meterID, INVALID_FILTER_ID, System.Guid.Empty);

                            break;
                        }

                    default:
                        {
                            // Any other ClassIDName stops population with an exception. It is
                            // thrown outside AddRecord's catch, so it reaches the caller of
                            // PopulateTableFromEntries, and later entries and studies are not
                            // processed.
                            throw new Exception("Unknown roster entry type: " + rosterRow.ClassIDName);
                        }
                }
            }
        }

        /// <summary>
        /// Works like PopulateSessionInfo, but for one study. Only entries with IsSession false are
        /// used, the study ID is passed as the ID argument, and every record carries the owning
        /// session's ID as parentSessionID. A ParentSessionID Info record is added among the fixed
        /// records.
        /// </summary>
        private void PopulateStudyInfo(Guid studyID, Guid parentSessionID, DMSDataTable table, List<RosterEntryBase> rosterEntries, BaseModuleDAL dal, AddRecordCallback arc)
        {
            Dictionary<string, RosterEntryStorage> studySummaryInfo = null;
            Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> measurementInfo = null;
            Dictionary<string, Dictionary<int, RosterEntryStorage>> parameterInfo = null;

            AddRecord(arc, table, "Info", false, studyID, "StudyID", 0, studyID, string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, parentSessionID); ;
            
            // some good info ZEN info units as well as comments are not in the summary table....hmmmm
            string fileName = Path.GetFileName(dal.FileName);
            AddRecord(arc, table, "Info", false, studyID, "FileName", 0, fileName, string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, parentSessionID);
            AddRecord(arc, table, "Info", false, studyID, "FamilyName", 0, Family.ToString(), string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, parentSessionID);
            AddRecord(arc, table, "Info", false, studyID, "InstrumentName", 0, Name, string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, parentSessionID);
            AddRecord(arc, table, "Info", false, studyID, "ParentSessionID", 0, parentSessionID, string.Empty, INVALID_METER_ID, INVALID_FILTER_ID, parentSessionID);
           
            foreach (RosterEntryBase rosterRow in rosterEntries)
            {
                if (rosterRow.IsSession) continue;
                int meterID = INVALID_METER_ID;
                FilterIDs filterID = INVALID_FILTER_ID;
                object result = string.Empty;
                string units = string.Empty;
                RosterEntryStorage storage = null;
                switch (rosterRow.ClassIDName)
                {
                    case "Info":
                        {
                            if (studySummaryInfo == null)
                            {
                                // Summary data here comes from the study itself, loaded on the
                                // first Info entry.
                                studySummaryInfo = LoadStudySummaryInfo(dal, studyID);
                            }

                            studySummaryInfo.TryGetValue(rosterRow.Name, out storage);
                            int prettyID = 0;
                            if (storage == null) continue;
                            AddRecord(arc, table, rosterRow.ClassIDName, rosterRow.IsSession, studyID, rosterRow.Name, prettyID, storage.RawValue, storage.Units, INVALID_METER_ID, INVALID_FILTER_ID, parentSessionID);
                            break;
                        }

                    case "Meas":
                        {
                            RosterEntryMeas rowMeas = (RosterEntryMeas)rosterRow;
                            if (measurementInfo == null)
                            {
                                // Measurements are loaded for the study itself, not its session.
                                measurementInfo = LoadStudyMeasurementInfo(dal, studyID);
                            }

                            MeasurementIDs measID = ((RosterEntryMeas)rosterRow).MeasID;
                            int prettyID = (int)measID;
                            meterID = rowMeas.MeterID;
                            filterID = rowMeas.FilterID;
                            Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>> meterData = null;
                            measurementInfo.TryGetValue(measID.ToString(), out meterData);
                            if (meterData != null)
                            {
                                Dictionary<FilterIDs, RosterEntryStorage> filterData = null;
                                meterData.TryGetValue(meterID, out filterData);
                                if (filterData != null)
                                {
                                    filterData.TryGetValue(filterID, out storage);
                                    if (storage != null)
                                    {
                                        result = storage.RawValue;
                                        units = storage.Units;
                                    }
                                }
                            }
                            AddRecord(arc, table, rosterRow.ClassIDName, rosterRow.IsSession, studyID, rosterRow.Name, prettyID, result, units, meterID, filterID, parentSessionID);
                            break;
                        }

                    case "Param":
                        {
                            RosterEntryParam rowParam = (RosterEntryParam)rosterRow;

                            if (parameterInfo == null)
                            {
                                // Parameter data is read for the parent session, not the study, so
                                // every study of a session gets the same parameter values. The
                                // cache is local to this call, so it is loaded again for each
                                // study.
                                parameterInfo = LoadSessionParameterInfo(dal, parentSessionID);
                            }
                            
                            ParameterIDs paramID = ((RosterEntryParam)rosterRow).ParamID;
                            int prettyID = (int)paramID;
                            meterID = rowParam.MeterID;
                            Dictionary<int, RosterEntryStorage> meterStorage = null;
                            parameterInfo.TryGetValue(paramID.ToString(), out meterStorage);
                            if (meterStorage != null)
                            {
                                meterStorage.TryGetValue(meterID, out storage);
                                if (storage != null)
                                {
                                    result = storage.RawValue;
                                    units = storage.Units;
                                }
                            }
                            AddRecord(arc, table, rosterRow.ClassIDName, rosterRow.IsSession, studyID, rosterRow.Name, prettyID, result, units, meterID, INVALID_FILTER_ID, parentSessionID);
                            break;
                        }

                    default:
                        {
                            throw new Exception("Unknown roster entry type: " + rosterRow.ClassIDName);
                        }

                }
            }
        }

        /// <summary>
        /// Does nothing when arc is null. Any exception the callback throws is swallowed, so one
        /// rejected record does not stop the rest of the table from being filled.
        /// </summary>
        private void AddRecord(AddRecordCallback arc, DMSDataTable table, string type, bool isSession, Guid ID, string entryName, int entryID, object rawValue, string units, int meterID, FilterIDs filterID, Guid parentSessionID)
        {
            if (arc != null)
            {
                try
                {
                    arc(table, type, isSession, ID, entryName, entryID, rawValue, units, meterID, filterID, parentSessionID);
                }
                catch { }
            }
        }

        /// <summary>
        /// Wraps each session summary value in a RosterEntryStorage with no meter, no filter and
        /// empty units. The keys come from a dictionary, so Add cannot meet a duplicate.
        /// </summary>
        private Dictionary<string, RosterEntryStorage> LoadSessionSummaryInfo(BaseModuleDAL dal, Guid sessionID)
        {
            Dictionary<string, RosterEntryStorage> retVal = new Dictionary<string, RosterEntryStorage>();
            Dictionary<string, object> data = dal.LoadSessionSummaryInfo(sessionID);
            foreach (KeyValuePair<string, object> entry in data)
            {
                retVal.Add(entry.Key, new RosterEntryStorage() { Name = entry.Key, MeterID = INVALID_METER_ID, FilterID = INVALID_FILTER_ID, RawValue = entry.Value, Units = string.Empty });
            }

            return retVal;
        }

        /// <summary>
        /// Same wrapping as the session version, for one study's summary values.
        /// </summary>
        private Dictionary<string, RosterEntryStorage> LoadStudySummaryInfo(BaseModuleDAL dal, Guid studyID)
        {
            Dictionary<string, RosterEntryStorage> retVal = new Dictionary<string, RosterEntryStorage>();
            Dictionary<string, object> data = dal.LoadStudySummaryInfo(studyID);
            foreach (KeyValuePair<string, object> entry in data)
            {
                retVal.Add(entry.Key, new RosterEntryStorage() { Name = entry.Key, MeterID = INVALID_METER_ID, FilterID = INVALID_FILTER_ID, RawValue = entry.Value, Units = string.Empty });
            }

            return retVal;
        }
	}
}
