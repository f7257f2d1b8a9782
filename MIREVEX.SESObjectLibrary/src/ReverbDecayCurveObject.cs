namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// One reverberation decay curve of a study: its band (a filter ID), sampling frequency, end of the
    /// regression, deleted flag, results (measure, T60, correlation, threshold) and its samples, which run to the
    /// end of the body.
    /// </summary>
    public class ReverbDecayCurveObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public byte FrequencyIndex;
        public ushort SamplingFreq;
        public ushort RegressionEnd;
        public bool IsDeleted;
        public short Measure;
        public short T60;
        public short RValue;
        public short Threshold;
        public ushort[] Data = new ushort[0];
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.ReverbDecayCurve; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.Byte(ref FrequencyIndex);
            stream.UInt16(ref SamplingFreq);
            stream.UInt16(ref RegressionEnd);
            stream.Bool(ref IsDeleted);
            stream.Int16(ref Measure);
            stream.Int16(ref T60);
            stream.Int16(ref RValue);
            stream.Int16(ref Threshold);
            stream.Words(ref Data, true);
        }
        #endregion
    }
}
