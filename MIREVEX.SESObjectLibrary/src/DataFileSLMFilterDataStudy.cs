namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The results of one band in one study: max, min and peak level in tenths of a dB and the band's
    /// energy accumulator; a part of SLMFilterDataObject.
    /// </summary>
    public class DataFileSLMFilterDataStudy
    {
        #region Public fields
        public short MaxLevel;
        public short MinLevel;
        public short PeakLevel;
        public Accumulator6 Accumulator = new Accumulator6();
        #endregion

        #region Internal methods
        internal void Transfer(SESFieldStream stream)
        {
            stream.Int16(ref MaxLevel);
            stream.Int16(ref MinLevel);
            stream.Int16(ref PeakLevel);
            stream.Accumulator(ref Accumulator);
        }
        #endregion
    }
}
