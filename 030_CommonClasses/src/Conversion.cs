/*
 * Unit conversions shared by the modules.
 */
namespace MIREVEX.CommonClasses
{
    public static class Conversion
    {
        #region Public Methods

        /// <summary>
        /// Degrees Centigrade in degrees Farenheit.
        /// </summary>
        public static double CentigradeToFarenheit(double centigrade)
        {
            return centigrade * 9.0 / 5.0 + 32.0;
        }

        #endregion
    }
}
