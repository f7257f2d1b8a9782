/*
 * The TaltaTia II module: its .QT2 reports are converted into session files by
 * TaltaTiaIIConvertRecording and read through TaltaTiaIIDAL; its panels come from
 * TaltaTiaIIPanelCreator and its downloads from TaltaTiaIIDownloadPanel. The instrument has no setup
 * that the program sends, so the module has no setup panel. The system template (shipped in
 * Templates) opens the information and general data panels; the user's default template is kept in
 * the settings.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using DMS.DataTables;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.Config.Properties;
using MIREVEX.HeatStressFamilyModule;

namespace MIREVEX.TaltaTiaIIModule
{
    /// <summary>
    /// Each instance builds its own converter, panel creator and DAL, while the model list, roster
    /// and system template are static and shared.
    /// </summary>
    public class TaltaTiaIIModule : HeatStressModule
    {
        private const string _deviceName = "TaltaTia II";
        private const string _iconName = "TaltaTiaII.png";
        private const string _systemTemplateName = "TaltaTia II System Template";

        /// <summary>
        /// The simple name of this assembly, passed to the base as the module name.
        /// </summary>
        private static readonly string _moduleName = Assembly.GetExecutingAssembly().GetName().Name;
        /// <summary>
        /// Read once, when the type is initialized, from the embedded resource
        /// "MIREVEX.TaltaTiaIIModule.Templates.TaltaTia II System Template.xml", built from the
        /// namespace, the folder and _systemTemplateName.
        /// </summary>
        private static readonly string _systemTemplate =
            LoadResourceFromAssembly(Assembly.GetExecutingAssembly(), typeof(TaltaTiaIIModule).Namespace + ".Templates." + _systemTemplateName + ".xml");
        /// <summary>
        /// Filled on the first read of ModelList and reused by every instance after that.
        /// </summary>
        private static List<DeviceImageAndInfo> _modelList;
        /// <summary>
        /// ParentType resolves to HeatStressModule, the base type of this class; the group starts
        /// with an empty entry list.
        /// </summary>
        private static RosterGroup Roster = new RosterGroup(_deviceName)
        {
            ParentType = typeof(TaltaTiaIIModule).BaseType,
            Entries = new List<RosterEntryBase>()
        };

        private IDownloadManager _downloadManager;

        public TaltaTiaIIModule()
            : base(_deviceName, new TaltaTiaIIConvertRecording(), new TaltaTiaIIPanelCreator(), _moduleName, _iconName, new TaltaTiaIIDAL())
        { }

        public override string RosterName
        {
            get { return _deviceName; }
        }

        public override IDownloadManager DownloadManager
        {
            get
            {
                // The download panel is created on first access and the same panel is returned on
                // every later access.
                if (_downloadManager == null)
                {
                    _downloadManager = new TaltaTiaIIDownloadPanel();
                }
                return _downloadManager;
            }
        }

        public override ISetupInfo SetupPanel
        {
            // Callers receive null here and must cope with a module that has no setup panel.
            get { return null; }
        }

        public override int SchemaVersion
        {
            // Always 1, taken from the static GetSchemaVersion.
            get { return GetSchemaVersion(); }
        }

        public override List<DeviceImageAndInfo> ModelList
        {
            get
            {
                // The list has a single entry: the icon from "Images/TaltaTiaII.png", the device
                // name and the AlleNia_II model type.
                if (_modelList == null)
                {
                    _modelList = new List<DeviceImageAndInfo>
                    {
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), _deviceName, DeviceModelTypes.AlleNia_II)
                    };
                }
                return _modelList;
            }
        }

        public override bool SupportsDeviceType(DeviceModelTypes modelType)
        {
            // Only AlleNia_II is accepted, the same model type that ModelList offers.
            return modelType == DeviceModelTypes.AlleNia_II;
        }

        /// <summary>
        /// Hearing protection does not apply to heat stress.
        /// </summary>
        public override HPDHelper HPDEvaulation(BaseModuleDAL dal, bool isSession, Guid ID)
        {
            return new HPDHelper();
        }

        public override DMSDataSet MakeDataSet()
        {
            // A fresh DAL builds the set, so the returned set is not tied to the DAL this module
            // passed to its base.
            return new TaltaTiaIIDAL().MakeDataSet();
        }

        public override BaseModuleDAL MakeEmptyDAL()
        {
            // The new DAL has no set yet; MakeDataSet must run on it before its calibration
            // methods can cast _tables.
            return new TaltaTiaIIDAL();
        }

        #region ITemplates

        public override string GetDefaultTemplateName(DeviceModelTypes deviceTypeID)
        {
            // deviceTypeID is ignored; the name saved in the settings and the system template name
            // are handed to SelectTemplateName to choose between.
            return SelectTemplateName(Settings.Default.TaltaTiaIIDefaultTemplate, _systemTemplateName);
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
            Settings.Default.TaltaTiaIIDefaultTemplate = templateName;
            // Saving at once keeps the choice for later runs of the program.
            Settings.Default.Save();
        }

        public override string GetDefaultTemplate(DeviceModelTypes deviceTypeID)
        {
            // The saved template name is loaded, with the system template XML passed along as the
            // alternative.
            return LoadALLELINTemplate(Settings.Default.TaltaTiaIIDefaultTemplate, _systemTemplate);
        }

        #endregion

        public static RosterGroup GetRosterTable()
        {
            // Returns the one static group shared by all instances, not a copy.
            return Roster;
        }

        public static int GetSchemaVersion()
        {
            return 1;
        }
    }
}
