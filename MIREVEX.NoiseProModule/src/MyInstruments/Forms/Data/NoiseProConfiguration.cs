/*
 * Holds one instrument's configuration: the model, four dosimeter channel selections, the display,
 * logging, print, security, auto-on and vibration setting objects, and four user-defined setups.
 * Construction and SetDefaults both end in InternalInitialize. It sets channel 1 to OSHA_HC and
 * the other channels to Disabled, and it names the user setups and partly configures them.
 * GetSetupData turns a channel selection into the setup that selection uses. It returns the result
 * of a NoiseProSetupData preset method for the standard choices, the stored user setup for the
 * four user choices, or null.
 */
using System;
using MIREVEX.NoiseProModule.Communication;


namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    public class NoiseProConfiguration
    {
        private NoiseProModelType _noiseProModelType;

        #region Backing fields

        /// <summary>
        /// The setting objects are created with the instance and exposed without setters. Only
        /// SetDefaults replaces them, after which references taken earlier from the properties
        /// point at discarded objects.
        /// </summary>
        private NoiseProDisplay _display = new NoiseProDisplay();
        private NoiseProLogData _logData = new NoiseProLogData();
        private NoiseProPrint _print = new NoiseProPrint();
        private NoiseProSecurity _security = new NoiseProSecurity();
        private NoiseProAutoOn _autoOn = new NoiseProAutoOn();
        private NoiseProVibration _vibration = new NoiseProVibration();

        /// <summary>
        /// No initializer is needed here because InternalInitialize assigns all four channels
        /// during construction.
        /// </summary>
        private DosimeterSetting _dosimeter1Setting;
        private DosimeterSetting _dosimeter2Setting;
        private DosimeterSetting _dosimeter3Setting;
        private DosimeterSetting _dosimeter4Setting;

        /// <summary>
        /// The user setups have no properties. GetSetupData is the only way to reach them, and it
        /// hands out the stored object, so a caller's edits to it persist.
        /// </summary>
        private NoiseProSetupData _user1Setup = new NoiseProSetupData();
        private NoiseProSetupData _user2Setup = new NoiseProSetupData();
        private NoiseProSetupData _user3Setup = new NoiseProSetupData();
        private NoiseProSetupData _user4Setup = new NoiseProSetupData();
        #endregion



        #region Properties

        public NoiseProModelType NoiseProModelType
        {
            get { return _noiseProModelType;}
            set { _noiseProModelType = value; }
        }

        public DosimeterSetting Dosimeter1Setting
        {
            get{return _dosimeter1Setting;}
            set{_dosimeter1Setting = value;}
        }

        public DosimeterSetting Dosimeter2Setting
        {
            get{return _dosimeter2Setting;}
            set{_dosimeter2Setting = value;}
        }

        public DosimeterSetting Dosimeter3Setting
        {
            get{return _dosimeter3Setting;}
            set{_dosimeter3Setting = value;}
        }

        public DosimeterSetting Dosimeter4Setting
        {
            get{return _dosimeter4Setting;}
            set{_dosimeter4Setting = value;}
        }

		public NoiseProDisplay DisplaySettings
		{
			get { return _display; }
		}

		public NoiseProLogData LogDataSettings
		{
			get { return _logData; }
		}

		public NoiseProVibration VibrationSettings
		{
			get { return _vibration; }
		}

		public NoiseProPrint PrintSettings
		{
			get { return _print; }
		}

		public NoiseProSecurity SecuritySettings
		{
			get { return _security; }
		}

		public NoiseProAutoOn AutoOn
		{
			get { return _autoOn; }
		}
        #endregion



        #region Methods

        public NoiseProConfiguration()
        {
            InternalInitialize();
        }

        /// <summary>
        /// Replaces every settings object and user setup before reinitialising, so earlier
        /// references are cut off while NoiseProModelType keeps its value.
        /// </summary>
        public void SetDefaults()
        {
            _display = new NoiseProDisplay();
            _logData = new NoiseProLogData();
            _print = new NoiseProPrint();
            _security = new NoiseProSecurity();
            _autoOn = new NoiseProAutoOn();
            _vibration = new NoiseProVibration();
            _user1Setup = new NoiseProSetupData();
            _user2Setup = new NoiseProSetupData();
            _user3Setup = new NoiseProSetupData();
            _user4Setup = new NoiseProSetupData();
            // This must run after the new user setups exist, because InternalInitialize writes
            // names and values into them.
            InternalInitialize();
        }

        /// <summary>
        /// Example: User_2 returns _user2Setup itself, so edits stick. OSHA_PEL returns whatever
        /// NoiseProSetupData.OSHA_PEL() gives, and this class does not keep that object.
        /// </summary>
        public NoiseProSetupData GetSetupData(DosimeterSetting setting)
        {
            NoiseProSetupData result = null;
            switch(setting)
            {
                // Disabled yields null, as does any enum value without a case, so callers must
                // check for null before using the result.
                case DosimeterSetting.Disabled:
                    result = null;
                    break;
                case DosimeterSetting.OSHA_HC:
                    result = NoiseProSetupData.OSHA_HC();
                    break;
                case DosimeterSetting.OSHA_PEL:
                    result = NoiseProSetupData.OSHA_PEL();
                    break;
                case DosimeterSetting.MSHA_HC:
                    result = NoiseProSetupData.MSHA_HC();
                    break;
                case DosimeterSetting.MSHA_PEL:
                    result = NoiseProSetupData.MSHA_PEL();
                    break;
                case DosimeterSetting.ACGIH:
                    result = NoiseProSetupData.ACGIH();
                    break;
                case DosimeterSetting.User_1:
                    result =_user1Setup;
                    break;
                case DosimeterSetting.User_2:
                    result = _user2Setup;
                    break;
                case DosimeterSetting.User_3:
                    result = _user3Setup;
                    break;
                case DosimeterSetting.User_4:
                    result = _user4Setup;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Only User 1 gets a range and an RMS weighting here; User 2 to User 4 keep whatever their
        /// NoiseProSetupData constructor sets, apart from the name.
        /// </summary>
        private void InternalInitialize()
        {
            _dosimeter1Setting	= DosimeterSetting.OSHA_HC;
            _dosimeter2Setting	= DosimeterSetting.Disabled;
            _dosimeter3Setting	= DosimeterSetting.Disabled;
            _dosimeter4Setting	= DosimeterSetting.Disabled;

            _user1Setup.SetupName= "User 1";
            _user1Setup.Range	= RangeType.Low;
            _user1Setup.RmsWeighting = RMSWeightingType.C;

            _user2Setup.SetupName= "User 2";
            _user3Setup.SetupName = "User 3";
            _user4Setup.SetupName = "User 4";
        }
        #endregion
    }
}
