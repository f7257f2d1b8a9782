/*
 * Carries the additional results of one study, identified by StudyTag. Transfer passes each field
 * through an SESFieldStream in declaration order: six 16-bit levels, two 32-bit upper-limit
 * counts, then three Accumulator6 values.
 */
namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// The additional results of one study: exceedance levels and C minus A in tenths of a dB,
    /// upper-limit sample counts per meter, and the Ldn, CNEL and Takt maximal accumulators.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class AdditionalInfoObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public ushort L1Level;
        public ushort L2Level;
        public ushort L3Level;
        public ushort L4Level;
        public ushort LcaLevel;
        public uint Meter1UpperLimitLevel;
        public uint Meter2UpperLimitLevel;
        /// <summary>
        /// Each accumulator starts as a new Accumulator6 with six zero words, so a freshly built
        /// object has an instance to pass by ref before any Transfer.
        /// </summary>
        public Accumulator6 LDN_Accumulator = new Accumulator6();
        public Accumulator6 CNEL_Accumulator = new Accumulator6();
        public Accumulator6 TaktMaximal_Accumulator = new Accumulator6();
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.AdditionalInfo; }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// The order of these calls is the record layout, and it matches the order of the field
        /// declarations; keep the two in step.
        /// </summary>
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.UInt16(ref L1Level);
            stream.UInt16(ref L2Level);
            stream.UInt16(ref L3Level);
            stream.UInt16(ref L4Level);
            stream.UInt16(ref LcaLevel);
            stream.UInt32(ref Meter1UpperLimitLevel);
            stream.UInt32(ref Meter2UpperLimitLevel);
            // Each accumulator is moved as one Accumulator6, six 16-bit words, through the
            // stream's Accumulator call.
            stream.Accumulator(ref LDN_Accumulator);
            stream.Accumulator(ref CNEL_Accumulator);
            stream.Accumulator(ref TaktMaximal_Accumulator);
        }
        #endregion
    }
}
