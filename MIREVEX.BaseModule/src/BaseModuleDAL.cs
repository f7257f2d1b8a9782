/*
 * Abstract data-access layer that answers queries about one recording's sessions, studies,
 * devices, measurements, parameters, filters, units and logged data, all read from the BaseTables
 * dataset that MakeDataSet stores in _tables. MakeDataSet or UpdateDataSet must run before any
 * instance query, since every query reads _tables. Filter, measurement and parameter names are
 * cached in static dictionaries shared by all instances and guarded by locks. A rebuild is
 * bracketed by CaptureDataWorthPreservingOverARebuild, which saves editable text fields, the
 * template and edited log values, and RestoreDataWorthPreservingOverARebuild, which adds GUID
 * remapping, writes everything through the NDX reader and reapplies the log edits. Subclasses
 * supply the family names, meter lists and per-study log point counts.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using static MIREVEX.BaseModule.BaseTables;
#endregion

namespace MIREVEX.BaseModule
{
  /// <summary>
  /// Summary description for BaseModuleDAL.
  /// </summary>
  public abstract class BaseModuleDAL : DAL
  {
		#region Public Definitions
		/// <summary>
		/// Name of the Logged Data Table Prefix to remove from the measurement name
		/// </summary>
		public const string LoggedDataPrefix = "LoggedData";
		
    /// <summary>
    /// 
    /// </summary>
    public const string BoolUnitsText = "bool";

    #region Summary definitions
    /// <summary>
    /// 
    /// </summary>
    public const string FileNameSummaryName = "FileName";
    /// <summary>
    /// 
    /// </summary>
    public const string CreatedDateSessionSummaryName = "Created Date";
    /// <summary>
    /// 
    /// </summary>
    public const string SessionIDSummaryName = "SessionID";
    /// <summary>
    /// 
    /// </summary>
    public const string FamilyNameSummaryName = "FamilyName";
    /// <summary>
    /// 
    /// </summary>
    public const string InstrumentNameSummaryName = "InstrumentName";
    /// <summary>
    /// 
    /// </summary>
    public const string FileTypeSummaryName = "File Type";
    /// <summary>
    /// 
    /// </summary>
    public const string NameSummaryName = "Name";
    /// <summary>
    /// 
    /// </summary>
    public const string CommentsSessionSummaryName = "Comments";
    /// <summary>
    /// 
    /// </summary>
    public const string StartTimeSessionSummaryName = "Start Time";
    /// <summary>
    /// 
    /// </summary>
    public const string StopTimeSessionSummaryName = "Stop Time";
    /// <summary>
    /// 
    /// </summary>
    public const string RunTimeSessionSummaryName = "Run Time";
    /// <summary>
    /// 
    /// </summary>
    public const string CompanyNameSessionSummaryName = "CompanyName";
    /// <summary>
    /// 
    /// </summary>
    public const string DescriptionSessionSummaryName = "Description";
    /// <summary>
    /// 
    /// </summary>
    public const string DeviceSerialNumberSessionSummaryName = "Serial Number";
    /// <summary>
    /// 
    /// </summary>
    public const string DeviceFirmwareRevSessionSummaryName = "Device Firmware Rev";
    /// <summary>
    /// 
    /// </summary>
    public const string DeviceModelTypeSessionSummaryName = "Model Type";
    /// <summary>
    /// 
    /// </summary>
    public const string SerialNumberSessionSummaryName = "SerialNumber";
    /// <summary>
    /// 
    /// </summary>
    public const string ModelNameSessionSummaryName = "ModelName";
    /// <summary>
    /// 
    /// </summary>
    public const string FirmwareRevSessionSummaryName = "FirmwareRev";
    /// <summary>
    /// 
    /// </summary>
    public const string LocationSummaryName = "Location";
    /// <summary>
    /// 
    /// </summary>
    public const string UserNameSummaryName = "UserName";
    /// <summary>
    /// 
    /// </summary>
    public const string DeviceNameSummaryName = "Device Name";
    /// <summary>
    /// 
    /// </summary>
    public const string StudyIDSummaryName = "StudyID";
    /// <summary>
    /// 
    /// </summary>
    public const string CommentsStudySummaryName = "Comments";
    /// <summary>
    /// 
    /// </summary>
    public const string StartTimeStudySummaryName = "Start Time";
    /// <summary>
    /// 
    /// </summary>
    public const string StopTimeStudySummaryName = "Stop Time";
    /// <summary>
    /// 
    /// </summary>
    public const string RunTimeStudySummaryName = "Run Time";
    /// <summary>
    /// 
    /// </summary>
    public const string ParentSessionNameSummaryName = "ParentSession";
    /// <summary>
    /// 
    /// </summary>
    public const string ParentSessionIDSummaryName = "ParentSessionID";
    #endregion
		#endregion

    #region Private definitions
    // 'Static'
    private static Dictionary<FilterIDs, string> _filterNames;
    /// <summary>
    /// Static caches are shared by every instance, so a name is read from whichever instance's
    /// _tables first asks for it and is never re-read from a later dataset.
    /// </summary>
    private static Dictionary<MeasurementIDs, string> _measurementNames;
    private static Dictionary<ParameterIDs, string> _parameterNames;
    #endregion

    /// <summary>
    /// 
    /// </summary>
    protected BaseTables _tables;

    #region Constructors
    /// <summary>
    /// Runs once per process, before the first use of the type; the dictionaries are created before
    /// LoadStaticTables so the caches exist whatever that call touches.
    /// </summary>
    static BaseModuleDAL()
    {
      _filterNames = new Dictionary<FilterIDs, string>();
      _measurementNames = new Dictionary<MeasurementIDs, string>();
      _parameterNames = new Dictionary<ParameterIDs, string>();
      LoadStaticTables();
    }

    /// <summary>
    /// Constructor for BaseModuleDAL
    /// </summary>
    public BaseModuleDAL()
    {
    }
    #endregion

    #region Abstract Definitions
		/// <summary>
		/// The Family Category Name that this concrete class defines (used to look up the correct list of units in Gage Management).
		/// </summary>
		public abstract string FamilyCategoryName
		{
			get;
		}

    /// <summary>
    /// Returns the Family Type this concrete class implements
    /// </summary>
    public abstract string FamilyType
    {
      get;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sessionID"></param>
    /// <param name="lookUpTable"></param>
    /// <returns></returns>
    public abstract List<int> GetSessionAvailableMeters(Guid sessionID, string lookUpTable);

    /// <summary>
    /// 
    /// </summary>
    /// <param name="studyID"></param>
    /// <param name="logMeasIDList"></param>
    /// <returns></returns>
    protected abstract int LoadStudyMaxLogPoints(Guid studyID, HashSet<int> logMeasIDList);

    /// <summary>
    /// 
    /// </summary>
    /// <param name="logMeasurementID"></param>
    /// <returns></returns>
    public abstract Guid LoadStudyIDFromLogMeasurementID(int logMeasurementID);
    #endregion

    #region Virtual Definitions
    #region Opening and Closing Definitions
    /// <summary>
    /// 
    /// </summary>
    public static void LoadStaticTables()
    {
      // GetExecutingAssembly returns the assembly holding this method, so the base module's
      // assembly is passed even when a subclass in another assembly triggers the call.
      Assembly thisExe = System.Reflection.Assembly.GetExecutingAssembly();
      DAL.LoadStaticTables(thisExe);
    }

    /// <summary>
    /// Cleanup the Template table
    /// </summary>
    public virtual void Cleanup()
    {
    }

    /// <summary>
    /// Makes a data set and returns it
    /// </summary>
    /// <returns></returns>
    public override DMSDataSet MakeDataSet()
    {
      // Each call replaces _tables with a fresh BaseTables, discarding whatever the previous set
      // held.
      _tables = new BaseTables();
      return _tables;
    }
    #endregion

    /// <summary>
    /// Updates the given data set.
    /// </summary>
    /// <param name="ds"></param>
    public void UpdateDataSet(DMSDataSet ds)
    {
      // Builds a new BaseTables through MakeDataSet, so _tables now refers to the new set, and
      // then fills that set from ds.
      MakeDataSet().PopulateFrom(ds);
    }

    /// <summary>
    /// Gets the name for a Device Model using the device model type and the device specific feature codes.
    /// </summary>
    /// <param name="deviceModelTypeID"></param>
    /// <param name="modelName"></param>
    /// <param name="featureCode"></param>
    /// <returns></returns>
    public virtual string GetFeatureSpecificModelName(DeviceModelTypes deviceModelTypeID, string modelName, long featureCode)
    {
      // Default ignores the feature code and the model type; subclasses override this to alter the
      // name.
      return modelName;
    }

		/// <summary>
		/// Find the measurement text from the filterID.
		/// Overrides should add the unit after the meastext
		/// </summary>
		/// <param name="isSession"></param>
		/// <param name="id"></param>
		/// <param name="measurementID"></param>
		/// <param name="filterID"></param>
		/// <returns></returns>
		public virtual string GetMeasurementText(bool isSession, Guid id, MeasurementIDs measurementID, FilterIDs filterID)
		{
			string retStr = null;
      string filterText;
      // The lock covers the table query and the filter lookup; GetExtendedFilterName then takes
      // the _filterNames lock, so the locks are always taken in the order measurement then filter.
      lock (_measurementNames)
			{
        // Cache hit skips the table query; the cached text never contains the filter suffix, so
        // one entry serves every filter.
        _measurementNames.TryGetValue(measurementID, out retStr);
				if (retStr == null)
				{
          // Single throws unless exactly one measurement row has this ID.
          retStr = _tables.tblMeasurements.Where(meas => meas.MeasurementID == (int)measurementID).Select(meas => meas.MeasurementName).Single();
          if (retStr.StartsWith(LoggedDataPrefix))
          {
            // Replace removes every occurrence, not only the leading one; "LoggedDataTemp" becomes
            // "Temp".
            retStr = retStr.Replace(LoggedDataPrefix, string.Empty);
          }
          _measurementNames.Add(measurementID, retStr);
				}
        // Suffix is appended after caching; with a 2500 filter the result is the cached name plus
        // " 2.5 kHz", and with NotSpecified or OFF it is the bare name.
        filterText = GetExtendedFilterName(filterID);
        if (!String.IsNullOrEmpty(filterText))
        {
          retStr = retStr + " " + filterText;
        }
      }
			return retStr;
		}

    /// <summary>
    /// Gets the session parameters using the looked up database name.
    /// Types:
    ///   AlarmLED - bool
    ///   LifetimeCalibrationspan - int
    /// </summary>
    /// <param name="sessionID"></param>
    /// <param name="parameterID"></param>
    /// <param name="meterNumber"></param>
    /// <param name="lookupTable"></param>
    /// <returns></returns>
    public virtual object GetSessionParameter(Guid sessionID, ParameterIDs parameterID, int meterNumber, string lookupTable)
    {
      // Default returns null, which makes GetFirmwareRev fall back to the device row's firmware
      // rev.
      return null;
    }

    /// <summary>
    /// Captures data worth preserving before a rebuild
    /// </summary>
    /// <returns></returns>
    public virtual RebuildStorage CaptureDataWorthPreservingOverARebuild()
    {
      // Template and file creation date are captured first; the creation date is stored under the
      // NDX header name rather than a table name.
      RebuildStorage saveData = new RebuildStorage();
      saveData.Template = Template;
      AddRebuildEntry(saveData, NDX_DataReader.NDXHeaderName, new RebuildRecordStorage(NDX_Header.CreateDatePropertyName, FileCreationDate));

      // LoadSessionID takes the first session row, and First on the next line throws if no row
      // carries that ID.
      Guid sessionID = LoadSessionID();
      tblSessionsRow sessionRow = _tables.tblSessions.Where(sess => sess.QS_SessionID == sessionID).First();
      tblSessionsTable sessionTable = _tables.tblSessions;
      string tableName = sessionTable.TableName;
      string idColumnName = sessionTable.QS_SessionID.ColumnName;
      // Session entries carry no row test, so each value is keyed only by table and column name.
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.Name.ColumnName, sessionRow.Name));
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.Comments.ColumnName, sessionRow.Comments));
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.CompanyName.ColumnName, sessionRow.CompanyName));
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.Description.ColumnName, sessionRow.Description));
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.Location.ColumnName, sessionRow.Location));
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.FirstName.ColumnName, sessionRow.FirstName));
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.MiddleName.ColumnName, sessionRow.MiddleName));
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.LastName.ColumnName, sessionRow.LastName));
      AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(sessionTable.UserID.ColumnName, sessionRow.UserID));

      tblStudiesTable studyTable = _tables.tblStudies;
      tableName = studyTable.TableName;
      // Only studies belonging to the captured session are saved.
      List<Guid> studyIDList = LoadStudyIDList(sessionID);
      tblStudiesRow studyRow;
      foreach (Guid studyID in studyIDList)
      {
        tblStudiesTable liveSet = studyTable;
        studyRow = liveSet.Where(s => s.QS_StudyID == studyID).First();
        // Each saved study value is keyed on the study's StartTickCount value instead of its
        // QS_StudyID.
        UpdateRecordTest idTest = new UpdateRecordTest() { ColName = studyTable.StartTickCount.ColumnName, Value = studyRow.StartTickCount };
          
        AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(idTest, studyTable.Name.ColumnName, studyRow.Name));
        AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(idTest, studyTable.Comments.ColumnName, studyRow.Comments));
        AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(idTest, studyTable.Location.ColumnName, studyRow.Location));
        AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(idTest, studyTable.FirstName.ColumnName, studyRow.FirstName));
        AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(idTest, studyTable.MiddleName.ColumnName, studyRow.MiddleName));
        AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(idTest, studyTable.LastName.ColumnName, studyRow.LastName));
        AddRebuildEntry(saveData, tableName, new RebuildRecordStorage(idTest, studyTable.UserID.ColumnName, studyRow.UserID));
      }

      // Edited log values are kept separately from table entries because they live in the log
      // streams, not in the tables.
      saveData.EditedLogData = FindUpdatedLogData();
      return saveData;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    private Dictionary<int, List<KeyValuePair<int, int>>> FindUpdatedLogData()
    {
      // Result maps the position of each stream in the LoadLoggedData(null) list to (record index,
      // edited value) pairs; restore matches streams by the same position, so the order of logged
      // data rows must survive the rebuild.
      Dictionary<int, List<KeyValuePair<int, int>>> ret = new Dictionary<int, List<KeyValuePair<int, int>>>();
      List<LoggedDataStorage> logDataList = LoadLoggedData(null);
      try
      {
        for (int ldIDX = 0; ldIDX < logDataList.Count; ldIDX++)
        {
          LoggedDataStorage ldStor = logDataList[ldIDX];
          LogDataStream logDataStream = ldStor.Stream;
          int recordCount = logDataStream.RecordCount;
          List<KeyValuePair<int, int>> updateStorList = new List<KeyValuePair<int, int>>();
          // The entry is added before reading, so every stream index is present even when none of
          // its records were edited.
          ret.Add(ldIDX, updateStorList);
          // Open is paired with the Close in finally so the stream is closed even when a read
          // throws.
          logDataStream.Open();
          try
          {
          for (int recordIDX = 0; recordIDX < recordCount; recordIDX++)
          {
            LogDataRecord record = logDataStream.ReadLogRecord(recordIDX);
            // Only records whose edited value differs from the logged value are saved; for record
            // 12 with log 500 and edited 480 the pair (12, 480) is stored.
            if (record.EditedLogValue != record.LogValue)
            {
              updateStorList.Add(new KeyValuePair<int, int>(recordIDX, record.EditedLogValue));
            }
          }
          }
          finally
          {
            logDataStream.Close();
          }
        }
      }
      catch (Exception ex)
      {
        string msg = ex.Message;
        // Any exception is rethrown unchanged to the caller.
        throw;
      }
      return ret;
    }
    /// <summary>
    /// Restores database data worth saving (eg. comments and logged data) after a rebuild
    /// </summary>
    /// <param name="saveData"></param>
    /// <param name="guidMapping"></param>
    public virtual void RestoreDataWorthPreservingOverARebuild(RebuildStorage saveData, Dictionary<Guid, Guid> guidMapping)
    {
      // Every Guid-typed column in every table of the current dataset is scanned, so each distinct
      // GUID gets a remapping entry.
      Type guidType = typeof(Guid);

      foreach (DMSDataTable dt in _tables.Tables)
      {
        foreach (DMSDataColumn col in dt.Columns)
        {
          if (col.DataType == guidType)
          {
            int colOrd = col.Ordinal;
            // Tracks GUIDs already handled in this column so each distinct value yields one entry
            // however many rows repeat it.
            HashSet<Guid> colDone = new HashSet<Guid>();
            foreach (DMSDataRow row in dt.Rows)
            {
              // The cast requires every cell in a Guid column to hold a Guid value.
              Guid oldGuid = (Guid)row[colOrd];
              if (!colDone.Contains(oldGuid))
              {
                UpdateRecordTest updTest = new UpdateRecordTest() { ColName = col.ColumnName, Value = oldGuid };
                // The entry tests the column for the old GUID and sets it to the new one;
                // guidMapping must contain every GUID found, or the indexer throws
                // KeyNotFoundException.
                AddRebuildEntry(saveData, dt.TableName, new RebuildRecordStorage(updTest, col.ColumnName, guidMapping[oldGuid]));
                colDone.Add(oldGuid);
              }
            }
          }
        }
      }
      // Writes all accumulated entries at once, the captured text fields together with the GUID
      // remaps added above.
      _ndxReader.UpdateOutputFile(saveData.Values);
      // Log edits are applied after the table update, reading streams from the current dataset.
      ApplyUpdatedLogData(saveData.EditedLogData);
      // Template is restored last, from the value saved at capture.
      Template = saveData.Template;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="logDataList"></param>
    private void ApplyUpdatedLogData(Dictionary<int, List<KeyValuePair<int, int>>> logDataList)
    {
      // Streams are listed in the same order LoadLoggedData(null) gave during capture, so index i
      // here receives the edits saved for index i then.
      List<LoggedDataStorage> dataStreamList = LoadLoggedData(null);
      try
      {
        for (int logDataIDX = 0; logDataIDX < dataStreamList.Count; logDataIDX++)
        {
          LoggedDataStorage ldStor = dataStreamList[logDataIDX];
          LogDataStream logDataStream = ldStor.Stream;
          int recordCount = logDataStream.RecordCount;
          List<KeyValuePair<int, int>> updateStorList = null;
          // A stream index with no saved entry is left untouched.
          logDataList.TryGetValue(logDataIDX, out updateStorList);
          if (updateStorList != null)
          {
            logDataStream.UpdateLogData(updateStorList);
          }
        }
      }
      catch (Exception ex)
      {
        string msg = ex.Message;
        throw;
      }
    }
    #endregion

    #region LoggedData methods
    /// <summary>
    /// Returns the number of logged data studies
    /// </summary>
    /// <returns></returns>
    public int GetLoggedDataCount()
    {
      // Counts every logged data row, with no session or study filter.
      var logRowList = _tables.tblLoggedData.Select(ld => ld);
      int ret = logRowList.Count();
      return ret;
    }
    
    /// <summary>
    /// 
    /// </summary>
    /// <param name="sel"></param>
    /// <param name="logMeasIDList"></param>
    /// <returns></returns>
    public int GetMaxLogDataPoints(Selection sel, HashSet<int> logMeasIDList)
    {
      int ret = 0;
      // A session's total is the sum of LoadStudyMaxLogPoints over its studies; a study selection
      // returns that study's value alone.
      if (sel.IsSession)
      {
        List<Guid> studyIDList = LoadStudyIDList(sel.ID);
        foreach (Guid studyID in studyIDList)
        {
          ret += this.LoadStudyMaxLogPoints(studyID, logMeasIDList);
        }
      }
      else
      {
        ret = this.LoadStudyMaxLogPoints(sel.ID, logMeasIDList);
      }
      return ret;
    }
    #endregion

    #region simple query methods
    /// <summary>
    /// 
    /// </summary>
    /// <param name="sessionID"></param>
    /// <returns></returns>
    public long GetFeatureCode(Guid sessionID)
    {
      // Returns 0 when the session has no feature code row and the first code when several exist.
      IEnumerable<long> featCodeStor = _tables.tblFeatureCode.Where(fc => fc.QS_SessionID == sessionID).Select(fc => fc.FeatureCode);
      long ret = 0;
      if ((featCodeStor != null) && (featCodeStor.Count() > 0))
      {
        ret = featCodeStor.First();
      }
      return ret;
    }

    /// <summary>
    /// Find a session's length in seconds
    /// </summary>
    /// <param name="sessionID"></param>
    /// <returns></returns>
    public int GetSessionSeconds(Guid sessionID)
    {
      // Each study contributes its stop minus start tick count; study tick counts are in tenths of
      // a second, matching the conversion in FindStartTime.
      var secondsList = _tables.tblStudies.Where(study => study.QS_SessionID == sessionID).Select(study => new { TickCount = study.StopTickCount - study.StartTickCount });

      int ticks = 0;
      foreach (var item in secondsList)
      {
        ticks += item.TickCount;
      }

      // Integer division truncates; studies of 0 to 600 and 100 to 705 total 1205 tenths, giving
      // 120 seconds.
      return ticks / 10;
    }

    /// <summary>
    /// Returns the session ID
    /// </summary>
    /// <returns></returns>
    public Guid LoadSessionID()
    {
      // First throws when the sessions table is empty; with several sessions only the first is
      // returned.
      Guid retGuid = _tables.tblSessions.Select(sess => sess.QS_SessionID).First();

      return retGuid;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sessionID"></param>
    /// <returns></returns>
    public Guid GetFirstStudyID(Guid sessionID)
    {
      // First throws when the session has no study.
      Guid retID = _tables.tblStudies.Where(study => study.QS_SessionID == sessionID).Select(study => study.QS_StudyID).First();
      return retID;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sessionID"></param>
    /// <returns></returns>
    public List<Guid> LoadStudyIDList(Guid sessionID)
    {
      List<Guid> retList = _tables.tblStudies.Where(study => study.QS_SessionID == sessionID).Select(study => study.QS_StudyID).ToList();
      return retList;
    }
    
    /// <summary>
    /// 
    /// </summary>
    /// <param name="studyIDList"></param>
    /// <returns></returns>
    public Guid LoadSessionAndStudyID(List<Guid> studyIDList)
    {
      Guid retGuid = LoadSessionID();

      // Appends to the caller's list without clearing it, so earlier contents remain.
      studyIDList.AddRange(LoadStudyIDList(retGuid));

      return retGuid;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sessionID"></param>
    /// <returns></returns>
    public string FindDeviceSerialNumber(Guid sessionID)
    {
      // Single requires exactly one session row with this ID.
      string retStr =_tables.tblSessions.Where(sess => sess.QS_SessionID == sessionID).Select(sess => sess.DeviceSerialNumber).Single();
      return retStr;
    }

    /// <summary>
    /// Finds the DeviceModelTypeID of this file
    /// </summary>
    /// <returns></returns>
    public DeviceModelTypes FindDeviceType()
    {
      Guid sessionID = LoadSessionID();
      string serialNumber = FindDeviceSerialNumber(sessionID);
      // The device is found by the session's serial number and must match exactly one device row.
      int deviceType = _tables.tblDevices.Where(dev => dev.SerialNumber == serialNumber).Select(dev => dev.DeviceModelTypeID).Single();

      return (DeviceModelTypes)(deviceType);
    }

    /// <summary>
    /// Gets the session ID for the study ID provided
    /// </summary>
    /// <param name="studyID"></param>
    /// <returns></returns>
    public Guid LoadSessionIDFromStudyID(Guid studyID)
    {
      // Single requires exactly one study row with this ID.
      Guid ret = _tables.tblStudies.Where(study => study.QS_StudyID == studyID).Select(study => study.QS_SessionID).Single();
      return ret;
    }

    /// <summary>
    /// Returns the lookup table name for the parameterID
    /// </summary>
    /// <param name="parameterID"></param>
    /// <returns></returns>
    public string GetParameterLookupTable(ParameterIDs parameterID)
    {
      string ret = _tables.tblParameters.Where(parm => parm.ParameterID == (int)parameterID).Select(parm => parm.LookupTable).Single();
      return ret;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="isSession"></param>
    /// <param name="ID"></param>
    /// <returns></returns>
    public DateTime FindSessionStartTime(bool isSession, Guid ID)
    {
      // A study ID is first resolved to its parent session, since only sessions store a start
      // time.
      Guid sessionID = ID;
      if (!isSession)
      {
        sessionID = LoadSessionIDFromStudyID(ID);
      }
      DateTime sessionStart = _tables.tblSessions.Where(sess => sess.QS_SessionID == sessionID).Select(sess => sess.StartTime).Single();
      return sessionStart;
    }

    /// <summary>
    /// Does their complicated calculations to find the start time of the session or the study in the session.
    /// </summary>
    /// <param name="isSession"></param>
    /// <param name="ID"></param>
    /// <returns></returns>
    public DateTime FindStartTime(bool isSession, Guid ID)
    {
      DateTime sessionStart = FindSessionStartTime(isSession, ID);

      if (!isSession)
      {
        tblStudiesTable liveTable = _tables.tblStudies;
        int msOffset = liveTable.Where(study => study.QS_StudyID == ID).Select(study => study.StartTickCount).Single();
        // Each tick count unit adds 1,000,000 .NET ticks, which is 0.1 s; a StartTickCount of 25
        // puts the study 2.5 s after the session start. The long literal keeps the product in 64
        // bits.
        sessionStart = sessionStart.AddTicks(msOffset * 1000000L);
      }
      return sessionStart;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="isSession"></param>
    /// <param name="ID"></param>
    /// <returns></returns>
    public DateTime FindStopTime(bool isSession, Guid ID)
    {
      Guid sessionID = ID;
      if (!isSession)
      {
        sessionID = LoadSessionIDFromStudyID(ID);
      }
      
      DateTime stopTime;
      // A session's stop time comes straight from its StopTime column, while a study's is derived
      // from the session start plus its StopTickCount.
      if (isSession)
      {
        tblSessionsTable liveTable = _tables.tblSessions;
        stopTime = liveTable.Where(sess => sess.QS_SessionID == ID).Select(sess => sess.StopTime).Single();
      }
      else
      {
        DateTime sessionStart = FindSessionStartTime(isSession, ID);
        tblStudiesTable liveTable = _tables.tblStudies;
        int msOffset = liveTable.Where(study => study.QS_StudyID == ID).Select(study => study.StopTickCount).Single();
        stopTime = sessionStart.AddTicks(msOffset * 1000000L);
      }
      return stopTime;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="filterID"></param>
    /// <returns></returns>
    public string GetExtendedFilterName(FilterIDs filterID)
    {
      string retStr = string.Empty;
      // NotSpecified, any value below it and OFF give an empty string, so callers append nothing.
      if ((filterID > FilterIDs.NotSpecified) && (filterID != FilterIDs.OFF))
      {
        retStr = GetFilterName(filterID);
        string freqUnits = "Hz";
        string kFreq = string.Empty;
        retStr = retStr.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
        // An empty name, which GetFilterName returns for an unknown filter, makes this conversion
        // throw FormatException.
        double filtVal = Convert.ToDouble(retStr);
        // Values of 1000 and above are scaled to kilohertz: "2500" becomes "2.5 kHz" and "1000"
        // becomes "1 kHz", while "60" stays as the text "60 Hz".
        if ((filtVal / 1000.0) >= 1.0)
        {
          kFreq = "k";
          retStr = (filtVal / 1000.0).ToString();
        }
        retStr = retStr + " " + kFreq + freqUnits;
      }

      return retStr;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="filterID"></param>
    /// <returns></returns>
    public string GetFilterName(FilterIDs filterID)
    {
      string retStr;
      IEnumerable<string> filterList;
      lock (_filterNames)
      {
        retStr = null;
        _filterNames.TryGetValue(filterID, out retStr);
        if (retStr == null)
        {
          // A missing filter is cached as an empty string, so the table is not queried again for
          // it.
          filterList = _tables.tblFilters.Where(filter => filter.FilterID == (int)filterID).Select(filter => filter.FilterName);
          retStr = string.Empty;
          if ((filterList != null) && (filterList.Count() > 0))
          {
            retStr = filterList.First();
          }
          _filterNames.Add(filterID, retStr);
        }
      }
      return retStr;
    }

    /// <summary>
    /// Finds the text for the sessionParameter ID
    /// </summary>
    /// <param name="parameterID"></param>
    /// <returns></returns>
    public string GetParameterText(ParameterIDs parameterID)
    {
      string retStr;
      lock (_parameterNames)
      {
        retStr = null;
        _parameterNames.TryGetValue(parameterID, out retStr);
        if (retStr == null)
        {
          // Single requires exactly one parameter row with this ID.
          retStr = _tables.tblParameters.Where(parameter => parameter.ParameterID == (int)parameterID).Select(parameter => parameter.ParameterName).Single();

          // A trailing "ID" in any letter case is cut off, so "SensorID" becomes "Sensor"; the
          // trimmed text is what gets cached.
          if (retStr.ToUpper().EndsWith("ID"))
          {
            retStr = retStr.Substring(0, retStr.Length - 2);
          }
          _parameterNames.Add(parameterID, retStr);
        }
      }
      return retStr;
    }

    /// <summary>
    /// Finds the UnitID from the parameterID
    /// </summary>
    /// <param name="parameterID"></param>
    /// <returns></returns>
    public UnitIDs GetParameterUnitsID(ParameterIDs parameterID)
    {
      int unitID = _tables.tblParameters.Where(parameter => (parameter.ParameterID == (int)parameterID)).Select(parameter => parameter.UnitsID).Single();
      return ((UnitIDs)unitID);
    }

    /// <summary>
    /// Finds the UnitID from the measurementID
    /// </summary>
    /// <param name="measurementID"></param>
    /// <returns></returns>
    public UnitIDs GetMeasurementUnitsID(MeasurementIDs measurementID)
    {
      int unitID = _tables.tblMeasurements.Where(meas => meas.MeasurementID == (int)measurementID).Select(meas => meas.UnitsID).Single();
      return ((UnitIDs)unitID);
    }

    /// <summary>
    /// Returns the units text for the measurementID
    /// </summary>
    /// <param name="measurementID"></param>
    /// <returns></returns>
    public string GetMeasurementUnitsText(MeasurementIDs measurementID)
    {
      UnitIDs unitID = GetMeasurementUnitsID(measurementID);
      string retStr = _tables.tblUnits.Where(unit => unit.UnitID == (int)unitID).Select(unit => unit.Units).Single();
      // Boolean units are hidden by returning an empty string, so callers show no unit text for
      // on/off values.
      if (retStr == BoolUnitsText)
      {
        retStr = string.Empty;
      }
      return retStr;
    }

    /// <summary>
    /// Returns the units text for the parameterID
    /// </summary>
    /// <param name="parameterID"></param>
    /// <returns></returns>
    public string GetParameterUnitsText(ParameterIDs parameterID)
    {
      // Same lookup as GetMeasurementUnitsText, but starting from the parameters table.
      int unitID = _tables.tblParameters.Where(parm => parm.ParameterID == (int)parameterID).Select(parm => parm.UnitsID).Single();
      string retStr = _tables.tblUnits.Where(unit => unit.UnitID == (int)unitID).Select(unit => unit.Units).Single();
      if (retStr == BoolUnitsText)
      {
        retStr = string.Empty;
      }
      return retStr;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sessionID"></param>
    /// <returns></returns>
    public string GetSessionName(Guid sessionID)
    {
      string retStr = _tables.tblSessions.Where(sess => sess.QS_SessionID == sessionID).Select(sess => sess.Name).Single();
      return retStr;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="studyID"></param>
    /// <returns></returns>
    public string GetStudyName(Guid studyID)
    {
      string retStr = _tables.tblStudies.Where(study => study.QS_StudyID == studyID).Select(study => study.Name).Single();
      return retStr;
    }
    #endregion

    #region Summary Info methods
    /// <summary>
    /// Loads the summary info for the session ID.
    /// </summary>
    /// <param name="sessionID"></param>
    /// <returns></returns>
    public Dictionary<string, object> LoadSessionSummaryInfo(Guid sessionID)
    {
      // Keys are the summary name constants plus literal name keys; Add throws on a repeated key,
      // so each key may appear once.
      Dictionary<string, object> retDict = new Dictionary<string, object>();
      retDict.Add(CreatedDateSessionSummaryName, FileCreationDate);

      retDict.Add(FileTypeSummaryName, FileType);

      tblSessionsRow sessGridRow = _tables.tblSessions.Where(sess => sess.QS_SessionID == sessionID).First();
      retDict.Add(NameSummaryName, sessGridRow.Name);
      retDict.Add(CommentsSessionSummaryName, sessGridRow.Comments);
      retDict.Add(StartTimeSessionSummaryName, sessGridRow.StartTime);
      retDict.Add(StopTimeSessionSummaryName, sessGridRow.StopTime);
      // Run time is the sum of the session's study durations from GetSessionSeconds, not StopTime
      // minus StartTime.
      retDict.Add(RunTimeSessionSummaryName, new TimeSpan(0, 0, GetSessionSeconds(sessionID)));

      retDict.Add(CompanyNameSessionSummaryName, sessGridRow.CompanyName);
      retDict.Add(DescriptionSessionSummaryName, sessGridRow.Description);
      retDict.Add(LocationSummaryName, sessGridRow.Location);
      retDict.Add("FirstName", sessGridRow.FirstName);
      retDict.Add("MiddleName", sessGridRow.MiddleName);
      retDict.Add("LastName", sessGridRow.LastName);
      retDict.Add("UserID", sessGridRow.UserID);

      // Device values come from the device row whose serial number matches the session's.
      string serialNumber = FindDeviceSerialNumber(sessionID);
      tblDevicesRow deviceGridRow = _tables.tblDevices.Where(dev => dev.SerialNumber == serialNumber).First();
      retDict.Add(DeviceNameSummaryName, deviceGridRow.DeviceName);
      retDict.Add(DeviceSerialNumberSessionSummaryName, deviceGridRow.SerialNumber);
      // The session's own firmware rev parameter is preferred; the device row's value is used only
      // when that parameter yields null.
      retDict.Add(DeviceFirmwareRevSessionSummaryName, GetFirmwareRev(sessionID, deviceGridRow.FirmwareRev));
      retDict.Add(DeviceModelTypeSessionSummaryName, GetModelName(sessionID, (DeviceModelTypes)deviceGridRow.DeviceModelTypeID));
      return retDict;
    }

    /// <summary>
    /// Loads the summary info for the study ID.
    /// </summary>
    /// <param name="studyID"></param>
    /// <returns></returns>
    public Dictionary<string, object> LoadStudySummaryInfo(Guid studyID)
    {
      // Same conversion as FindStartTime: one study tick count is 1,000,000 .NET ticks, or 0.1 s.
      long tick2Micro = 1000000;
      Dictionary<string, object> retDict = new Dictionary<string, object>();
      // A study has no creation date of its own, so "--" is shown and the file type is fixed to
      // Recording.
      retDict.Add(CreatedDateSessionSummaryName, "--");
      retDict.Add(FileTypeSummaryName, NDXFileType.Recording);

      tblStudiesRow studyGridRow = _tables.tblStudies.Where(s => s.QS_StudyID == studyID).First();
      Guid sessionID = LoadSessionIDFromStudyID(studyID);
      tblSessionsRow sessGridRow = _tables.tblSessions.Where(s => s.QS_SessionID == sessionID).First();
      retDict.Add(ParentSessionNameSummaryName, sessGridRow.Name);
      retDict.Add(ParentSessionIDSummaryName, sessGridRow.QS_SessionID);

      // Study times are offsets from the parent session start; with StartTickCount 10 and
      // StopTickCount 70 the study runs from 1 s to 7 s after it, giving a 6 s run time.
      DateTime startTime = sessGridRow.StartTime.AddTicks(studyGridRow.StartTickCount * tick2Micro);
      DateTime stopTime = sessGridRow.StartTime.AddTicks(studyGridRow.StopTickCount * tick2Micro);

      retDict.Add(NameSummaryName, studyGridRow.Name);
      retDict.Add(CommentsSessionSummaryName, studyGridRow.Comments);
      retDict.Add(StartTimeSessionSummaryName, startTime);
      retDict.Add(StopTimeSessionSummaryName, stopTime);
      retDict.Add(RunTimeSessionSummaryName, stopTime - startTime);

      retDict.Add(LocationSummaryName, studyGridRow.Location);
      retDict.Add("FirstName", studyGridRow.FirstName);
      retDict.Add("MiddleName", studyGridRow.MiddleName);
      retDict.Add("LastName", studyGridRow.LastName);
      retDict.Add("UserID", studyGridRow.UserID);

      return retDict;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <returns></returns>
    public List<CalibratorInfo> GetCalibratorList()
    {
      // Inner join, so calibrators whose model type has no matching row are left out of the list.
      List<CalibratorInfo> ret =
      (from cal in _tables.tblCalibrators
       join type in _tables.tblCalibratorModelTypes
       on cal.CalibratorModelTypeID equals type.CalibrationModelTypeID
       select new CalibratorInfo() { SerialNumber = cal.SerialNumber, ModelName = type.ModelName })
       .ToList();

      return ret;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ndxFileName"></param>
    /// <returns></returns>
    public static void RenameSessionNameToMatchFileName(string ndxFileName)
    {
      // Static and independent of any instance: the file name without its extension becomes the
      // new session Name.
      string fileName = Path.GetFileNameWithoutExtension(ndxFileName);
      List<RebuildRecordStorage> stor = new List<RebuildRecordStorage>();
      // An empty test list means the entry carries no row condition, only the column name and the
      // new value.
      stor.Add(new RebuildRecordStorage(new List<UpdateRecordTest>(), NameSummaryName, fileName));
      // A throwaway BaseTables is created only to read the sessions table's name.
      BaseTables tables = new BaseTables();
      tblSessionsTable table = tables.tblSessions;
      string tableName = table.TableName;

      Dictionary<string, List<RebuildRecordStorage>> outStor = new Dictionary<string,List<RebuildRecordStorage>>();
      outStor.Add(tableName, stor);

      NDX_DataReader ndxReader = new NDX_DataReader(ndxFileName);
      ndxReader.UpdateOutputFile(outStor);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="name"></param>
    /// <param name="newValue"></param>
    /// <returns></returns>
    public void UpdateSessionValue(Guid ID, string name, string newValue)
    {
      // First throws when ID has no session row, so a missing ID fails before UpdateOutputFile is
      // called.
      tblSessionsRow sessionRow = _tables.tblSessions.Where(s => s.QS_SessionID == ID).First();
      tblSessionsTable tblSessions = _tables.tblSessions;

      // The test restricts the update to the row whose QS_SessionID equals ID; name is the column
      // to change.
      List<UpdateRecordTest> testList = new List<UpdateRecordTest>
      {
        new UpdateRecordTest() { ColName = tblSessions.QS_SessionID.ColumnName, Value = ID }
      };

      UpdateOutputFile(tblSessions.TableName, testList, name, newValue);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ID"></param>
    /// <param name="name"></param>
    /// <param name="newValue"></param>
    /// <returns></returns>
    public void UpdateStudyValue(Guid ID, string name, string newValue)
    {
      // First throws when ID has no study row, so nothing is written for an unknown study.
      tblStudiesRow studyRow = _tables.tblStudies.Where(s => s.QS_StudyID == ID).First();
      tblStudiesTable tblStudies = _tables.tblStudies;

      List<UpdateRecordTest> testList = new List<UpdateRecordTest>
      {
        new UpdateRecordTest() { ColName = tblStudies.QS_StudyID.ColumnName, Value = ID }
      };

      UpdateOutputFile(tblStudies.TableName, testList, name, newValue);
    }

    /// <summary>
    /// Load the log data entry for the given storage entry
    /// </summary>
    /// <param name="logEntry"></param>
    /// <returns></returns>
    public LoggedDataStorage LoadLoggedDataEntry(LDStorageEntry logEntry)
    {
      return LoadLoggedDataEntry(logEntry.LogMeasID);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="logMeasID"></param>
    /// <returns></returns>
    public LoggedDataStorage LoadLoggedDataEntry(int logMeasID)
    {
      // Each matching row gets a LogDataStream over FileName at the row's LogDataPosition, sized
      // by its SampleCount.
      var loggedData = from ld in _tables.tblLoggedData
                       where ld.QS_LogMeasurementID == logMeasID
                       select new LoggedDataStorage()
                       {
                         QS_LogMeasurementID = ld.QS_LogMeasurementID,
                         SampleCount = ld.SampleCount,
                         ScaleExponent = ld.Scale,
                         Digits = ld.Digits,
                         LogDataType = ld.LogDataType,
                         Stream = new LogDataStream(FileName, ld.LogDataPosition, ld.SampleCount) 
                       };

      LoggedDataStorage ret = null;
      // Returns null when no row matches; Single throws if more than one row has this ID.
      if (loggedData.Count() > 0)
      {
        ret = loggedData.Single();
      }
      return ret;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="measurements"></param>
    /// <returns></returns>
    public List<LoggedDataStorage> LoadLoggedData(HashSet<int> measurements)
    {
      // A null set selects every logged data row; otherwise only rows whose measurement ID is in
      // the set.
      var logDataRows = _tables.tblLoggedData.Where(ld => ((measurements == null) || (measurements.Contains(ld.QS_LogMeasurementID)) ));

      List<LoggedDataStorage> logDataList = logDataRows.Select(ld => new LoggedDataStorage()
        {
          QS_LogMeasurementID = ld.QS_LogMeasurementID,
          SampleCount = ld.SampleCount,
          ScaleExponent = ld.Scale,
          Digits = ld.Digits,
          LogDataType = ld.LogDataType,
          Stream = new LogDataStream(FileName, ld.LogDataPosition, ld.SampleCount)
        }).ToList();

      return logDataList;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="tableName"></param>
    /// <param name="rowPos"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public object[] GenericTableSearch(string tableName, int rowPos, object value)
    {
      object[] values = null;

      // Returns null when the table name is empty or unknown or the column index is out of range,
      // an empty array when no row matches, and otherwise the first matching row's values.
      if (!String.IsNullOrEmpty(tableName) && _tables.Tables.Contains(tableName))
      {
        DMSDataTable dt = _tables.Tables[tableName];
        if ((rowPos >= 0) && (rowPos < dt.Columns.Count))
        {
          foreach (DMSDataRow row in dt.Rows)
          {
            // Despite its name, rowPos indexes a column. value must not be null, and Equals needs
            // matching boxed types, so an int does not match a long cell.
            if (value.Equals(row[rowPos]))
            {
              values = row.ItemArray;
              break;
            }
          }
          if (values == null)
          {
            values = new Object[0];
          }
        }
      }
      return values;
    }
    #endregion

    #region Private Helper methods
    /// <summary>
    /// 
    /// </summary>
    /// <param name="stor"></param>
    /// <param name="tableName"></param>
    /// <param name="rrs"></param>
    protected void AddRebuildEntry(RebuildStorage stor, string tableName, RebuildRecordStorage rrs)
    {
      List<RebuildRecordStorage> destVals = null;

      // Entries are grouped per table name, and a list is created the first time a table is seen.
      stor.Values.TryGetValue(tableName, out destVals);
      if (destVals == null)
      {
        destVals = new List<RebuildRecordStorage>();
        stor.Values.Add(tableName, destVals);
      }

      destVals.Add(rrs);
    }

    /// <summary>
    /// Checks for a session firrmware rev,
    /// if none found, substitute with the device firmware
    /// </summary>
    /// <param name="sessionID"></param>
    /// <param name="deviceFirmwareRev"></param>
    /// <returns></returns>
    private string GetFirmwareRev(Guid sessionID, string deviceFirmwareRev)
    {
      // Meter -1 and an empty lookup table are passed. A non-string return makes the cast throw
      // InvalidCastException, while null falls through to the device value.
      string retStr = (string)GetSessionParameter(sessionID, ParameterIDs.SessionDeviceFirmwareRev, -1, string.Empty);
      if (retStr == null)
      {
        // inject device firmware rev in case it's not the parameter list
        retStr = deviceFirmwareRev;
      }
      return retStr;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sessionID"></param>
    /// <param name="deviceModelTypeID"></param>
    /// <returns></returns>
    private string GetModelName(Guid sessionID, DeviceModelTypes deviceModelTypeID)
    {
      // The base model name comes from the model type table, and the session's feature code then
      // lets a subclass adjust it.
      string retStr = _tables.tblDeviceModelTypes.Where(dm => dm.DeviceModelTypeID == (int)deviceModelTypeID).Select(dm => dm.ModelName).Single();
      
      long featureCode = GetFeatureCode(sessionID);
      retStr = GetFeatureSpecificModelName(deviceModelTypeID, retStr, featureCode);
      
      return retStr;
    }
    #endregion
  }
}
