/*
 * The NoisePro module: its memory downloads (.nfd) are read by the module manager's NFDFileParser,
 * converted into session files by NPConvertRecording and read through NP_DAL; its panels come from
 * NoiseProPanelCreator, its downloads from NPDownloadControl (through the setup panel) and its
 * setups and profiles from NPSetupPanel. The four models (NoisePro, DL, DLX, DLX-1) share one
 * system template (shipped in Templates), which opens the information and general data panels; the
 * user's default template is kept in the settings. Hearing protection is the noise family's evaluation.
 */
using System.Collections.Generic;
using System.Reflection;
using DMS.DataTables;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.Config.Properties;
using MIREVEX.NoiseFamilyModule;

namespace MIREVEX.NoiseProModule
{
    /// <summary>
    /// Builds the NoisePro module by passing the device name, converter, panel creator, assembly
    /// name, icon and a fresh NP_DAL to NoiseModule. Each instance makes its download and setup
    /// panels on first use. The model list, roster and system template are statics shared by every
    /// instance.
    /// </summary>
    public class NoiseProModule : NoiseModule
    {
        private const string _deviceName = "NoisePro";
        private const string _iconName = "NoisePro.png";
        private const string _systemTemplateName = "NoisePro System Template";

        private static readonly string _moduleName = Assembly.GetExecutingAssembly().GetName().Name;
        /// <summary>
        /// Read once, when the type is first used, from the embedded resource whose name is built
        /// from the namespace, for example "MIREVEX.NoiseProModule.Templates.NoisePro System
        /// Template.xml". GetSystemTemplate and GetDefaultTemplate both hand out this same text.
        /// </summary>
        private static readonly string _systemTemplate =
            LoadResourceFromAssembly(Assembly.GetExecutingAssembly(), typeof(NoiseProModule).Namespace + ".Templates." + _systemTemplateName + ".xml");
        private static List<DeviceImageAndInfo> _modelList;
        /// <summary>
        /// ParentType is the class this module derives from (NoiseModule). GetRosterTable returns
        /// this one instance, and its entry list starts empty.
        /// </summary>
        private static RosterGroup Roster = new RosterGroup(_deviceName)
        {
            ParentType = typeof(NoiseProModule).BaseType,
            Entries = new List<RosterEntryBase>()
        };

        private IDownloadManager _downloadManager;
        private ISetupInfo _setupPanel;

        public NoiseProModule()
            : base(_deviceName, new NPConvertRecording(), new NoiseProPanelCreator(), _moduleName, _iconName, new NP_DAL())
        { }

        public override string RosterName
        {
            get { return _deviceName; }
        }

        public override IDownloadManager DownloadManager
        {
            get
            {
                // Made on the first read and then reused, so each module instance keeps a single
                // download panel.
                if (_downloadManager == null)
                {
                    _downloadManager = new NPDownloadPanel();
                }
                return _downloadManager;
            }
        }

        public override ISetupInfo SetupPanel
        {
            get
            {
                // Same pattern as the download panel: one NPSetupPanel per module instance, made
                // on the first read.
                if (_setupPanel == null)
                {
                    _setupPanel = new NPSetupPanel();
                }
                return _setupPanel;
            }
        }

        public override int SchemaVersion
        {
            // Goes through the static GetSchemaVersion, so instance and static callers both get
            // NP_DAL.NPSchemaVersion.
            get { return GetSchemaVersion(); }
        }

        public override List<DeviceImageAndInfo> ModelList
        {
            get
            {
                // Built once and shared across instances. All four entries use the same icon and
                // differ only in display name and model type, which match the four types
                // SupportsDeviceType accepts.
                if (_modelList == null)
                {
                    _modelList = new List<DeviceImageAndInfo>
                    {
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), NoiseProInfo.NoiseProName, DeviceModelTypes.NoisePro),
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), NoiseProInfo.NoiseProDLName, DeviceModelTypes.NoisePro_DL),
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), NoiseProInfo.NoiseProDLXName, DeviceModelTypes.NoisePro_DLX),
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), NoiseProInfo.NoiseProDLX1Name, DeviceModelTypes.NoisePro_DLX_1)
                    };
                }
                return _modelList;
            }
        }

        public override bool SupportsDeviceType(DeviceModelTypes modelType)
        {
            return modelType == DeviceModelTypes.NoisePro || modelType == DeviceModelTypes.NoisePro_DL
                || modelType == DeviceModelTypes.NoisePro_DLX || modelType == DeviceModelTypes.NoisePro_DLX_1;
        }

        public override DMSDataSet MakeDataSet()
        {
            // A throwaway NP_DAL is made only to produce the dataset; nothing else of it is kept.
            return new NP_DAL().MakeDataSet();
        }

        public override BaseModuleDAL MakeEmptyDAL()
        {
            return new NP_DAL();
        }

        #region ITemplates

        public override string GetDefaultTemplateName(DeviceModelTypes deviceTypeID)
        {
            // The model argument is not used: all four NoisePro models share the single
            // NoiseProDefaultTemplate setting, with the system template name passed alongside it.
            return SelectTemplateName(Settings.Default.NoiseProDefaultTemplate, _systemTemplateName);
        }

        public override string GetSystemTemplateName(DeviceModelTypes deviceTypeID)
        {
            return _systemTemplateName;
        }

        public override string GetSystemTemplate(DeviceModelTypes deviceTypeID)
        {
            return _systemTemplate;
        }

        public override void SetDefaultTemplateName(DeviceModelTypes deviceTypeID, string templateName)
        {
            // Saved at once, so the choice persists, and it changes the default for every NoisePro
            // model at the same time.
            Settings.Default.NoiseProDefaultTemplate = templateName;
            Settings.Default.Save();
        }

        public override string GetDefaultTemplate(DeviceModelTypes deviceTypeID)
        {
            // Passes the stored template name together with the embedded system template text.
            return LoadALLELINTemplate(Settings.Default.NoiseProDefaultTemplate, _systemTemplate);
        }

        #endregion

        /// <summary>
        /// Being static, this hides the base class's GetRosterTable instead of overriding it.
        /// Callers get this roster only when they call it through the NoiseProModule type.
        /// </summary>
        public static new RosterGroup GetRosterTable()
        {
            return Roster;
        }

        public static int GetSchemaVersion()
        {
            return NP_DAL.NPSchemaVersion;
        }
    }
}
