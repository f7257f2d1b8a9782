/*
 * Holds one study's third-octave spectrum and broadband levels and moves them through an
 * SESFieldStream. Transfer runs the same call sequence whether the stream reads or writes, so that
 * sequence fixes the record layout. The study tag comes first, then the 33 bands in rising
 * frequency, then the A- and Z-weighted totals.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The sound curve of one study: a level in tenths of a dB for each third-octave band from 12.5 Hz
    /// to 20 kHz, then the A- and Z-weighted broadband levels.
    /// </summary>
    public class SoundCurveObject : SESObject
    {
        #region Public fields
        /// <summary>
        /// Tag of the study this curve belongs to, the same kind of tag a StudyInfoObject carries.
        /// </summary>
        public ushort StudyTag;
        /// <summary>
        /// Each level is a signed count of tenths of a dB: 654 means 65.4 dB and -25 means -2.5 dB,
        /// so a short spans about -3276.8 to 3276.7 dB.
        /// </summary>
        public short Level_12_5Hz;
        public short Level_16Hz;
        public short Level_20Hz;
        public short Level_25Hz;
        public short Level_31_5Hz;
        public short Level_40Hz;
        public short Level_50Hz;
        public short Level_63Hz;
        public short Level_80Hz;
        public short Level_100Hz;
        public short Level_125Hz;
        public short Level_160Hz;
        public short Level_200Hz;
        public short Level_250Hz;
        public short Level_315Hz;
        public short Level_400Hz;
        public short Level_500Hz;
        public short Level_630Hz;
        public short Level_800Hz;
        public short Level_1000Hz;
        public short Level_1250Hz;
        public short Level_1600Hz;
        public short Level_2000Hz;
        public short Level_2500Hz;
        public short Level_3150Hz;
        public short Level_4000Hz;
        public short Level_5000Hz;
        public short Level_6300Hz;
        public short Level_8000Hz;
        public short Level_10000Hz;
        public short Level_12500Hz;
        public short Level_16000Hz;
        public short Level_20000Hz;
        /// <summary>
        /// The broadband totals follow the 20 kHz band and cover the whole range rather than one
        /// band.
        /// </summary>
        public short Level_AWeightedBroadband;
        public short Level_ZWeightedBroadband;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SoundCurve; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            // The tag goes first as unsigned 16 bits while every level is signed. Keeping both
            // this order and these types lets earlier records load back field for field.
            stream.UInt16(ref StudyTag);
            stream.Int16(ref Level_12_5Hz);
            stream.Int16(ref Level_16Hz);
            stream.Int16(ref Level_20Hz);
            stream.Int16(ref Level_25Hz);
            stream.Int16(ref Level_31_5Hz);
            stream.Int16(ref Level_40Hz);
            stream.Int16(ref Level_50Hz);
            stream.Int16(ref Level_63Hz);
            stream.Int16(ref Level_80Hz);
            stream.Int16(ref Level_100Hz);
            stream.Int16(ref Level_125Hz);
            stream.Int16(ref Level_160Hz);
            stream.Int16(ref Level_200Hz);
            stream.Int16(ref Level_250Hz);
            stream.Int16(ref Level_315Hz);
            stream.Int16(ref Level_400Hz);
            stream.Int16(ref Level_500Hz);
            stream.Int16(ref Level_630Hz);
            stream.Int16(ref Level_800Hz);
            stream.Int16(ref Level_1000Hz);
            stream.Int16(ref Level_1250Hz);
            stream.Int16(ref Level_1600Hz);
            stream.Int16(ref Level_2000Hz);
            stream.Int16(ref Level_2500Hz);
            stream.Int16(ref Level_3150Hz);
            stream.Int16(ref Level_4000Hz);
            stream.Int16(ref Level_5000Hz);
            stream.Int16(ref Level_6300Hz);
            stream.Int16(ref Level_8000Hz);
            stream.Int16(ref Level_10000Hz);
            stream.Int16(ref Level_12500Hz);
            stream.Int16(ref Level_16000Hz);
            stream.Int16(ref Level_20000Hz);
            // The two broadband levels close the record after all 33 band levels, so a new field
            // placed before them would shift where both are read.
            stream.Int16(ref Level_AWeightedBroadband);
            stream.Int16(ref Level_ZWeightedBroadband);
        }
        #endregion
    }
}
