/*
 * Unit conversions shared by the modules. A time stored as a measurement value is the count of
 * seconds since 1970-01-01 00:00 UTC.
 */
using System;

namespace MIREVEX.CommonClasses
{
    public static class Conversion
    {
        /// <summary>
        /// The unit a temperature is shown in.
        /// </summary>
        public enum HeatUnit
        {
            C,
            F
        }

        #region Constants
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        #endregion

        #region Public Methods

        /// <summary>
        /// A local time as the seconds since 1970-01-01 00:00 UTC.
        /// </summary>
        public static int ConvertToUTC(DateTime localTime)
        {
            return (int)(DateTime.SpecifyKind(localTime, DateTimeKind.Local).ToUniversalTime() - Epoch).TotalSeconds;
        }

        /// <summary>
        /// The seconds since 1970-01-01 00:00 UTC as a local time.
        /// </summary>
        public static DateTime ConvertFromUTC(int seconds)
        {
            return Epoch.AddSeconds(seconds).ToLocalTime();
        }

        /// <summary>
        /// Degrees Centigrade in degrees Farenheit.
        /// </summary>
        public static double CentigradeToFarenheit(double centigrade)
        {
            return centigrade * 9.0 / 5.0 + 32.0;
        }

        /// <summary>
        /// A temperature stored in hundredths (or another scale) of a degree Centigrade, in the given unit.
        /// </summary>
        public static double ConvertMeasurement(HeatUnit unit, int value, double scale)
        {
            double centigrade = value / scale;
            return unit == HeatUnit.F ? CentigradeToFarenheit(centigrade) : centigrade;
        }

        #endregion
    }
}
