namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The reverberation setup: mode, decay regression method, averaging, measurement point,
    /// threshold and timeout, as the meter codes them.
    /// </summary>
    public class ReverbConfigObject : SESObject
    {
        #region Public fields
        public byte Mode;
        public byte Method;
        public byte Averaging;
        public byte Measurement;
        public short Threshold;
        public ushort MaxTime;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.ReverbConfig; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Byte(ref Mode);
            stream.Byte(ref Method);
            stream.Byte(ref Averaging);
            stream.Byte(ref Measurement);
            stream.Int16(ref Threshold);
            stream.UInt16(ref MaxTime);
        }
        #endregion
    }
}
