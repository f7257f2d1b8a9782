using System.Configuration;

namespace MIREVEX.Config
{
    public static class ConfigHelper
    {
        #region Public Members

        public static bool FarenheitUnitsSelected
        {
            get
            {
                return Properties.Settings.Default.DMSTemperatureUnits == 2;
            }
        }

        public static bool CentigradeUnitsSelected
        {
            get
            {
                return Properties.Settings.Default.DMSTemperatureUnits == 1;
            }
        }
        
        public static bool DustUnitsMgPerm3Selected
        {
            get
            {
                return Properties.Settings.Default.DMSDustUnits == 0;
            }
        }

        public static bool DustUnitsUgPerm3Selected
        {
            get
            {
                return Properties.Settings.Default.DMSDustUnits == 1;
            }
        }

        public static bool PIDPPMUnitsMgPerm3Selected
        {
            get
            {
                return Properties.Settings.Default.DMSPIDPPMUnits == 1;
            }
        }

        public static bool PIDPPMUnitsPPMSelected
        {
            get
            {
                return Properties.Settings.Default.DMSPIDPPMUnits == 0;
            }
        }

        public static bool PIDPPBUnitsUgPerm3Selected
        {
            get
            {
                return Properties.Settings.Default.DMSPIDPPBUnits == 1;
            }
        }

        public static bool PIDPPBUnitsPPBSelected
        {
            get
            {
                return Properties.Settings.Default.DMSPIDPPBUnits == 0;
            }
        }


        /// <summary>
        /// Get the exe configuration path for the specified user level. If the
        /// configuration cannot be opened, the file name reported by the
        /// configuration error is returned instead.
        /// </summary>
        /// <param name="userLevel">User-specific configuration file level.</param>
        /// <returns>Returns the configuration path for the specified user level, or the
        /// file name reported by the configuration error.</returns>
        public static string GetDefaultExeConfigPath(ConfigurationUserLevel userLevel)
        {
            try
            {
                Configuration config =
                    ConfigurationManager.OpenExeConfiguration(userLevel);
                return (config.FilePath);
            }
            catch (ConfigurationException cex)
            {
                return (cex.Filename);
            }
        }

        #endregion
    }
}
