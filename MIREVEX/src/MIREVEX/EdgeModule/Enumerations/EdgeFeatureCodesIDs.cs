namespace MIREVEX.EdgeModule.Enumerations
{
    /// <summary>
    /// Each feature code must be split by their index ( 1 << code). This is due fo the fact 
    /// that the first parameter is a bit field and 
    /// </summary>
    public enum EdgeFeatureCodesIDs : long
    {
        /// <summary>
        ///  Number of dose meter between this device and the previous dose meter
        /// </summary>
        NumberOfDosimeters = (1L << 0) | (1L << 1),
        /// <summary>
        /// Support the C-A measurement 
        /// </summary>
        CMinusA = (1L << 7),
        /// <summary>
        /// Supports the broadband data logging
        /// </summary>
        DataLogging = (1L << 8),
    }
}
