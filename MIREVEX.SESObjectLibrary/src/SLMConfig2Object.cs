namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The meter setup of the newer meters: mode (MeterMode), samples per second and range; the
    /// per-meter settings follow in MeterConfigObjects.
    /// </summary>
    public class SLMConfig2Object : SESObject
    {
        #region Public fields
        public byte MeterMode;
        public byte SampleCountPerSecond;
        public byte Range;
        public byte RangeCeiling;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SLMConfig2; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Byte(ref MeterMode);
            stream.Byte(ref SampleCountPerSecond);
            stream.Byte(ref Range);
            stream.Byte(ref RangeCeiling);
        }
        #endregion
    }
}
