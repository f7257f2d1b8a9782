/*
 * Checks that ConfigHelper's unit flags follow the current unit settings.
 */
using MIREVEX.Config;
using MIREVEX.Config.Properties;
using Xunit;

namespace MIREVEX.Tests
{
    public class ConfigTests
    {
        [Fact]
        public void UnitChoicesFollowTheUnitSettings()
        {
            // Settings.Default is shared by the whole process, so the four originals are saved and
            // put back in finally even when an assertion fails.
            Settings settings = Settings.Default;
            int temperature = settings.DMSTemperatureUnits, dust = settings.DMSDustUnits;
            int ppm = settings.DMSPIDPPMUnits, ppb = settings.DMSPIDPPBUnits;
            try
            {
                // Temperature 2 means Fahrenheit, dust 1 µg/m³, PPM setting 1 mg/m³ and PPB
                // setting 0 ppb; in each pair exactly one flag is true.
                settings.DMSTemperatureUnits = 2;
                settings.DMSDustUnits = 1;
                settings.DMSPIDPPMUnits = 1;
                settings.DMSPIDPPBUnits = 0;

                Assert.True(ConfigHelper.FarenheitUnitsSelected);
                Assert.False(ConfigHelper.CentigradeUnitsSelected);
                Assert.True(ConfigHelper.DustUnitsUgPerm3Selected);
                Assert.False(ConfigHelper.DustUnitsMgPerm3Selected);
                Assert.True(ConfigHelper.PIDPPMUnitsMgPerm3Selected);
                Assert.False(ConfigHelper.PIDPPMUnitsPPMSelected);
                Assert.True(ConfigHelper.PIDPPBUnitsPPBSelected);
                Assert.False(ConfigHelper.PIDPPBUnitsUgPerm3Selected);
            }
            finally
            {
                settings.DMSTemperatureUnits = temperature;
                settings.DMSDustUnits = dust;
                settings.DMSPIDPPMUnits = ppm;
                settings.DMSPIDPPBUnits = ppb;
            }
        }
    }
}
