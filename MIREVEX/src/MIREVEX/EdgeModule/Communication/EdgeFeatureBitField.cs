namespace MIREVEX.EdgeModule.Communication
{
    /// <summary>
    /// This define wich are the bit in the FeatureCode byes that are actually descripted. 
    /// 0-1 : Number of dosimeters
    /// 7 : CminusA
    /// 8 : DataLogging
    /// </summary>
    public enum EdgeFeatureBitField
    {
        /// <summary>
        /// Information about the number of dosimeters (not the number of channels in a dosimeter)
        /// </summary>
        NumberOfDosimeters = (1 << 0) | (1 << 1),
        /// <summary>
        /// Indicate that the sound level meter can compute the C-A function
        /// </summary>
        CMinusA = (1 << 7),
        /// <summary>
        /// Indicate that the Sound level meter can do Data-Logging.
        /// </summary>
        DataLogging = (1 << 8)
    }
}
