#region NameSpaces

using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Security.Cryptography;
using System.Reflection;
using BralaNex.Diagnostics;
using System.CodeDom.Compiler;
using System.Linq;

using MIREVEX.BaseModule.Interfaces;
using MIREVEX.SESObjectLibrary;
using static MIREVEX.SESObjectLibrary.SetupFileData;
using MIREVEX.CommonClasses;
using MIREVEX.BaseModule;

using MIREVEX.SoundProModule.Setup;
using MIREVEX.SoundProModule.Communication;
using MIREVEX.SoundProModule.DataFiles;

#endregion NameSpaces

namespace MIREVEX.SoundProModule
{
    using System;
    using System.Windows.Markup;
        
    /// <summary>
    /// Setup panel for the SoundPro sound level meter
    /// </summary>
    [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
    public partial class SLMSetupPanel : System.Windows.Controls.UserControl, ISetupInfo
    {
        #region Fields

        private const int _MODIFY_IMAGE_INDEX_FALSE = 0;
        private const int _MODIFY_IMAGE_INDEX_TRUE = 1;
        private const int _DEFAULT_INDEX = 2;
        private const byte MSB_MASK = 128;
        private const byte ReverbMinTime = 5;
        private const byte ReverbMaxTime = 5;
        private const int SoundProConfigProfileVersion = 3;
        public const string ProfileFileExtension = ".xml";
        private const string DefaultSoundProProfileName = "SoundPro.xml";


        /// <summary>
        /// The ContextMenu object displayed when a setting locaton is right-clicked
        /// </summary>
        private System.Windows.Controls.ContextMenu _setDefaultMenu = new System.Windows.Controls.ContextMenu();

        /// <summary>
        /// A flag indicating if right-clicking a location should set the default
        /// </summary>
        private bool _processDefaultItems = true;

        /// <summary>
        /// Current reverb maximum measure time in seconds
        /// </summary>
        private byte _reverbMaxTime = ReverbMaxTime;

        /// <summary>
        /// The Full Pathname of Last selected profile on the computer
        /// Used to display the selected item is UserName based display structure
        /// </summary>
        private string _computerSelectedProfile = string.Empty;

        /// <summary>
        /// Event needed for ISetupInfo
        /// will need to be raised when this instance is created
        /// </summary>
        public event CreateModuleCallback OnCreateModule;

        /// <summary>
        /// the instance of SoundPro setup file communication object for this control
        /// </summary>
        private SPComm _comm;

        /// <summary>
        /// The instance of SoundPro local setup file object
        /// </summary>
        private SPSetupFile _file;

        /// <summary>
        /// The instance of SoundPro setup values object
        /// </summary>
        private SoundProSetup _setup;

        /// <summary>
        /// The instance of the trigger start and stop level pickers
        /// </summary>
        private TriggerLevelPicker _tlpStart;
        private TriggerLevelPicker _tlpStop;
        
        /// <summary>
        /// Flag indicating if the instrument is connected or not
        /// </summary>
        private bool _soundProConnected;

        /// <summary>
        /// Default instrument configuration
        /// </summary>
        private string _defaultInstrumentConfig = string.Empty;

        #endregion Fields


        #region Interface-Related code for ISetupInfo
        
        /// <summary>
        /// Name of the configuration root (i.e. "SLM", "3DB", etc.) for this setuo Info
        /// </summary>
        public string ConfigurationRootDirectoryName
        {
            get { return "SLM"; }
        }

        /// <summary>
        /// Name of the current default profile. This is a relative pathname relative the configuration directory
        /// that was provided when implementing the ISetupInfo interface
        /// </summary>
        public string CurrentDefaultProfile
        {
            get { return MIREVEX.Config.Properties.Settings.Default.SoundProDefaultProfile; }
            set { MIREVEX.Config.Properties.Settings.Default.SoundProDefaultProfile = value; }
        }

        /// <summary>
        /// Called by the ConfigurationManager so this instance can persist settings to the named profile
        /// </summary>
        /// <param name="filename">the filename (without extension) to save to</param>
        /// <param name="profileID">the ProfileID for this profile</param>
        public void ProcessSaveProfile(string filename, Guid profileID)
        {
            string profilepath = System.IO.Path.Combine(
                Config.Properties.SettingsExtensions.GetSavedSetupsFolder(Config.Properties.Settings.Default), 
                ConfigurationRootDirectoryName);
            if (string.IsNullOrEmpty(profilepath))
            {
                SetSoundProStatus(Localizer.MIREVEXLocalizer.TranslateString("Failed to save setup: Error getting saved setups folder"), StatusState.Error);
                return;
            }

            profilepath = profilepath + @"\" + filename;

            if (!profilepath.EndsWith(ProfileFileExtension, StringComparison.CurrentCultureIgnoreCase))
            {
                profilepath += ProfileFileExtension;
            }

            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            StringWriterWithEncoding stww = new StringWriterWithEncoding(sb, Encoding.UTF8);
            XmlWriter writer = XmlWriter.Create(stww, settings);
            try
            {
                writer.WriteStartDocument(true);
                writer.WriteStartElement("Profile");

                ExTrace.WriteLineIf(trace.TraceInfo, string.Format("Saving SLM profile ID."));

                ConfigurationManager.ProfileInfo profileInfo = new ConfigurationManager.ProfileInfo()
                {
                    Version = this.ProfileVersion,
                    ProfileID = profileID,
                    Device = this.ConfigurationRootDirectoryName
                };

                ConfigurationManager.WriteHeaderInfo(writer, profileInfo);

                PopulateDatabaseFromForm(writer);

                writer.WriteEndElement();
                writer.WriteEndDocument();

            }
            finally
            {
                if (writer != null) writer.Close();
            }

            using (StreamWriter sw = new StreamWriter(profilepath, false))
            {
                sw.Write(sb.ToString());
            }

            // After profile save to disk, set the security so other users of the computer can have access.
            try
            {
                DMSFileSecurity.AddFileSecurityAllUsers(profilepath);
            }
            catch { }
        }

        /// <summary>
        /// Called by the ConfigurationManager so this instance can load settings from the
        /// actual configuration document
        /// </summary>
        /// <param name="filename">the name of the file, relative to the configuration directory, to load</param>
        public bool ProcessLoadProfile(string filename)
        {
            return LoadProfile(filename);
        }

        #region Specified Profiles

        /// <summary>
        /// Set the profile selected on the computer for UserName based display structure
        /// </summary>
        /// <param name="pathName">The string value of the profile selected</param>
        public void SetComputerProfileSelected(string pathName)
        {
            this._computerSelectedProfile = pathName;
        }

        #endregion Specified Profiles

        /// <summary>
        /// What profile version this setup expects. Versions are defined by the Module itself
        /// </summary>
        public int ProfileVersion
        {
            get { return SoundProConfigProfileVersion; }
        }

        /// <summary>
        /// Returns this instance as the SetupPanel for Module module.
        /// </summary>
        public System.Windows.Controls.UserControl SetupPanel
        {
            get { return this; }
        }

        /// <summary>
        /// Returns null since there is no quick setup for the SLMSetupPanel
        /// </summary>
        public System.Windows.Controls.UserControl QuickSetupPanel
        {
            get { return null; }
        }
        #endregion Interface-Related code for ISetupInfo

        #region Public Methods
        /// <summary>
        /// Constructor
        /// </summary>
        public SLMSetupPanel()
        {
            InitializeComponent();

            USERCONTROL_InstrumentMgmt.OnCopyToSoundPro += new CustomClickEvent(BUTTON_CopyToSoundPro_Click);
            USERCONTROL_InstrumentMgmt.OnCopyToComputer += new CustomClickEvent(BUTTON_CopyToComputer_Click);
            USERCONTROL_InstrumentMgmt.OnSoundProRefresh += new CustomClickEvent(BUTTON_RefreshSoundProProfiles_Click);
            USERCONTROL_InstrumentMgmt.OnSoundProSaveAs += new CustomClickEvent(BUTTON_SaveAsSoundProProfile_Click);
            USERCONTROL_InstrumentMgmt.OnSoundProSave += new CustomClickEvent(BUTTON_SaveSoundProProfile_Click);
            USERCONTROL_InstrumentMgmt.OnSoundProApply += new CustomClickEvent(BUTTON_ApplySoundProProfiles_Click);
            USERCONTROL_InstrumentMgmt.OnSoundProDelete += new CustomClickEvent(BUTTON_DeleteProfile_Click_1);
            USERCONTROL_InstrumentMgmt.OnSoundProRename += new CustomClickEvent(BUTTON_RenameSoundProProfile_Click);
            USERCONTROL_InstrumentMgmt.OnInstrumentListview += new CustomClickEvent(LISTVIEW_SoundProSavedProfiles_SelectedIndexChanged);
            
            FormSetupSP();
            USERCONTROL_ProfileMgmt.Config = this;
            
            // The required filenames are the names of all defaults. From here, we'll
            // call a static function to see if the actual names are the names expected...
            //
            CreateDefaultProfiles();
        }

        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Seet up objects and libraries
        /// </summary>
        public void FormSetupSP()
        {
            _tlpStart = new TriggerLevelPicker(GROUPBOX_AutoLevelRun);
            _tlpStop = new TriggerLevelPicker(GROUPBOX_AutoLevelStop);
            _file = new SPSetupFile();
            _file.UseMemoryStream = true;
            _setup = new SoundProSetup(this.ConfigurationRootDirectoryName);
            _comm = new SPComm();
            _soundProConnected = false;
            FormSetupSP_Load(null, null);
        }

        /// <summary>
        /// Create the default profiles, only if needed (new or modified system files)
        /// </summary>
        private void CreateDefaultProfiles()
        {
            Assembly _assembly = Assembly.GetExecutingAssembly();
            string _ns = typeof(MIREVEX.SoundProModule.SLMModule).Namespace;

            // The default instrument config
            //
            string _configurationDirectory = ConfigurationManager.GetAndSetupConfigurationDirectory(this.ConfigurationRootDirectoryName);
            string _deferredDefaultConfig = System.IO.Path.Combine(_configurationDirectory, DefaultSoundProProfileName);
            bool _deferredInstrument = ConfigurationManager.SystemFilesNeedUpdating(this, new string[] { _deferredDefaultConfig });

            if (_deferredInstrument)
            {
                _defaultInstrumentConfig = LoadResourceFromAssembly(_assembly, _ns + ".DefaultConfig.SoundPro.xml");
                System.IO.File.WriteAllText(_deferredDefaultConfig, _defaultInstrumentConfig);

                try
                {
                    DMSFileSecurity.AddFileSecurityAllUsers(_deferredDefaultConfig);
                }
                catch { }
            }
        }

        /// <summary>
        /// load a single resource from an assembly
        /// </summary>
        /// <param name="assem">the assembly to use when loading</param>
        /// <param name="resourceName">the name of the resource to load. Must be a text file</param>
        /// <returns>the loaded resource as a UTF8 string</returns>
        private string LoadResourceFromAssembly(Assembly assem, string resourceName)
        {
            try
            {
                using (System.IO.Stream _stm = assem.GetManifestResourceStream(resourceName))
                {
                int length = (int)_stm.Length;
                byte[] buffer = new byte[length];

                _stm.Read(buffer, 0, length);

                return Encoding.UTF8.GetString(buffer);
                }
            }
            catch { return string.Empty; }
        }

        /// <summary>
        /// This is everything that takes place on Form Load event
        /// </summary>
        private void FormSetupSP_Load(object sender, EventArgs e)
        {
            PopulateCombos();
            SetDefaultCheckboxStates();
            BUTTON_RefreshSoundProProfiles_Click(null, null);
            USERCONTROL_QuickSetup.InitQuickSetup(ref LISTBOX_Status);
            this.COMBOBOX_StopTriggerSource.IsEnabled = Convert.ToBoolean(this.CHECKBOX_StopLevelEnable.IsChecked);
            this.COMBOBOX_RunTriggerSource.IsEnabled = Convert.ToBoolean(this.CHECKBOX_RunLevelEnable.IsChecked);
        }

        /// <summary>
        /// This is everything that takes place for the Closing event.
        /// If busy, do not close the window.
        /// </summary>
        private void FormSetupSP_Closing(Object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!(BUTTON_FirmwareUpdate.IsEnabled))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// This fills the combo boxes found in the Setup panel.
        /// </summary>
        private void PopulateCombos()
        {
            // Weighting list
            //
            COMBOBOX_Weighting1.Items.Clear();
            COMBOBOX_Weighting2.Items.Clear();

            SoundProSetupValue[] values = _setup.GetAvailableWeightings();
            foreach (SoundProSetupValue value in values)
            {
                COMBOBOX_Weighting1.Items.Add(value);
                COMBOBOX_Weighting2.Items.Add(value);
            }

            COMBOBOX_Weighting1.SelectedIndex = 0;
            COMBOBOX_Weighting2.SelectedIndex = 0;

            // Response list
            //
            COMBOBOX_Response1.Items.Clear();
            COMBOBOX_Response2.Items.Clear();

            values = _setup.GetAvailableResponses();
            foreach (SoundProSetupValue value in values)
            {
                COMBOBOX_Response1.Items.Add(value);
                COMBOBOX_Response2.Items.Add(value);
            }

            COMBOBOX_Response1.SelectedIndex = 0;
            COMBOBOX_Response2.SelectedIndex = 0;

            // Set both exchange rates to 0
            //
            NUMUPDOWN_ExchangeRate1.Value = 0;
            NUMUPDOWN_ExchangeRate2.Value = 0;

            // Logging rate combo box
            //
            int[] rate = new int[] { 1, 5, 10, 15, 30, 60, 5 * 60, 10 * 60, 15 * 60, 30 * 60, 3600 };

            COMBOBOX_LoggingRate.Items.Clear();

            foreach (int secs in rate)
            {
                SoundProSetupValue value = new SoundProSetupValue();
                if (secs < 60)
                    value.LocaleName = System.Convert.ToString(secs) + " sec";
                else
                    value.LocaleName = System.Convert.ToString(secs / 60) + " min";
                value.Value = secs;
                COMBOBOX_LoggingRate.Items.Add(value);
            }

            COMBOBOX_LoggingRate.SelectedIndex = 0;

            // Meter mode combo box
            //
            COMBOBOX_MeterMode.Items.Clear();
            values = _setup.GetAvailableMeterModes();
            foreach (SoundProSetupValue value in values)
            {
                COMBOBOX_MeterMode.Items.Add(value);
            }

            COMBOBOX_MeterMode.SelectedIndex = 0;

            // Trigger Source combo box
            //
            PopulateTriggerSourceComboBox(COMBOBOX_RunTriggerSource, 2, TriggerSource.Meter1, false);
            PopulateTriggerSourceComboBox(COMBOBOX_StopTriggerSource, 2, TriggerSource.Meter1, true);

            // Sound Curves Mode combo box
            //
            COMBOBOX_CurvesMode.Items.Clear();
            SoundProSetupValues curvetable = _setup.GetAvailableSoundCurveModes();

            foreach (SoundProSetupValue value in curvetable)
            {
                COMBOBOX_CurvesMode.Items.Add(value);
            }

            COMBOBOX_CurvesMode.SelectedIndex = 0;

            // Sound Curves Type combo box
            //
            COMBOBOX_CurvesType.Items.Clear();
            SoundProSoundCurve[] arrayCurves = _setup.GetAvailableSoundCurveTypes();

            foreach (SoundProSoundCurve curvesrc in arrayCurves)
            {
                COMBOBOX_CurvesType.Items.Add(curvesrc);
            }

            COMBOBOX_CurvesType.SelectedIndex = 0;

            COMBOBOX_SpeechIntelBackgroundNoiseCurve.SelectedIndex = 0;
        }

        /// <summary>
        /// Populate the trigger source combo box for start and stop
        /// </summary>
        /// <param name="cb">The combo box to populate, start or stop</param>
        /// <param name="metermode">The meter mode (one of 2, 3 or 4)</param>
        /// <param name="ts">The trigger source to select in the combo</param>
        /// <param name="bStopSource">True if this combo is for the stop trigger condition</param>
        private void PopulateTriggerSourceComboBox(System.Windows.Controls.ComboBox cb, int metermode, TriggerSource ts, bool bStopSource)
        {
            cb.Items.Clear();
            SoundProSetupValues arrayTriggerSources = _setup.GetAvailableTriggerSources(metermode, bStopSource);

            int selectedItem = 0;
            int i = 0;
            foreach (SoundProSetupValue source in arrayTriggerSources)
            {
                cb.Items.Add(source);
                if (source.FileFlag == (int)ts)
                    selectedItem = i;
                i++;
            }

            cb.SelectedIndex = selectedItem;
        }

        #endregion Private Methods
    }
}
