/*
 * Holds the background noise record of a STIPA study. Transfer moves the tag and then nine signed
 * 16-bit levels in declaration order: two broadband levels, then seven octave bands. The same
 * order is used for reading and writing.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The background noise measured for a STIPA study: broadband A- and Z-weighted levels and the
    /// seven octave band levels, in tenths of a dB.
    /// </summary>
    public class STIPABackgroundNoiseObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        /// <summary>
        /// The A-weighted level comes before the Z-weighted one here, the reverse of the broadband
        /// accumulators in STIPAStudyObject.
        /// </summary>
        public short BroadbandLevelAWeighted;
        public short BroadbandLevelZWeighted;
        /// <summary>
        /// Bands run low to high, from 125 Hz to 8 kHz; for example, 425 stands for 42.5 dB.
        /// </summary>
        public short FrequencyLevel_125Hz;
        public short FrequencyLevel_250Hz;
        public short FrequencyLevel_500Hz;
        public short FrequencyLevel_1000Hz;
        public short FrequencyLevel_2000Hz;
        public short FrequencyLevel_4000Hz;
        public short FrequencyLevel_8000Hz;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.STIPABackgroundNoise; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            // Reordering these calls shifts every later level.
            stream.UInt16(ref StudyTag);
            stream.Int16(ref BroadbandLevelAWeighted);
            stream.Int16(ref BroadbandLevelZWeighted);
            stream.Int16(ref FrequencyLevel_125Hz);
            stream.Int16(ref FrequencyLevel_250Hz);
            stream.Int16(ref FrequencyLevel_500Hz);
            stream.Int16(ref FrequencyLevel_1000Hz);
            stream.Int16(ref FrequencyLevel_2000Hz);
            stream.Int16(ref FrequencyLevel_4000Hz);
            stream.Int16(ref FrequencyLevel_8000Hz);
        }
        #endregion
    }
}
