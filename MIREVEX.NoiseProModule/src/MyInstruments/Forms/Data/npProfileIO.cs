/*
 * Turns a NoiseProConfiguration into a flat XML profile and back again. Saving builds the whole
 * document in memory, with one element per setting. Each element is named from a parameter,
 * trigger, run-mode or meter key with a leading underscore, and the document is then written to
 * the saved-setups folder joined with _configRootDirectory. Loading swaps in a fresh configuration
 * and fills it section by section; every single read reopens the file and takes the first element
 * with the expected tag. Decibel-style values are kept on disk as tenths of a dB and divided back
 * on load, so the save helpers and the get helpers must agree on every tag and scale.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using System.Xml;
using MIREVEX.NoiseProModule.MyInstruments.Forms;
using MIREVEX.BaseModule;
using MIREVEX.NoiseProModule;
using MIREVEX.NoiseProModule.Communication;
using MIREVEX.CommonClasses;
using System.IO;
using BralaNex.Diagnostics;
using MIREVEX.Config.Properties;

namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    /// <summary>
    /// Holds one NoiseProConfiguration plus the subfolder under the saved-setups root. The save
    /// path writes every setting of that configuration, and each load method overwrites the
    /// matching part of it. Only the tag text links writing to reading, so renaming any
    /// ParameterIDs, trigger or run-mode member changes the file format.
    /// </summary>
    public class npProfileIO
    {
        /// <summary>
        /// Appended on save only when the name lacks it, but always appended on load. Load methods
        /// therefore expect a bare name: loading "Setup1.xml" looks for "Setup1.xml.xml".
        /// </summary>
        private const string ProfileExtension = ".xml";

        /// <summary>
        /// Every save helper reads this configuration and every load helper writes into it.
        /// LoadConfiguration replaces the instance, so references taken earlier keep the old
        /// object.
        /// </summary>
        NoiseProConfiguration _configuration;
        /// <summary>
        /// Reset to 0 by the parameterless constructor and by NewConfiguration, and exposed
        /// read-only through ProfileId.
        /// </summary>
        int _profileId;

        /// <summary>
        /// Positions of the comma-separated fields in an auto-run element, in the order
        /// SaveProfileAutoOn writes them: enabled flag, start date-time, duration in seconds,
        /// weekday flags. Reordering these members changes which field each loader reads.
        /// </summary>
        public enum AutoRunAttributes
        {
            Enabled,
            StartDate,
            Duration,
            DaysOfWeek
        }

        /// <summary>
        /// Starts with an empty configuration and the DoseBadge model. The root directory stays
        /// empty until SetConfigRootDirectory is called, and until then every path falls straight
        /// into the saved-setups folder.
        /// </summary>
        public npProfileIO()
        {
            _DeviceModelType = (DeviceModelTypes)DeviceModelTypes.NoisePro;
            _profileId = 0;
            SetConfiguration(new NoiseProConfiguration());
        }

        /// <summary>
        /// Uses cfg without copying it, so Save writes from cfg. LoadConfiguration never fills cfg;
        /// it replaces it with a new instance.
        /// </summary>
        public npProfileIO(NoiseProConfiguration cfg)
        {
            _DeviceModelType = (DeviceModelTypes)DeviceModelTypes.NoisePro;
            SetConfiguration(cfg);
        }

        public NoiseProConfiguration Configuration
        {
            get
            {
                return _configuration;
            }
            set
            {
                _configuration = value;
            }
        }

        public int ProfileId
        {
            get
            {
                return _profileId;
            }
        }

        public MIREVEX.BaseDAL.Enumerations.DeviceModelTypes DeviceModelType
        {
            get
            {
                return _DeviceModelType;
            }
            set
            {
                _DeviceModelType = value;
            }
        }

        public void SetConfiguration(NoiseProConfiguration cfg)
        {
            _configuration = cfg;
        }

        /// <summary>
        /// Sets the subfolder, relative to the saved-setups folder, that saving and every read use.
        /// It must hold the same value for a save and a later load of the same profile.
        /// </summary>
        public void SetConfigRootDirectory(string configRootDirectory)
        {
            _configRootDirectory = configRootDirectory;
        }

        /// <summary>
        /// Discards the current configuration and returns true only when every section of the named
        /// profile loaded. On false, Configuration holds a partly filled new instance, because
        /// sections read before the failure stay applied. Pass the name without .xml.
        /// </summary>
        public bool LoadConfiguration(string filename)
        {
            _configuration = new NoiseProConfiguration();
            return LoadProfileConfiguration(filename);
        }

        /// <summary>
        /// Adopts cfg as it is and resets the profile id. Nothing is read from or written to disk.
        /// </summary>
        public void NewConfiguration(NoiseProConfiguration cfg)
        {
            _profileId = 0; //default
            _configuration = cfg;
        }



        /// <summary>
        /// Public and mutable. It is joined to the saved-setups folder with Path.Combine on every
        /// save and read, so changing it between a save and a load points them at different files.
        /// </summary>
        public string _configRootDirectory = string.Empty;
        /// <summary>
        /// Both constructors set this to the DoseBadge model. It is reachable only through the
        /// DeviceModelType property.
        /// </summary>
        private MIREVEX.BaseDAL.Enumerations.DeviceModelTypes _DeviceModelType;

        /// <summary>
        /// Save this configuration to the profile file
        /// </summary>
        public void Save(string profileName, Guid profileID)
        {
            // Rejects a null or empty name before any path is built.
            if (string.IsNullOrEmpty(profileName))
            {
                throw new ArgumentException("ProfileId is not set.");
            }

            InternalSave(profileName, profileID);
        }

        /// <summary>
        /// Writes the same document as Save under newName but skips the name check. A null or empty
        /// name turns into "folder\.xml", since concatenating null adds nothing and the extension
        /// is then appended.
        /// </summary>
        public void SaveAs(string newName, Guid profileID)
        {
            InternalSave(newName, profileID);
        }

        public bool DoesProfileExist(string profileName)
        {
            return true;
        }

        /// <summary>
        /// Produces the whole profile. The order is: resolve the path, serialize every setting,
        /// write the file, then try to widen its permissions.
        /// </summary>
        private void InternalSave(string profileName, Guid profileID)
        {
            // Path.Combine returns the saved-setups folder unchanged when _configRootDirectory is
            // empty, so the empty check below trips only when the folder lookup also comes back
            // empty.
            string fileName = System.IO.Path.Combine(Config.Properties.Settings.Default.GetSavedSetupsFolder(), _configRootDirectory);
            if (string.IsNullOrEmpty(fileName))
            {
                string errors = "Failed to save setup: Error getting saved setups folder";
                Console.WriteLine(errors);
                throw new ApplicationException(errors);
            }
            // Example: root NP and name Site1 give folder\NP\Site1.xml. A name of Site1.XML keeps
            // its own extension, because the check ignores case.
            fileName = fileName + "\\" + profileName;
            if (!fileName.EndsWith(ProfileExtension, StringComparison.CurrentCultureIgnoreCase))
            {
                fileName += ProfileExtension;
            }

            // The document is built only in this StringBuilder, and the file is opened after the
            // writer is disposed. A failure while serializing (for example a dosimeter index
            // outside the list) therefore leaves an existing file untouched.
            StringBuilder s = new StringBuilder();
            System.Xml.XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;

            using (XmlWriter writer = XmlWriter.Create(
                new MIREVEX.CommonClasses.StringWriterWithEncoding(s,
                System.Text.Encoding.UTF8),
                    settings))
            {
                // Standalone document. All settings are flat children of Profile, after the
                // header. Readers find elements by tag name anywhere in the file, so element order
                // does not matter to loading.
                writer.WriteStartDocument(true);
                writer.WriteStartElement("Profile");//#1

                ConfigurationManager.ProfileInfo profileInfo = new ConfigurationManager.ProfileInfo();
                // Header data for ConfigurationManager.WriteHeaderInfo: format version 3, the
                // caller's profile GUID, and the device folder name, which the setup panel gives
                // as the root directory before every save.
                profileInfo.Version = 3;
                profileInfo.ProfileID = profileID;
                profileInfo.Device = _configRootDirectory;
                ConfigurationManager.WriteHeaderInfo(writer, profileInfo);


                //Save the profile information
                SaveProfileParameter(writer, ParameterIDs.NoiseProModelType, (int)_configuration.NoiseProModelType);
                // Each trigger is one element named after its trigger type, holding
                // "enabled,tenths". For example, an enabled 85 dB TWA trigger becomes True,850,
                // and LoadVibrationTriggers splits it at the comma.
                SaveProfileTrigger(writer, _configuration.VibrationSettings.TwaTrigger * 10, _configuration.VibrationSettings.OverallTwaTriggerEnabled, ProfileTriggerTypeIDs.OverallTWA);
                SaveProfileTrigger(writer, _configuration.VibrationSettings.IntervalLavgTrigger * 10, _configuration.VibrationSettings.IntervalLavgTriggerEnabled, ProfileTriggerTypeIDs.IntervalLavg);
                // Display values go out as the enum's integer value. On load they come back
                // through Enum.ToObject, which accepts any integer even when no member has it.
                SaveProfileParameter(writer, ParameterIDs.Contrast, _configuration.DisplaySettings.Contrast);
                SaveProfileParameter(writer, ParameterIDs.Descriptor, (int)_configuration.DisplaySettings.Descriptor);
                SaveProfileParameter(writer, ParameterIDs.BacklightSetting, (int)_configuration.DisplaySettings.Backlight);
                SaveProfileParameter(writer, ParameterIDs.LanguageID, (int)_configuration.DisplaySettings.Language);
                //print setup parameters
                SaveProfileParameter(writer, 0, ParameterIDs.PrintDosimeterOn, _configuration.PrintSettings.PrintDosimeter1 ? 1 : 0);
                // All four print flags share one ParameterIDs value and are told apart by the
                // meter-index prefix 0–3. Each is stored as 1 or 0.
                SaveProfileParameter(writer, 1, ParameterIDs.PrintDosimeterOn, _configuration.PrintSettings.PrintDosimeter2 ? 1 : 0);
                SaveProfileParameter(writer, 2, ParameterIDs.PrintDosimeterOn, _configuration.PrintSettings.PrintDosimeter3 ? 1 : 0);
                SaveProfileParameter(writer, 3, ParameterIDs.PrintDosimeterOn, _configuration.PrintSettings.PrintDosimeter4 ? 1 : 0);

                SaveProfileParameter(writer, ParameterIDs.PrintLoggingOn, _configuration.PrintSettings.PrintLogging ? 1 : 0);
                //security setup parameters
                SaveProfileParameter(writer, ParameterIDs.SecureRunEnabled, _configuration.SecuritySettings.SecureRunModeEnabled ? 1 : 0);
                // The run and setup codes are written with ToString and read back with
                // Convert.ToInt32, so they round-trip as plain integers. Their enabled flags use 1
                // or 0.
                SaveProfileParameter(writer, ParameterIDs.SecureRunCode, _configuration.SecuritySettings.SecureRunCode.ToString());
                SaveProfileParameter(writer, ParameterIDs.SecureSetupEnabled, _configuration.SecuritySettings.SecureSetupModeEnabled ? 1 : 0);
                SaveProfileParameter(writer, ParameterIDs.SecureSetupCode, _configuration.SecuritySettings.SecureSetupCode.ToString());

                // Projected time is stored in minutes: 8 hours become 480 and load back as 8.
                // LoadLoggingData divides by 60 with integer division, so 500 minutes would also
                // load as 8.
                SaveProfileParameter(writer, ParameterIDs.ProjectionTime, _configuration.LogDataSettings.ProjectedTimeHours * 60);
                SaveProfileParameter(writer, ParameterIDs.LogRate, _configuration.LogDataSettings.LoggingIntervalSeconds);
                // These log selection flags are bools written with ToString as True or False,
                // unlike the 1/0 flags elsewhere. LoadLoggingData parses that text with
                // Convert.ToBoolean.
                SaveProfileParameter(writer, ParameterIDs.LpkEnable, _configuration.LogDataSettings.LogLPeak);
                SaveProfileParameter(writer, ParameterIDs.LavgEnable1, _configuration.LogDataSettings.LogDosimeter1Lavg);
                SaveProfileParameter(writer, ParameterIDs.LavgEnable2, _configuration.LogDataSettings.LogDosimeter2Lavg);
                SaveProfileParameter(writer, ParameterIDs.LavgEnable3, _configuration.LogDataSettings.LogDosimeter3Lavg);
                SaveProfileParameter(writer, ParameterIDs.LavgEnable4, _configuration.LogDataSettings.LogDosimeter4Lavg);
                SaveProfileParameter(writer, ParameterIDs.SlowMaxEnable, _configuration.LogDataSettings.LogSlowLmax);
                SaveProfileParameter(writer, ParameterIDs.FastMaxEnable, _configuration.LogDataSettings.LogFastLmax);
                SaveProfileParameter(writer, ParameterIDs.SlowMinEnable, _configuration.LogDataSettings.LogSlowLmin);
                SaveProfileParameter(writer, ParameterIDs.FastMinEnable, _configuration.LogDataSettings.LogFastLmin);
                SaveProfileParameter(writer, ParameterIDs.SlowCeilingExcEnabled, _configuration.LogDataSettings.LogSlowCeilingExceedance);
                SaveProfileParameter(writer, ParameterIDs.FastCeilingExcEnabled, _configuration.LogDataSettings.LogFastCeilingExceedance);
                //Log ceiling limits are stored in tenths of a dB
                SaveProfileParameter(writer, ParameterIDs.SlowCeilingExcThresh, _configuration.LogDataSettings.SlowCeilingLimitDb * 10);
                // For example, a 115 dB fast ceiling is stored as 1150. Both ceilings load back
                // through integer division by 10.
                SaveProfileParameter(writer, ParameterIDs.FastCeilingExcThresh, _configuration.LogDataSettings.FastCeilingLimitDb * 10);

                //Autoon setup parameters
                SaveProfileParameter(writer, ParameterIDs.AutoOnEnabled, _configuration.AutoOn.AutoRunEnabled ? 1 : 0);
                // Run mode is stored as its integer. The time-format flag is inverted, with 0 for
                // 24-hour and 1 otherwise, and LoadAutoOnInfo negates it back.
                SaveProfileParameter(writer, ParameterIDs.AutoOnModeID, (int)_configuration.AutoOn.RunMode);
                SaveProfileParameter(writer, ParameterIDs.TwelveHourFormat, _configuration.AutoOn.TimeFormat24Hour ? 0 : 1);

                // Each date slot rebuilds one DateTime from a year, the stored month and day, and
                // the start time, because SaveProfileAutoOn writes a single combined date-time
                // field. Only month, day, hour and minute are read back, so the year and the
                // seconds never survive a reload. The year is the current one, or the next leap
                // year when the current one has no 29 February, so a start on that day is kept.
                DateTime startDateTime;
                int leapYear = DateTime.Now.Year;
                while (!DateTime.IsLeapYear(leapYear)) { leapYear++; }

                startDateTime = new DateTime(leapYear, _configuration.AutoOn.DateRunMode.AutoRun1StartDate.Month,
                    _configuration.AutoOn.DateRunMode.AutoRun1StartDate.Day, _configuration.AutoOn.DateRunMode.AutoRun1StartTime.Hour,
                    _configuration.AutoOn.DateRunMode.AutoRun1StartTime.Minute,
                    _configuration.AutoOn.DateRunMode.AutoRun1StartTime.Second);
                // Date slots 0–3 write -1 in the weekdays field. Duration goes out in whole
                // seconds, e.g. 8 hours become 28800; Convert.ToInt32 rounds any fractional
                // seconds.
                SaveProfileAutoOn(writer, _configuration.AutoOn.DateRunMode.AutoRun1Enabled, startDateTime,
                    Convert.ToInt32(_configuration.AutoOn.DateRunMode.AutoRun1Duration.TotalSeconds), -1, 0,
                    RunModeSetting.Date);

                startDateTime = new DateTime(leapYear, _configuration.AutoOn.DateRunMode.AutoRun2StartDate.Month,
                    _configuration.AutoOn.DateRunMode.AutoRun2StartDate.Day, _configuration.AutoOn.DateRunMode.AutoRun2StartTime.Hour,
                    _configuration.AutoOn.DateRunMode.AutoRun2StartTime.Minute,
                    _configuration.AutoOn.DateRunMode.AutoRun2StartTime.Second);
                SaveProfileAutoOn(writer, _configuration.AutoOn.DateRunMode.AutoRun2Enabled, startDateTime,
                    Convert.ToInt32(_configuration.AutoOn.DateRunMode.AutoRun2Duration.TotalSeconds), -1, 1,
                    RunModeSetting.Date);

                startDateTime = new DateTime(leapYear, _configuration.AutoOn.DateRunMode.AutoRun3StartDate.Month,
                    _configuration.AutoOn.DateRunMode.AutoRun3StartDate.Day, _configuration.AutoOn.DateRunMode.AutoRun3StartTime.Hour,
                    _configuration.AutoOn.DateRunMode.AutoRun3StartTime.Minute,
                    _configuration.AutoOn.DateRunMode.AutoRun3StartTime.Second);
                SaveProfileAutoOn(writer, _configuration.AutoOn.DateRunMode.AutoRun3Enabled, startDateTime,
                    Convert.ToInt32(_configuration.AutoOn.DateRunMode.AutoRun3Duration.TotalSeconds), -1, 2,
                    RunModeSetting.Date);

                startDateTime = new DateTime(leapYear, _configuration.AutoOn.DateRunMode.AutoRun4StartDate.Month,
                    _configuration.AutoOn.DateRunMode.AutoRun4StartDate.Day, _configuration.AutoOn.DateRunMode.AutoRun4StartTime.Hour,
                    _configuration.AutoOn.DateRunMode.AutoRun4StartTime.Minute,
                    _configuration.AutoOn.DateRunMode.AutoRun4StartTime.Second);
                SaveProfileAutoOn(writer, _configuration.AutoOn.DateRunMode.AutoRun4Enabled, startDateTime,
                    Convert.ToInt32(_configuration.AutoOn.DateRunMode.AutoRun4Duration.TotalSeconds), -1, 3,
                    RunModeSetting.Date);

                // Days-of-week slots need only a time, so the date part is fixed at month 1, day 1
                // of the current year. Both slots write the same WeekDays value, and only slot 0's
                // copy is read back.
                startDateTime = new DateTime(DateTime.Now.Year, 1, 1, _configuration.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Hour,
                    _configuration.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Minute, _configuration.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Second);
                SaveProfileAutoOn(writer, _configuration.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled, startDateTime,
                    Convert.ToInt32(_configuration.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.TotalSeconds),
                    Convert.ToInt32(_configuration.AutoOn.DaysOfWeekRunMode.WeekDays), 0, RunModeSetting.DaysOfWeek);

                startDateTime = new DateTime(DateTime.Now.Year, 1, 1, _configuration.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Hour,
                    _configuration.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Minute, _configuration.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Second);
                SaveProfileAutoOn(writer, _configuration.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled, startDateTime,
                    Convert.ToInt32(_configuration.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.TotalSeconds),
                    Convert.ToInt32(_configuration.AutoOn.DaysOfWeekRunMode.WeekDays), 1, RunModeSetting.DaysOfWeek);

                // The timed-run slot writes DateTime.MinValue and -1 for weekdays. Loading reads
                // only its enabled flag and duration.
                SaveProfileAutoOn(writer, _configuration.AutoOn.TimedRunMode.AutoRun1Enabled, DateTime.MinValue,
                    Convert.ToInt32(_configuration.AutoOn.TimedRunMode.AutoRun1Duration.TotalSeconds), -1, 0,
                    RunModeSetting.TimedRun);

                // Each user setup's tags are prefixed with the DosimeterSetting member name as
                // given by ToString. LoadUserDosimeterConfiguration looks them up with the
                // literals User_1 to User_4, so those must equal the member names.
                SaveSubProfile(writer, DosimeterSetting.User_1, "USER1");
                SaveSubProfile(writer, DosimeterSetting.User_2, "USER2");
                SaveSubProfile(writer, DosimeterSetting.User_3, "USER3");
                SaveSubProfile(writer, DosimeterSetting.User_4, "USER4");

                //DosimeterSetting
                List<object> dicSettings = new List<object>();
                dicSettings.Add("OSHA_HC");
                dicSettings.Add("OSHA_PEL");
                dicSettings.Add("MSHA_HC");
                dicSettings.Add("MSHA_PEL");
                dicSettings.Add("ACGIH");
                dicSettings.Add("USER1");
                dicSettings.Add("USER2");
                dicSettings.Add("USER3");
                dicSettings.Add("USER4");
                dicSettings.Add(-1);
                SaveSelectedSubProfile(writer, 0, dicSettings[Convert.ToInt32(_configuration.Dosimeter1Setting)]);
                SaveSelectedSubProfile(writer, 1, dicSettings[Convert.ToInt32(_configuration.Dosimeter2Setting)]);
                SaveSelectedSubProfile(writer, 2, dicSettings[Convert.ToInt32(_configuration.Dosimeter3Setting)]);
                SaveSelectedSubProfile(writer, 3, dicSettings[Convert.ToInt32(_configuration.Dosimeter4Setting)]);

                writer.WriteEndElement();//#1
                writer.WriteEndDocument();
            }


            // Opened with append set to false, so an existing profile with the same name is
            // replaced, not extended.
            using (StreamWriter sw = new StreamWriter(fileName, false))
            {
                sw.Write(s.ToString());
            }
            // Granting access to all users is tried after the file is written, and any failure is
            // ignored. The save still completes, and the file keeps the permissions it was created
            // with.
            try { MIREVEX.CommonClasses.DMSFileSecurity.AddFileSecurityAllUsers(fileName); }
            catch { }
        }

        /// <summary>
        /// The chosen setting for each dosimeter goes under a tag built from the meter index 0–3
        /// and DosimeterSettingName. LoadSelectedSubProfiles reads the same four tags.
        /// </summary>
        private void SaveSelectedSubProfile(XmlWriter writer, int meterNumber, object subProfileId)
        {
            SaveProfileParameter(writer, meterNumber, ParameterIDs.DosimeterSettingName, subProfileId);
        }

        /// <summary>
        /// Writes one user setup's fields from GetSetupData(setting). Decibel-style values go out
        /// as tenths, e.g. an 85 dB criterion becomes 850. Response is coded through
        /// ResponseTypeToInt, and the weightings as their enum integers.
        /// </summary>
        private void SaveSubProfile(XmlWriter writer, DosimeterSetting setting, string profileName)
        {
            NoiseProSetupData data = _configuration.GetSetupData(setting);
            SaveProfileParameter(writer, setting, ParameterIDs.SubProfileName, data.SetupName);
            SaveProfileParameter(writer, setting, ParameterIDs.ResponseID, ResponseTypeToInt(data.Response));
            //Exchange rates are stored in tenths of a dB
            SaveProfileParameter(writer, setting, ParameterIDs.Exchange_Rate, data.ExchangeRate * 10);
            //Criterion levels are stored in tenths of a dB
            SaveProfileParameter(writer, setting, ParameterIDs.CriterionLevel, data.CiterionLevel * 10);
            SaveProfileParameter(writer, setting, ParameterIDs.CriterionTime, data.CriterionTime);
            SaveProfileParameter(writer, setting, ParameterIDs.IntegratingThresholdEnable, data.ThresholdEnabled ? 1 : 0);
            //NoiseProSetupData.Threshold value is given in dB whereas criteria is in tenths of a dB
            SaveProfileParameter(writer, setting, ParameterIDs.IntegratingThreshold, data.Threshold * 10);
            //NoiseProSetupData.UpperLimit value is given in dB whereas criteria is in tenths of a dB
            SaveProfileParameter(writer, setting, ParameterIDs.ULL, data.UpperLimit * 10);
            // Range is coded as 1400 for High and 1100 for anything else. ConvertIntToRangeType
            // maps every value except 1400 back to Low.
            SaveProfileParameter(writer, setting, ParameterIDs.RangeCeiling, data.Range == RangeType.High ? 1400 : 1100);
            SaveProfileParameter(writer, setting, ParameterIDs.WeightingID, (int)data.RmsWeighting);
            SaveProfileParameter(writer, setting, ParameterIDs.PeakWeightingId, (int)data.PeakWeighting);
            SaveProfileParameter(writer, setting, ParameterIDs.AlarmLevel1Enabled, data.AlertLevel1Enabled ? 1 : 0);
            //Alert levels are stored in tenths of a dB
            SaveProfileParameter(writer, setting, ParameterIDs.AlarmLevel1, data.AlertLevel1 * 10);
            SaveProfileParameter(writer, setting, ParameterIDs.AlarmLevel2Enabled, data.AlertLevel2Enabled ? 1 : 0);
            //Alert levels are stored in tenths of a dB
            SaveProfileParameter(writer, setting, ParameterIDs.AlarmLevel2, data.AlertLevel2 * 10);
        }

        /// <summary>
        /// Loads the sections in a fixed order into _configuration. The first exception stops the
        /// sequence and is reported through ExTrace.ShowException; examples are a missing file, a
        /// missing element (Item(0) returns null) or unparsable text. Earlier sections stay applied
        /// and later ones keep their new-instance defaults.
        /// </summary>
        bool LoadProfileConfiguration(string filename)
        {
            bool result = false;
            try
            {
                // Each section method reloads and parses the file for every single value, so one
                // load reads the file dozens of times. Every read relies on _configRootDirectory
                // matching its value at save time.
                _configuration.NoiseProModelType = (NoiseProModelType)Enum.ToObject(typeof(NoiseProModelType), Convert.ToInt32(GetProfileParameter(filename, ParameterIDs.NoiseProModelType)));

                LoadVibrationTriggers(filename);

                LoadDisplayInfo(filename);

                LoadLoggingData(filename);

                LoadAutoOnInfo(filename);

                LoadSecurityInfo(filename);

                LoadPrintInfo(filename);

                LoadUserDosimeterConfiguration(filename);

                LoadSelectedSubProfiles(filename);

                result = true;
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }
            return result;
        }

        private void LoadSelectedSubProfiles(string filename)
        {
            // The inner text of an element with no content is empty, and GetSelectedSubProfileById
            // turns empty text into Disabled.
            string s = GetProfileMeterParameter(filename, 0, ParameterIDs.DosimeterSettingName).ToString();
            _configuration.Dosimeter1Setting = GetSelectedSubProfileById(s);
            s = GetProfileMeterParameter(filename, 1, ParameterIDs.DosimeterSettingName).ToString();
            _configuration.Dosimeter2Setting = GetSelectedSubProfileById(s);
            s = GetProfileMeterParameter(filename, 2, ParameterIDs.DosimeterSettingName).ToString();
            _configuration.Dosimeter3Setting = GetSelectedSubProfileById(s);
            s = GetProfileMeterParameter(filename, 3, ParameterIDs.DosimeterSettingName).ToString();
            _configuration.Dosimeter4Setting = GetSelectedSubProfileById(s);
        }

        /// <summary>
        /// Maps the stored text back to a setting by exact, case-sensitive match. Empty text, -1 or
        /// any unknown name yields Disabled.
        /// </summary>
        private DosimeterSetting GetSelectedSubProfileById(string subProfileId)
        {
            DosimeterSetting setting = DosimeterSetting.Disabled;
            if (subProfileId.Length > 0)
            {
                switch (subProfileId)
                {
                    case "OSHA_HC":
                        setting = DosimeterSetting.OSHA_HC;
                        break;
                    case "OSHA_PEL":
                        setting = DosimeterSetting.OSHA_PEL;
                        break;
                    case "MSHA_HC":
                        setting = DosimeterSetting.MSHA_HC;
                        break;
                    case "MSHA_PEL":
                        setting = DosimeterSetting.MSHA_PEL;
                        break;
                    case "ACGIH":
                        setting = DosimeterSetting.ACGIH;
                        break;
                    case "USER1":
                        setting = DosimeterSetting.User_1;
                        break;
                    case "USER2":
                        setting = DosimeterSetting.User_2;
                        break;
                    case "USER3":
                        setting = DosimeterSetting.User_3;
                        break;
                    case "USER4":
                        setting = DosimeterSetting.User_4;
                        break;
                }
            }
            return setting;
        }


        /// <summary>
        /// Reads the enabled flag and the tenths value from each trigger element. True,850 enables
        /// the trigger at 85; integer division truncates, so 857 also loads as 85.
        /// </summary>
        private void LoadVibrationTriggers(string filename)
        {
            string[] data = GetProfileTrigger(filename, ProfileTriggerTypeIDs.OverallTWA);
            _configuration.VibrationSettings.OverallTwaTriggerEnabled = Convert.ToBoolean(data[0]);
            //Toolbox values are stored in tenths of a dB
            _configuration.VibrationSettings.TwaTrigger = (Convert.ToInt32(data[1]) / 10);

            data = GetProfileTrigger(filename, ProfileTriggerTypeIDs.IntervalLavg);
            _configuration.VibrationSettings.IntervalLavgTriggerEnabled = Convert.ToBoolean(data[0]);
            //Toolbox values are stored in tenths of a dB
            _configuration.VibrationSettings.IntervalLavgTrigger = (Convert.ToInt32(data[1]) / 10);
        }


        /// <summary>
        /// Returns the comma-split fields of the first element tagged with the trigger type. A
        /// missing element makes Item(0) null and throws NullReferenceException, which
        /// LoadProfileConfiguration catches. With XmlResolver set to null, no external resources
        /// are fetched while the file is parsed.
        /// </summary>
        string[] GetProfileTrigger(string filename, ProfileTriggerTypeIDs triggerType)
        {
            char[] delimiterChars = { ',' };

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string fileName = System.IO.Path.Combine(Config.Properties.Settings.Default.GetSavedSetupsFolder(), _configRootDirectory) + "\\" + filename + ProfileExtension;
            doc.Load(fileName.ToString());
            XmlNodeList elemList = doc.GetElementsByTagName("_" + triggerType.ToString());
            return elemList.Item(0).InnerText.Split(delimiterChars);

        }


        /// <summary>
        /// Display values are read as integers and cast to their enums. Numbers with no matching
        /// member pass through Enum.ToObject unchanged.
        /// </summary>
        void LoadDisplayInfo(string profileName)
        {
            _configuration.DisplaySettings.Contrast = Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.Contrast));
            _configuration.DisplaySettings.Descriptor = (DescriptorType)Enum.ToObject(typeof(DescriptorType), Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.Descriptor)));
            _configuration.DisplaySettings.Backlight = (BacklightSetting)Enum.ToObject(typeof(BacklightSetting), Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.BacklightSetting)));
            _configuration.DisplaySettings.Language = (LanguageType)Enum.ToObject(typeof(LanguageType), Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.LanguageID)));

        }


        /// <summary>
        /// Resets all log flags to false before reading them, so if a read throws partway, the
        /// remaining flags keep false. Projected time and the ceilings are divided back from
        /// minutes and tenths: 480 gives 8 hours, and 1150 gives 115 dB.
        /// </summary>
        void LoadLoggingData(string profileName)
        {
            _configuration.LogDataSettings.ProjectedTimeHours = Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.ProjectionTime)) / 60;
            _configuration.LogDataSettings.LoggingIntervalSeconds = Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.LogRate));
            _configuration.LogDataSettings.LogLPeak = false;
            _configuration.LogDataSettings.LogDosimeter1Lavg = false;
            _configuration.LogDataSettings.LogDosimeter2Lavg = false;
            _configuration.LogDataSettings.LogDosimeter3Lavg = false;
            _configuration.LogDataSettings.LogDosimeter4Lavg = false;
            _configuration.LogDataSettings.LogSlowLmax = false;
            _configuration.LogDataSettings.LogFastLmax = false;
            _configuration.LogDataSettings.LogSlowLmin = false;
            _configuration.LogDataSettings.LogFastLmin = false;
            _configuration.LogDataSettings.LogSlowCeilingExceedance = false;
            _configuration.LogDataSettings.LogFastCeilingExceedance = false;
            _configuration.LogDataSettings.LogLPeak = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.LpkEnable));
            _configuration.LogDataSettings.LogDosimeter1Lavg = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.LavgEnable1));
            _configuration.LogDataSettings.LogDosimeter2Lavg = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.LavgEnable2));
            _configuration.LogDataSettings.LogDosimeter3Lavg = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.LavgEnable3));
            _configuration.LogDataSettings.LogDosimeter4Lavg = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.LavgEnable4));

            _configuration.LogDataSettings.LogSlowLmax = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.SlowMaxEnable));
            _configuration.LogDataSettings.LogFastLmax = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.FastMaxEnable));
            _configuration.LogDataSettings.LogSlowLmin = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.SlowMinEnable));
            _configuration.LogDataSettings.LogFastLmin = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.FastMinEnable));
            _configuration.LogDataSettings.LogSlowCeilingExceedance = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.SlowCeilingExcEnabled));
            _configuration.LogDataSettings.LogFastCeilingExceedance = Convert.ToBoolean(GetProfileParameter(profileName, ParameterIDs.FastCeilingExcEnabled));
            //the profiles stores log ceilings as tenths of a DB
            _configuration.LogDataSettings.SlowCeilingLimitDb = Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.SlowCeilingExcThresh)) / 10;
            _configuration.LogDataSettings.FastCeilingLimitDb = Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.FastCeilingExcThresh)) / 10;

        }

        /// <summary>
        /// Flags stored as 1 or 0 pass through Convert.ToInt16 before ToBoolean, so any nonzero
        /// number means true. Text such as True would throw FormatException here.
        /// </summary>
        void LoadAutoOnInfo(string profileName)
        {
            _configuration.AutoOn.AutoRunEnabled = Convert.ToBoolean(Convert.ToInt16(GetProfileParameter(profileName, ParameterIDs.AutoOnEnabled)));
            _configuration.AutoOn.RunMode = (RunModeSetting)Enum.ToObject(typeof(RunModeSetting), Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.AutoOnModeID)));
            // A stored 0 means 24-hour, so the parsed flag is negated: 0 gives TimeFormat24Hour
            // true.
            _configuration.AutoOn.TimeFormat24Hour = !Convert.ToBoolean(Convert.ToInt16(GetProfileParameter(profileName, ParameterIDs.TwelveHourFormat)));

            object[] values;
            // Each slot's element is split into the AutoRunAttributes fields. Start date-times
            // written in en-US form are parsed with invariant formatting info, which also reads
            // the month first. Only month and day, and hour and minute, are applied.
            values = GetProfileAutoOn(profileName, RunModeSetting.Date, 0);
            if (values.Length > 0)
            {
                _configuration.AutoOn.DateRunMode.AutoRun1Enabled = Convert.ToBoolean(values[(int)AutoRunAttributes.Enabled]);
                // Duration is stored in whole seconds and handed to Set as an unsigned value. A
                // negative stored number makes Convert.ToUInt32 throw OverflowException.
                _configuration.AutoOn.DateRunMode.AutoRun1Duration.Set((UInt32)Convert.ToUInt32(values[(int)AutoRunAttributes.Duration]));
                DateTime dt = Convert.ToDateTime(values[(int)AutoRunAttributes.StartDate], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                _configuration.AutoOn.DateRunMode.AutoRun1StartDate.Set(dt.Month, dt.Day);
                _configuration.AutoOn.DateRunMode.AutoRun1StartTime.Set(dt.Hour, dt.Minute);
            }

            values = GetProfileAutoOn(profileName, RunModeSetting.Date, 1);
            if (values.Length > 0)
            {
                _configuration.AutoOn.DateRunMode.AutoRun2Enabled = Convert.ToBoolean(values[(int)AutoRunAttributes.Enabled]);
                _configuration.AutoOn.DateRunMode.AutoRun2Duration.Set(Convert.ToUInt32(values[(int)AutoRunAttributes.Duration]));
                DateTime dt = Convert.ToDateTime(values[(int)AutoRunAttributes.StartDate], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                _configuration.AutoOn.DateRunMode.AutoRun2StartDate.Set(dt.Month, dt.Day);
                _configuration.AutoOn.DateRunMode.AutoRun2StartTime.Set(dt.Hour, dt.Minute);
            }

            values = GetProfileAutoOn(profileName, RunModeSetting.Date, 2);
            if (values.Length > 0)
            {
                _configuration.AutoOn.DateRunMode.AutoRun3Enabled = Convert.ToBoolean(values[(int)AutoRunAttributes.Enabled]);
                _configuration.AutoOn.DateRunMode.AutoRun3Duration.Set(Convert.ToUInt32(values[(int)AutoRunAttributes.Duration]));
                DateTime dt = Convert.ToDateTime(values[(int)AutoRunAttributes.StartDate], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                _configuration.AutoOn.DateRunMode.AutoRun3StartDate.Set(dt.Month, dt.Day);
                _configuration.AutoOn.DateRunMode.AutoRun3StartTime.Set(dt.Hour, dt.Minute);
            }


            values = GetProfileAutoOn(profileName, RunModeSetting.Date, 3);
            if (values.Length > 0)
            {
                _configuration.AutoOn.DateRunMode.AutoRun4Enabled = Convert.ToBoolean(values[(int)AutoRunAttributes.Enabled]);
                _configuration.AutoOn.DateRunMode.AutoRun4Duration.Set(Convert.ToUInt32(values[(int)AutoRunAttributes.Duration]));
                DateTime dt = Convert.ToDateTime(values[(int)AutoRunAttributes.StartDate], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                _configuration.AutoOn.DateRunMode.AutoRun4StartDate.Set(dt.Month, dt.Day);
                _configuration.AutoOn.DateRunMode.AutoRun4StartTime.Set(dt.Hour, dt.Minute);
            }

            // Weekday flags come from field 3 of slot 0 only. Slot 1 carries the same value, but
            // that copy is not read.
            values = GetProfileAutoOn(profileName, RunModeSetting.DaysOfWeek, 0);
            if (values.Length > 0)
            {
                _configuration.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled = Convert.ToBoolean(values[(int)AutoRunAttributes.Enabled]);
                _configuration.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.Set(Convert.ToUInt32(values[(int)AutoRunAttributes.Duration]));
                DateTime dt = Convert.ToDateTime(values[(int)AutoRunAttributes.StartDate], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                _configuration.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Set(dt.Hour, dt.Minute);
                _configuration.AutoOn.DaysOfWeekRunMode.WeekDays = (WeekDayFlags)Enum.ToObject(typeof(WeekDayFlags), Convert.ToInt32(values[(int)AutoRunAttributes.DaysOfWeek]));
            }

            values = GetProfileAutoOn(profileName, RunModeSetting.DaysOfWeek, 1);
            if (values.Length > 0)
            {
                _configuration.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled = Convert.ToBoolean(values[(int)AutoRunAttributes.Enabled]);
                _configuration.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.Set(Convert.ToUInt32(values[(int)AutoRunAttributes.Duration]));
                DateTime dt = Convert.ToDateTime(values[(int)AutoRunAttributes.StartDate], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                _configuration.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Set(dt.Hour, dt.Minute);
            }

            // Only the enabled flag and the duration are applied for the timed slot. Its start
            // date and weekday fields are written but not read here.
            values = GetProfileAutoOn(profileName, RunModeSetting.TimedRun, 0);
            if (values.Length > 0)
            {
                _configuration.AutoOn.TimedRunMode.AutoRun1Enabled = Convert.ToBoolean(values[(int)AutoRunAttributes.Enabled]);
                _configuration.AutoOn.TimedRunMode.AutoRun1Duration.Set(Convert.ToUInt32(values[(int)AutoRunAttributes.Duration]));
            }
        }

        /// <summary>
        /// Security flags are 1 or 0, parsed through ToUInt16. The codes come back as Int32 from
        /// their plain integer text.
        /// </summary>
        void LoadSecurityInfo(string profileName)
        {
            _configuration.SecuritySettings.SecureRunModeEnabled = Convert.ToBoolean(Convert.ToUInt16(GetProfileParameter(profileName, ParameterIDs.SecureRunEnabled)));
            _configuration.SecuritySettings.SecureRunCode = Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.SecureRunCode));
            _configuration.SecuritySettings.SecureSetupModeEnabled = Convert.ToBoolean(Convert.ToUInt16(GetProfileParameter(profileName, ParameterIDs.SecureSetupEnabled)));
            _configuration.SecuritySettings.SecureSetupCode = Convert.ToInt32(GetProfileParameter(profileName, ParameterIDs.SecureSetupCode));

        }

        /// <summary>
        /// Print flags are read per meter index 0–3, using the same tag scheme that saving used;
        /// any nonzero number means print.
        /// </summary>
        void LoadPrintInfo(string profileName)
        {
            _configuration.PrintSettings.PrintDosimeter1 = Convert.ToBoolean(Convert.ToUInt16(GetProfileMeterParameter(profileName, 0, ParameterIDs.PrintDosimeterOn)));
            _configuration.PrintSettings.PrintDosimeter2 = Convert.ToBoolean(Convert.ToUInt16(GetProfileMeterParameter(profileName, 1, ParameterIDs.PrintDosimeterOn)));
            _configuration.PrintSettings.PrintDosimeter3 = Convert.ToBoolean(Convert.ToUInt16(GetProfileMeterParameter(profileName, 2, ParameterIDs.PrintDosimeterOn)));
            _configuration.PrintSettings.PrintDosimeter4 = Convert.ToBoolean(Convert.ToUInt16(GetProfileMeterParameter(profileName, 3, ParameterIDs.PrintDosimeterOn)));
            _configuration.PrintSettings.PrintLogging = Convert.ToBoolean(Convert.ToUInt16(GetProfileParameter(profileName, ParameterIDs.PrintLoggingOn)));
        }

        /// <summary>
        /// Fills the four user setup objects returned by GetSetupData in place. The literals User_1
        /// to User_4 serve as tag prefixes and must equal the DosimeterSetting member names written
        /// on save.
        /// </summary>
        void LoadUserDosimeterConfiguration(string profileName)
        {
            LoadUserSetting(profileName, _configuration.GetSetupData(DosimeterSetting.User_1), "User_1");
            LoadUserSetting(profileName, _configuration.GetSetupData(DosimeterSetting.User_2), "User_2");
            LoadUserSetting(profileName, _configuration.GetSetupData(DosimeterSetting.User_3), "User_3");
            LoadUserSetting(profileName, _configuration.GetSetupData(DosimeterSetting.User_4), "User_4");
        }

        void LoadPredefinedSubProfiles(string profileName, NoiseProSetupData userSetup, string subProfileName)
        {
            LoadSubProfile(profileName, userSetup, subProfileName, 0);
        }
        private void LoadUserSetting(string profileName, NoiseProSetupData userSetup, string subProfileName)
        {
            LoadSubProfile(profileName, userSetup, subProfileName, _profileId);
        }

        /// <summary>
        /// Reverses SaveSubProfile for tags prefixed with subProfileName. Tenths are divided by 10
        /// with truncation, and the threshold and both alert levels are clamped to 40–140. For
        /// example, a stored 300 loads as 40 and 1500 as 140. The upper limit is not clamped.
        /// </summary>
        private void LoadSubProfile(string profileName, NoiseProSetupData userSetup, string subProfileName, int parentProfileId)
        {
            userSetup.SetupName = GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.SubProfileName).ToString();
            // Response codes 1–3 map to Fast, Slow and Impulse; 0 or any other number loads as
            // Unknown.
            userSetup.Response = ConvertIntToResponseType(Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.ResponseID)));
            //Exchange rates are stored in tenths of a dB
            userSetup.ExchangeRate = (Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.Exchange_Rate))) / 10;
            //Criterion levels are stored in tenths of a dB
            userSetup.CiterionLevel = (Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.CriterionLevel))) / 10;
            userSetup.CriterionTime = Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.CriterionTime));
            userSetup.ThresholdEnabled = Convert.ToBoolean(Convert.ToUInt16(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.IntegratingThresholdEnable)));
            //Threshold values are stored in tenths of a DB
            int tmpThreshold = (Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.IntegratingThreshold))) / 10;
            if (tmpThreshold < 40)
                tmpThreshold = 40;
            else if (tmpThreshold > 140)
                tmpThreshold = 140;
            userSetup.Threshold = tmpThreshold;
            //Upper limit values are stored in tenths of a DB
            userSetup.UpperLimit = (Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.ULL))) / 10;
            userSetup.Range = ConvertIntToRangeType(Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.RangeCeiling)));
            userSetup.RmsWeighting = (RMSWeightingType)Enum.ToObject(typeof(RMSWeightingType), Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.WeightingID)));
            userSetup.PeakWeighting = (PeakWeightingType)Enum.ToObject(typeof(PeakWeightingType), Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.PeakWeightingId)));
            userSetup.AlertLevel1Enabled = Convert.ToBoolean(Convert.ToUInt16(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.AlarmLevel1Enabled)));
            //Alert level 1 values are stored in tenths of a DB
            int tmpAlvl1 = (Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.AlarmLevel1))) / 10;
            if (tmpAlvl1 < 40)
                tmpAlvl1 = 40;
            else if (tmpAlvl1 > 140)
                tmpAlvl1 = 140;
            userSetup.AlertLevel1 = tmpAlvl1;
            userSetup.AlertLevel2Enabled = Convert.ToBoolean(Convert.ToUInt16(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.AlarmLevel2Enabled)));
            //Alert level 2 values are stored in tenths of a DB
            int tmpAlvl2 = (Convert.ToInt32(GetProfileMeterParameter(profileName, subProfileName, ParameterIDs.AlarmLevel2))) / 10;
            if (tmpAlvl2 < 40)
                tmpAlvl2 = 40;
            else if (tmpAlvl2 > 140)
                tmpAlvl2 = 140;
            userSetup.AlertLevel2 = tmpAlvl2;
        }

        /// <summary>
        /// Writes one element tagged as underscore, meter id, underscore, parameter id, for example
        /// meter 2 gives a tag starting _2_. The leading underscore keeps the tag a valid XML name
        /// even when the meter id is a number. The value is stored as its ToString text.
        /// </summary>
        void SaveProfileParameter(XmlWriter writer, object meterId, object parameterID, object parameterValue)
        {
            writer.WriteStartElement("_" + meterId.ToString() + "_" + parameterID.ToString());
            writer.WriteString(parameterValue.ToString());
            writer.WriteEndElement();

        }

        /// <summary>
        /// Writes one auto-run slot tagged with run mode and index, e.g. _Date_0. It holds the
        /// enabled flag, the en-US date-time, the duration in seconds and the weekdays, joined by
        /// commas. The en-US date-time text contains no commas, so splitting at commas keeps the
        /// four fields apart.
        /// </summary>
        void SaveProfileAutoOn(XmlWriter writer, bool? isEnabled, DateTime dateTime, int duration, int weekdays, int index, RunModeSetting runMode)
        {
            writer.WriteStartElement("_" + runMode.ToString() + "_" + index.ToString());
            writer.WriteString(isEnabled.ToString() + "," + dateTime.ToString(System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "," + duration.ToString() + "," + weekdays.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Used for both trigger kinds: the value and flag arguments carry whichever trigger
        /// TriggerTypeId names, written as enabled,value.
        /// </summary>
        void SaveProfileTrigger(XmlWriter writer, int TwaTrigger, bool OverallTwaTriggerEnabled, ProfileTriggerTypeIDs TriggerTypeId)
        {
            writer.WriteStartElement("_" + TriggerTypeId.ToString());
            writer.WriteString(OverallTwaTriggerEnabled.ToString() + "," + TwaTrigger.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Same as the meter form, but without a meter prefix, giving tags of underscore plus
        /// parameter id.
        /// </summary>
        void SaveProfileParameter(XmlWriter writer, object parameterID, object parameterValue)
        {
            writer.WriteStartElement("_" + parameterID.ToString());
            writer.WriteString(parameterValue.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Loads the whole file and returns the text of the first element with the parameter's tag.
        /// A missing file throws, and a missing element throws NullReferenceException; both are
        /// left for LoadProfileConfiguration to catch.
        /// </summary>
        object GetProfileParameter(object filename, ParameterIDs parameterId)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string fileName = System.IO.Path.Combine(Config.Properties.Settings.Default.GetSavedSetupsFolder(), _configRootDirectory) + "\\" + filename + ProfileExtension;
            doc.Load(fileName.ToString());
            XmlNodeList elemList = doc.GetElementsByTagName("_" + parameterId.ToString());
            return elemList.Item(0).InnerText;
        }

        /// <summary>
        /// Same lookup with a meter prefix. The meter may be an index such as 0 or a name such as
        /// User_1, and it must match the prefix that was written.
        /// </summary>
        object GetProfileMeterParameter(string filename, object meter, ParameterIDs parameterId)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string fileName = System.IO.Path.Combine(Config.Properties.Settings.Default.GetSavedSetupsFolder(), _configRootDirectory) + "\\" + filename + ProfileExtension;
            doc.Load(fileName.ToString());
            XmlNodeList elemList = doc.GetElementsByTagName("_" + meter.ToString() + "_" + parameterId.ToString());
            return elemList.Item(0).InnerText;
        }

        /// <summary>
        /// Unlike the other readers, swallows load and lookup failures. The text then stays empty,
        /// and splitting it yields a single empty field instead of four.
        /// </summary>
        object[] GetProfileAutoOn(string filename, RunModeSetting profileAutoOnTypeIDs, int meter)
        {
            char[] delimiterChars = { ',' };
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            string values = string.Empty;
            string fileName = System.IO.Path.Combine(Config.Properties.Settings.Default.GetSavedSetupsFolder(), _configRootDirectory) + "\\" + filename + ProfileExtension;
            try
            {
                doc.Load(fileName);
                XmlNodeList elemList = doc.GetElementsByTagName("_" + profileAutoOnTypeIDs.ToString() + "_" + meter.ToString());
                values = elemList.Item(0).InnerText;
            }
            catch
            {
            }
            string[] avalues = values.Split(delimiterChars);
            return avalues;
        }

        /// <summary>
        /// Only 1400 means High; 1100 and any unexpected number give Low.
        /// </summary>
        private RangeType ConvertIntToRangeType(int v)
        {
            RangeType rngType = v == 1400 ? RangeType.High : RangeType.Low;
            return rngType;
        }

        /// <summary>
        /// Codes are 1 for Fast, 2 for Slow and 3 for Impulse. Any other response, including
        /// Unknown, is stored as 0, which loads back as Unknown.
        /// </summary>
        private int ResponseTypeToInt(ResponseType rt)
        {
            int intRT = 0;
            switch (rt)
            {
                case ResponseType.Fast:
                    intRT = 1;
                    break;
                case ResponseType.Slow:
                    intRT = 2;
                    break;
                case ResponseType.Impulse:
                    intRT = 3;
                    break;
            }
            return intRT;
        }

        /// <summary>
        /// Inverse of ResponseTypeToInt: 0 and any number outside 1–3 become Unknown.
        /// </summary>
        private ResponseType ConvertIntToResponseType(int v)
        {
            ResponseType rt = ResponseType.Unknown;

            switch (v)
            {
                case 1:
                    rt = ResponseType.Fast;
                    break;
                case 2:
                    rt = ResponseType.Slow;
                    break;
                case 3:
                    rt = ResponseType.Impulse;
                    break;

            }
            return rt;
        }

        #region Static Methods
        /// <summary>
        /// Checks only the new name: empty text throws ArgumentException, and a null name throws
        /// NullReferenceException when Length is read.
        /// </summary>
        public static void Rename(int profileId, string newProfileName)
        {
            if (newProfileName.Length < 1)
                throw new ArgumentException("The profile name must not be empty.");
        }

        public static void Delete(int profileId)
        {
        }

        public static List<string> GetSavedProfiles()
        {
            List<string> dt = new List<string>();
            return dt;
        }

        public static void SetProfileAsDefault(int profileID, bool isDefault)
        {
        }
        #endregion
    }
}
