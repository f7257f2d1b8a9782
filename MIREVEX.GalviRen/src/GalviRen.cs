/*
 * The module of the heat-stress monitors (TaltaTia 30 to 48N): their downloaded .qtf sessions are
 * converted into session files by TaltaTiaConvertRecording and read through TaltaTiaDAL; the panels
 * (with the stay time and thermal comfort calculators) come from TaltaTiaPanelCreator and the
 * downloads from TaltaTiaDownloadPanel. The monitors' setup is not sent by the program, so the module
 * has no setup panel. The system template (shipped in Templates) opens the information and general
 * data panels; the user's default template is kept in the settings.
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

namespace MIREVEX.GalviRen
{
    /// <summary>
    /// Every model this module supports shares the static fields below: the template text, the
    /// model list and the roster are built once per process and never per instance.
    /// </summary>
    public class GalviRen : HeatStressModule
    {
        private const string _deviceName = "TaltaTia";
        private const string _iconName = "TaltaTia.png";
        private const string _systemTemplateName = "TaltaTia System Template";

        private static readonly string _moduleName = Assembly.GetExecutingAssembly().GetName().Name;
        /// <summary>
        /// Read once, when the type is first used, from the embedded resource built from the
        /// namespace, "Templates", the template name and ".xml", here
        /// "MIREVEX.GalviRen.Templates.TaltaTia System Template.xml".
        /// </summary>
        private static readonly string _systemTemplate =
            LoadResourceFromAssembly(Assembly.GetExecutingAssembly(), typeof(GalviRen).Namespace + ".Templates." + _systemTemplateName + ".xml");
        /// <summary>
        /// Filled on the first ModelList read and then returned as the same list to every instance.
        /// </summary>
        private static List<DeviceImageAndInfo> _modelList;
        /// <summary>
        /// Returned by GetRosterTable as one shared object; its parent type is HeatStressModule,
        /// the base class of GalviRen, and it starts with no entries.
        /// </summary>
        private static RosterGroup Roster = new RosterGroup(_deviceName)
        {
            ParentType = typeof(GalviRen).BaseType,
            Entries = new List<RosterEntryBase>()
        };

        private IDownloadManager _downloadManager;

        public GalviRen()
            : base(_deviceName, new TaltaTiaConvertRecording(), new TaltaTiaPanelCreator(), _moduleName, _iconName, new TaltaTiaDAL())
        { }

        public override string RosterName
        {
            get { return _deviceName; }
        }

        public override IDownloadManager DownloadManager
        {
            get
            {
                // Each module instance creates its download panel on the first read and hands back
                // that same panel afterwards.
                if (_downloadManager == null)
                {
                    _downloadManager = new TaltaTiaDownloadPanel();
                }
                return _downloadManager;
            }
        }

        public override ISetupInfo SetupPanel
        {
            get { return null; }
        }

        public override int SchemaVersion
        {
            // Forwards to the static GetSchemaVersion, so code holding no instance gets the same
            // number, 1.
            get { return GetSchemaVersion(); }
        }

        public override List<DeviceImageAndInfo> ModelList
        {
            get
            {
                if (_modelList == null)
                {
                    // Holds only the AlleNia_36 entry with the module icon, although
                    // SupportsDeviceType accepts five models.
                    _modelList = new List<DeviceImageAndInfo>
                    {
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), _deviceName, DeviceModelTypes.AlleNia_36)
                    };
                }
                return _modelList;
            }
        }

        public override bool SupportsDeviceType(DeviceModelTypes modelType)
        {
            DeviceModelTypes[] devModels = new DeviceModelTypes[]
            {
                DeviceModelTypes.AlleNia_30,
                DeviceModelTypes.AlleNia_36,
                DeviceModelTypes.AlleNia_44,
                DeviceModelTypes.AlleNia_46,
                DeviceModelTypes.AlleNia_48N
            };
            // A model is supported only when it is in the array: AlleNia_44 gives index 2 and
            // true, and any model not listed gives -1 and false.
            return Array.IndexOf(devModels, modelType) >= 0;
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
            // A new TaltaTiaDAL is made only to build the data set, which is a fresh
            // TaltaTiaTables.
            return new TaltaTiaDAL().MakeDataSet();
        }

        public override BaseModuleDAL MakeEmptyDAL()
        {
            return new TaltaTiaDAL();
        }

        #region ITemplates

        public override string GetDefaultTemplateName(DeviceModelTypes deviceTypeID)
        {
            // The model argument is ignored here and in the other template methods, so all
            // supported models share the one TaltaTiaDefaultTemplate setting.
            return SelectTemplateName(Settings.Default.TaltaTiaDefaultTemplate, _systemTemplateName);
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
            Settings.Default.TaltaTiaDefaultTemplate = templateName;
            // Saving right away writes the new default to the user's settings, so it is kept after
            // the program restarts.
            Settings.Default.Save();
        }

        public override string GetDefaultTemplate(DeviceModelTypes deviceTypeID)
        {
            // Both the saved template name and the built-in system template text are passed in.
            return LoadALLELINTemplate(Settings.Default.TaltaTiaDefaultTemplate, _systemTemplate);
        }

        #endregion

        public static RosterGroup GetRosterTable()
        {
            return Roster;
        }

        public static int GetSchemaVersion()
        {
            return 1;
        }
    }
}
