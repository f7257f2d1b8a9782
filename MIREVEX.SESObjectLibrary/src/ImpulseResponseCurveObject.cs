namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// One impulse response curve of a study: its band (a filter ID), sampling frequency, end of the
    /// regression and its samples, which run to the end of the body.
    /// </summary>
    public class ImpulseResponseCurveObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public byte FrequencyIndex;
        public ushort SamplingFreq;
        public ushort RegressionEnd;
        public ushort[] Data = new ushort[0];
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.ImpulseResponseCurve; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.Byte(ref FrequencyIndex);
            stream.UInt16(ref SamplingFreq);
            stream.UInt16(ref RegressionEnd);
            stream.Words(ref Data, true);
        }
        #endregion
    }
}
