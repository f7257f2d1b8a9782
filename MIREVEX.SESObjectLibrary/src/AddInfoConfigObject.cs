/*
 * Holds which additional results the meter computes, nine on/off switches, and the four exceedance
 * percentages. Transfer moves these fields through an SESFieldStream, which both reads and writes
 * through the same ref calls, so a single method defines the record in both directions.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// Which additional results the meter computes: the four exceedance levels (percentages in
    /// ExceedanceLevelL1 to L4), Ldn, CNEL, C minus A and the Takt maximal levels.
    /// </summary>
    public class AddInfoConfigObject : SESObject
    {
        #region Public fields
        public bool L1_Enabled;
        public bool L2_Enabled;
        public bool L3_Enabled;
        public bool L4_Enabled;
        public bool LDN_Enabled;
        public bool CNEL_Enabled;
        public bool CA_Enabled;
        public bool TAKMAX3_Enabled;
        public bool TAKMAX5_Enabled;
        public byte ExceedanceLevelL1;
        public byte ExceedanceLevelL2;
        public byte ExceedanceLevelL3;
        public byte ExceedanceLevelL4;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.AddInfoConfig; }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// The call order is the stored field order: moving, adding or removing a call shifts every
        /// later field, so records stored earlier would no longer decode.
        /// </summary>
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Bool(ref L1_Enabled);
            stream.Bool(ref L2_Enabled);
            stream.Bool(ref L3_Enabled);
            stream.Bool(ref L4_Enabled);
            stream.Bool(ref LDN_Enabled);
            stream.Bool(ref CNEL_Enabled);
            stream.Bool(ref CA_Enabled);
            stream.Bool(ref TAKMAX3_Enabled);
            stream.Bool(ref TAKMAX5_Enabled);
            // The four percentages come after all nine switches, not each beside its own switch.
            stream.Byte(ref ExceedanceLevelL1);
            stream.Byte(ref ExceedanceLevelL2);
            stream.Byte(ref ExceedanceLevelL3);
            stream.Byte(ref ExceedanceLevelL4);
        }
        #endregion
    }
}
