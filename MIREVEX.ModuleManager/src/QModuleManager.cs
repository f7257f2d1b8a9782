/*
 * Finds the data modules available to the program, turns raw instrument files and NDX databases
 * into loaded module storage, and rebuilds NDX files whose schema version differs from their
 * module's. The static constructor loads each DLL beside this assembly, plus the entry program,
 * and creates one instance of each concrete QBaseModule subclass in Modules; ModuleFromDeviceType
 * then picks the first module that supports a device type. Raw files go through BuildParsedData,
 * which dispatches to a parser by extension, and then through the module's converter and
 * MakeInstrumentModule into a DAL. NDX files are loaded directly and, when out of date, recreated
 * by UpdateDataFileToLatestVersion from the original file they carry. Bulk rebuilds queue each
 * matched file on the thread pool and report progress through a callback.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;
using System.Reflection;
using DMS.DataTables;
// Since the ModuleManager is put together independently from the other Modules and the
// ExtraceSwitch definitions are dynamically build from compiled code - we need to include
// these DLLs to ensure ExTrace picks them up upon startup.
using System.Xaml;
using System.Windows;

using BralaNex.Diagnostics;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.Localizer;
using MIREVEX.Controls;
using MIREVEX.BaseModule.RosterEntries;

namespace MIREVEX.ModuleManager
{
  public class QModuleManager
  {
    #region Constructor

    /// <summary>
    /// Runs once, before the class is first used. An exception while loading an assembly, listing
    /// its types or constructing a module skips the rest of that assembly silently, so a bad module
    /// DLL simply drops out of Modules. Each concrete type is created through its parameterless
    /// constructor.
    /// </summary>
    static QModuleManager()
    {
      Type baseType = typeof(QBaseModule);
      foreach (string fileName in ModuleFileNames())
      {
        try
        {
          Assembly a = Assembly.LoadFrom(fileName);
          Type[] types = a.GetTypes();

          foreach (Type t in types)
          {
            if (!t.IsAbstract && baseType.IsAssignableFrom(t))
            {
              QBaseModule module = (QBaseModule)Activator.CreateInstance(t);
              Modules.Add(module);
            }
          }
        }
        catch { }
      }
    }

    /// <summary>
    /// The files the modules are looked for in: the libraries beside the module manager and the program itself,
    /// which holds the Edge module.
    /// </summary>
    private static List<string> ModuleFileNames()
    {
      string currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
      // Only the top level of the manager's own directory is searched; the entry assembly is added
      // when one exists, so modules compiled into the program are found too.
      List<string> fileNames = new List<string>(Directory.GetFiles(currentDir, "*.dll"));
      Assembly program = Assembly.GetEntryAssembly();
      if (program != null)
        fileNames.Add(program.Location);
      return fileNames;
    }

    #endregion

    #region Consts, Vars, and Types

    private const string SES_FILE_EXTENSION = ".SES";
    private const string NFD_FILE_EXTENSION = ".NFD";
    private const string Q3F_FILE_EXTENSION = ".Q3F";
    private const string QTF_FILE_EXTENSION = ".QTF";
    private const string QT2_FILE_EXTENSION = ".QT2";
    /// <summary>
    /// Used by the bulk rebuild: the five raw formats plus NDX database files.
    /// </summary>
    private static readonly string[] FilePatterns = new string[] {"*" + Q3F_FILE_EXTENSION, "*" + SES_FILE_EXTENSION, "*" + NFD_FILE_EXTENSION, "*" + QTF_FILE_EXTENSION, "*" + QT2_FILE_EXTENSION, "*" + NDX_DataReader.NDXDatabaseExtension};

    /// <summary>
    /// Passed as a session index to keep every parsed session instead of just one.
    /// </summary>
    private static readonly int KEEP_ALL_SESSIONS = -1;

    private static readonly ExTraceSwitch trace = new ExTraceSwitch("QModuleTraceSwitch", "MIREVEX.ModuleManager.QModuleManager Traces.");

    public static string SyncRoot = "SyncRoot";
    public static List<QBaseModule> Modules = new List<QBaseModule>();

    #endregion
    #region Private methods

    private static ModuleStorage LoadModuleFromNDX(string ndxFileName, string origFileName, LogNotificationMessageCallback callback)
    {
      // The device ID read from the NDX file chooses the module; if no module supports it, the
      // file is not loaded and null is returned.
      DeviceModelTypes deviceType = (DeviceModelTypes)NDX_DataReader.FindDeviceID(ndxFileName);  
      QBaseModule module = ModuleFromDeviceType(deviceType);
      if (module == null)
        return null;

      MIREVEX.BaseModule.BaseModuleDAL dal = module.MakeEmptyDAL();
      dal.LoadNDXFile(ndxFileName, origFileName, callback);

      ModuleStorage ms = null;
      // A mismatch in either direction, older or newer, triggers a rebuild from the original file.
      if (dal.SchemaVersion != module.SchemaVersion)
      {
        ExTrace.WriteLineIf(trace.TraceInfo, string.Format("Schema Version of [{0}] was out-of-date - rebuilding", ndxFileName));
        ShowEvent(callback, LogNotificationType.ExtractMessage, ndxFileName, "Schema Version of file was out-of-date - rebuilding");

        string errorMessage = string.Empty;
        try
        {
          FileInfo fi = new FileInfo(origFileName);
          // A read-only file cannot be replaced, so the user is told and ModuleStorage.Empty is
          // returned instead of the outdated DAL.
          if (fi.IsReadOnly)
          {
            ShowUpdateError(string.Format(MIREVEXLocalizer.TranslateString("Unable to convert file {0} because it is read-only."), origFileName));
            ms = ModuleStorage.Empty;
          }
          else
          {
            // On success, dal is swapped through ref for the rebuilt DAL. If the original file
            // cannot be extracted, the method returns false before touching dal, and the outdated
            // DAL is returned.
            UpdateDataFileToLatestVersion(origFileName, module, ref dal, ref errorMessage);
          }
        }
        catch (Exception e)
        {
          // Any failure during the update yields ModuleStorage.Empty after the message; the
          // exception does not reach the caller.
          ShowUpdateError(string.Format(MIREVEXLocalizer.TranslateString("Unable to convert file {0} because {1}."), origFileName, e.Message));
          ms = ModuleStorage.Empty;
        }
      }

      if (ms == null)
        ms = new ModuleStorage() { Module = module, ModuleDAL = dal };

      return ms;
    }

    /// <summary>
    /// Tells the user why a session file could not be updated (kept apart so that opening a file needs no WPF).
    /// </summary>
    private static void ShowUpdateError(string message)
    {
      QMessageBox.Show(message, MIREVEXLocalizer.TranslateString("Update Session File"), QMessageBoxButton.OK);
    }

    internal static ModuleStorage BuildModuleUsingDefaultDataFileName(string origFileName, StudyMapping studyMapping, LogNotificationMessageCallback callback)
    {
      ModuleStorage ms = null;

      string message = string.Format("Building NDX file from [{0}]", origFileName);
      ShowEvent(callback, LogNotificationType.ExtractMessage, origFileName, message);
      ExTrace.WriteLineIf(trace.TraceInfo, message);

      ParsedData pd = BuildParsedData(origFileName, studyMapping, callback);
      if (pd != null)
      {
        // One NDX output name is made per working dataset, derived from the original file name.
        pd.NewFileNameList = NDX_DataReader.ChangeToNDXFileNameList(origFileName, pd.WorkingDataSets.Count);
        if (pd != null)
        {
          ms = MakeInstrumentModule(pd, callback);
          // The parsed datasets are emptied once the module has been built.
          ClearOutDataset(pd);
        }
      }

      return ms;
    }

    /// <summary>
    /// Used by the schema update: it parses the original file but targets the single name
    /// newFileName. A keepSessionIndex of -1 keeps all sessions; any other value keeps only that
    /// one.
    /// </summary>
    internal static ModuleStorage BuildModuleWithFileRename(string origFileName, string newFileName, int keepSessionIndex, LogNotificationMessageCallback callback)
    {
      ModuleStorage ms = null;

      string message = string.Format("Building NDX file from [{0}]", origFileName);
      ShowEvent(callback, LogNotificationType.ExtractMessage, origFileName, message);
      ExTrace.WriteLineIf(trace.TraceInfo, message);

      ParsedData pd = BuildParsedData(origFileName, callback);
      if (pd != null)
      {
        pd.NewFileNameList = new List<string>() { newFileName };
        if (keepSessionIndex != KEEP_ALL_SESSIONS)
        {
          // Get rid of the unwanted data from the log manager list & working sets
          for (int i = pd.LogManagerList.Count - 1; i >= 0; i--)
          {
            // Walking backwards keeps the indices of entries not yet visited stable; with three
            // sessions and keepSessionIndex 1, entries 2 and then 0 are removed. Both lists are
            // trimmed in step, so they must be parallel.
            if (keepSessionIndex != i)
            {
              pd.LogManagerList.RemoveAt(i);
              pd.WorkingDataSets.RemoveAt(i);
            }
          }
        }

        ms = MakeInstrumentModule(pd, callback);
        ClearOutDataset(pd);
      }

      return ms;
    }

    /// <summary>
    /// Builds a module from only the first working dataset of a file, with no callback and no study
    /// mapping. The Count check is needed because RemoveRange(1, -1) on an empty list would throw;
    /// with exactly one dataset, nothing is removed.
    /// </summary>
    public static ModuleStorage ParseFileSetCombineBase(string fileName)
    {
      ParsedData pd = BuildParsedData(fileName, null);

      // Here we need to hide the base tables so we get a good merge
      // - new database starts off with 1 table (the base table).  
      if (pd.WorkingDataSets.Count > 0)
        pd.WorkingDataSets.RemoveRange(1, pd.WorkingDataSets.Count - 1);
      pd.NewFileNameList = NDX_DataReader.ChangeToNDXFileNameList(fileName, pd.WorkingDataSets.Count);

      ModuleStorage ms = MakeInstrumentModule(pd, null);
      ClearOutDataset(pd);

      return ms;
    }

    /// <summary>
    /// This method is intended for updating DMDDataGrid tables into the latest version. 
    /// The actual version of the table is determined by the SchemaVerion property of QBaseModule
    /// </summary>
    /// <param name="directoryName"></param>
    public static int RebuildNDXFiles(string directoryName, LogNotificationMessageCallback callback, bool recursiveSearch)
    {
      // Returns how many files were queued, not how many finished; the rebuilds run later on
      // thread-pool threads.
      int totalFiles = 0;

      if (recursiveSearch)
      {
        // Process sub directories
        string[] directories = Directory.GetDirectories(directoryName);
        foreach (string dir in directories)
        {
          // Subdirectories are handled before this directory's own files.
          totalFiles += RebuildNDXFiles(dir, callback, true);
        }
      }

      foreach (string pattern in FilePatterns)
      {
        totalFiles += ScheduleFilesToBeRebuilt(directoryName, callback, pattern);
      }

      return totalFiles;
    }

    private static int ScheduleFilesToBeRebuilt(string directoryName, LogNotificationMessageCallback callback, string pattern)
    {
      string[] fileNames = Directory.GetFiles(directoryName, pattern);
      int total = fileNames.Length;
      foreach (string fileName in fileNames)
      {
        // Each file gets its own work item, with the file name and callback packed into an object
        // array that ForceRebuildFile unpacks; the callback therefore runs on pool threads,
        // possibly several at once.
        ThreadPool.QueueUserWorkItem(ForceRebuildFile, new object[] { fileName, callback });
      }

      return total;
    }

    private static void ForceRebuildFile(object state)
    {
      string fileName = (string)((object[])state)[0];
      LogNotificationMessageCallback callback = (LogNotificationMessageCallback)((object[])state)[1];
      QBaseModule module = null;

      try
      {
        string extension = Path.GetExtension(fileName);
        // If we are given a raw file - build & parse & rebuild the ndx file
        if (string.Compare(extension, NDX_DataReader.NDXDatabaseExtension, true) != 0)
        {
          BuildModuleUsingDefaultDataFileName(fileName, null, callback);
        }
        else
        {
          // NDX files are always rebuilt here, whatever their schema version, unlike
          // LoadModuleFromNDX, which rebuilds only on a mismatch.
          DeviceModelTypes deviceType = (DeviceModelTypes)NDX_DataReader.FindDeviceID(fileName);
          module = ModuleFromDeviceType(deviceType);
          if (module == null)
          {
            ShowEvent(callback, LogNotificationType.ExtractError, fileName, MIREVEXLocalizer.TranslateString("Failed to parse file"), 0);
            return;
          }

          // Translate the ndx file into memory
          BaseModuleDAL dal = module.MakeEmptyDAL();
          dal.LoadNDXFile(fileName, fileName, callback);

          string errorMessage = string.Empty;
          UpdateDataFileToLatestVersion(fileName, module, ref dal, ref errorMessage);
        }
      }
      catch (Exception e)
      {
        // Errors thrown while rebuilding are reported with progress 0 and still followed by
        // ExtractComplete; only the unknown-device path above returns before that event.
        ShowEvent(callback, LogNotificationType.ExtractError, fileName, e.Message, 0);
      }

      ShowEvent(callback, LogNotificationType.ExtractComplete, fileName, null, 0);
    }

    private static ParsedData BuildParsedData(string origFileName, LogNotificationMessageCallback callback)
    {
      return BuildParsedData(origFileName, null, callback);
    }

    // This method looks at the file name 
    private static ParsedData BuildParsedData(string origFileName, StudyMapping studyMapping, LogNotificationMessageCallback callback)
    {
      ParsedData pd = null;
      string ext = Path.GetExtension(origFileName);
      // Extension matching ignores case through ToUpper; an unknown extension is only traced and
      // yields null, which callers must handle.
      switch (ext.ToUpper())
      {
        case SES_FILE_EXTENSION:
          pd = ParseSESFile(origFileName, callback);
          break;
        case NFD_FILE_EXTENSION:
          pd = ParseNFDFile(origFileName, callback);
          break;
        case Q3F_FILE_EXTENSION:
          pd = ParseQ3FFile(origFileName, callback);
          break;
        case QTF_FILE_EXTENSION:
          pd = ParseTaltaTiaFile(origFileName, callback);
          break;
        case QT2_FILE_EXTENSION:
          pd = ParseTaltaTia2File(origFileName, callback);
          break;
        default:
          string message = string.Format(MIREVEXLocalizer.TranslateString("Failed to load file [{0}] - Unknown file type"), origFileName);
          ExTrace.WriteLineIf(trace.TraceError, message);
          break;
      }

      // The study mapping travels with the parsed data; it is null for every caller except
      // BuildAndLoadModule and BuildModuleUsingDefaultDataFileName.
      if (pd != null)
        pd.StudyMapping = studyMapping;
      return pd;
    }


    private static ParsedData ParseSESFile(string fileName, LogNotificationMessageCallback callback)
    {
      SESFileParser sesParser = new SESFileParser();
      return sesParser.ParseFile(fileName, callback);
    }

    private static ParsedData ParseNFDFile(string fileName, LogNotificationMessageCallback callback)
    {
      NFDFileParser nfdParser = new NFDFileParser();
      return nfdParser.ParseFile(fileName, callback);
    }

    private static ParsedData ParseQ3FFile(string fileName, LogNotificationMessageCallback callback)
    {
      Q3FFileParser q3fParser = new Q3FFileParser();
      return q3fParser.ParseFile(fileName, callback);
    }

    private static ParsedData ParseTaltaTiaFile(string fileName, LogNotificationMessageCallback callback)
    {
      QTFFileParser qtfParser = new QTFFileParser();
      return qtfParser.ParseFile(fileName, callback);
    }

    private static ParsedData ParseTaltaTia2File(string fileName, LogNotificationMessageCallback callback)
    {
      QT2FileParser qt2Parser = new QT2FileParser();
      return qt2Parser.ParseFile(fileName, callback);
    }

    /// <summary>
    /// Cleanup routine to make sure and kill the dataset's created by the ZipLogManagers.
    /// </summary>
    /// <param name="pd"></param>
    private static void ClearOutDataset(ParsedData pd)
    {
      // Cleanup the DataSet objects since they look to produce a memory leak with the way
      // DMSDataSets are created
      if (pd.WorkingDataSets != null)
      {
        foreach (DMSDataSet ds in pd.WorkingDataSets)
        {
          ds.Clear();
        }

        pd.WorkingDataSets.Clear();
      }

      if (pd.NewFileNameList != null)
        pd.NewFileNameList.Clear();
    }

    private static ModuleStorage MakeInstrumentModule(ParsedData pd, LogNotificationMessageCallback callback)
    {
      if (pd == null)
        throw new Exception(MIREVEXLocalizer.TranslateString("Unsupported device type found"));

      // Look up the appropriate DataConverter
      QBaseModule module = ModuleFromDeviceType(pd.DeviceType);
      if (module == null)
      {
        foreach (ManageLogData log in pd.LogManagerList)
          log.CleanUpFiles();
        // When no module supports the device, the parser's log-data files are cleaned up before
        // the exception is thrown.
        throw new Exception(MIREVEXLocalizer.TranslateString("Unsupported device type") + ": " + pd.DeviceType);
      }


      ModuleStorage ms = null;
      // Convert to our runtime object tables
      List<NDX_DataReader> dataReaders = module.Converter.BuildTables(pd, callback);

      // If we parsed out something
      if (dataReaders.Count > 0)
      {
        // Only the first reader is loaded into the DAL; any further readers are not loaded here.
        // An empty list leaves the result null.
        NDX_DataReader dr = dataReaders[0];
        BaseModuleDAL dal = module.MakeEmptyDAL();
        dal.LoadNDXFile(dr, callback);
        dal.UpdateDataSet(dal.WorkingDataSet);

        ms = new ModuleStorage() { Module = module, ModuleDAL = dal };
      }

      return ms;
    }

    #endregion

    public static ModuleStorage BuildAndLoadModule(string origFileName)
    {
      return BuildAndLoadModule(origFileName, null, null);
    }

    public static ModuleStorage BuildAndLoadModule(string origFileName, StudyMapping studyMapping)
    {
      return BuildAndLoadModule(origFileName, studyMapping, null);
    }

    /// <summary>
    /// Chooses by extension: anything that is not NDX is parsed and converted, while an NDX file is
    /// loaded directly. Exceptions are always traced and then swallowed, so a failure shows only as
    /// a null result, or as ModuleStorage.Empty when an update was refused.
    /// </summary>
    public static ModuleStorage BuildAndLoadModule(string origFileName, StudyMapping studyMapping, LogNotificationMessageCallback callback)
    {
      ModuleStorage ms = null;

      string extension = Path.GetExtension(origFileName);
      // If the file has the .ndx database - go directly from NDX File into memory ...
      if (string.Compare(extension, NDX_DataReader.NDXDatabaseExtension, true) != 0)
      {
        try
        {
          ms = BuildModuleUsingDefaultDataFileName(origFileName, studyMapping, callback);
        }
        catch (Exception ex)
        {
          ExTrace.WriteLineIf(true, "Failed to build file: '" + origFileName + "' because: " + ex.Message);
        }
      }
      else
      {
        try
        {
          ms = LoadModuleFromNDX(origFileName, origFileName, callback);
        }
        catch (Exception ex)
        {
          ExTrace.WriteLineIf(true, "Failed to load file: '" + origFileName + "' because: " + ex.Message);
        }
      }

      return ms;
    }

    public static void RebuildNDXFilesWithUI(List<string> directoryNames, bool recursiveSearch)
    {
      ConversionProgressWindow conversionWindow = new ConversionProgressWindow() { DirectoryNames = directoryNames, RecursiveSearch = recursiveSearch };
      conversionWindow.ShowDialog();
    }

    /// <summary>
    /// Returns the schema version of the first module that supports the device, or -1 when none
    /// does.
    /// </summary>
    public static int FindInstrumentSchemaVersion(DeviceModelTypes deviceType)
    {
      int schemaVersion = -1;

      foreach (QBaseModule module in Modules)
      {
        if (module.SupportsDeviceType(deviceType))
        {
          schemaVersion = module.SchemaVersion;
          break;
        }
      }

      return schemaVersion;
    }

    private static List<RosterGroup> _rosterGroups = null;
    /// <summary>
    /// Built once and cached. Groups with a ParentType are attached under their parent's group and
    /// the rest become roots; only the root list is sorted. Each parent type must itself be a key
    /// of the mapping, or the indexer throws KeyNotFoundException.
    /// </summary>
    public static List<RosterGroup> GetMetadataRoster()
    {
      if (_rosterGroups == null)
      {
        _rosterGroups = new List<RosterGroup>();
        Dictionary<Type, RosterGroup> mapping = BuildRosterGroupMapping();

        foreach (RosterGroup rg in mapping.Values)
        {
          Type parentType = rg.ParentType;
          if (parentType != null)
          {
            RosterGroup parent = mapping[parentType];
            parent.Groups.Add(rg);
            rg.ParentGroup = parent;
          }
          else
          {
            _rosterGroups.Add(rg);
          }
        }
        _rosterGroups.Sort();
      }

      return _rosterGroups;
    }

    /// <summary>
    /// The first match wins, so when several modules support one device type, the order of Modules,
    /// set by the assembly file order in the static constructor, decides.
    /// </summary>
    public static QBaseModule ModuleFromDeviceType(DeviceModelTypes deviceType)
    {
      QBaseModule module = null;

      foreach (QBaseModule mod in Modules)
      {
        if (mod.SupportsDeviceType(deviceType))
        {
          module = mod;
          break;
        }
      }

      return module;
    }

    /// <summary>
    /// Exceptions from the callback are swallowed, so a failing listener cannot stop parsing or
    /// rebuilding; a null callback means no reporting.
    /// </summary>
    private static void ShowEvent(LogNotificationMessageCallback callback, LogNotificationType eventType, string name, string message, int progress)
    {
      if (callback != null)
      {
        try
        {
          callback(eventType, name, message, progress);
        }
        catch { }
      }
    }
    /// <summary>
    /// Same as the overload above, with progress -1 where no progress value applies.
    /// </summary>
    private static void ShowEvent(LogNotificationMessageCallback callback, LogNotificationType eventType, string fileName, string message)
    {
      if (callback != null)
      {
        try
        {
          callback(eventType, fileName, message, -1);
        }
        catch { }
      }
    }

    private static Dictionary<Type, RosterGroup> _rosterMap = null;
    /// <summary>
    /// Unlike the static constructor, this includes QBaseModule itself and abstract subclasses,
    /// mapping each type to its roster table. The map is built once and cached; Dictionary.Add
    /// throws if the same Type is met twice.
    /// </summary>
    public static Dictionary<Type, RosterGroup> BuildRosterGroupMapping()
    {
      if (_rosterMap == null)
      {
        _rosterMap = new Dictionary<Type, RosterGroup>();
        Type baseType = typeof(QBaseModule);
        foreach (string fileName in ModuleFileNames())
        {
          // Files whose path contains either of these names are not loaded at all.
          if (fileName.Contains("IKVM") || fileName.Contains("fop-0.95"))
            continue;

          // An assembly that can't be loaded or give up its types holds no module (as in the constructor).
          Type[] types;
          try
          {
            types = Assembly.LoadFrom(fileName).GetTypes();
          }
          catch
          {
            continue;
          }

          foreach (Type t in types)
          {
            if (t == baseType || t.IsSubclassOf(baseType))
            {
              RosterGroup rg = QBaseModule.FindRosterTable(t);
              _rosterMap.Add(t, rg);
            }
          }
        }
      }

      return _rosterMap;
    }

    /// <summary>
    /// Rebuilds an out-of-date NDX file from the original raw file embedded in it, keeping the same
    /// file name, session index and IDs. The order matters: the preserved data and the session and
    /// study IDs must be read before dal.Cleanup, and the rebuilt DAL's new IDs are mapped back to
    /// the old ones so the restored data refers to them. Returns false only when the original
    /// cannot be extracted; dal is then left loaded and unchanged.
    /// </summary>
    private static bool UpdateDataFileToLatestVersion(string origFileName, QBaseModule module, ref BaseModuleDAL dal, ref string errorMessage)
    {
      // Save off the folder containing the Session file - and the session file name
      string directory = Path.GetDirectoryName(origFileName);
      // The extracted raw file is expected in the same folder, under the name recorded in the DAL.
      string origSessionFileName = Path.Combine(directory, Path.GetFileName(dal.OrigFileName));

      // Save off the session order so we can properly restore
      int desiredSessionIndex = dal.SessionIndex;

      // Capture the data before DataMod Specific data that is going to be preserved after a rebuild
      RebuildStorage databaseCopy = dal.CaptureDataWorthPreservingOverARebuild();

      // Restore the original session file from the OrigFileName contained within the Session File
      if (!dal.ExtractOriginalFile(directory, ref errorMessage))
      {
        return false;
      }

      // Get both the Session ID and the Study ID's prior to unloading the dal file
      Guid prevSessionID = dal.LoadSessionID();
      List<Guid> prevStudyID = dal.LoadStudyIDList(prevSessionID);

      // Unload the file
      dal.Cleanup();
      dal = null;

      // Create a backup of the session file before reconverting
      string backupFileName = Path.ChangeExtension(origFileName, ".bak");
      try
      {
        if (File.Exists(backupFileName))
          File.Delete(backupFileName);
        // The backup is best effort: a failed delete or copy is ignored and the rebuild goes
        // ahead.
        File.Copy(origFileName, backupFileName);
      }
      catch { }

      // Rebuild the file - 
      ModuleStorage ms = BuildModuleWithFileRename(origSessionFileName, origFileName, desiredSessionIndex, null);
      dal = ms.ModuleDAL;

      // Get the new Session ID and Study ID
      Guid newSessionID = dal.LoadSessionID();
      List<Guid> newStudyID = dal.LoadStudyIDList(newSessionID);
      Dictionary<Guid, Guid> overrideStudyIDMap = new Dictionary<Guid, Guid>();
      overrideStudyIDMap.Add(newSessionID, prevSessionID);
      // IDs are paired by position, so the i-th new study ID maps to the i-th old one, alongside
      // the new session mapped to the old session. newStudyID needs at least as many entries as
      // prevStudyID, or indexing throws.
      for (int i = 0; i < prevStudyID.Count; i++)
      {
        overrideStudyIDMap.Add(newStudyID[i], prevStudyID[i]);
      }

      dal.RestoreDataWorthPreservingOverARebuild(databaseCopy, overrideStudyIDMap);

      // Change the old file - move the new file to the old file
      if (string.Compare(dal.FileName, origFileName, true) != 0)
      {
        try
        {
          // If the rebuilt DAL lives in a different file, the original is deleted and the new file
          // moved into its place; failures here are ignored and true is still returned.
          File.Delete(origFileName);
          File.Move(dal.FileName, origFileName);
        }
        catch { }
      }

      return true;
    }
  }
}
