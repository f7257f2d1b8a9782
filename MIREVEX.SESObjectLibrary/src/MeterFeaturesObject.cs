namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// What the meter can do: its feature code (MeasurementOptions bits), whether it is a DL model, and
    /// its personality (SLMPersonalities).
    /// </summary>
    public class MeterFeaturesObject : SESObject
    {
        #region Public fields
        public long Features;
        public bool IsDL;
        public byte Personality;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.MeterFeatures; }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// The feature code is stored as an unsigned 32-bit word.
        /// </summary>
        internal override void Transfer(SESFieldStream stream)
        {
            uint features = (uint)Features;
            stream.UInt32(ref features);
            Features = features;
            stream.Bool(ref IsDL);
            stream.Byte(ref Personality);
        }
        #endregion
    }
}
