/*
 * The Edge module: the noise family's module for the Edge dosimeters (Edge and Edge eg 5). Their session files
 * (.SES) are converted by EdgeConvertRecording into session files that EdgeDAL reads, their panels come from
 * EdgePanelCreator, their downloads and memory clears from EdgeDownloadPanel and their setups from
 * EdgeSetupControl. Both models share one system template (shipped in Templates), which opens the information
 * and general data panels; the user's default template is kept in the settings. Hearing protection is the noise
 * family's evaluation. Also here: the download events and confirmations of the Edge extractor.
 */
using System.Collections.Generic;
using System.Reflection;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.Config.Properties;
using MIREVEX.NoiseFamilyModule;

namespace MIREVEX.EdgeModule
{
    /// <summary>
    /// Kinds of progress and failure reported through DownloadEvent, covering both the download
    /// stage and the extraction stage, plus an overall Complete and a CommunicationError.
    /// </summary>
    public enum EventType
    {
        DownloadStart,
        DownloadPercent,
        DownloadComplete,
        DownloadError,
        ExtractStart,
        ExtractMessage,
        ExtractComplete,
        ExtractError,
        Complete,
        CommunicationError
    }

    /// <summary>
    /// Callback that pairs an EventType with an untyped payload; nothing in the signature fixes the
    /// payload's type, so a handler has to cast Parameter according to the event kind it receives.
    /// </summary>
    public delegate void DownloadEvent(EventType type, object Parameter);

    public enum ConfirmType
    {
        ExtractUnrecognizedData
    }

    /// <summary>
    /// Asks the user a question during extraction and returns the chosen message box result.
    /// </summary>
    public delegate MIREVEX.Controls.QMessageBoxResult DownloadConfirm(ConfirmType type, object Parameter);

    public class EdgeModule : NoiseModule
    {
        private const string _deviceName = "Edge";
        private const string _eg5Name = "Edge eg 5";
        private const string _iconName = "Edge.png";
        private const string _systemTemplateName = "Edge System Template";

        /// <summary>
        /// Name of the assembly that contains this class; it is handed to the base constructor as
        /// the module name.
        /// </summary>
        private static readonly string _moduleName = Assembly.GetExecutingAssembly().GetName().Name;
        /// <summary>
        /// Read once when the type is initialized, from the embedded resource
        /// "&lt;namespace&gt;.Templates.Edge System Template.xml". Every template method below
        /// returns this one string whatever device type is passed, so both models share it.
        /// </summary>
        private static readonly string _systemTemplate =
            LoadResourceFromAssembly(Assembly.GetExecutingAssembly(), typeof(EdgeModule).Namespace + ".Templates." + _systemTemplateName + ".xml");
        /// <summary>
        /// Static, so one list serves every EdgeModule instance; it is built on the first ModelList
        /// read.
        /// </summary>
        private static List<DeviceImageAndInfo> _modelList;
        /// <summary>
        /// Static roster group named "Edge" with an empty entry list; ParentType is the direct base
        /// class of EdgeModule.
        /// </summary>
        private static RosterGroup Roster = new RosterGroup(_deviceName)
        {
            ParentType = typeof(EdgeModule).BaseType,
            Entries = new List<RosterEntryBase>()
        };

        private IDownloadManager _downloadManager;
        private ISetupInfo _setupPanel;

        public EdgeModule()
            : base(_deviceName, new EdgeConvertRecording(), new EdgePanelCreator(), _moduleName, _iconName, new EdgeDAL())
        { }

        public override string RosterName
        {
            get { return _deviceName; }
        }

        public override IDownloadManager DownloadManager
        {
            get
            {
                // Created on first access and reused afterwards, so every caller sees the same
                // download panel.
                if (_downloadManager == null)
                {
                    _downloadManager = new EdgeDownloadPanel();
                }
                return _downloadManager;
            }
        }

        public override ISetupInfo SetupPanel
        {
            get
            {
                if (_setupPanel == null)
                {
                    // Reads the DownloadManager property rather than the field so the panel exists
                    // before the cast; the cast succeeds because that getter creates an
                    // EdgeDownloadPanel.
                    _setupPanel = new EdgeSetupControl((EdgeDownloadPanel)DownloadManager);
                }
                return _setupPanel;
            }
        }

        public override int SchemaVersion
        {
            get { return EdgeDAL.EdgeSchemaVersion; }
        }

        public override List<DeviceImageAndInfo> ModelList
        {
            get
            {
                if (_modelList == null)
                {
                    // Both entries use the same icon and differ only in display name and model
                    // type.
                    _modelList = new List<DeviceImageAndInfo>
                    {
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), _deviceName, DeviceModelTypes.Edge),
                        new DeviceImageAndInfo(LoadImage("Images/" + _iconName), _eg5Name, DeviceModelTypes.Edge_eg_5)
                    };
                }
                return _modelList;
            }
        }

        public override bool SupportsDeviceType(DeviceModelTypes modelType)
        {
            // Only the two models listed in ModelList are accepted.
            return modelType == DeviceModelTypes.Edge || modelType == DeviceModelTypes.Edge_eg_5;
        }

        public override DMS.DataTables.DMSDataSet MakeDataSet()
        {
            // A throwaway EdgeDAL is created just to build the data set.
            return new EdgeDAL().MakeDataSet();
        }

        public override BaseModuleDAL MakeEmptyDAL()
        {
            return new EdgeDAL();
        }

        #region ITemplates

        public override string GetDefaultTemplateName(DeviceModelTypes deviceTypeID)
        {
            // The device type is ignored, so both models share one stored default name.
            return SelectTemplateName(Settings.Default.EdgeDefaultTemplate, _systemTemplateName);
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
            Settings.Default.EdgeDefaultTemplate = templateName;
            // Saving right away keeps the new default across restarts.
            Settings.Default.Save();
        }

        public override string GetDefaultTemplate(DeviceModelTypes deviceTypeID)
        {
            // Passes the stored default name together with the system template XML to
            // LoadALLELINTemplate.
            return LoadALLELINTemplate(Settings.Default.EdgeDefaultTemplate, _systemTemplate);
        }

        #endregion

        /// <summary>
        /// Hides the inherited member of the same name, so this roster is returned only when the
        /// call is made through EdgeModule.
        /// </summary>
        public static new RosterGroup GetRosterTable()
        {
            return Roster;
        }
    }
}
