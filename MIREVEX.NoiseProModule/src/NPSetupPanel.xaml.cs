/*
 * Edits one noise dosimeter configuration held in _currentProfile through tabbed WPF controls,
 * saves and loads it as a profile, and sends it to or reads it from an instrument through
 * NPSetupIO dialogs. PersistValuesFromControls copies every control into a NoiseProConfiguration,
 * and SetControlValues copies one back while enabling or forcing controls by the model in
 * _selectedNoiseProModel. Tab switches, uploads and saves persist first so the configuration
 * matches the screen. The Dosimeters tab grid is rebuilt from twelve per-row lists, and model
 * changes arrive as ModelSelectedCommand messages. Three expanders act as an accordion that
 * creates and disposes the quick setup and download panes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml;

using MIREVEX.Config;
using MIREVEX.Config.Properties;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Mediator;
using MIREVEX.NoiseProModule.Communication;
using MIREVEX.NoiseProModule.MyInstruments.Forms.Data;
using MIREVEX.Controls;
using BralaNex.Diagnostics;
using MIREVEX.Localizer;


namespace MIREVEX.NoiseProModule
{
		public partial class NPSetupPanel : UserControl, ISetupInfo, IHandleMessages
	{
		#region Constants
		/// <summary>
		/// Profile format version, reported to the profile machinery through the ProfileVersion
		/// property.
		/// </summary>
		public const int NoiseProConfigProfileVersion = 3;

		private const int _MODIFY_IMAGE_INDEX_FALSE = 0;
		private const int _MODIFY_IMAGE_INDEX_TRUE = 1;
		private const int _DEFAULT_INDEX = 2;
		#endregion

		#region Events
		/// <summary>
		/// Handed as a delegate to the download pane when that pane initializes, so the pane gets
		/// whatever handlers are attached at that moment, or null when none are.
		/// </summary>
		public event CreateModuleCallback OnCreateModule;
		/// <summary>
		/// Raised again by ioform_RefreshInstrumentList when an NPSetupIO dialog asks for a
		/// refresh, and by FireRefreshInstrumentList.
		/// </summary>
		public event EventHandler RefreshInstrumentList;
		public event EventHandler RefreshDownloadNode;
		public event EventHandler RefreshInstrumentSN;
		public event EventHandler ShowDeviceConnected;
		#endregion

		#region Fields
		/// <summary>
		/// Set by CheckForConflicts and read by BUTTON_Upload_Click, which closes the instrument
		/// dialog instead of sending when it is true.
		/// </summary>
		private bool _settingsConflict;
		/// <summary>
		/// Backing store of the Dosimeters tab grid: twelve rows, each one of the per-setting lists
		/// below, indexed by dosimeter column 0 to 3. It is created before InitializeComponent so
		/// it exists before any handler that rebuilds rows can run.
		/// </summary>
		private DataMatrix _workingStorage;
		/// <summary>
		/// Model currently shown. It decides which controls SetControlValues enables and which
		/// presets it forces, and it is mapped to NoiseProModelType when persisting. It starts as
		/// NoiseProSE and changes through ProcessMessage, a retrieval or a profile load.
		/// </summary>
		private DeviceModelTypes _selectedNoiseProModel;
		/// <summary>
		/// Used both as the suffix of the embedded resource name and as the file name that
		/// CreateDefaultProfiles writes under the saved setups folder.
		/// </summary>
		private string _default_NPConfig = "QuestDefault_NP.xml";
		#endregion

		#region ISetupInfo Implementation

		/// <summary>
		/// Folder name under the saved setups folder. It is also handed to the profile object
		/// before every save and load.
		/// </summary>
		public string ConfigurationRootDirectoryName
		{
			get { return "NoisePro"; }
		}

        /// <summary>
        /// Reads and writes the NoiseProDefaultProfile entry of the application settings object.
        /// </summary>
        public string CurrentDefaultProfile
        {
            get { return Settings.Default.NoiseProDefaultProfile; }
			set { Settings.Default.NoiseProDefaultProfile = value; }
        }

		public UserControl SetupPanel
		{
			get { return this; }
		}

		/// <summary>
		/// Builds a new NoiseProQuickSetup on every read, so callers get separate instances rather
		/// than the one hosted in EXPANDER_QuickSetupRegion.
		/// </summary>
		public UserControl QuickSetupPanel
		{
			get
			{
				NoiseProQuickSetup panel = new NoiseProQuickSetup();
				return panel;
			}
		}

		public void SetComputerProfileSelected(string pathName)
		{

		}

		public int ProfileVersion
		{
			get { return NPSetupPanel.NoiseProConfigProfileVersion; }
		}

		/// <summary>
		/// The configuration being edited. Every persist, redisplay, save, load, upload and run
		/// mode switch works on its Configuration.
		/// </summary>
		private npProfileIO _currentProfile = new npProfileIO();

		/// <summary>
		/// Each list is one row of the summary grid, with one entry per dosimeter column, and
		/// UpdateDosimeterColumn keeps them in step. The order of these rows in _workingStorage
		/// must match the row names set in InitializeSettingsColumn.
		/// </summary>
		List<object> setupNameData = new List<object>();
		List<object> responseData = new List<object>();
		List<object> exchangeRateData = new List<object>();
		List<object> criterionLevelData = new List<object>();
		List<object> criterionTimeData = new List<object>();
		List<object> thresholdData = new List<object>();
		List<object> upperLimitData = new List<object>();
		List<object> rangeData = new List<object>();
		List<object> rmsWeightingData = new List<object>();
		List<object> peakWeightingData = new List<object>();
		List<object> alertLevel1Data = new List<object>();
		List<object> alertLevel2Data = new List<object>();

		ObservableCollection<NoiseProSetupData> _setupData = new ObservableCollection<NoiseProSetupData>();
		ObservableCollection<FileEntry> _fileEntry = new ObservableCollection<FileEntry>();
		ObservableCollection<FileEntry> _profileEntries = new ObservableCollection<FileEntry>();

        /// <summary>
        /// Shared mediator instance. The constructor registers this panel for ModelSelectedCommand,
        /// and retrieval and profile loading publish that command.
        /// </summary>
        MIREVEX.Mediator.MessageMediator _mediator = MIREVEX.Mediator.MessageMediator.Instance;

		#endregion

		#region Ctors
		public NPSetupPanel()
        {
            _workingStorage = new DataMatrix();
            InitializeComponent();
            // Fills every combo with its IntStringPair list. This must happen before any code
            // reads or sets SelectedValue, because those values come from the lists' value
            // members.
            InitializeSettingsOptions();

            _selectedNoiseProModel = DeviceModelTypes.NoisePro;

            InitializeSettingsColumn();

            // Subscribes to the model selection messages that ProcessMessage handles.
            _mediator.Register(this, typeof(ModelSelectedCommand));

			// Hands the profile management control this panel as its ISetupInfo.
			USERCONTROL_ProfileMgmt.Config = this;
            // Writes the built-in default profile file, when ConfigurationManager reports that it
            // needs updating, before any profile load can look for it.
            CreateDefaultProfiles();
			// Runs one persist-and-redisplay round trip at startup so the model-based enable
			// states and the summary grid are applied. It returns at once if no setup tab is
			// selected.
			TabControl_SelectionChanged(null, null);

            // Disposes the quick setup and download panes when the dispatcher shuts down.
            this.Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;

            //default to the quick setup on module startup.  This should simplify UI simpleness.
            this.EXPANDER_QuickSetupRegion.IsExpanded = true;

		}
		#endregion

		#region Private Methods
		
		/// <summary>
		/// Copies the embedded default profile into the NoisePro folder under the saved setups
		/// folder, only when ConfigurationManager.SystemFilesNeedUpdating says so. The resource
		/// name is the module namespace, then ".DefaultConfig.", then the file name in
		/// _default_NPConfig. Granting all-users access may fail; that failure is ignored and the
		/// written file stays.
		/// </summary>
		private void CreateDefaultProfiles()
		{
			// generate the default Configuration files
			Assembly _thisExe = System.Reflection.Assembly.GetExecutingAssembly();
			string defaultNamespace = typeof(NoiseProModule).Namespace;

            string currentTextContent = string.Empty;

			// in case we need to overwrite the file we need to know it's exact path or directory
			string savedSetupsPath = Settings.Default.GetSavedSetupsFolder();
			string filePathRoot = Path.Combine(savedSetupsPath, this.ConfigurationRootDirectoryName);

            string nppath = filePathRoot + "\\" + _default_NPConfig;

            bool needToUpdateSystemFiles = ConfigurationManager.SystemFilesNeedUpdating(this, new string[] { nppath });

            if (needToUpdateSystemFiles)
            {
                currentTextContent = LoadResourceFromAssembly(_thisExe, defaultNamespace + ".DefaultConfig." + _default_NPConfig);
                // An existing file is overwritten. If the resource could not be read,
                // LoadResourceFromAssembly returns an empty string, and that empty text is what
                // gets written.
                File.WriteAllText(nppath, currentTextContent);

                try
                {
                    DMSFileSecurity.AddFileSecurityAllUsers(nppath);
                }
                catch { }
            }
		}

		/// <summary>
		/// Reads the whole named resource as UTF-8 text. A missing resource makes
		/// GetManifestResourceStream return null; that case and any read error are caught and
		/// turned into an empty string.
		/// </summary>
		private string LoadResourceFromAssembly(Assembly assem, string resourceName)
		{
			try
			{
                Stream stream = assem.GetManifestResourceStream(resourceName);
				int streamSize = (int)stream.Length;
				Byte[] textBytes = new Byte[streamSize];
				stream.Read(textBytes, 0, streamSize);
				return Encoding.UTF8.GetString(textBytes);
			}
			catch
			{
				return string.Empty;
			}

		}

		/// <summary>
		/// Copies every editable control into cfg, section by section, in the same order
		/// SetControlValues reads them back. Combo values are ints from the IntStringPair value
		/// members and are turned into enums with Enum.ToObject, which throws on a null
		/// SelectedValue, so every combo needs a selection. IsChecked.Value likewise needs a
		/// two-state checkbox. Controls disabled for the model are still read and stored.
		/// </summary>
		private void PersistValuesFromControls(NoiseProConfiguration cfg)
		{
			// Any other value of _selectedNoiseProModel leaves cfg.NoiseProModelType as it was.
			if (_selectedNoiseProModel == DeviceModelTypes.NoisePro)
			{
				cfg.NoiseProModelType = NoiseProModelType.NoiseProSE;
			}

			if (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DL)
			{
				cfg.NoiseProModelType = NoiseProModelType.NoiseProDL;
			}

			if (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX)
			{
				cfg.NoiseProModelType = NoiseProModelType.NoiseProDLX;
			}

			if (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1)
			{
				cfg.NoiseProModelType = NoiseProModelType.NoiseProDLX_1;
			}

			//Set Samping Configurations
			cfg.Dosimeter1Setting = (DosimeterSetting)(Enum.ToObject(typeof(DosimeterSetting), COMBOBOX_DosimeterEdit1.SelectedValue));
			cfg.Dosimeter2Setting = (DosimeterSetting)(Enum.ToObject(typeof(DosimeterSetting), COMBOBOX_DosimeterEdit2.SelectedValue));
			cfg.Dosimeter3Setting = (DosimeterSetting)(Enum.ToObject(typeof(DosimeterSetting), COMBOBOX_DosimeterEdit3.SelectedValue));
			cfg.Dosimeter4Setting = (DosimeterSetting)(Enum.ToObject(typeof(DosimeterSetting), COMBOBOX_DosimeterEdit4.SelectedValue));

            //Set Display Settings
            cfg.DisplaySettings.Contrast = Convert.ToInt32(this.NUMUPDOWN_DisplayContrast.Value);
            cfg.DisplaySettings.Descriptor = (DescriptorType)(Enum.ToObject(typeof(DescriptorType), COMBOBOX_Descriptors.SelectedValue));
            cfg.DisplaySettings.Backlight = (BacklightSetting)(Enum.ToObject(typeof(BacklightSetting), COMBOBOX_BacklightState.SelectedValue));
            cfg.DisplaySettings.Language = (LanguageType)(Enum.ToObject(typeof(LanguageType), COMBOBOX_Language.SelectedValue));

            //Set Logging Settings
            cfg.LogDataSettings.LogLPeak = CHECKBOX_LPeakEnable.IsChecked.Value;
            cfg.LogDataSettings.LogFastLmax = this.CHECKBOX_FastLMax.IsChecked.Value;
            cfg.LogDataSettings.LogFastLmin = CHECKBOX_FastLmin.IsChecked.Value;
            cfg.LogDataSettings.LogSlowLmax = CHECKBOX_SlowLMax.IsChecked.Value;
            cfg.LogDataSettings.LogSlowLmin = CHECKBOX_SlowLmin.IsChecked.Value;
            cfg.LogDataSettings.LogDosimeter1Lavg = CHECKBOX_Dosimeter1Lavg.IsChecked.Value;
            cfg.LogDataSettings.LogDosimeter2Lavg = CHECKBOX_Dosimeter2Lavg.IsChecked.Value;
            cfg.LogDataSettings.LogDosimeter3Lavg = CHECKBOX_Dosimeter3Lavg.IsChecked.Value;
            cfg.LogDataSettings.LogDosimeter4Lavg = CHECKBOX_Dosimeter4Lavg.IsChecked.Value;
            cfg.LogDataSettings.LogSlowCeilingExceedance = CHECKBOX_SlowCeilingExceedanceEnable.IsChecked.Value;
            cfg.LogDataSettings.SlowCeilingLimitDb = Convert.ToInt32(NUMUPDOWN_SlowCeilingLimit.Value);
            cfg.LogDataSettings.LogFastCeilingExceedance = CHECKBOX_FastCeilingExceedanceEnable.IsChecked.Value;
            cfg.LogDataSettings.FastCeilingLimitDb = Convert.ToInt32(this.NUMUPDOWN_FastCeilingLimit.Value);
            cfg.LogDataSettings.ProjectedTimeHours = Convert.ToInt32(NUMUPDOWN_ProjectedTime.Value);
            // The logging interval combo holds seconds as its value member, for example 60, the
            // value SetControlValues forces for SE and DL.
            cfg.LogDataSettings.LoggingIntervalSeconds = Convert.ToInt32(COMBOBOX_LoggingInterval.SelectedValue);

            //Set Vibration Trigering
            cfg.VibrationSettings.IntervalLavgTriggerEnabled = CHECKBOX_IntervalLavgTriggerEnableDose1.IsChecked.Value;
			cfg.VibrationSettings.IntervalLavgTriggerEnabled = NUMUPDOWN_IntervalLavg.IsEnabled;
            cfg.VibrationSettings.IntervalLavgTrigger = Convert.ToInt32(NUMUPDOWN_IntervalLavg.Value);
            cfg.VibrationSettings.OverallTwaTriggerEnabled = CHECKBOX_TWAVibrationTiggerEnableDose1.IsChecked.Value;
			cfg.VibrationSettings.OverallTwaTriggerEnabled = this.NUMUPDOWN_OverallTWA.IsEnabled;
            cfg.VibrationSettings.TwaTrigger = Convert.ToInt32(NUMUPDOWN_OverallTWA.Value);

            //Print/Display Settings
            cfg.PrintSettings.PrintDosimeter1 = this.CHECKBOX_Dosimeter1.IsChecked.Value;
            cfg.PrintSettings.PrintDosimeter2 = CHECKBOX_Dosimeter2.IsChecked.Value;
            cfg.PrintSettings.PrintDosimeter3 = CHECKBOX_Dosimeter3.IsChecked.Value;
            cfg.PrintSettings.PrintDosimeter4 = CHECKBOX_Dosimeter4.IsChecked.Value;
            cfg.PrintSettings.PrintLogging = CHECKBOX_Logging.IsChecked.Value;

            //Set Security Parameters
            cfg.SecuritySettings.SecureRunModeEnabled = CHECKBOX_SecureRun.IsChecked.Value;
            // When TryParse fails, the stored code stays unchanged rather than being zeroed. For
            // example, text "1234" stores 1234, while empty or non-numeric text keeps the previous
            // code.
            int passCode = 0;
            if (Int32.TryParse(NUMBOX_PasswordSecureRun.Text, out passCode))
                cfg.SecuritySettings.SecureRunCode = passCode;
            cfg.SecuritySettings.SecureSetupModeEnabled = CHECKBOX_SecureSetup.IsChecked.Value;
            passCode = 0;
            if (Int32.TryParse(NUMBOX_PasswordSecureSetup.Text, out passCode))
                cfg.SecuritySettings.SecureSetupCode = passCode;

            //Set Auto On Options
            cfg.AutoOn.AutoRunEnabled = this.CHECKBOX_EnableAutoOn.IsChecked.Value;
            // If none of the three radio buttons is checked, RunMode keeps its previous value, and
            // the next call persists that mode's controls.
            if (RADIOBUTTON_Date.IsChecked.Value)
            {
                cfg.AutoOn.RunMode = RunModeSetting.Date;
            }
            else if (this.RADIOBUTTON_DayOfWeek.IsChecked.Value)
            {
                cfg.AutoOn.RunMode = RunModeSetting.DaysOfWeek;
            }
            else if (RADIOBUTTON_TimedRun.IsChecked.Value)
            {
                cfg.AutoOn.RunMode = RunModeSetting.TimedRun;
            }

            // Only the controls of the chosen run mode are written. The stored values of the other
            // two modes stay as they were.
            PersistRunModeOptions(cfg.AutoOn.RunMode, cfg);

            // SelectedIndex 0 (12 Hour in the XAML list) gives false and 1 (24 Hour) gives true.
            // SetControlValues reverses this with Convert.ToInt16.
            cfg.AutoOn.TimeFormat24Hour = Convert.ToBoolean(COMBOBOX_TimeFormat.SelectedIndex);

            // Index 0 is DD/MM/YYYY and 1 is MM/DD/YYYY in the XAML list. Any other index keeps
            // the stored format.
            if (COMBOBOX_DateFormat.SelectedIndex == 0) { cfg.AutoOn.DateFormat = DateFormatSetting.DayMonthYear; }
            if (COMBOBOX_DateFormat.SelectedIndex == 1) { cfg.AutoOn.DateFormat = DateFormatSetting.MonthDayYear; }


            // The day flags are cleared, then rebuilt by OR-ing in one flag per checked box. With
            // only Monday and Friday checked, the result is Monday | Friday. Each line both
            // assigns through |= and reassigns the result, which gives the same value.
            cfg.AutoOn.DaysOfWeekRunMode.WeekDays = (WeekDayFlags)0;
            cfg.AutoOn.DaysOfWeekRunMode.WeekDays = (CHECKBOX_DOWSunday1.IsChecked.Value) ? cfg.AutoOn.DaysOfWeekRunMode.WeekDays |= WeekDayFlags.Sunday : cfg.AutoOn.DaysOfWeekRunMode.WeekDays;
            cfg.AutoOn.DaysOfWeekRunMode.WeekDays = (CHECKBOX_DOWMonday1.IsChecked.Value) ? cfg.AutoOn.DaysOfWeekRunMode.WeekDays |= WeekDayFlags.Monday : cfg.AutoOn.DaysOfWeekRunMode.WeekDays;
            cfg.AutoOn.DaysOfWeekRunMode.WeekDays = (CHECKBOX_DOWTuesday1.IsChecked.Value) ? cfg.AutoOn.DaysOfWeekRunMode.WeekDays |= WeekDayFlags.Tuesday : cfg.AutoOn.DaysOfWeekRunMode.WeekDays;
            cfg.AutoOn.DaysOfWeekRunMode.WeekDays = (CHECKBOX_DOWWednesday1.IsChecked.Value) ? cfg.AutoOn.DaysOfWeekRunMode.WeekDays |= WeekDayFlags.Wednesday : cfg.AutoOn.DaysOfWeekRunMode.WeekDays;
            cfg.AutoOn.DaysOfWeekRunMode.WeekDays = (CHECKBOX_DOWThursday1.IsChecked.Value) ? cfg.AutoOn.DaysOfWeekRunMode.WeekDays |= WeekDayFlags.Thursday : cfg.AutoOn.DaysOfWeekRunMode.WeekDays;
            cfg.AutoOn.DaysOfWeekRunMode.WeekDays = (CHECKBOX_DOWFriday1.IsChecked.Value) ? cfg.AutoOn.DaysOfWeekRunMode.WeekDays |= WeekDayFlags.Friday : cfg.AutoOn.DaysOfWeekRunMode.WeekDays;
            cfg.AutoOn.DaysOfWeekRunMode.WeekDays = (CHECKBOX_DOWSaturday1.IsChecked.Value) ? cfg.AutoOn.DaysOfWeekRunMode.WeekDays |= WeekDayFlags.Saturday : cfg.AutoOn.DaysOfWeekRunMode.WeekDays;

            //for the days of the week run time settings
            cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled = CHECKBOX_DOWEnabled1.IsChecked.Value;
            cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled = CHECKBOX_DOWEnabled2.IsChecked.Value;

            // persist the per user settings
            PersistUser1InitialValues(cfg);
            PersistUser2InitialValues(cfg);
            PersistUser3InitialValues(cfg);
            PersistUser4InitialValues(cfg);
		}

		/// <summary>
		/// Loads cfg into the controls and applies the model rules: dosimeter columns 3 and 4,
		/// detailed logging, print options 3 and 4, and auto runs 2 to 4 are enabled only for DLX
		/// and DLX-1. It reads _selectedNoiseProModel, so that field must be set before calling. It
		/// ends by refreshing all four grid columns and the conflict flag.
		/// </summary>
		private void SetControlValues(NoiseProConfiguration cfg)
		{
			//Set Samping Configurations
			COMBOBOX_DosimeterEdit1.SelectedValue = Convert.ToInt32(cfg.Dosimeter1Setting);
			COMBOBOX_DosimeterEdit2.SelectedValue = Convert.ToInt32(cfg.Dosimeter2Setting);
			// Non-DLX models force columns 3 and 4 to index 0 and lock them, so the stored choices
			// for those columns are not shown.
			if (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1)
			{
				COMBOBOX_DosimeterEdit3.SelectedValue = Convert.ToInt32(cfg.Dosimeter3Setting);
				COMBOBOX_DosimeterEdit4.SelectedValue = Convert.ToInt32(cfg.Dosimeter4Setting);
				COMBOBOX_DosimeterEdit3.IsEnabled = true;
				COMBOBOX_DosimeterEdit4.IsEnabled = true;
			}
			else
			{
				COMBOBOX_DosimeterEdit3.SelectedIndex = 0;
				COMBOBOX_DosimeterEdit4.SelectedIndex = 0;
				COMBOBOX_DosimeterEdit3.IsEnabled = false;
				COMBOBOX_DosimeterEdit4.IsEnabled = false;
			}
			// Refreshes all four grid columns in order 1 to 4. After construction the first call
			// fills the empty row lists, and the ascending order keeps every insert index within
			// range.
			UpdateDosimeterSettings(1, Convert.ToInt32(COMBOBOX_DosimeterEdit1.SelectedValue));
			UpdateDosimeterSettings(2, Convert.ToInt32(COMBOBOX_DosimeterEdit2.SelectedValue));
			UpdateDosimeterSettings(3, Convert.ToInt32(COMBOBOX_DosimeterEdit3.SelectedValue));
			UpdateDosimeterSettings(4, Convert.ToInt32(COMBOBOX_DosimeterEdit4.SelectedValue));

			//Set Display Settings
            NUMUPDOWN_DisplayContrast.Value = cfg.DisplaySettings.Contrast;
			COMBOBOX_Descriptors.SelectedValue = Convert.ToInt32(cfg.DisplaySettings.Descriptor);
			COMBOBOX_BacklightState.SelectedValue = Convert.ToInt32(cfg.DisplaySettings.Backlight);
			COMBOBOX_Language.SelectedValue = Convert.ToInt32(cfg.DisplaySettings.Language);

			//Set Logging Settings
			CHECKBOX_LPeakEnable.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_FastLMax.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_FastLmin.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_SlowLMax.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_SlowLmin.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_Dosimeter1Lavg.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_Dosimeter2Lavg.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_Dosimeter3Lavg.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_Dosimeter4Lavg.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_SlowCeilingExceedanceEnable.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
            CHECKBOX_FastCeilingExceedanceEnable.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1); ;
			NUMUPDOWN_SlowCeilingLimit.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			NUMUPDOWN_FastCeilingLimit.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			COMBOBOX_LoggingInterval.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);


			// SE turns all logging off. DL turns on fast and slow Lmax and the Lavg of dosimeters
			// 1 and 2. Both use a 60 second interval. Only the DLX models take their logging
			// choices from cfg.
			switch (_selectedNoiseProModel)
			{
				case DeviceModelTypes.NoisePro:

					CHECKBOX_LPeakEnable.IsChecked = false;
					CHECKBOX_FastLMax.IsChecked = false;
					CHECKBOX_FastLmin.IsChecked = false;
					CHECKBOX_SlowLMax.IsChecked = false;
					CHECKBOX_SlowLmin.IsChecked = false;
					CHECKBOX_Dosimeter1Lavg.IsChecked = false;
					CHECKBOX_Dosimeter2Lavg.IsChecked = false;
					CHECKBOX_Dosimeter3Lavg.IsChecked = false;
					CHECKBOX_Dosimeter4Lavg.IsChecked = false;
					CHECKBOX_SlowCeilingExceedanceEnable.IsChecked = false;
					CHECKBOX_FastCeilingExceedanceEnable.IsChecked = false;
					COMBOBOX_LoggingInterval.SelectedValue = 60;
					break;

				case DeviceModelTypes.NoisePro_DL:
					CHECKBOX_LPeakEnable.IsChecked = false;
					CHECKBOX_FastLMax.IsChecked = true;
					CHECKBOX_FastLmin.IsChecked = false;
					CHECKBOX_SlowLMax.IsChecked = true;
					CHECKBOX_SlowLmin.IsChecked = false;
					CHECKBOX_Dosimeter1Lavg.IsChecked = true;
					CHECKBOX_Dosimeter2Lavg.IsChecked = true;
					CHECKBOX_Dosimeter3Lavg.IsChecked = false;
					CHECKBOX_Dosimeter4Lavg.IsChecked = false;
					CHECKBOX_SlowCeilingExceedanceEnable.IsChecked = false;
					CHECKBOX_FastCeilingExceedanceEnable.IsChecked = false;
					COMBOBOX_LoggingInterval.SelectedValue = 60;
					break;

				default:
					CHECKBOX_LPeakEnable.IsChecked = cfg.LogDataSettings.LogLPeak;
					CHECKBOX_FastLMax.IsChecked = cfg.LogDataSettings.LogFastLmax;
					CHECKBOX_FastLmin.IsChecked = cfg.LogDataSettings.LogFastLmin;
					CHECKBOX_SlowLMax.IsChecked = cfg.LogDataSettings.LogSlowLmax;
					CHECKBOX_SlowLmin.IsChecked = cfg.LogDataSettings.LogSlowLmin;
					CHECKBOX_Dosimeter1Lavg.IsChecked = cfg.LogDataSettings.LogDosimeter1Lavg;
					CHECKBOX_Dosimeter2Lavg.IsChecked = cfg.LogDataSettings.LogDosimeter2Lavg;
					CHECKBOX_Dosimeter3Lavg.IsChecked = cfg.LogDataSettings.LogDosimeter3Lavg;
					CHECKBOX_Dosimeter4Lavg.IsChecked = cfg.LogDataSettings.LogDosimeter4Lavg;
					CHECKBOX_SlowCeilingExceedanceEnable.IsChecked = cfg.LogDataSettings.LogSlowCeilingExceedance;
					CHECKBOX_FastCeilingExceedanceEnable.IsChecked = cfg.LogDataSettings.LogFastCeilingExceedance;
					// For DLX models the limit boxes follow their exceedance flags, replacing the
					// model-based enable state set above.
					NUMUPDOWN_SlowCeilingLimit.IsEnabled = cfg.LogDataSettings.LogSlowCeilingExceedance;
					NUMUPDOWN_FastCeilingLimit.IsEnabled = cfg.LogDataSettings.LogFastCeilingExceedance;
					COMBOBOX_LoggingInterval.SelectedValue = cfg.LogDataSettings.LoggingIntervalSeconds;
					break;
			}
			// Limits and projected time are loaded for every model, even where the boxes are
			// disabled.
			NUMUPDOWN_SlowCeilingLimit.Value = cfg.LogDataSettings.SlowCeilingLimitDb;
			NUMUPDOWN_FastCeilingLimit.Value = cfg.LogDataSettings.FastCeilingLimitDb;
			NUMUPDOWN_ProjectedTime.Value = cfg.LogDataSettings.ProjectedTimeHours;

			//Set Vibration Trigering
            CHECKBOX_IntervalLavgTriggerEnableDose1.IsChecked = cfg.VibrationSettings.IntervalLavgTriggerEnabled;
            NUMUPDOWN_IntervalLavg.IsEnabled = cfg.VibrationSettings.IntervalLavgTriggerEnabled;
            NUMUPDOWN_IntervalLavg.Value = cfg.VibrationSettings.IntervalLavgTrigger;
            CHECKBOX_TWAVibrationTiggerEnableDose1.IsChecked = cfg.VibrationSettings.OverallTwaTriggerEnabled;
            NUMUPDOWN_OverallTWA.IsEnabled = cfg.VibrationSettings.OverallTwaTriggerEnabled;
			NUMUPDOWN_OverallTWA.Value = cfg.VibrationSettings.TwaTrigger;

            //Print/Display Settings
            CHECKBOX_Dosimeter1.IsChecked = cfg.PrintSettings.PrintDosimeter1;
			CHECKBOX_Dosimeter2.IsChecked = cfg.PrintSettings.PrintDosimeter2;
			// Print options 3 and 4 need a DLX model, and logging print needs any model but SE.
			// Options that are unavailable are unchecked below rather than loaded.
			CHECKBOX_Dosimeter3.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_Dosimeter4.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			CHECKBOX_Logging.IsEnabled = (_selectedNoiseProModel != DeviceModelTypes.NoisePro);

			if (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1)
			{
				CHECKBOX_Dosimeter3.IsChecked = cfg.PrintSettings.PrintDosimeter3;
				CHECKBOX_Dosimeter4.IsChecked = cfg.PrintSettings.PrintDosimeter4;
			}
			else
			{
				CHECKBOX_Dosimeter3.IsChecked = false;
				CHECKBOX_Dosimeter4.IsChecked = false;
			}

			if (_selectedNoiseProModel != DeviceModelTypes.NoisePro)
			{
				CHECKBOX_Logging.IsChecked = cfg.PrintSettings.PrintLogging;
			}
			else
			{
				CHECKBOX_Logging.IsChecked = false;
			}

			//Set Security Parameters
			CHECKBOX_SecureRun.IsChecked = cfg.SecuritySettings.SecureRunModeEnabled;
			// Codes are shown as decimal text and read back with Int32.TryParse in
			// PersistValuesFromControls.
			NUMBOX_PasswordSecureRun.Text = cfg.SecuritySettings.SecureRunCode.ToString();
			NUMBOX_PasswordSecureRun.IsEnabled = cfg.SecuritySettings.SecureRunModeEnabled;
			CHECKBOX_SecureSetup.IsChecked = cfg.SecuritySettings.SecureSetupModeEnabled;
			NUMBOX_PasswordSecureSetup.Text = cfg.SecuritySettings.SecureSetupCode.ToString();
			NUMBOX_PasswordSecureSetup.IsEnabled = cfg.SecuritySettings.SecureSetupModeEnabled;

			//Set Auto On Options
			CHECKBOX_EnableAutoOn.IsChecked = cfg.AutoOn.AutoRunEnabled;

			RADIOBUTTON_Date.IsChecked = (cfg.AutoOn.RunMode == RunModeSetting.Date);
			RADIOBUTTON_DayOfWeek.IsChecked = (cfg.AutoOn.RunMode == RunModeSetting.DaysOfWeek);
			RADIOBUTTON_TimedRun.IsChecked = (cfg.AutoOn.RunMode == RunModeSetting.TimedRun);

			// SetRunModeOptions picks its branch from the radio buttons just set.
			SetRunModeOptions(cfg);

			// Convert.ToInt16 maps false to 0 and true to 1, matching the 12 Hour and 24 Hour
			// items.
			COMBOBOX_TimeFormat.SelectedIndex = Convert.ToInt16(cfg.AutoOn.TimeFormat24Hour);

            if (cfg.AutoOn.DateFormat == DateFormatSetting.DayMonthYear) { COMBOBOX_DateFormat.SelectedIndex = 0; }
            else if (cfg.AutoOn.DateFormat == DateFormatSetting.MonthDayYear) { COMBOBOX_DateFormat.SelectedIndex = 1; }

			// A day box is checked when its flag is set. With WeekDays = Monday | Friday, only
			// those two boxes end up checked.
			CHECKBOX_DOWSunday1.IsChecked = ((cfg.AutoOn.DaysOfWeekRunMode.WeekDays & WeekDayFlags.Sunday) == WeekDayFlags.Sunday);
			CHECKBOX_DOWMonday1.IsChecked = ((cfg.AutoOn.DaysOfWeekRunMode.WeekDays & WeekDayFlags.Monday) == WeekDayFlags.Monday);
			CHECKBOX_DOWTuesday1.IsChecked = ((cfg.AutoOn.DaysOfWeekRunMode.WeekDays & WeekDayFlags.Tuesday) == WeekDayFlags.Tuesday);
			CHECKBOX_DOWWednesday1.IsChecked = ((cfg.AutoOn.DaysOfWeekRunMode.WeekDays & WeekDayFlags.Wednesday) == WeekDayFlags.Wednesday);
			CHECKBOX_DOWThursday1.IsChecked = ((cfg.AutoOn.DaysOfWeekRunMode.WeekDays & WeekDayFlags.Thursday) == WeekDayFlags.Thursday);
			CHECKBOX_DOWFriday1.IsChecked = ((cfg.AutoOn.DaysOfWeekRunMode.WeekDays & WeekDayFlags.Friday) == WeekDayFlags.Friday);
			CHECKBOX_DOWSaturday1.IsChecked = ((cfg.AutoOn.DaysOfWeekRunMode.WeekDays & WeekDayFlags.Saturday) == WeekDayFlags.Saturday);

			// The second, third and fourth Date runs can be edited only on DLX models.
			CHECKBOX_DateAutoOnEnable2.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			DURATION_DateAuto2.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			DATETIME_DateStartAuto2.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);

			CHECKBOX_DateAutoOnEnable3.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			DATETIME_DateStartAuto3.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);

			CHECKBOX_DateAutoOnEnable4.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);
			DATETIME_DateStartAuto4.IsEnabled = (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1);

			// DLX models load the enable flags for the active run mode. For the other models, the
			// branch below keeps only the first Date run and clears the rest.
			if (_selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DLX_1)
			{
				CHECKBOX_DateAutoOnEnable2.IsEnabled = true;
				DURATION_DateAuto2.IsEnabled = true;
				DATETIME_DateStartAuto2.IsEnabled = true;

				switch (cfg.AutoOn.RunMode)
				{
					case RunModeSetting.Date:
						CHECKBOX_DateAutoOnEnable1.IsChecked = cfg.AutoOn.DateRunMode.AutoRun1Enabled;
						CHECKBOX_DateAutoOnEnable2.IsChecked = cfg.AutoOn.DateRunMode.AutoRun2Enabled;
						CHECKBOX_DateAutoOnEnable3.IsChecked = cfg.AutoOn.DateRunMode.AutoRun3Enabled;
						CHECKBOX_DateAutoOnEnable4.IsChecked = cfg.AutoOn.DateRunMode.AutoRun4Enabled;
						break;

					case RunModeSetting.DaysOfWeek:
						CHECKBOX_DOWEnabled1.IsChecked = cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled;
						CHECKBOX_DOWEnabled2.IsChecked = cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled;
						break;

					case RunModeSetting.TimedRun:
						CHECKBOX_TimedRunEnabled.IsChecked = cfg.AutoOn.TimedRunMode.AutoRun1Enabled;
						break;
				}
			}
			else
			{
				switch (cfg.AutoOn.RunMode)
				{
					case RunModeSetting.Date:
						CHECKBOX_DateAutoOnEnable2.IsEnabled = false;
						DURATION_DateAuto2.IsEnabled = false;
						DATETIME_DateStartAuto2.IsEnabled = false;

						CHECKBOX_DateAutoOnEnable1.IsChecked = cfg.AutoOn.DateRunMode.AutoRun1Enabled;
						CHECKBOX_DateAutoOnEnable2.IsChecked = false;
						CHECKBOX_DateAutoOnEnable3.IsChecked = false;
						CHECKBOX_DateAutoOnEnable4.IsChecked = false;

						break;

					// For non-DLX models in DaysOfWeek mode, both day-of-week runs stay enabled
					// and load from cfg.
					case RunModeSetting.DaysOfWeek:
						CHECKBOX_DOWEnabled2.IsEnabled = true;
						DURATION_DOWStart2.IsEnabled = true;
						DATETIME_DOWStart2.IsEnabled = true;

						CHECKBOX_DOWEnabled1.IsChecked = cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled;
						CHECKBOX_DOWEnabled2.IsChecked = cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled;
						break;

					default:
						//RunModeSetting.TimedRun
						CHECKBOX_DateAutoOnEnable2.IsEnabled = false;
						DATETIME_DateStartAuto2.IsEnabled = false;

						CHECKBOX_DateAutoOnEnable1.IsChecked = false;
						CHECKBOX_DateAutoOnEnable2.IsChecked = false;
						CHECKBOX_DateAutoOnEnable3.IsChecked = false;
						CHECKBOX_DateAutoOnEnable4.IsChecked = false;

						break;
				}
			}

			SetUser1InitialValues(cfg);
			SetUser2InitialValues(cfg);
			SetUser3InitialValues(cfg);
			SetUser4InitialValues(cfg);

            // Runs after all controls are set, so the flag reflects the loaded configuration.
            CheckForConflicts();
		}

		/// <summary>
		/// Writes only the controls of the given mode into cfg.AutoOn. Date runs store the month
		/// and day of the picked start plus its hour and minute, so the year is dropped and
		/// SetRunModeOptions puts a year back. PersistValuesFromControls calls this with
		/// the current mode; the radio button handlers call it with the mode being left.
		/// </summary>
		private void PersistRunModeOptions(RunModeSetting mode, NoiseProConfiguration cfg)
		{
			if (mode == RunModeSetting.Date)
			{
				cfg.AutoOn.DateRunMode.AutoRun1Enabled = CHECKBOX_DateAutoOnEnable1.IsChecked.Value;
				cfg.AutoOn.DateRunMode.AutoRun1Duration.Set(DURATION_DateAuto1.SelectedHour, DURATION_DateAuto1.SelectedMinute, DURATION_DateAuto1.SelectedSecond);
				cfg.AutoOn.DateRunMode.AutoRun1StartDate.Set(DATETIME_DateStartAuto1.DateTimeSelected.Month, DATETIME_DateStartAuto1.DateTimeSelected.Day);
				cfg.AutoOn.DateRunMode.AutoRun1StartTime.Set(DATETIME_DateStartAuto1.DateTimeSelected.Hour, DATETIME_DateStartAuto1.DateTimeSelected.Minute);

				cfg.AutoOn.DateRunMode.AutoRun2Enabled=CHECKBOX_DateAutoOnEnable2.IsChecked.Value;
				cfg.AutoOn.DateRunMode.AutoRun2Duration.Set(DURATION_DateAuto2.SelectedHour, DURATION_DateAuto2.SelectedMinute, DURATION_DateAuto2.SelectedSecond);
				cfg.AutoOn.DateRunMode.AutoRun2StartDate.Set(DATETIME_DateStartAuto2.DateTimeSelected.Month, DATETIME_DateStartAuto2.DateTimeSelected.Day);
				cfg.AutoOn.DateRunMode.AutoRun2StartTime.Set(DATETIME_DateStartAuto2.DateTimeSelected.Hour, DATETIME_DateStartAuto2.DateTimeSelected.Minute);

				cfg.AutoOn.DateRunMode.AutoRun3Enabled = CHECKBOX_DateAutoOnEnable3.IsChecked.Value;
				cfg.AutoOn.DateRunMode.AutoRun3Duration.Set(DURATION_DateAuto3.SelectedHour, DURATION_DateAuto3.SelectedMinute, DURATION_DateAuto3.SelectedSecond);
				cfg.AutoOn.DateRunMode.AutoRun3StartDate.Set(DATETIME_DateStartAuto3.DateTimeSelected.Month, DATETIME_DateStartAuto3.DateTimeSelected.Day);
				cfg.AutoOn.DateRunMode.AutoRun3StartTime.Set(DATETIME_DateStartAuto3.DateTimeSelected.Hour, DATETIME_DateStartAuto3.DateTimeSelected.Minute);

				cfg.AutoOn.DateRunMode.AutoRun4Enabled = CHECKBOX_DateAutoOnEnable4.IsChecked.Value;
				cfg.AutoOn.DateRunMode.AutoRun4Duration.Set(DURATION_DateAuto4.SelectedHour, DURATION_DateAuto4.SelectedMinute, DURATION_DateAuto4.SelectedSecond);
				cfg.AutoOn.DateRunMode.AutoRun4StartDate.Set(DATETIME_DateStartAuto4.DateTimeSelected.Month, DATETIME_DateStartAuto4.DateTimeSelected.Day);
				cfg.AutoOn.DateRunMode.AutoRun4StartTime.Set(DATETIME_DateStartAuto4.DateTimeSelected.Hour, DATETIME_DateStartAuto4.DateTimeSelected.Minute);
			}
			else if (mode == RunModeSetting.DaysOfWeek)
			{
				cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled = CHECKBOX_DOWEnabled1.IsChecked.Value;
				cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.Set(DURATION_DOWStart1.SelectedTime.Hours, DURATION_DOWStart1.SelectedMinute, DURATION_DOWStart1.SelectedSecond);
				cfg.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Set(DATETIME_DOWStart1.SelectedHour, DATETIME_DOWStart1.SelectedMinute);

				cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled = CHECKBOX_DOWEnabled2.IsChecked.Value;
				cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.Set(DURATION_DOWStart2.SelectedHour, DURATION_DOWStart2.SelectedMinute, DURATION_DOWStart2.SelectedSecond);
				cfg.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Set(DATETIME_DOWStart2.SelectedHour, DATETIME_DOWStart2.SelectedMinute);
			}
			else if (mode == RunModeSetting.TimedRun)
			{
				cfg.AutoOn.TimedRunMode.AutoRun1Enabled = CHECKBOX_TimedRunEnabled.IsChecked.Value;
				cfg.AutoOn.TimedRunMode.AutoRun1Duration.Set(DURATION_TimedRun.SelectedHour, DURATION_TimedRun.SelectedMinute, DURATION_TimedRun.SelectedSecond);

			}
		}

		/// <summary>
		/// Fills the run controls of the mode whose radio button is checked, using values from cfg;
		/// if no button is checked, nothing changes. Date runs are rebuilt as DateTime values in
		/// the current year from the stored month, day, hour and minute, with seconds at 0. A
		/// stored day that does not exist in the current year, 29 February, is shown in the next
		/// leap year.
		/// </summary>
		private void SetRunModeOptions(NoiseProConfiguration cfg)
		{
			// Read once, so all four Date runs use the same year, bar a 29 February that it lacks.
			DateTime now = DateTime.Now;
			int leapYear = now.Year;
			while (!DateTime.IsLeapYear(leapYear)) { leapYear++; }

			if (RADIOBUTTON_Date.IsChecked.Value)
			{
				CHECKBOX_DateAutoOnEnable1.IsChecked = cfg.AutoOn.DateRunMode.AutoRun1Enabled;
				DATETIME_DateStartAuto1.DateTimeSelected = new DateTime(cfg.AutoOn.DateRunMode.AutoRun1StartDate.Day > DateTime.DaysInMonth(now.Year, cfg.AutoOn.DateRunMode.AutoRun1StartDate.Month) ? leapYear : now.Year, cfg.AutoOn.DateRunMode.AutoRun1StartDate.Month, cfg.AutoOn.DateRunMode.AutoRun1StartDate.Day,
										cfg.AutoOn.DateRunMode.AutoRun1StartTime.Hour, cfg.AutoOn.DateRunMode.AutoRun1StartTime.Minute, 0);
				DURATION_DateAuto1.SelectedTime = new ALLELINTimeSpan(cfg.AutoOn.DateRunMode.AutoRun1Duration.Hour,
											cfg.AutoOn.DateRunMode.AutoRun1Duration.Minute, cfg.AutoOn.DateRunMode.AutoRun1Duration.Second);


				CHECKBOX_DateAutoOnEnable2.IsChecked = cfg.AutoOn.DateRunMode.AutoRun2Enabled;
				DATETIME_DateStartAuto2.DateTimeSelected = new DateTime(cfg.AutoOn.DateRunMode.AutoRun2StartDate.Day > DateTime.DaysInMonth(now.Year, cfg.AutoOn.DateRunMode.AutoRun2StartDate.Month) ? leapYear : now.Year, cfg.AutoOn.DateRunMode.AutoRun2StartDate.Month, cfg.AutoOn.DateRunMode.AutoRun2StartDate.Day,
										cfg.AutoOn.DateRunMode.AutoRun2StartTime.Hour, cfg.AutoOn.DateRunMode.AutoRun2StartTime.Minute, 0);
				DURATION_DateAuto2.SelectedTime = new ALLELINTimeSpan(cfg.AutoOn.DateRunMode.AutoRun2Duration.Hour,
										cfg.AutoOn.DateRunMode.AutoRun2Duration.Minute, cfg.AutoOn.DateRunMode.AutoRun2Duration.Second);

				CHECKBOX_DateAutoOnEnable3.IsChecked = cfg.AutoOn.DateRunMode.AutoRun3Enabled;
				DATETIME_DateStartAuto3.DateTimeSelected = new DateTime(cfg.AutoOn.DateRunMode.AutoRun3StartDate.Day > DateTime.DaysInMonth(now.Year, cfg.AutoOn.DateRunMode.AutoRun3StartDate.Month) ? leapYear : now.Year, cfg.AutoOn.DateRunMode.AutoRun3StartDate.Month, cfg.AutoOn.DateRunMode.AutoRun3StartDate.Day,
										cfg.AutoOn.DateRunMode.AutoRun3StartTime.Hour, cfg.AutoOn.DateRunMode.AutoRun3StartTime.Minute, 0);
				DURATION_DateAuto3.SelectedTime = new ALLELINTimeSpan(cfg.AutoOn.DateRunMode.AutoRun3Duration.Hour,
										cfg.AutoOn.DateRunMode.AutoRun3Duration.Minute, cfg.AutoOn.DateRunMode.AutoRun3Duration.Second);

				CHECKBOX_DateAutoOnEnable4.IsChecked = cfg.AutoOn.DateRunMode.AutoRun4Enabled;
				DATETIME_DateStartAuto4.DateTimeSelected = new DateTime(cfg.AutoOn.DateRunMode.AutoRun4StartDate.Day > DateTime.DaysInMonth(now.Year, cfg.AutoOn.DateRunMode.AutoRun4StartDate.Month) ? leapYear : now.Year, cfg.AutoOn.DateRunMode.AutoRun4StartDate.Month, cfg.AutoOn.DateRunMode.AutoRun4StartDate.Day,
										cfg.AutoOn.DateRunMode.AutoRun4StartTime.Hour, cfg.AutoOn.DateRunMode.AutoRun4StartTime.Minute, 0);
				DURATION_DateAuto4.SelectedTime = new ALLELINTimeSpan(cfg.AutoOn.DateRunMode.AutoRun4Duration.Hour,
										cfg.AutoOn.DateRunMode.AutoRun4Duration.Minute, cfg.AutoOn.DateRunMode.AutoRun4Duration.Second);

			}
			else if (RADIOBUTTON_DayOfWeek.IsChecked.Value)
			{
				CHECKBOX_DOWEnabled1.IsChecked = cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled;
				CHECKBOX_DOWEnabled2.IsChecked = cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled;


				DATETIME_DOWStart1.SelectedTime=new ALLELINTimeSpan(cfg.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Hour,
											cfg.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Minute, 0);
				DATETIME_DOWStart2.SelectedTime = new ALLELINTimeSpan(cfg.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Hour,
											cfg.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Minute, 0);
				DURATION_DOWStart1.SelectedTime= new ALLELINTimeSpan(cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.Hour,
											cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.Minute, cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.Second);
				DURATION_DOWStart2.SelectedTime = new ALLELINTimeSpan(cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.Hour,
											cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.Minute, cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.Second);
			}
			else if (RADIOBUTTON_TimedRun.IsChecked.Value)
			{
				CHECKBOX_TimedRunEnabled.IsChecked = cfg.AutoOn.TimedRunMode.AutoRun1Enabled;
				DURATION_TimedRun.SelectedTime = new ALLELINTimeSpan(cfg.AutoOn.TimedRunMode.AutoRun1Duration.Hour,
											cfg.AutoOn.TimedRunMode.AutoRun1Duration.Minute, cfg.AutoOn.TimedRunMode.AutoRun1Duration.Second);
			}
		}

		/// <summary>
		/// Copies column 1 of the User Settings tab into the object that GetSetupData returns for
		/// User_1; the next three methods do the same for columns 2 to 4. Numeric boxes are
		/// converted with Convert.ToInt32, and combos go through Enum.ToObject on their int value
		/// members. SendToDevice may already have been forced on by CheckSendToDeviceParams.
		/// </summary>
		private void PersistUser1InitialValues(NoiseProConfiguration cfg)
		{
			NoiseProSetupData data = cfg.GetSetupData(DosimeterSetting.User_1);

			//Setup Name
			data.SendToDevice = CHECKBOX_SendToDevice1.IsChecked.Value;
			data.SetupName = TEXTBOX_SetupName1.Text;
			data.Response = (ResponseType)(Enum.ToObject(typeof(ResponseType), COMBOBOX_Response1.SelectedValue));
			data.Range = (RangeType)(Enum.ToObject(typeof(RangeType), COMBOBOX_Range1.SelectedValue));
			data.RmsWeighting = (RMSWeightingType)(Enum.ToObject(typeof(RMSWeightingType), COMBOBOX_RMSWeighting1.SelectedValue));
			data.PeakWeighting = (PeakWeightingType)(Enum.ToObject(typeof(PeakWeightingType), COMBOBOX_PeakWeighting1.SelectedValue));

			data.ThresholdEnabled = CHECKBOX_Threshold1.IsChecked.Value;
			data.Threshold = Convert.ToInt32(NUMUPDOWN_Threshold1.Value);
			data.ExchangeRate = Convert.ToInt32(NUMUPDOWN_ExchangeRate1.Value);
			data.UpperLimit = Convert.ToInt32(NUMUPDOWN_UpperLimit1.Value);
			data.CiterionLevel = Convert.ToInt32(NUMUPDOWN_CriterionLevel1.Value);
			data.CriterionTime = Convert.ToInt32(NUMUPDOWN_CriterionTime1.Value);

			//Alert Options
			data.AlertLevel1Enabled = CHECKBOX_Alert1Enable1.IsChecked.Value;
			data.AlertLevel1 = Convert.ToInt32(NUMUPDOWN_Alert1Level1.Value);
			data.AlertLevel2Enabled = CHECKBOX_Alert1Enable2.IsChecked.Value;
			data.AlertLevel2 = Convert.ToInt32(NUMUPDOWN_Alert1Level2.Value);
		}

		/// <summary>
		/// Same mapping as PersistUser1InitialValues, for column 2 and User_2.
		/// </summary>
		private void PersistUser2InitialValues(NoiseProConfiguration cfg)
		{
			NoiseProSetupData data = cfg.GetSetupData(DosimeterSetting.User_2);

			//Setup Name
			data.SendToDevice = CHECKBOX_SendToDevice2.IsChecked.Value;
			data.SetupName = TEXTBOX_SetupName2.Text;
			data.Response = (ResponseType)(Enum.ToObject(typeof(ResponseType), COMBOBOX_Response2.SelectedValue));
			data.Range = (RangeType)(Enum.ToObject(typeof(RangeType), COMBOBOX_Range2.SelectedValue));
			data.RmsWeighting = (RMSWeightingType)(Enum.ToObject(typeof(RMSWeightingType), COMBOBOX_RMSWeighting2.SelectedValue));
			data.PeakWeighting = (PeakWeightingType)(Enum.ToObject(typeof(PeakWeightingType), COMBOBOX_PeakWeighting2.SelectedValue));

			data.ThresholdEnabled = CHECKBOX_Threshold2.IsChecked.Value;
			data.Threshold = Convert.ToInt32(NUMUPDOWN_Threshold2.Value);
			data.ExchangeRate = Convert.ToInt32(NUMUPDOWN_ExchangeRate2.Value);
			data.UpperLimit = Convert.ToInt32(NUMUPDOWN_UpperLimit2.Value);
			data.CiterionLevel = Convert.ToInt32(NUMUPDOWN_CriterionLevel2.Value);
			data.CriterionTime = Convert.ToInt32(NUMUPDOWN_CriterionTime2.Value);

			//Alert Options
			data.AlertLevel1Enabled = CHECKBOX_Alert2Enable1.IsChecked.Value;
			data.AlertLevel1 = Convert.ToInt32(NUMUPDOWN_Alert2Level1.Value);
			data.AlertLevel2Enabled = CHECKBOX_Alert2Enable2.IsChecked.Value;
			data.AlertLevel2 = Convert.ToInt32(NUMUPDOWN_Alert2Level2.Value);
		}

		/// <summary>
		/// Same mapping, for column 3 and User_3.
		/// </summary>
		private void PersistUser3InitialValues(NoiseProConfiguration cfg)
		{
			NoiseProSetupData data = cfg.GetSetupData(DosimeterSetting.User_3);

			//Setup Name
			data.SendToDevice = CHECKBOX_SendToDevice3.IsChecked.Value;
			data.SetupName = TEXTBOX_SetupName3.Text;
			data.Response = (ResponseType)(Enum.ToObject(typeof(ResponseType), COMBOBOX_Response3.SelectedValue));
			data.Range = (RangeType)(Enum.ToObject(typeof(RangeType), COMBOBOX_Range3.SelectedValue));
			data.RmsWeighting = (RMSWeightingType)(Enum.ToObject(typeof(RMSWeightingType), COMBOBOX_RMSWeighting3.SelectedValue));
			data.PeakWeighting = (PeakWeightingType)(Enum.ToObject(typeof(PeakWeightingType), COMBOBOX_PeakWeighting3.SelectedValue));

			data.ThresholdEnabled = CHECKBOX_Threshold3.IsChecked.Value;
			data.Threshold = Convert.ToInt32(NUMUPDOWN_Threshold3.Value);
			data.ExchangeRate = Convert.ToInt32(NUMUPDOWN_ExchangeRate3.Value);
			data.UpperLimit = Convert.ToInt32(NUMUPDOWN_UpperLimit3.Value);
			data.CiterionLevel = Convert.ToInt32(NUMUPDOWN_CriterionLevel3.Value);
			data.CriterionTime = Convert.ToInt32(NUMUPDOWN_CriterionTime3.Value);

			//Alert Options
			data.AlertLevel1Enabled = CHECKBOX_Alert3Enable1.IsChecked.Value;
			data.AlertLevel1 = Convert.ToInt32(NUMUPDOWN_Alert3Level1.Value);
			data.AlertLevel2Enabled = CHECKBOX_Alert3Enable2.IsChecked.Value;
			data.AlertLevel2 = Convert.ToInt32(NUMUPDOWN_Alert3Level2.Value);
		}

		/// <summary>
		/// Same mapping, for column 4 and User_4.
		/// </summary>
		private void PersistUser4InitialValues(NoiseProConfiguration cfg)
		{
			NoiseProSetupData data = cfg.GetSetupData(DosimeterSetting.User_4);

			//Setup Name
			data.SendToDevice = CHECKBOX_SendToDevice4.IsChecked.Value;
			data.SetupName = TEXTBOX_SetupName4.Text;
			data.Response = (ResponseType)(Enum.ToObject(typeof(ResponseType), COMBOBOX_Response4.SelectedValue));
			data.Range = (RangeType)(Enum.ToObject(typeof(RangeType), COMBOBOX_Range4.SelectedValue));
			data.RmsWeighting = (RMSWeightingType)(Enum.ToObject(typeof(RMSWeightingType), COMBOBOX_RMSWeighting4.SelectedValue));
			data.PeakWeighting = (PeakWeightingType)(Enum.ToObject(typeof(PeakWeightingType), COMBOBOX_PeakWeighting4.SelectedValue));

			data.ThresholdEnabled = CHECKBOX_Threshold4.IsChecked.Value;
			data.Threshold = Convert.ToInt32(NUMUPDOWN_Threshold4.Value);
			data.ExchangeRate = Convert.ToInt32(NUMUPDOWN_ExchangeRate4.Value);
			data.UpperLimit = Convert.ToInt32(NUMUPDOWN_UpperLimit4.Value);
			data.CiterionLevel = Convert.ToInt32(NUMUPDOWN_CriterionLevel4.Value);
			data.CriterionTime = Convert.ToInt32(NUMUPDOWN_CriterionTime4.Value);

			//Alert Options
			data.AlertLevel1Enabled = CHECKBOX_Alert4Enable1.IsChecked.Value;
			data.AlertLevel1 = Convert.ToInt32(NUMUPDOWN_Alert4Level1.Value);
			data.AlertLevel2Enabled = CHECKBOX_Alert4Enable2.IsChecked.Value;
			data.AlertLevel2 = Convert.ToInt32(NUMUPDOWN_Alert4Level2.Value);
		}

		/// <summary>
		/// Reverse of PersistUser1InitialValues for column 1. Each value box's enabled state is set
		/// directly from its stored flag, because setting IsChecked raises Checked or Unchecked
		/// only when the value actually changes.
		/// </summary>
		private void SetUser1InitialValues(NoiseProConfiguration cfg)
		{
			NoiseProSetupData data = cfg.GetSetupData(DosimeterSetting.User_1);

			//Setup Name
			TEXTBOX_SetupName1.Text = data.SetupName;
			COMBOBOX_Response1.SelectedValue = Convert.ToInt32(data.Response);
			COMBOBOX_Range1.SelectedValue = Convert.ToInt32(data.Range);
			COMBOBOX_RMSWeighting1.SelectedValue = Convert.ToInt32(data.RmsWeighting);
			COMBOBOX_PeakWeighting1.SelectedValue = Convert.ToInt32(data.PeakWeighting);

			CHECKBOX_Threshold1.IsChecked = data.ThresholdEnabled;
			NUMUPDOWN_Threshold1.Value = data.Threshold;
			NUMUPDOWN_Threshold1.IsEnabled = data.ThresholdEnabled;
			NUMUPDOWN_ExchangeRate1.Value = data.ExchangeRate;
			NUMUPDOWN_UpperLimit1.Value = data.UpperLimit;
			NUMUPDOWN_CriterionLevel1.Value = data.CiterionLevel;
			NUMUPDOWN_CriterionTime1.Value = data.CriterionTime;

			//Alert Options
			CHECKBOX_Alert1Enable1.IsChecked = data.AlertLevel1Enabled;
			NUMUPDOWN_Alert1Level1.Value = data.AlertLevel1;
			NUMUPDOWN_Alert1Level1.IsEnabled = data.AlertLevel1Enabled;
			CHECKBOX_Alert1Enable2.IsChecked = data.AlertLevel2Enabled;
			NUMUPDOWN_Alert1Level2.Value = data.AlertLevel2;
			NUMUPDOWN_Alert1Level2.IsEnabled = data.AlertLevel2Enabled;
		}

		/// <summary>
		/// Same as SetUser1InitialValues, for column 2 and User_2.
		/// </summary>
		private void SetUser2InitialValues(NoiseProConfiguration cfg)
		{
			NoiseProSetupData data = cfg.GetSetupData(DosimeterSetting.User_2);

			//Setup Name
			TEXTBOX_SetupName2.Text = data.SetupName;
			COMBOBOX_Response2.SelectedValue = Convert.ToInt32(data.Response);
			COMBOBOX_Range2.SelectedValue = Convert.ToInt32(data.Range);
			COMBOBOX_RMSWeighting2.SelectedValue = Convert.ToInt32(data.RmsWeighting);
			COMBOBOX_PeakWeighting2.SelectedValue = Convert.ToInt32(data.PeakWeighting);

			CHECKBOX_Threshold2.IsChecked = data.ThresholdEnabled;
			NUMUPDOWN_Threshold2.Value = data.Threshold;
			NUMUPDOWN_Threshold2.IsEnabled = data.ThresholdEnabled;
			NUMUPDOWN_ExchangeRate2.Value = data.ExchangeRate;
			NUMUPDOWN_UpperLimit2.Value = data.UpperLimit;
			NUMUPDOWN_CriterionLevel2.Value = data.CiterionLevel;
			NUMUPDOWN_CriterionTime2.Value = data.CriterionTime;

			//Alert Options
			CHECKBOX_Alert2Enable1.IsChecked = data.AlertLevel1Enabled;
			NUMUPDOWN_Alert2Level1.Value = data.AlertLevel1;
			NUMUPDOWN_Alert2Level1.IsEnabled = data.AlertLevel1Enabled;
			CHECKBOX_Alert2Enable2.IsChecked = data.AlertLevel2Enabled;
			NUMUPDOWN_Alert2Level2.Value = data.AlertLevel2;
			NUMUPDOWN_Alert2Level2.IsEnabled = data.AlertLevel2Enabled;
		}

		/// <summary>
		/// Same as SetUser1InitialValues, for column 3 and User_3.
		/// </summary>
		private void SetUser3InitialValues(NoiseProConfiguration cfg)
		{
			NoiseProSetupData data = cfg.GetSetupData(DosimeterSetting.User_3);

			//Setup Name
			TEXTBOX_SetupName3.Text = data.SetupName;
			COMBOBOX_Response3.SelectedValue = Convert.ToInt32(data.Response);
			COMBOBOX_Range3.SelectedValue = Convert.ToInt32(data.Range);
			COMBOBOX_RMSWeighting3.SelectedValue = Convert.ToInt32(data.RmsWeighting);
			COMBOBOX_PeakWeighting3.SelectedValue = Convert.ToInt32(data.PeakWeighting);

			CHECKBOX_Threshold3.IsChecked = data.ThresholdEnabled;
			NUMUPDOWN_Threshold3.Value = data.Threshold;
			NUMUPDOWN_Threshold3.IsEnabled = data.ThresholdEnabled;
			NUMUPDOWN_ExchangeRate3.Value = data.ExchangeRate;
			NUMUPDOWN_UpperLimit3.Value = data.UpperLimit;
			NUMUPDOWN_CriterionLevel3.Value = data.CiterionLevel;
			NUMUPDOWN_CriterionTime3.Value = data.CriterionTime;

			//Alert Options
			CHECKBOX_Alert3Enable1.IsChecked = data.AlertLevel1Enabled;
			NUMUPDOWN_Alert3Level1.Value = data.AlertLevel1;
			NUMUPDOWN_Alert3Level1.IsEnabled = data.AlertLevel1Enabled;
			CHECKBOX_Alert3Enable2.IsChecked = data.AlertLevel2Enabled;
			NUMUPDOWN_Alert3Level2.Value = data.AlertLevel2;
			NUMUPDOWN_Alert3Level2.IsEnabled = data.AlertLevel2Enabled;
		}

		/// <summary>
		/// Same as SetUser1InitialValues, for column 4 and User_4.
		/// </summary>
		private void SetUser4InitialValues(NoiseProConfiguration cfg)
		{
			NoiseProSetupData data = cfg.GetSetupData(DosimeterSetting.User_4);

			//Setup Name
			TEXTBOX_SetupName4.Text = data.SetupName;
			COMBOBOX_Response4.SelectedValue = Convert.ToInt32(data.Response);
			COMBOBOX_Range4.SelectedValue = Convert.ToInt32(data.Range);
			COMBOBOX_RMSWeighting4.SelectedValue = Convert.ToInt32(data.RmsWeighting);
			COMBOBOX_PeakWeighting4.SelectedValue = Convert.ToInt32(data.PeakWeighting);

			CHECKBOX_Threshold4.IsChecked = data.ThresholdEnabled;
			NUMUPDOWN_Threshold4.Value = data.Threshold;
			NUMUPDOWN_Threshold4.IsEnabled = data.ThresholdEnabled;
			NUMUPDOWN_ExchangeRate4.Value = data.ExchangeRate;
			NUMUPDOWN_UpperLimit4.Value = data.UpperLimit;
			NUMUPDOWN_CriterionLevel4.Value = data.CiterionLevel;
			NUMUPDOWN_CriterionTime4.Value = data.CriterionTime;

			//Alert Options
			CHECKBOX_Alert4Enable1.IsChecked = data.AlertLevel1Enabled;
			NUMUPDOWN_Alert4Level1.Value = data.AlertLevel1;
			NUMUPDOWN_Alert4Level1.IsEnabled = data.AlertLevel1Enabled;
			CHECKBOX_Alert4Enable2.IsChecked = data.AlertLevel2Enabled;
			NUMUPDOWN_Alert4Level2.Value = data.AlertLevel2;
			NUMUPDOWN_Alert4Level2.IsEnabled = data.AlertLevel2Enabled;
		}

		/// <summary>
		/// Gives every option combo its item list and checks all four Send To Device boxes as the
		/// starting state. The user setting combos all share the same four helper lists.
		/// </summary>
		private void InitializeSettingsOptions()
		{
			SetDosimeterSettingsCombo(COMBOBOX_DosimeterEdit1);
			SetDosimeterSettingsCombo(COMBOBOX_DosimeterEdit2);
			SetDosimeterSettingsCombo(COMBOBOX_DosimeterEdit3);
			SetDosimeterSettingsCombo(COMBOBOX_DosimeterEdit4);

			SetComboBoxOptions(COMBOBOX_Descriptors, NoiseProConfigHelper.GetDescriptorValues());
			SetComboBoxOptions(COMBOBOX_Language, NoiseProConfigHelper.GetLanguageValues());
			SetComboBoxOptions(COMBOBOX_BacklightState, NoiseProConfigHelper.GetBacklightValues());
			SetComboBoxOptions(COMBOBOX_LoggingInterval, NoiseProConfigHelper.GetLoggingIntervalValues(false));

			CHECKBOX_SendToDevice1.IsChecked = true;
			SetComboBoxOptions(COMBOBOX_Response1, NoiseProConfigHelper.GetResponseValues());
			SetComboBoxOptions(COMBOBOX_Range1, NoiseProConfigHelper.GetRangeValues());
			SetComboBoxOptions(COMBOBOX_RMSWeighting1, NoiseProConfigHelper.GetRMSWeightingValues());
			SetComboBoxOptions(COMBOBOX_PeakWeighting1, NoiseProConfigHelper.GetPeakWeightingValues());

			CHECKBOX_SendToDevice2.IsChecked = true;
			SetComboBoxOptions(COMBOBOX_Response2, NoiseProConfigHelper.GetResponseValues());
			SetComboBoxOptions(COMBOBOX_Range2, NoiseProConfigHelper.GetRangeValues());
			SetComboBoxOptions(COMBOBOX_RMSWeighting2, NoiseProConfigHelper.GetRMSWeightingValues());
			SetComboBoxOptions(COMBOBOX_PeakWeighting2, NoiseProConfigHelper.GetPeakWeightingValues());

			CHECKBOX_SendToDevice3.IsChecked = true;
			SetComboBoxOptions(COMBOBOX_Response3, NoiseProConfigHelper.GetResponseValues());
			SetComboBoxOptions(COMBOBOX_Range3, NoiseProConfigHelper.GetRangeValues());
			SetComboBoxOptions(COMBOBOX_RMSWeighting3, NoiseProConfigHelper.GetRMSWeightingValues());
			SetComboBoxOptions(COMBOBOX_PeakWeighting3, NoiseProConfigHelper.GetPeakWeightingValues());

			CHECKBOX_SendToDevice4.IsChecked = true;
			SetComboBoxOptions(COMBOBOX_Response4, NoiseProConfigHelper.GetResponseValues());
			SetComboBoxOptions(COMBOBOX_Range4, NoiseProConfigHelper.GetRangeValues());
			SetComboBoxOptions(COMBOBOX_RMSWeighting4, NoiseProConfigHelper.GetRMSWeightingValues());
			SetComboBoxOptions(COMBOBOX_PeakWeighting4, NoiseProConfigHelper.GetPeakWeightingValues());
		}

		/// <summary>
		/// Binds a combo to IntStringPair items: the text comes from DisplayMember and
		/// SelectedValue from ValueMember. That is why other code sets SelectedValue with
		/// Convert.ToInt32 of an enum.
		/// </summary>
		private void SetComboBoxOptions(ComboBox combo, List<IntStringPair> list)
		{
			combo.DisplayMemberPath = "DisplayMember";
			combo.SelectedValuePath = "ValueMember";
			combo.ItemsSource = list;
		}

        /// <summary>
        /// Marks the routed SelectionChanged event as handled so it does not bubble up to
        /// TABCONTROL_SetupTabControl. Otherwise that handler would run a full
        /// persist-and-redisplay on every combo change.
        /// </summary>
        private void combo_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Same binding as SetComboBoxOptions, using the dosimeter settings list.
        /// </summary>
        private void SetDosimeterSettingsCombo(ComboBox cb)
        {
            List<IntStringPair> list = NoiseProConfigHelper.GetDosimeterSettingsValues();
            cb.DisplayMemberPath = "DisplayMember";
            cb.SelectedValuePath = "ValueMember";
            cb.ItemsSource = list;
        }

		/// <summary>
		/// Enables the slow limit box while its exceedance box is checked; the next handler does
		/// the same for the fast limit.
		/// </summary>
		private void CHECKBOX_SlowCeilingExceedanceEnable_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_SlowCeilingLimit.IsEnabled = ((CheckBox)sender).IsChecked.Value;
		}

		private void CHECKBOX_FastCeilingExceedanceEnable_CheckedChanged(object sender, EventArgs e)
		{
            NUMUPDOWN_FastCeilingLimit.IsEnabled = ((CheckBox)sender).IsChecked.Value;
		}

        /// <summary>
        /// Treats index 0 as the disabled choice and does not let all four columns be disabled.
        /// When they all are, the combo that raised the change is moved to index 1, and the method
        /// returns true so the caller skips its update. Moving the selection raises
        /// SelectionChanged again, and that second call sees one enabled column and updates the
        /// grid. Example: columns 2 to 4 at 0 and column 1 changed to 0 ends with column 1 at index
        /// 1.
        /// </summary>
        private bool AreAllDosimetersDisabled(object cb)
        {
            bool disabled = (COMBOBOX_DosimeterEdit1.SelectedIndex == 0
				&& COMBOBOX_DosimeterEdit2.SelectedIndex == 0
				&& COMBOBOX_DosimeterEdit3.SelectedIndex == 0
				&& COMBOBOX_DosimeterEdit4.SelectedIndex == 0);

            if (disabled)
            {
                ((ComboBox)cb).SelectedIndex = 1;
            }

            return disabled;
        }

        /// <summary>
        /// Refreshes one grid column for a dosimeter combo; column is 1-based and becomes the
        /// 0-based list index. Values below the Disabled enum value are looked up as user settings
        /// in the current profile, and anything else blanks the column. The Send To Device boxes of
        /// all four users are updated first, then the list view is rebound.
        /// </summary>
        private void UpdateDosimeterSettings(int column, int selectedValue)
        {
            CheckSendToDeviceParams(CHECKBOX_SendToDevice1, DosimeterSetting.User_1);
            CheckSendToDeviceParams(CHECKBOX_SendToDevice2, DosimeterSetting.User_2);
            CheckSendToDeviceParams(CHECKBOX_SendToDevice3, DosimeterSetting.User_3);
            CheckSendToDeviceParams(CHECKBOX_SendToDevice4, DosimeterSetting.User_4);

            if (selectedValue < Convert.ToInt32(DosimeterSetting.Disabled))
            {
                // Reads from _currentProfile, not from the controls. Edits on the User Settings
                // tab show in the grid only after they have been persisted, as happens on a tab
                // switch.
                NoiseProSetupData data = _currentProfile.Configuration.GetSetupData((DosimeterSetting)Enum.ToObject(typeof(DosimeterSetting), selectedValue));
                UpdateDosimeterColumn(column-1, data);
            }
            else
            {
                UpdateDosimeterColumn(column - 1, null);
            }
            BindListView();
        }

		/// <summary>
		/// A user setting chosen by any of the four dosimeter combos has to be sent, so its box is
		/// forced on and locked. An unused setting leaves the box as the user set it and unlocks
		/// it.
		/// </summary>
		private void CheckSendToDeviceParams(CheckBox tb, DosimeterSetting s)
		{
			bool isUsed = (Convert.ToInt32(COMBOBOX_DosimeterEdit1.SelectedValue) == Convert.ToInt32(s)
						|| Convert.ToInt32(COMBOBOX_DosimeterEdit2.SelectedValue) == Convert.ToInt32(s)
						|| Convert.ToInt32(COMBOBOX_DosimeterEdit3.SelectedValue) == Convert.ToInt32(s)
						|| Convert.ToInt32(COMBOBOX_DosimeterEdit4.SelectedValue) == Convert.ToInt32(s));
			if (isUsed)
			{
				tb.IsChecked = true;
			}

			tb.IsEnabled = !isUsed;
		}

		/// <summary>
		/// Row labels for the summary grid. Their order is the row order that UpdateDosimeterColumn
		/// inserts into _workingStorage, indexes 0 to 11.
		/// </summary>
		private void InitializeSettingsColumn()
		{
			List<string> rowNames = new List<string>();
			rowNames.Add("Setup Name");
			rowNames.Add("Response");
			rowNames.Add("Exchange Rate");
			rowNames.Add("Criterion Level");
			rowNames.Add("Criterion Time");
			rowNames.Add("Threshold");
			rowNames.Add("Upper Limit");
			rowNames.Add("Range");
			rowNames.Add("RMS Weighting");
			rowNames.Add("Peak Weighting");
			rowNames.Add("Alert Level 1");
			rowNames.Add("Alert Level 2");

			DataMatrix _rows = new DataMatrix();

			LISTVIEW_RowNames.ItemsSource = rowNames;
		}

		/// <summary>
		/// Replaces entry number column in each of the twelve row lists by removing and then
		/// inserting at the same index, which keeps every list the same length. If a list is
		/// shorter than column, nothing is removed, and List.Insert throws
		/// ArgumentOutOfRangeException when column exceeds Count. Columns must therefore be filled
		/// first from 0 upward. Afterwards _workingStorage is cleared and refilled with the same
		/// list objects in label order.
		/// </summary>
		private void UpdateDosimeterColumn(int column, NoiseProSetupData data)
		{
			if (column < setupNameData.Count) { setupNameData.RemoveAt(column); }
			if (column < responseData.Count) { responseData.RemoveAt(column); }
			if (column < exchangeRateData.Count) { exchangeRateData.RemoveAt(column); }
			if (column < criterionLevelData.Count) { criterionLevelData.RemoveAt(column); }
			if (column < criterionTimeData.Count) { criterionTimeData.RemoveAt(column); }
			if (column < thresholdData.Count) { thresholdData.RemoveAt(column); }
			if (column < upperLimitData.Count) { upperLimitData.RemoveAt(column); }
			if (column < rangeData.Count) { rangeData.RemoveAt(column); }
			if (column < rmsWeightingData.Count) { rmsWeightingData.RemoveAt(column); }
			if (column < peakWeightingData.Count) { peakWeightingData.RemoveAt(column); }
			if (column < alertLevel1Data.Count) { alertLevel1Data.RemoveAt(column); }
			if (column < alertLevel2Data.Count) { alertLevel2Data.RemoveAt(column); }

			if (data != null)
			{
                setupNameData.Insert(column, data.SetupName);
                responseData.Insert(column, data.Response);
                // Numbers are shown with units: ExchangeRate 3 gives "3 dB" and CriterionTime 8
                // gives "8 hours". A disabled threshold or alert shows as an empty cell.
                exchangeRateData.Insert(column, string.Format("{0} dB", data.ExchangeRate.ToString()));
                criterionLevelData.Insert(column, string.Format("{0} dB", data.CiterionLevel.ToString()));
                criterionTimeData.Insert(column, string.Format("{0} hours", data.CriterionTime.ToString()));
				thresholdData.Insert(column, (data.ThresholdEnabled) ? string.Format("{0} dB", data.Threshold.ToString()) : string.Empty);
                upperLimitData.Insert(column, string.Format("{0} dB", data.UpperLimit.ToString()));
                rangeData.Insert(column, data.Range);
                rmsWeightingData.Insert(column, data.RmsWeighting.ToString());
                peakWeightingData.Insert(column, data.PeakWeighting.ToString());
				alertLevel1Data.Insert(column, (data.AlertLevel1Enabled) ? data.AlertLevel1.ToString() : string.Empty);
				alertLevel2Data.Insert(column, (data.AlertLevel2Enabled) ? data.AlertLevel2.ToString() : string.Empty);

			}
			else
			{
				// A null data value, for a disabled column, fills every row with an empty string
				// so the column keeps its place.
				setupNameData.Insert(column, string.Empty);
				responseData.Insert(column, string.Empty);
				exchangeRateData.Insert(column, string.Empty);
                criterionLevelData.Insert(column, string.Empty);
                criterionTimeData.Insert(column, string.Empty);
                thresholdData.Insert(column, string.Empty);
                upperLimitData.Insert(column, string.Empty);
                rangeData.Insert(column, string.Empty);
                rmsWeightingData.Insert(column, string.Empty);
                peakWeightingData.Insert(column, string.Empty);
                alertLevel1Data.Insert(column, string.Empty);
                alertLevel2Data.Insert(column, string.Empty);
			}

			// Rows are re-added at fixed indexes that match the labels from
			// InitializeSettingsColumn.
			_workingStorage.Rows.Clear();
			_workingStorage.Rows.Insert(0, setupNameData);
			_workingStorage.Rows.Insert(1, responseData);
			_workingStorage.Rows.Insert(2, exchangeRateData);
			_workingStorage.Rows.Insert(3, criterionLevelData);
			_workingStorage.Rows.Insert(4, criterionTimeData);
			_workingStorage.Rows.Insert(5, thresholdData);
			_workingStorage.Rows.Insert(6, upperLimitData);
			_workingStorage.Rows.Insert(7, rangeData);
			_workingStorage.Rows.Insert(8, rmsWeightingData);
			_workingStorage.Rows.Insert(9, peakWeightingData);
			_workingStorage.Rows.Insert(10, alertLevel1Data);
			_workingStorage.Rows.Insert(11, alertLevel2Data);
		}

		/// <summary>
		/// Each column binds an indexer path into a row list, so column k shows entry k of every
		/// row. ItemsSource is reset to _workingStorage on every call so the view picks up the
		/// rebuilt rows.
		/// </summary>
		private void BindListView()
		{
			//can be done in XAML instead
			COLUMN_Dosimeter1.DisplayMemberBinding = new Binding("[0]");
			COLUMN_Dosimeter2.DisplayMemberBinding = new Binding("[1]");
			COLUMN_Dosimeter3.DisplayMemberBinding = new Binding("[2]");
			COLUMN_Dosimeter4.DisplayMemberBinding = new Binding("[3]");
			LISTVIEW_Settings.ItemsSource = _workingStorage.Rows;
		}

		/// <summary>
		/// Maps a range to a display label. Any value other than High or Low gives "unknown".
		/// </summary>
		private string FormatRange(RangeType rangeType)
		{
			string range;
			switch (rangeType)
			{
				case RangeType.High:
					range = "High 70-140";
					break;
				case RangeType.Low:
					range = "Low 40-110";
					break;
				default:
					range = "unknown";
					break;
			}
			return range;
		}

		/// <summary>
		/// Combines HasConflict results for grid rows 1, 7, 8 and 9 into _settingsConflict. By the
		/// row order in InitializeSettingsColumn, those rows are Response, Range, RMS Weighting and
		/// Peak Weighting.
		/// </summary>
		private void CheckForConflicts()
		{
			bool exchangeRateConflict, rangeConflict, rmsWeightingconflict, peakWeightingConflict;
			exchangeRateConflict = HasConflict(1);
			rangeConflict = HasConflict(7);
			rmsWeightingconflict = HasConflict(8);
			peakWeightingConflict = HasConflict(9);

			_settingsConflict = exchangeRateConflict || rangeConflict || rmsWeightingconflict || peakWeightingConflict;
		}

		private bool HasConflict(int row)
		{
			List<string> tmp = new List<string>();

			bool allEqual = true;
			if (tmp.Count > 0)
			{
				string first = Convert.ToString(tmp[0]);
				foreach (string s in tmp)
				{
					allEqual = allEqual && (first == s);
				}
			}

			return !allEqual;
		}

		/// <summary>
		/// True when any of the four dosimeter combos selects the given setting value.
		/// </summary>
		private bool UserSettingIsUsed(int userSetting)
		{
			return (userSetting == Convert.ToInt32(COMBOBOX_DosimeterEdit1.SelectedValue)
				|| userSetting == Convert.ToInt32(COMBOBOX_DosimeterEdit2.SelectedValue)
				|| userSetting == Convert.ToInt32(COMBOBOX_DosimeterEdit3.SelectedValue)
				|| userSetting == Convert.ToInt32(COMBOBOX_DosimeterEdit4.SelectedValue));
		}

		#endregion

		#region CheckBox Event Handlers
		/// <summary>
		/// Each Checked and Unchecked pair below keeps its value box enabled only while its
		/// checkbox is checked.
		/// </summary>
		private void CHECKBOX_TWAVibrationTiggerEnableDose1_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_OverallTWA.IsEnabled = true;
		}

		private void CHECKBOX_TWAVibrationTiggerEnableDose1_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_OverallTWA.IsEnabled = false;
		}

		private void CHECKBOX_IntervalLavgTriggerEnableDose1_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_IntervalLavg.IsEnabled = true;
		}

		private void CHECKBOX_IntervalLavgTriggerEnableDose1_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_IntervalLavg.IsEnabled = false;
		}
		/// <summary>
		/// The slow and fast ceiling limit boxes follow their exceedance checkboxes through these
		/// handlers, which the XAML attaches.
		/// </summary>
		private void CHECKBOX_SlowCeilingExceedanceEnable_Checked(object sender, RoutedEventArgs e)
		{
			this.NUMUPDOWN_SlowCeilingLimit.IsEnabled = true;
		}

		private void CHECKBOX_SlowCeilingExceedanceEnable_Unchecked(object sender, RoutedEventArgs e)
		{
			this.NUMUPDOWN_SlowCeilingLimit.IsEnabled = false;
		}

		private void CHECKBOX_FastCeilingExceedanceEnable_Checked(object sender, RoutedEventArgs e)
		{
			this.NUMUPDOWN_FastCeilingLimit.IsEnabled = true;
		}

		private void CHECKBOX_FastCeilingExceedanceEnable_Unchecked(object sender, RoutedEventArgs e)
		{
			this.NUMUPDOWN_FastCeilingLimit.IsEnabled = false;
		}

		/// <summary>
		/// Alert handlers are named after user and level, so Alert2Enable1 toggles the level 1 box
		/// of user 2.
		/// </summary>
		private void CHECKBOX_Alert1Enable1_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert1Level1.IsEnabled = true;
		}

		private void CHECKBOX_Alert1Enable1_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert1Level1.IsEnabled = false;
		}

		private void CHECKBOX_Alert2Enable1_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert2Level1.IsEnabled = true;
		}

		private void CHECKBOX_Alert2Enable1_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert2Level1.IsEnabled = false;
		}

		private void CHECKBOX_Alert3Enable1_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert3Level1.IsEnabled = true;
		}

		private void CHECKBOX_Alert3Enable1_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert3Level1.IsEnabled = false;
		}

		private void CHECKBOX_Alert4Enable1_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert4Level1.IsEnabled = true;
		}

		private void CHECKBOX_Alert4Enable1_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert4Level1.IsEnabled = false;
		}

		private void CHECKBOX_Alert1Enable2_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert1Level2.IsEnabled = true;
		}

		private void CHECKBOX_Alert1Enable2_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert1Level2.IsEnabled = false;
		}

		private void CHECKBOX_Alert2Enable2_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert2Level2.IsEnabled = true;
		}

		private void CHECKBOX_Alert2Enable2_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert2Level2.IsEnabled = false;
		}

		private void CHECKBOX_Alert3Enable2_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert3Level2.IsEnabled = true;
		}

		private void CHECKBOX_Alert3Enable2_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert3Level2.IsEnabled = false;
		}

		private void CHECKBOX_Alert4Enable2_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert4Level2.IsEnabled = true;
		}

		private void CHECKBOX_Alert4Enable2_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Alert4Level2.IsEnabled = false;
		}

		/// <summary>
		/// Threshold boxes follow their Threshold Enabled checkboxes, one pair of handlers per user
		/// column.
		/// </summary>
		private void CHECKBOX_Threshold1_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Threshold1.IsEnabled = true;
		}

		private void CHECKBOX_Threshold1_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Threshold1.IsEnabled = false;
		}

		private void CHECKBOX_Threshold2_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Threshold2.IsEnabled = true;
		}

		private void CHECKBOX_Threshold2_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Threshold2.IsEnabled = false;
		}

		private void CHECKBOX_Threshold3_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Threshold3.IsEnabled = true;
		}

		private void CHECKBOX_Threshold3_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Threshold3.IsEnabled = false;
		}

		private void CHECKBOX_Threshold4_Checked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Threshold4.IsEnabled = true;
		}

		private void CHECKBOX_Threshold4_Unchecked(object sender, RoutedEventArgs e)
		{
			NUMUPDOWN_Threshold4.IsEnabled = false;
		}

		/// <summary>
		/// The timed run duration picker can be edited only while the timed run is enabled.
		/// </summary>
		private void CHECKBOX_TimedRunEnabled_Checked(object sender, RoutedEventArgs e)
		{
			DURATION_TimedRun.IsEnabled = true;
		}

		private void CHECKBOX_TimedRunEnabled_Unchecked(object sender, RoutedEventArgs e)
		{
			DURATION_TimedRun.IsEnabled = false;
		}

		/// <summary>
		/// The CheckedChanged variants set the same enabled state from the checkbox's current value
		/// in a single handler.
		/// </summary>
		private void CHECKBOX_Threshold1_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Threshold1.IsEnabled = CHECKBOX_Threshold1.IsChecked.Value;
		}

		private void CHECKBOX_Alert1Enable1_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Alert1Level1.IsEnabled = CHECKBOX_Alert1Enable1.IsChecked.Value;
		}

		private void CHECKBOX_Alert1Enable2_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Alert1Level2.IsEnabled = CHECKBOX_Alert1Enable2.IsChecked.Value;
		}

		private void CHECKBOX_Threshold2_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Threshold2.IsEnabled = CHECKBOX_Threshold2.IsChecked.Value;
		}

		private void CHECKBOX_Alert2Enable1_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Alert2Level1.IsEnabled = CHECKBOX_Alert2Enable1.IsChecked.Value;
		}

		private void CHECKBOX_Alert2Enable2_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Alert2Level2.IsEnabled = CHECKBOX_Alert2Enable2.IsChecked.Value;
		}

		private void CHECKBOX_Threshold3_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Threshold3.IsEnabled = CHECKBOX_Threshold3.IsChecked.Value;
		}

		private void CHECKBOX_Alert3Enable1_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Alert3Level1.IsEnabled = CHECKBOX_Alert3Enable1.IsChecked.Value;
		}

		private void CHECKBOX_Alert3Enable2_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Alert3Level2.IsEnabled = CHECKBOX_Alert3Enable2.IsChecked.Value;
		}

		private void CHECKBOX_Threshold4_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Threshold4.IsEnabled = CHECKBOX_Threshold4.IsChecked.Value;
		}

		private void CHECKBOX_Alert4Enable1_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Alert4Level1.IsEnabled = CHECKBOX_Alert4Enable1.IsChecked.Value;
		}

		private void CHECKBOX_Alert4Enable2_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_Alert4Level2.IsEnabled = CHECKBOX_Alert4Enable2.IsChecked.Value;
		}

		private void CHECKBOX_TWAVibrationTriggerEnableDose1Enabled_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_OverallTWA.IsEnabled = CHECKBOX_TWAVibrationTiggerEnableDose1.IsChecked.Value;
		}

		private void CHECKBOX_IntervalLavgTriggerEnableDose1Enabled_CheckedChanged(object sender, EventArgs e)
		{
			NUMUPDOWN_IntervalLavg.IsEnabled = CHECKBOX_IntervalLavgTriggerEnableDose1.IsChecked.Value;
		}

		/// <summary>
		/// The secure code boxes accept input only while their secure mode is checked.
		/// </summary>
		private void CHECKBOX_SecureRun_CheckedChanged(object sender, EventArgs e)
		{
			NUMBOX_PasswordSecureRun.IsEnabled = CHECKBOX_SecureRun.IsChecked.Value;
		}

		private void CHECKBOX_SecureSetup_CheckedChanged(object sender, EventArgs e)
		{
			NUMBOX_PasswordSecureSetup.IsEnabled = CHECKBOX_SecureSetup.IsChecked.Value;
		}
		#endregion

		#region Event Handlers and Firers
		/// <summary>
		/// Attach and detach calls are made per dialog instance; BUTTON_Upload_Click detaches after
		/// its dialog closes.
		/// </summary>
		void BindRefreshInstrumentListEventHandler(NPSetupIO dlg)
		{
			dlg.RefreshInstrumentList += ioform_RefreshInstrumentList;
		}

		void UnBindRefreshInstrumentListEventHandler(NPSetupIO dlg)
		{
			dlg.RefreshInstrumentList -= ioform_RefreshInstrumentList;
		}

		/// <summary>
		/// Forwards a dialog's refresh request to this panel's subscribers, with this panel as
		/// sender and null event data.
		/// </summary>
		void ioform_RefreshInstrumentList(object sender, EventArgs e)
		{
			if (this.RefreshInstrumentList != null)
			{
				this.RefreshInstrumentList(this, null);
			}
		}
		/// <summary>
		/// Rejects auto-run schedules whose enabled runs would overlap, padding the end of every
		/// run by 120 seconds. Date mode checks all six pairs of the four runs with DatesOverlap,
		/// placing each start in the current year, or a start on 29 February that the current year
		/// lacks in the next leap year. DaysOfWeek mode compares the two daily runs in
		/// seconds since midnight. TimedRun always passes.
		/// </summary>
		private bool RunTimesAreValid(NoiseProConfiguration cfg)
		{
			bool retValue = true;

			if (cfg.AutoOn.RunMode == RunModeSetting.Date)
			{
				int leapYear = DateTime.Now.Year;
				while (!DateTime.IsLeapYear(leapYear)) { leapYear++; }

				DateTime run1StartTime = new DateTime(cfg.AutoOn.DateRunMode.AutoRun1StartDate.Day > DateTime.DaysInMonth(DateTime.Now.Year, cfg.AutoOn.DateRunMode.AutoRun1StartDate.Month) ? leapYear : DateTime.Now.Year, cfg.AutoOn.DateRunMode.AutoRun1StartDate.Month, cfg.AutoOn.DateRunMode.AutoRun1StartDate.Day,
														cfg.AutoOn.DateRunMode.AutoRun1StartTime.Hour, cfg.AutoOn.DateRunMode.AutoRun1StartTime.Minute,
														cfg.AutoOn.DateRunMode.AutoRun1StartTime.Second);
				// End is start plus duration plus 120 seconds. For this check, a 30 minute run
				// starting at 10:00 ends at 10:32.
				DateTime run1EndTime = run1StartTime.AddSeconds(cfg.AutoOn.DateRunMode.AutoRun1Duration.TotalSeconds + 120);

				DateTime run2StartTime = new DateTime(cfg.AutoOn.DateRunMode.AutoRun2StartDate.Day > DateTime.DaysInMonth(DateTime.Now.Year, cfg.AutoOn.DateRunMode.AutoRun2StartDate.Month) ? leapYear : DateTime.Now.Year, cfg.AutoOn.DateRunMode.AutoRun2StartDate.Month, cfg.AutoOn.DateRunMode.AutoRun2StartDate.Day,
														cfg.AutoOn.DateRunMode.AutoRun2StartTime.Hour, cfg.AutoOn.DateRunMode.AutoRun2StartTime.Minute,
														cfg.AutoOn.DateRunMode.AutoRun2StartTime.Second);
				DateTime run2EndTime = run2StartTime.AddSeconds(cfg.AutoOn.DateRunMode.AutoRun2Duration.TotalSeconds + 120);

				DateTime run3StartTime = new DateTime(cfg.AutoOn.DateRunMode.AutoRun3StartDate.Day > DateTime.DaysInMonth(DateTime.Now.Year, cfg.AutoOn.DateRunMode.AutoRun3StartDate.Month) ? leapYear : DateTime.Now.Year, cfg.AutoOn.DateRunMode.AutoRun3StartDate.Month, cfg.AutoOn.DateRunMode.AutoRun3StartDate.Day,
														cfg.AutoOn.DateRunMode.AutoRun3StartTime.Hour, cfg.AutoOn.DateRunMode.AutoRun3StartTime.Minute,
														cfg.AutoOn.DateRunMode.AutoRun3StartTime.Second);
				DateTime run3EndTime = run3StartTime.AddSeconds(cfg.AutoOn.DateRunMode.AutoRun3Duration.TotalSeconds + 120);

				DateTime run4StartTime = new DateTime(cfg.AutoOn.DateRunMode.AutoRun4StartDate.Day > DateTime.DaysInMonth(DateTime.Now.Year, cfg.AutoOn.DateRunMode.AutoRun4StartDate.Month) ? leapYear : DateTime.Now.Year, cfg.AutoOn.DateRunMode.AutoRun4StartDate.Month, cfg.AutoOn.DateRunMode.AutoRun4StartDate.Day,
														cfg.AutoOn.DateRunMode.AutoRun4StartTime.Hour, cfg.AutoOn.DateRunMode.AutoRun4StartTime.Minute,
														cfg.AutoOn.DateRunMode.AutoRun4StartTime.Second);
				DateTime run4EndTime = run4StartTime.AddSeconds(cfg.AutoOn.DateRunMode.AutoRun4Duration.TotalSeconds + 120);

				// A pair is checked only when both runs are enabled, and once any pair fails,
				// retValue stays false.
				if (cfg.AutoOn.DateRunMode.AutoRun1Enabled && cfg.AutoOn.DateRunMode.AutoRun2Enabled)
				{
					retValue = retValue && !DatesOverlap(run1StartTime, run1EndTime, run2StartTime, run2EndTime);
				}

				if (cfg.AutoOn.DateRunMode.AutoRun1Enabled && cfg.AutoOn.DateRunMode.AutoRun3Enabled)
				{
					retValue = retValue && !DatesOverlap(run1StartTime, run1EndTime, run3StartTime, run3EndTime);
				}

				if (cfg.AutoOn.DateRunMode.AutoRun1Enabled && cfg.AutoOn.DateRunMode.AutoRun4Enabled)
				{
					retValue = retValue && !DatesOverlap(run1StartTime, run1EndTime, run4StartTime, run4EndTime);
				}

				if (cfg.AutoOn.DateRunMode.AutoRun2Enabled && cfg.AutoOn.DateRunMode.AutoRun3Enabled)
				{
					retValue = retValue && !DatesOverlap(run2StartTime, run2EndTime, run3StartTime, run3EndTime);
				}

				if (cfg.AutoOn.DateRunMode.AutoRun2Enabled && cfg.AutoOn.DateRunMode.AutoRun4Enabled)
				{
					retValue = retValue && !DatesOverlap(run2StartTime, run2EndTime, run4StartTime, run4EndTime);
				}

				if (cfg.AutoOn.DateRunMode.AutoRun3Enabled && cfg.AutoOn.DateRunMode.AutoRun4Enabled)
				{
					retValue = retValue && !DatesOverlap(run3StartTime, run3EndTime, run4StartTime, run4EndTime);
				}

			}
			else if (cfg.AutoOn.RunMode == RunModeSetting.DaysOfWeek)
			{
				if (cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled && cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled)
				{
					// Two runs fit only if the span from the earliest start to the latest end is
					// at least the sum of both padded durations. Example: runs at 08:00 (28800 s)
					// and 09:00 (32400 s), each one hour long, have padded durations of 3720 s and
					// ends at 32520 and 36120. The span is 7320, which is less than 7440, so the
					// pair is rejected.
					UInt32 run1StartTime = cfg.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.TotalSeconds;
					UInt32 run1Duration = cfg.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.TotalSeconds + 120;
					UInt32 run1EndTime = run1StartTime + run1Duration;

					UInt32 run2StartTime = cfg.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.TotalSeconds;
					UInt32 run2Duration = cfg.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.TotalSeconds + 120;
					UInt32 run2EndTime = run2StartTime + run2Duration;

					UInt32 lowerTimeValue = Math.Min(run1StartTime, run2StartTime);
					UInt32 higherTimeValue = Math.Max(run1EndTime, run2EndTime);
					UInt32 totalDuration = higherTimeValue - lowerTimeValue;

					retValue = totalDuration >= (run1Duration + run2Duration);
				}
			}

			return retValue;
		}

		/// <summary>
		/// True when run 2 starts strictly inside run 1, or when run 2 ends after run 1 starts
		/// while starting before run 1 ends. Example: run 1 from 10:00 to 10:32 and run 2 starting
		/// at 10:20 gives true. Run 2 starting exactly at 10:32 gives false because the comparisons
		/// are strict.
		/// </summary>
		private bool DatesOverlap(DateTime dtm1Start, DateTime dtm1End, DateTime dtm2Start, DateTime dtm2End)
		{
			return (dtm2Start > dtm1Start && dtm2Start < dtm1End) || (dtm2End > dtm1Start && dtm2Start < dtm1End);
		}

		/// <summary>
		/// When Date stops being the checked mode, its controls are saved into the current profile
		/// before the run controls are reloaded. This way, switching modes back and forth keeps
		/// edits that have not been sent.
		/// </summary>
		private void RADIOBUTTON_Date_CheckedChanged(object sender, EventArgs e)
		{
			if (!RADIOBUTTON_Date.IsChecked.Value)
			{
				PersistRunModeOptions(RunModeSetting.Date, _currentProfile.Configuration);
			}

			if (RADIOBUTTON_Date.Tag != null)
			{
				DisplayRunModeParameters(Convert.ToInt32(RADIOBUTTON_Date.Tag));
			}
		}

		private void RADIOBUTTON_DayOfWeek_CheckedChanged(object sender, EventArgs e)
		{
			if (!RADIOBUTTON_DayOfWeek.IsChecked.Value)
			{
				PersistRunModeOptions(RunModeSetting.DaysOfWeek, _currentProfile.Configuration);
			}

			if (RADIOBUTTON_DayOfWeek.Tag != null)
			{
				DisplayRunModeParameters(Convert.ToInt32(RADIOBUTTON_DayOfWeek.Tag));
			}
		}

		private void RADIOBUTTON_TimedRun_CheckedChanged(object sender, EventArgs e)
		{
			if (!RADIOBUTTON_TimedRun.IsChecked.Value)
			{
				PersistRunModeOptions(RunModeSetting.TimedRun, _currentProfile.Configuration);
			}

			if (RADIOBUTTON_TimedRun.Tag != null)
			{
				DisplayRunModeParameters(Convert.ToInt32(RADIOBUTTON_TimedRun.Tag));
			}
		}

		/// <summary>
		/// Reloads the run controls of the checked mode from the current profile through
		/// SetRunModeOptions.
		/// </summary>
		private void DisplayRunModeParameters(int runMode)
		{
			SetRunModeOptions(_currentProfile.Configuration);
		}

		private void UpdateControls()
		{

		}

		#endregion

		#region Misc
        /// <summary>
        /// Marshals to the UI thread with a synchronous Dispatcher.Invoke and then returns, so the
        /// body always runs where controls can be touched. It maps the four model display names to
        /// DeviceModelTypes. An unknown name keeps the current model, but that model is still
        /// stamped on the profile and all controls are reloaded under the model rules.
        /// </summary>
        public void ProcessMessage(CommandObject command)
        {
            if (!this.Dispatcher.CheckAccess())
            {
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => { ProcessMessage(command); }));
                return;
            }
            
            if (command is ModelSelectedCommand)
            {
                string modelName = ((ModelSelectedCommand)command).ModelName;
                switch (modelName)
                {
                    case "NoisePro":
                        _selectedNoiseProModel = DeviceModelTypes.NoisePro;
                        break;
                    case "NoisePro DL":
                        _selectedNoiseProModel = DeviceModelTypes.NoisePro_DL;
                        break;
                    case "NoisePro DLX":
                        _selectedNoiseProModel = DeviceModelTypes.NoisePro_DLX;
                        break;
                    case "NoisePro DLX-1":
                        _selectedNoiseProModel = DeviceModelTypes.NoisePro_DLX_1;
                        break;
                    default:
                        break;
                }

                _currentProfile.DeviceModelType = _selectedNoiseProModel;
                SetControlValues(_currentProfile.Configuration);
            }

        }

		/// <summary>
		/// The registration callbacks accept every registration and unregistration.
		/// </summary>
		public bool OnRegistered(Type clientType)
		{
			return true;
		}

		public bool OnUnregistered(Type clientType)
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Convert.ToBoolean on the nullable IsChecked treats a null state as false.
		/// </summary>
		private void CHECKBOX_SecureSetup_Checked(object sender, RoutedEventArgs e)
		{
			NUMBOX_PasswordSecureSetup.IsEnabled = Convert.ToBoolean(CHECKBOX_SecureSetup.IsChecked);
		}

		private void CHECKBOX_SecureRun_Checked(object sender, RoutedEventArgs e)
		{
			NUMBOX_PasswordSecureRun.IsEnabled = Convert.ToBoolean(CHECKBOX_SecureRun.IsChecked);
		}

		#region QuickSetup
		/// <summary>
		/// Removes this panel's forwarding handlers from the download pane's events before an
		/// expander adds them again, so repeated expansion does not stack duplicate subscriptions.
		/// Removing a handler that was never added does nothing.
		/// </summary>
		private void DetatchOldEvents()
		{
			USERCONTROL_DownloadPane.RefreshDownloadNode -= this.FireRefreshDownloadNode;
			USERCONTROL_DownloadPane.RefreshInstrumentList -= this.FireRefreshInstrumentList;

		}
		/// <summary>
		/// Accordion behavior: expanding quick setup collapses the other two regions, which raises
		/// the download region's Collapsed handler and disposes that pane. The quick setup pane is
		/// then initialized with the shared status list.
		/// </summary>
		private void EXPANDER_QuickSetupRegion_Expanded(object sender, RoutedEventArgs e)
		{
			this.EXPANDER_DownloadRegion.IsExpanded = false;
			this.EXPANDER_SetupRegion.IsExpanded = false;
			DetatchOldEvents();
			USERCONTROL_DownloadPane.RefreshDownloadNode += this.FireRefreshDownloadNode;
			USERCONTROL_DownloadPane.RefreshInstrumentList += this.FireRefreshInstrumentList;
			USERCONTROL_QuickSetup.InitializeQuickSetup(this.LISTBOX_Status);

		}

		/// <summary>
		/// Same pattern for the download pane, which receives the status list and the
		/// OnCreateModule delegate as it stands now.
		/// </summary>
		private void EXPANDER_DownloadRegion_Expanded(object sender, RoutedEventArgs e)
		{
			this.EXPANDER_QuickSetupRegion.IsExpanded = false;
			this.EXPANDER_SetupRegion.IsExpanded = false;
			DetatchOldEvents();
			USERCONTROL_DownloadPane.RefreshDownloadNode += this.FireRefreshDownloadNode;
			USERCONTROL_DownloadPane.RefreshInstrumentList += this.FireRefreshInstrumentList;
            USERCONTROL_DownloadPane.NPDownloadInitialize(OnCreateModule, this.LISTBOX_Status);
		}

		/// <summary>
		/// Collapsing a region disposes its pane; expanding it again initializes it afresh.
		/// </summary>
		private void EXPANDER_QuickSetupRegion_Collapsed(object sender, RoutedEventArgs e)
		{
			USERCONTROL_QuickSetup.Dispose();
		}

		private void EXPANDER_DownloadRegion_Collapsed(object sender, RoutedEventArgs e)
		{
			USERCONTROL_DownloadPane.Dispose();
		}

		#endregion
		#region Other

		/// <summary>
		/// The setup region only collapses the other two; it has no pane to initialize.
		/// </summary>
		private void EXPANDER_SetupRegion_Expanded(object sender, RoutedEventArgs e)
		{
			this.EXPANDER_QuickSetupRegion.IsExpanded = false;
			this.EXPANDER_DownloadRegion.IsExpanded = false;
		}

		private void LISTVIEW_InstrumentSessions_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{

		}

		/// <summary>
		/// Opens NPSetupIO in RetrieveSetup mode with the current configuration. On success it
		/// shows the retrieved configuration and publishes the model the instrument reported.
		/// SetControlValues runs before _selectedNoiseProModel changes, so the controls are first
		/// laid out under the previously selected model. Any model other than SE, DL or DLX is
		/// treated as DLX-1.
		/// </summary>
		private void BUTTON_Download_Click(object sender, RoutedEventArgs e)
		{
			NPSetupIO dlg = new NPSetupIO(NPSetupIO.NoiseProIOMode.RetrieveSetup, LISTBOX_Status);
			dlg.Configuration = _currentProfile.Configuration;
			BindRefreshInstrumentListEventHandler(dlg);

			// Convert.ToBoolean of the nullable dialog result treats a dialog closed without a
			// result as a failure.
			bool retrieved = Convert.ToBoolean(dlg.ShowDialog());
			if (!retrieved)
			{
				// Status lines are inserted at index 0, so the newest message is on top.
				LISTBOX_Status.Items.Insert(0, MIREVEXLocalizer.TranslateString("Failed to load data."));
				return;
			}

			SetControlValues(dlg.Configuration);
			LISTBOX_Status.Items.Insert(0, MIREVEXLocalizer.TranslateString("Data Successfully Retrieved From Unit"));

			switch (dlg.Model)
			{
				case DeviceModelTypes.NoisePro:
					_selectedNoiseProModel = DeviceModelTypes.NoisePro;
					// This panel registered for ModelSelectedCommand in its constructor, and the
					// names sent here are the ones ProcessMessage maps.
					_mediator.SendMessage(new ModelSelectedCommand("NoisePro"));
					break;
				case DeviceModelTypes.NoisePro_DL:
					_selectedNoiseProModel = DeviceModelTypes.NoisePro_DL;
					_mediator.SendMessage(new ModelSelectedCommand("NoisePro DL"));
					break;
				case DeviceModelTypes.NoisePro_DLX:
					_selectedNoiseProModel = DeviceModelTypes.NoisePro_DLX;
					_mediator.SendMessage(new ModelSelectedCommand("NoisePro DLX"));
					break;
				default:
					_selectedNoiseProModel = DeviceModelTypes.NoisePro_DLX_1;
					_mediator.SendMessage(new ModelSelectedCommand("NoisePro DLX-1"));
					break;
			}
		}

		/// <summary>
		/// Sends the configuration on screen to the instrument, asking SE and DL users to confirm a
		/// warning first. The controls are persisted, then redisplayed so the model rules apply,
		/// then the conflict flag and run-time overlap are checked. Either check failing closes the
		/// dialog's communication without showing the dialog. Any exception is caught and reported
		/// in a message box and in the status list.
		/// </summary>
		private void BUTTON_Upload_Click(object sender, RoutedEventArgs e)
		{
			string statusMessage = string.Empty;

			try
			{
				if (_selectedNoiseProModel == DeviceModelTypes.NoisePro || _selectedNoiseProModel == DeviceModelTypes.NoisePro_DL)
				{
					QMessageBoxResult answer = QMessageBox.Show(MIREVEXLocalizer.TranslateString("DosimeterClearBeforeSetup"), MIREVEXLocalizer.TranslateString("WARNING"),
											QMessageBoxButton.OKCancel, QMessageBoxImage.Warning, (Window)null);
					if (answer != QMessageBoxResult.OK)
					{
						return;
					}
				}

				// Created before validation so that a rejected setup can still close its
				// communication through CloseComm.
				NPSetupIO dlg = new NPSetupIO(NPSetupIO.NoiseProIOMode.SendSetup, LISTBOX_Status);
				BindRefreshInstrumentListEventHandler(dlg);

				PersistValuesFromControls(_currentProfile.Configuration);
				dlg.Model = _selectedNoiseProModel;
				// Redisplaying right after persisting applies the model rules, such as the SE and
				// DL logging presets, to the screen before the checks run.
				SetControlValues(_currentProfile.Configuration);

				CheckForConflicts();
				if (_settingsConflict)
				{
					dlg.CloseComm();
				}
				else if (!RunTimesAreValid(_currentProfile.Configuration))
				{
					QMessageBox.Show(MIREVEXLocalizer.TranslateString("AutoRunSpanError"), (Window)null);
					statusMessage = MIREVEXLocalizer.TranslateString("AutoRunSpanError");
					dlg.CloseComm();
				}
				else
				{
					// Only a configuration that passed both checks reaches the dialog. A
					// DialogResult of true means the send succeeded; anything else is reported as
					// a failure.
					dlg.Configuration = _currentProfile.Configuration;
					dlg.ShowDialog();
					if (dlg.DialogResult.HasValue && dlg.DialogResult.Value)
					{
						statusMessage = MIREVEXLocalizer.TranslateString("Successfully sent setup data.");
					}
					else
					{
						statusMessage = MIREVEXLocalizer.TranslateString("Failed to send setup to instrument");
					}
				}

				LISTBOX_Status.Items.Insert(0, statusMessage);
				// Reached only when no exception occurred. A status line is added on every such
				// path; it is empty when a conflict stopped the send.
				UnBindRefreshInstrumentListEventHandler(dlg);
			}
			catch (Exception ex)
			{
				// DataRetrievalError is a format string that takes ex.Message as its {0}.
				string errorMessage = string.Format(MIREVEXLocalizer.TranslateString("DataRetrievalError"), ex.Message);
				QMessageBox.Show(errorMessage, MIREVEXLocalizer.TranslateString("Information"), QMessageBoxButton.OK, QMessageBoxImage.Information, (Window)null);
				LISTBOX_Status.Items.Insert(0, errorMessage);
			}
		}

		/// <summary>
		/// Updates the column only when the change leaves at least one dosimeter column enabled.
		/// e.Handled keeps the change from bubbling up to the setup tab control's handler; the next
		/// three handlers work the same way for columns 2 to 4.
		/// </summary>
		private void COMBOBOX_DosimeterEdit1_SelectedIndexChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (!AreAllDosimetersDisabled(sender))
			{
				UpdateDosimeterSettings(1, Convert.ToInt32(COMBOBOX_DosimeterEdit1.SelectedValue));
				CheckForConflicts();
			}

			e.Handled = true;
		}

		private void COMBOBOX_DosimeterEdit2_SelectedIndexChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (!AreAllDosimetersDisabled(sender))
			{
				UpdateDosimeterSettings(2, Convert.ToInt32(COMBOBOX_DosimeterEdit2.SelectedValue));
				CheckForConflicts();
			}

			e.Handled = true;
		}

		private void COMBOBOX_DosimeterEdit3_SelectedIndexChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (!AreAllDosimetersDisabled(sender))
			{ 
				UpdateDosimeterSettings(3, Convert.ToInt32(COMBOBOX_DosimeterEdit3.SelectedValue));
				CheckForConflicts();
			}

			e.Handled = true;
		}

		private void COMBOBOX_DosimeterEdit4_SelectedIndexChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			if (!AreAllDosimetersDisabled(sender))
			{
				UpdateDosimeterSettings(4, Convert.ToInt32(COMBOBOX_DosimeterEdit4.SelectedValue));
				CheckForConflicts();
			}
			e.Handled = true;
		}

		private void LISTVIEW_Instrumentation_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{

		}

		/// <summary>
		/// Raises RefreshDownloadNode to its subscribers, passing sender and args through
		/// unchanged; the three methods below do the same for their events.
		/// </summary>
		protected void FireRefreshDownloadNode(object sender, EventArgs ea)
		{
			if (this.RefreshDownloadNode != null)
			{
				this.RefreshDownloadNode(sender, ea);
			}
		}

		protected void FireRefreshInstrumentList(object sender, EventArgs ea)
		{
			if (this.RefreshInstrumentList != null)
			{
				this.RefreshInstrumentList(sender, ea);
			}
		}

		protected void FireRefreshInstrumentSN(object sender, EventArgs ea)
		{
			if (this.RefreshInstrumentSN != null)
			{
				this.RefreshInstrumentSN(sender, ea);
			}
		}

		protected void FireShowDeviceConnected(object sender, EventArgs ea)
		{
			if (this.ShowDeviceConnected != null)
			{
				this.ShowDeviceConnected(sender, ea);
			}
		}

		#endregion

		#region Import/Export, Save/Load Configuration Profiles
		/// <summary>
		/// Writes one element named "_" plus the parameter ID, holding the value's text. The prefix
		/// keeps numeric IDs valid as XML names: ID 12 with value 85 gives
		/// &lt;_12&gt;85&lt;/_12&gt;.
		/// </summary>
		private void SaveProfileParameter(XmlWriter writer, object ParameterID, object ParameterValue)
		{
			writer.WriteStartElement("_" + ParameterID.ToString());
			writer.WriteString(ParameterValue.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Persists the controls first so the saved file matches the screen, then points the
		/// profile at the NoisePro root directory before saving under the given name and ID.
		/// </summary>
		public void ProcessSaveProfile(string filename, Guid profileID)
		{
			PersistValuesFromControls(_currentProfile.Configuration);

			_currentProfile.SetConfigRootDirectory(this.ConfigurationRootDirectoryName);
			_currentProfile.Save(filename, profileID);
		}

		/// <summary>
		/// Loads the file, makes the profile's model the selected one, publishes it, and
		/// redisplays. The steps after loading run whether or not loading succeeded, and
		/// configLoaded is returned only at the end. A model type outside the four cases leaves the
		/// selection as it was.
		/// </summary>
		public bool ProcessLoadProfile(string filename)
		{
			_currentProfile.SetConfigRootDirectory(this.ConfigurationRootDirectoryName);
			bool configLoaded = _currentProfile.LoadConfiguration(filename);

			switch (_currentProfile.Configuration.NoiseProModelType)
			{
				case NoiseProModelType.NoiseProSE:
					_selectedNoiseProModel = DeviceModelTypes.NoisePro;
                    _mediator.SendMessage(new ModelSelectedCommand("NoisePro"));
					break;
				case NoiseProModelType.NoiseProDL:
					_selectedNoiseProModel = DeviceModelTypes.NoisePro_DL;
                    _mediator.SendMessage(new ModelSelectedCommand("NoisePro DL"));
					break;
				case NoiseProModelType.NoiseProDLX:
					_selectedNoiseProModel = DeviceModelTypes.NoisePro_DLX;
                    _mediator.SendMessage(new ModelSelectedCommand("NoisePro DLX"));
					break;
				case NoiseProModelType.NoiseProDLX_1:
					_selectedNoiseProModel = DeviceModelTypes.NoisePro_DLX_1;
                    _mediator.SendMessage(new ModelSelectedCommand("NoisePro DLX-1"));
					break;
			}

			SetControlValues(_currentProfile.Configuration);
			UpdateControls();

			return configLoaded;
		}

		/// <summary>
		/// Reads the text of the first element named "_" plus Id, the naming that
		/// SaveProfileParameter uses. XmlResolver is cleared so loading does not fetch external
		/// resources. A missing element makes Item(0) null, and the InnerText access then throws.
		/// </summary>
		private object GetProfileParameter(string filename, int Id)
		{
			XmlDocument xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
			xdoc.Load(filename);
			XmlNodeList Parameter = xdoc.GetElementsByTagName("_" + Id.ToString());
			return Parameter.Item(0).InnerText;

		}

		#endregion

		#region Control Schema Specific Code

		/// <summary>
		/// Each mode maps to its AutoOn tab index from the XAML: 0 is Timed Run, 1 is Date and 2 is
		/// Day of Week.
		/// </summary>
		private void RADIOBUTTON_Date_Checked(object sender, RoutedEventArgs e)
		{
			if (RADIOBUTTON_Date.IsChecked == true)
			{
				TABCONTROL_AutoOn.SelectedIndex = 1;}												 
		}

		private void RADIOBUTTON_DayOfWeek_Checked(object sender, RoutedEventArgs e)
		{
			if (RADIOBUTTON_DayOfWeek.IsChecked == true)
			{
				TABCONTROL_AutoOn.SelectedIndex = 2;}
		}

		private void RADIOBUTTON_TimedRun_Checked(object sender, RoutedEventArgs e)
		{
			if (RADIOBUTTON_TimedRun.IsChecked == true)
			{
				TABCONTROL_AutoOn.SelectedIndex = 0;}
		}

		/// <summary>
		/// On every setup tab change, the screen is persisted into the current profile and
		/// reloaded, which brings the model rules, summary grid and conflict flag up to date. The
		/// constructor calls this with null arguments for the same effect. Errors are shown through
		/// ExTrace instead of propagating into WPF.
		/// </summary>
		private void TabControl_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			TabItem tabItem = TABCONTROL_SetupTabControl.SelectedItem as TabItem;

			// When user clicks elsewhere than the tabs onto the tabbed panes as well,
			// this event fires with a null TabItem. Ignore that event.
			if (tabItem == null) { return; }
			{
				try
				{
					PersistValuesFromControls(_currentProfile.Configuration);
					SetControlValues(_currentProfile.Configuration);
				}
				catch (Exception ex)
				{
					ExTrace.ShowException(ex);
				}
			}
		}
        #endregion

        #region UseControls Entry

        /// <summary>
        /// If the download region is already expanded when the panel loads, its pane is initialized
        /// here.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.EXPANDER_DownloadRegion.IsExpanded)
            {
                USERCONTROL_DownloadPane.NPDownloadInitialize(OnCreateModule, this.LISTBOX_Status); 
            }
        }

        /// <summary>
        /// Unloading disposes both panes through the same routine used at dispatcher shutdown.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Dispatcher_ShutdownStarted(null, null);
        }

        /// <summary>
        /// Each grid column takes its combo's rendered width so the summary grid lines up under the
        /// dosimeter combos. ActualWidth is set only once the combo has been laid out, which is why
        /// this runs on Loaded.
        /// </summary>
        private void COMBOBOX_DosimeterEdit1_Loaded(object sender, RoutedEventArgs e)
        {
            COLUMN_Dosimeter1.Width = COMBOBOX_DosimeterEdit1.ActualWidth;
        }

        private void COMBOBOX_DosimeterEdit2_Loaded(object sender, RoutedEventArgs e)
        {
            COLUMN_Dosimeter2.Width = COMBOBOX_DosimeterEdit2.ActualWidth;
        }

        private void COMBOBOX_DosimeterEdit3_Loaded(object sender, RoutedEventArgs e)
        {
            COLUMN_Dosimeter3.Width = COMBOBOX_DosimeterEdit3.ActualWidth;
        }

        private void COMBOBOX_DosimeterEdit4_Loaded(object sender, RoutedEventArgs e)
        {
            COLUMN_Dosimeter4.Width = COMBOBOX_DosimeterEdit4.ActualWidth;
        }
        #endregion

        #region ShutdownParking
        /// <summary>
        /// Disposes both hosted panes. It runs on unload and on dispatcher shutdown.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            this.USERCONTROL_QuickSetup.Dispose();
            this.USERCONTROL_DownloadPane.Dispose();
        }
        #endregion
	}
}
