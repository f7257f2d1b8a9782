namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// Byte-order helpers and the markers the meters store for a missing 16-bit reading.
    /// </summary>
    public static class QBitConverter
    {
        #region Constants
        /// <summary>
        /// The missing-reading marker 0x8000 as a signed word.
        /// </summary>
        public const short Int16NAN = short.MinValue;
        #endregion

        #region Public methods
        /// <summary>
        /// Swaps the two bytes of a word, e.g. 0x0200 gives 0x0002.
        /// </summary>
        public static ushort UInt16SwapEndianess(ushort value)
        {
            return (ushort)((value >> 8) | (value << 8));
        }
        #endregion
    }
}
