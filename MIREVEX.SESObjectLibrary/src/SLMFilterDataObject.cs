/*
 * Holds one study's per-band results as 33 band objects, one per third-octave centre from 12.5 Hz
 * to 20 kHz. Transfer first moves StudyTag. It then hands the same SESFieldStream to each band's
 * own Transfer, from lowest to highest frequency. The record on file is therefore the tag followed
 * by 33 band blocks back to back. The same method serves both reading and writing, and each band
 * reads or writes its own fields.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The band results of one study, one per third-octave band from 12.5 Hz to 20 kHz; in octave mode
    /// the parsers read the octave bands only.
    /// </summary>
    public class SLMFilterDataObject : SESObject
    {
        #region Public fields
        /// <summary>
        /// Moved before any band data. SLMStudyObject and STIPABackgroundNoiseObject carry a
        /// StudyTag of the same 16-bit type.
        /// </summary>
        public ushort StudyTag;
        /// <summary>
        /// Every band is created here rather than on read, because Transfer calls each band's own
        /// Transfer on the existing instance. A band set to null would throw a
        /// NullReferenceException at that call.
        /// </summary>
        public DataFileSLMFilterDataStudy Measurement12_5Hz = new DataFileSLMFilterDataStudy();
        /// <summary>
        /// The octave-band centres are every third field starting here: 16, 31.5, 63, 125, 250,
        /// 500, 1000, 2000, 4000, 8000 and 16000 Hz, which is 11 of the 33.
        /// </summary>
        public DataFileSLMFilterDataStudy Measurement16Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement20Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement25Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement31_5Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement40Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement50Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement63Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement80Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement100Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement125Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement160Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement200Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement250Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement315Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement400Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement500Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement630Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement800Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement1000Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement1250Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement1600Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement2000Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement2500Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement3150Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement4000Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement5000Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement6300Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement8000Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement10000Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement12500Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement16000Hz = new DataFileSLMFilterDataStudy();
        public DataFileSLMFilterDataStudy Measurement20000Hz = new DataFileSLMFilterDataStudy();
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SLMFilterData; }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// The call order below is the band order on file. Moving, adding or removing a call shifts
        /// every later band, which puts values under the wrong frequency.
        /// </summary>
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            // Lowest band first; the calls follow the field declarations one for one.
            Measurement12_5Hz.Transfer(stream);
            Measurement16Hz.Transfer(stream);
            Measurement20Hz.Transfer(stream);
            Measurement25Hz.Transfer(stream);
            Measurement31_5Hz.Transfer(stream);
            Measurement40Hz.Transfer(stream);
            Measurement50Hz.Transfer(stream);
            Measurement63Hz.Transfer(stream);
            Measurement80Hz.Transfer(stream);
            Measurement100Hz.Transfer(stream);
            Measurement125Hz.Transfer(stream);
            Measurement160Hz.Transfer(stream);
            Measurement200Hz.Transfer(stream);
            Measurement250Hz.Transfer(stream);
            Measurement315Hz.Transfer(stream);
            Measurement400Hz.Transfer(stream);
            Measurement500Hz.Transfer(stream);
            Measurement630Hz.Transfer(stream);
            Measurement800Hz.Transfer(stream);
            // Counting 12.5 Hz as band 0, 1 kHz is band 19. The setup image's TriggerSource codes
            // add 2 to this index, which gives BAND1_3_19 (21).
            Measurement1000Hz.Transfer(stream);
            Measurement1250Hz.Transfer(stream);
            Measurement1600Hz.Transfer(stream);
            Measurement2000Hz.Transfer(stream);
            Measurement2500Hz.Transfer(stream);
            Measurement3150Hz.Transfer(stream);
            Measurement4000Hz.Transfer(stream);
            Measurement5000Hz.Transfer(stream);
            Measurement6300Hz.Transfer(stream);
            Measurement8000Hz.Transfer(stream);
            Measurement10000Hz.Transfer(stream);
            Measurement12500Hz.Transfer(stream);
            Measurement16000Hz.Transfer(stream);
            // The 20 kHz band closes the record; nothing is transferred after it.
            Measurement20000Hz.Transfer(stream);
        }
        #endregion
    }
}
