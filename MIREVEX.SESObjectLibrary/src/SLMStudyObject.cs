/*
 * Holds one sound level meter study record. Transfer moves the tag, the start time and the run
 * time. It then moves meter 1's max, min and peak level-and-time pairs and its accumulator, then
 * the same block for meter 2. This fixed order is used for both reading and writing.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// One study of a sound level meter session: tag, start, run time in samples, and per meter the max,
    /// min and peak levels in tenths of a dB with their times, and the energy accumulator.
    /// </summary>
    public class SLMStudyObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public SPDate StartTime;
        public uint RunTime;
        /// <summary>
        /// Levels are signed tenths of a dB: 853 stands for 85.3 dB and -12 for -1.2 dB.
        /// </summary>
        public short Meter1MaxLevel;
        /// <summary>
        /// A time left unset holds zero seconds, which is the same value as SPDate.Invalid.
        /// </summary>
        public SPDate Meter1MaxTime;
        public short Meter1MinLevel;
        public SPDate Meter1MinTime;
        public short Meter1PeakLevel;
        public SPDate Meter1PeakTime;
        /// <summary>
        /// Created up front. It is passed by ref to stream.Accumulator, which can therefore also
        /// replace the instance.
        /// </summary>
        public Accumulator6 Meter1Accumulator = new Accumulator6();
        public short Meter2MaxLevel;
        public SPDate Meter2MaxTime;
        public short Meter2MinLevel;
        public SPDate Meter2MinTime;
        public short Meter2PeakLevel;
        public SPDate Meter2PeakTime;
        public Accumulator6 Meter2Accumulator = new Accumulator6();
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SLMStudy; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.Date(ref StartTime);
            stream.UInt32(ref RunTime);
            stream.Int16(ref Meter1MaxLevel);
            stream.Date(ref Meter1MaxTime);
            stream.Int16(ref Meter1MinLevel);
            stream.Date(ref Meter1MinTime);
            stream.Int16(ref Meter1PeakLevel);
            stream.Date(ref Meter1PeakTime);
            stream.Accumulator(ref Meter1Accumulator);
            // Meter 2's block mirrors meter 1's, field for field.
            stream.Int16(ref Meter2MaxLevel);
            stream.Date(ref Meter2MaxTime);
            stream.Int16(ref Meter2MinLevel);
            stream.Date(ref Meter2MinTime);
            stream.Int16(ref Meter2PeakLevel);
            stream.Date(ref Meter2PeakTime);
            stream.Accumulator(ref Meter2Accumulator);
        }
        #endregion
    }
}
