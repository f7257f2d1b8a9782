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

        #region Controls

        internal System.Windows.Controls.Expander EXPANDER_SetupRegion;
        internal System.Windows.Controls.Border GeneralEdit;
        internal System.Windows.Controls.GroupBox GroupBoxGeneral;
        internal System.Windows.Controls.Label LABEL_MeterMode;
        internal System.Windows.Controls.ComboBox COMBOBOX_MeterMode;
        internal System.Windows.Controls.Label LABEL_Weighting;
        internal System.Windows.Controls.Label LABEL_Response;
        internal System.Windows.Controls.Label LABEL_ExchangeRate;
        internal System.Windows.Controls.Label LABEL_CriterionLevel;
        internal System.Windows.Controls.Label LABEL_UpperLimit;
        internal System.Windows.Controls.Label LABEL_ProjectionTime;
        internal System.Windows.Controls.Label LABEL_ThresholdEnable;
        internal System.Windows.Controls.Label LABEL_Threshold;
        internal System.Windows.Controls.ComboBox COMBOBOX_Weighting1;
        internal System.Windows.Controls.ComboBox COMBOBOX_Response1;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_ExchangeRate1;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_CriterionLevel1;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_UpperLimit1;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_ProjectionTime1;
        internal System.Windows.Controls.CheckBox CHECKBOX_Meter1ThresholdEnable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_Threshold1;
        internal System.Windows.Controls.ComboBox COMBOBOX_Weighting2;
        internal System.Windows.Controls.ComboBox COMBOBOX_Response2;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_ExchangeRate2;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_CriterionLevel2;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_UpperLimit2;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_ProjectionTime2;
        internal System.Windows.Controls.CheckBox CHECKBOX_Meter2ThresholdEnable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_Threshold2;
        internal System.Windows.Controls.Border SecurityEdit;
        internal System.Windows.Controls.CheckBox CHECKBOX_SecureSetup;
        internal MIREVEX.Controls.NumericTextBox NUMBOX_PasswordSecureSetup;
        internal System.Windows.Controls.CheckBox CHECKBOX_SecureRun;
        internal MIREVEX.Controls.NumericTextBox NUMBOX_PasswordSecureRun;
        internal System.Windows.Controls.Border OptionsEdit;
        internal System.Windows.Controls.GroupBox GroupBoxOptions;
        internal System.Windows.Controls.Label LABEL_CurvesMode;
        internal System.Windows.Controls.ComboBox COMBOBOX_CurvesMode;
        internal System.Windows.Controls.Label LABEL_CurvesType;
        internal System.Windows.Controls.ComboBox COMBOBOX_CurvesType;
        internal System.Windows.Controls.Label LABEL_CurvesCriterion;
        internal System.Windows.Controls.ComboBox COMBOBOX_CurvesCriterion;
        internal System.Windows.Controls.Label LABEL_CurvesMethod;
        internal System.Windows.Controls.ComboBox COMBOBOX_CurvesMethod;
        internal System.Windows.Controls.Label LABEL_SpeechIntelScale;
        internal System.Windows.Controls.ComboBox COMBOBOX_SpeechIntelScale;
        internal System.Windows.Controls.Label LABEL_SpeechIntelGender;
        internal System.Windows.Controls.ComboBox COMBOBOX_SpeechIntelGender;
        internal System.Windows.Controls.Label LABEL_SpeechIntelPostProcessingEnable;
        internal System.Windows.Controls.CheckBox CHECKBOX_SpeechIntelPostProcessEnable;
        internal System.Windows.Controls.Label LABEL_SpeechIntelBackgroundNoiseCurve;
        internal System.Windows.Controls.ComboBox COMBOBOX_SpeechIntelBackgroundNoiseCurve;
        internal System.Windows.Controls.Label LABEL_ReverbTimeMethod;
        internal System.Windows.Controls.ComboBox COMBOBOX_ReverbTimeMethod;
        internal System.Windows.Controls.Label LABEL_ReverbAveragingMethod;
        internal System.Windows.Controls.ComboBox COMBOBOX_ReverbAveragingMethod;
        internal System.Windows.Controls.Label LABEL_ReverbThreshold;
        internal System.Windows.Controls.CheckBox CHECKBOX_ReverbThresholdAutoEnable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_ReverbThreshold;
        internal System.Windows.Controls.Label LABEL_ReverbMeasure;
        internal System.Windows.Controls.CheckBox CHECKBOX_ReverbMeasureAutoEnable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_ReverbMeasure;
        internal System.Windows.Controls.Label LABEL_ReverbFilters;
        internal System.Windows.Controls.ComboBox COMBOBOX_ReverbFilters;
        internal System.Windows.Controls.Border TriggeringEdit;
        internal System.Windows.Controls.GroupBox GROUPBOX_RunPause;
        internal System.Windows.Controls.Label LABEL_RunPauseTriggerEnable;
        internal System.Windows.Controls.CheckBox CHECKBOX_RunPauseTriggerEnable;
        internal System.Windows.Controls.Label LABEL_LogicLevelRunPause;
        internal System.Windows.Controls.ComboBox COMBOBOX_LogicLevelRunPause;
        internal System.Windows.Controls.Label LABEL_TriggerMode;
        internal System.Windows.Controls.ComboBox COMBOBOX_TriggerMode;
        internal System.Windows.Controls.Label LABEL_LevelTrigger1Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LevelTrigger1Enable;
        internal System.Windows.Controls.Label LABEL_LogicLevelTrigger1;
        internal System.Windows.Controls.ComboBox COMBOBOX_LogicLevelTrigger1;
        internal System.Windows.Controls.Label LABEL_ThresholdTrigger1;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_ThresholdTrigger1;
        internal System.Windows.Controls.Label LABEL_LevelTrigger2Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LevelTrigger2Enable;
        internal System.Windows.Controls.Label LABEL_LogicLevelTrigger2;
        internal System.Windows.Controls.ComboBox COMBOBOX_LogicLevelTrigger2;
        internal System.Windows.Controls.Label LABEL_ThresholdTrigger2;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_ThresholdTrigger2;
        internal System.Windows.Controls.Border MeasurementEdit;
        internal System.Windows.Controls.Label LABEL_CustomExceedanceLevel1;
        internal System.Windows.Controls.CheckBox CHECKBOX_CustomExceedanceLevel1Enable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_CustomExceedanceLevel1Percentage;
        internal System.Windows.Controls.Label LABEL_CustomExceedanceLevel2Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_CustomExceedanceLevel2Enable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_CustomExceedanceLevel2Percentage;
        internal System.Windows.Controls.Label LABEL_CustomExceedanceLevel3Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_CustomExceedanceLevel3Enable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_CustomExceedanceLevel3Percentage;
        internal System.Windows.Controls.Label LABEL_CustomExceedanceLevel4Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_CustomExceedanceLevel4Enable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_CustomExceedanceLevel4Percentage;
        internal System.Windows.Controls.Label LABEL_LDNEnable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LDNEnable;
        internal System.Windows.Controls.Label LABEL_CNELEnable;
        internal System.Windows.Controls.CheckBox CHECKBOX_CNELEnable;
        internal System.Windows.Controls.Label LABEL_CMinusAEnable;
        internal System.Windows.Controls.CheckBox CHECKBOX_CMinusAEnable;
        internal System.Windows.Controls.Label LABEL_TaktTime;
        internal System.Windows.Controls.ComboBox COMBOBOX_TaktTime;
        internal System.Windows.Controls.Border LoggingEdit;
        internal System.Windows.Controls.GroupBox GROUPBOX_Logging;
        internal System.Windows.Controls.CheckBox CHECKBOX_LAverageMeter1Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LPeakMeter1Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LMaxMeter1Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LMinMeter1Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_L1Meter1Enable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_L1MeterLevel;
        internal System.Windows.Controls.CheckBox CHECKBOX_L2Meter1Enable;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_L2MeterLevel;
        internal System.Windows.Controls.CheckBox CHECKBOX_FiltersMeter1Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LAverageMeter2Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LPeakMeter2Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LMaxMeter2Enable;
        internal System.Windows.Controls.CheckBox CHECKBOX_LMinMeter2Enable;
        internal System.Windows.Controls.Label LABEL_LAverage;
        internal System.Windows.Controls.Label LABEL_LPeak;
        internal System.Windows.Controls.Label LABEL_LMax;
        internal System.Windows.Controls.Label LABEL_LMin;
        internal System.Windows.Controls.Label LABEL_L1MeterEnable;
        internal System.Windows.Controls.Label LABEL_L1Meter;
        internal System.Windows.Controls.Label LABEL_L2MeterEnable;
        internal System.Windows.Controls.Label LABEL_L2Meter;
        internal System.Windows.Controls.Label LABEL_Filters;
        internal System.Windows.Controls.Label LABEL_LoggingRate;
        internal System.Windows.Controls.ComboBox COMBOBOX_LoggingRate;
        internal System.Windows.Controls.Border DetailsEdit;
        internal System.Windows.Controls.CheckBox CHECKBOX_AutoOnEnabled;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_Date;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_DayOfWeek;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_TimedRun;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_Level;
        internal System.Windows.Controls.TabControl TABCONTROL_AutoOn;
        internal System.Windows.Controls.CheckBox CHECKBOX_TimedRunEnabled;
        internal MIREVEX.Controls.TimePicker DURATION_TimedRun;
        internal System.Windows.Controls.CheckBox CHECKBOX_DateAutoOnEnable1;
        internal MIREVEX.Controls.DateTimePicker DATETIME_DateStartAuto1;
        internal MIREVEX.Controls.TimePicker DURATION_DateAuto1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DateAutoOnEnable2;
        internal MIREVEX.Controls.DateTimePicker DATETIME_DateStartAuto2;
        internal MIREVEX.Controls.TimePicker DURATION_DateAuto2;
        internal System.Windows.Controls.CheckBox CHECKBOX_DateAutoOnEnable3;
        internal MIREVEX.Controls.DateTimePicker DATETIME_DateStartAuto3;
        internal MIREVEX.Controls.TimePicker DURATION_DateAuto3;
        internal System.Windows.Controls.CheckBox CHECKBOX_DateAutoOnEnable4;
        internal MIREVEX.Controls.DateTimePicker DATETIME_DateStartAuto4;
        internal MIREVEX.Controls.TimePicker DURATION_DateAuto4;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWSunday1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWMonday1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWTuesday1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWWednesday1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWThursday1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWFriday1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWSaturday1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWEnabled1;
        internal MIREVEX.Controls.TimePicker DURATION_DOWStart1;
        internal MIREVEX.Controls.TimePicker DURATION_DOWDuration1;
        internal System.Windows.Controls.CheckBox CHECKBOX_DOWEnabled2;
        internal MIREVEX.Controls.TimePicker DURATION_DOWStart2;
        internal MIREVEX.Controls.TimePicker DURATION_DOWDuration2;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_LevelOnOff;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_Windowed;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_ActionRunStop;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_ActionRunPause;
        internal System.Windows.Controls.GroupBox GROUPBOX_AutoLevelRun;
        internal System.Windows.Controls.Label LABEL_RunTriggerSource;
        internal System.Windows.Controls.ComboBox COMBOBOX_RunTriggerSource;
        internal System.Windows.Controls.Label LABEL_RunLevelEnable;
        internal System.Windows.Controls.CheckBox CHECKBOX_RunLevelEnable;
        internal System.Windows.Controls.Label LABEL_LevelRunThreshold;
        internal MIREVEX.Controls.NumericUpDown NUMUPDOWN_LevelRunThreshold;
        internal System.Windows.Controls.GroupBox GROUPBOX_AutoLevelStop;
        internal System.Windows.Controls.Label LABEL_StopTriggerSource;
        internal System.Windows.Controls.ComboBox COMBOBOX_StopTriggerSource;
        internal System.Windows.Controls.Label LABEL_StopLevelEnable;
        internal System.Windows.Controls.CheckBox CHECKBOX_StopLevelEnable;
        internal System.Windows.Controls.Label LABEL_StopPauseThreshold;
        internal System.Windows.Controls.Border AdvancedEdit;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_WebServer;
        internal System.Windows.Controls.RadioButton RADIOBUTTON_FileBased;
        internal System.Windows.Controls.Button BUTTON_FirmwareUpdate;
        internal System.Windows.Controls.ProgressBar PROGRESSBAR_FirmwareUpdate;
        internal SoundProQuickSetup USERCONTROL_InstrumentMgmt;
        internal ConfigurationManager USERCONTROL_ProfileMgmt;
        internal System.Windows.Controls.Expander EXPANDER_DownloadRegion;
        internal System.Windows.Controls.Border DownloadEdit;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal SLMDownloadControl USERCONTROL_DownloadPane;
        internal System.Windows.Controls.Expander EXPANDER_QuickSetupRegion;
        internal QuickSetupSoundPro USERCONTROL_QuickSetup;
        internal System.Windows.Controls.ListBox LISTBOX_Status;

        #endregion Controls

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
            USERCONTROL_InstrumentMgmt.OonSoundProSave += new CustomClickEvent(BUTTON_SaveSoundProProfile_Click);
            USERCONTROL_InstrumentMgmt.OnSoundProApply += new CustomClickEvent(BUTTON_ApplySoundProProfiles_Click);
            USERCONTROL_InstrumentMgmt.OnSoundProDelete += new CustomClickEvent(BUTTON_DeleteProfile_Click_1);
            USERCONTROL_InstrumentMgmt.OnSoundProRename += new CustomClickEvent(BUTTON_RenameSoundProProfile_Click);
            USERCONTROL_InstrumentMgmt.OnSoundProRefresh += new CustomClickEvent(BUTTON_RefreshSoundProProfiles_Click);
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
                System.IO.Stream _stm = assem.GetManifestResourceStream(resourceName);

                int length = (int)_stm.Length;
                byte[] buffer = new byte[length];

                _stm.Read(buffer, 0, length);

                return Encoding.UTF8.GetString(buffer);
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
