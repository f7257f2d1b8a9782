namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// Markers found in decoded readings.
    /// </summary>
    public static class ConversionConstants
    {
        #region Constants
        /// <summary>
        /// A logged sound level that the meter could not measure, as a signed sample.
        /// </summary>
        public const short SPL_NAN = QBitConverter.Int16NAN;
        #endregion
    }
}
