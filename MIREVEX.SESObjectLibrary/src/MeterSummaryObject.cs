namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The broadband results of one meter in one study: levels in tenths of a dB with their times,
    /// the energy accumulator, and the overload, under-range and upper-limit sample counts.
    /// </summary>
    public class MeterSummaryObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public byte MeterNumber;
        public ushort MaxLevel;
        public SPDate MaxTime;
        public ushort MinLevel;
        public SPDate MinTime;
        public ushort PeakLevel;
        public SPDate PeakTime;
        public Accumulator12Packed Accumulator = new Accumulator12Packed();
        public uint Overload;
        public uint UnderRange;
        public uint UpperLimitLevel;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.MeterSummary; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.Byte(ref MeterNumber);
            stream.UInt16(ref MaxLevel);
            stream.Date(ref MaxTime);
            stream.UInt16(ref MinLevel);
            stream.Date(ref MinTime);
            stream.UInt16(ref PeakLevel);
            stream.Date(ref PeakTime);
            stream.Accumulator(ref Accumulator);
            stream.UInt32(ref Overload);
            stream.UInt32(ref UnderRange);
            stream.UInt32(ref UpperLimitLevel);
        }
        #endregion
    }
}
