/*
 * Holds one STIPA study record. Transfer moves the start and run time, then three 16-bit words for
 * the two scores and the check flags, then fourteen one-byte modulation transfer values, then nine
 * Accumulator12Packed blocks. All of these move in declaration order, the same for reading and
 * writing. Unlike SLMStudyObject, SLMFilterDataObject and STIPABackgroundNoiseObject, this record
 * has no StudyTag and starts with StartTime.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// One speech intelligibility (STIPA) study: start, run time in samples, the STIPA and STI CIS
    /// scores, the modulation table check flags, the fourteen modulation transfer values, and the energy
    /// accumulators of the broadband meters and the seven octave bands.
    /// </summary>
    public class STIPAStudyObject : SESObject
    {
        #region Public fields
        /// <summary>
        /// Zero seconds, the same value as SPDate.Invalid, means no start time was recorded.
        /// </summary>
        public SPDate StartTime;
        public uint RunTime;
        /// <summary>
        /// The scores and the flags word are unsigned 16-bit values. This class stores them as they
        /// are moved and does not scale them.
        /// </summary>
        public ushort IntelligibilityScoreSTIPA;
        public ushort IntelligibilityScoreSTICIS;
        public ushort ModulationTableQCFlags;
        /// <summary>
        /// Seven octave bands with two values each give the fourteen bytes, in rising band order
        /// from 125 Hz to 8 kHz.
        /// </summary>
        public byte ModulationTransferFunction_125Hz_1Hz;
        public byte ModulationTransferFunction_125Hz_5Hz;
        public byte ModulationTransferFunction_250Hz_1Hz;
        public byte ModulationTransferFunction_250Hz_5Hz;
        public byte ModulationTransferFunction_500Hz_p63Hz;
        public byte ModulationTransferFunction_500Hz_3p15Hz;
        public byte ModulationTransferFunction_1000Hz_2Hz;
        public byte ModulationTransferFunction_1000Hz_10Hz;
        public byte ModulationTransferFunction_2000Hz_1p25Hz;
        public byte ModulationTransferFunction_2000Hz_6p25Hz;
        public byte ModulationTransferFunction_4000Hz_p80Hz;
        public byte ModulationTransferFunction_4000Hz_4Hz;
        public byte ModulationTransferFunction_8000Hz_2p5Hz;
        public byte ModulationTransferFunction_8000Hz_12p5Hz;
        /// <summary>
        /// Each accumulator is created here so that stream.Accumulator receives an instance; it
        /// takes the field by ref and can replace it.
        /// </summary>
        public Accumulator12Packed AccumulatorBroadbandZWeightingMeter1 = new Accumulator12Packed();
        /// <summary>
        /// The broadband order is Z-weighted meter 1, then A-weighted meter 2. This is the reverse
        /// of the A-then-Z levels in STIPABackgroundNoiseObject.
        /// </summary>
        public Accumulator12Packed AccumulatorBroadbandAWeightingMeter2 = new Accumulator12Packed();
        /// <summary>
        /// The seven band accumulators follow, from 125 Hz to 8 kHz, in the same band order as the
        /// modulation values.
        /// </summary>
        public Accumulator12Packed Accumulator_125Hz_Leq = new Accumulator12Packed();
        public Accumulator12Packed Accumulator_250Hz_Leq = new Accumulator12Packed();
        public Accumulator12Packed Accumulator_500Hz_Leq = new Accumulator12Packed();
        public Accumulator12Packed Accumulator_1000Hz_Leq = new Accumulator12Packed();
        public Accumulator12Packed Accumulator_2000Hz_Leq = new Accumulator12Packed();
        public Accumulator12Packed Accumulator_4000Hz_Leq = new Accumulator12Packed();
        public Accumulator12Packed Accumulator_8000Hz_Leq = new Accumulator12Packed();
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.STIPAStudy; }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Reordering, adding or removing a call shifts every later field. The fourteen byte values
        /// must stay in their pairs per band.
        /// </summary>
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Date(ref StartTime);
            stream.UInt32(ref RunTime);
            stream.UInt16(ref IntelligibilityScoreSTIPA);
            stream.UInt16(ref IntelligibilityScoreSTICIS);
            stream.UInt16(ref ModulationTableQCFlags);
            stream.Byte(ref ModulationTransferFunction_125Hz_1Hz);
            stream.Byte(ref ModulationTransferFunction_125Hz_5Hz);
            stream.Byte(ref ModulationTransferFunction_250Hz_1Hz);
            stream.Byte(ref ModulationTransferFunction_250Hz_5Hz);
            stream.Byte(ref ModulationTransferFunction_500Hz_p63Hz);
            stream.Byte(ref ModulationTransferFunction_500Hz_3p15Hz);
            stream.Byte(ref ModulationTransferFunction_1000Hz_2Hz);
            stream.Byte(ref ModulationTransferFunction_1000Hz_10Hz);
            stream.Byte(ref ModulationTransferFunction_2000Hz_1p25Hz);
            stream.Byte(ref ModulationTransferFunction_2000Hz_6p25Hz);
            stream.Byte(ref ModulationTransferFunction_4000Hz_p80Hz);
            stream.Byte(ref ModulationTransferFunction_4000Hz_4Hz);
            stream.Byte(ref ModulationTransferFunction_8000Hz_2p5Hz);
            stream.Byte(ref ModulationTransferFunction_8000Hz_12p5Hz);
            // The accumulators come last, after the one-byte values. Any change in the byte count
            // above them moves where they start.
            stream.Accumulator(ref AccumulatorBroadbandZWeightingMeter1);
            stream.Accumulator(ref AccumulatorBroadbandAWeightingMeter2);
            stream.Accumulator(ref Accumulator_125Hz_Leq);
            stream.Accumulator(ref Accumulator_250Hz_Leq);
            stream.Accumulator(ref Accumulator_500Hz_Leq);
            stream.Accumulator(ref Accumulator_1000Hz_Leq);
            stream.Accumulator(ref Accumulator_2000Hz_Leq);
            stream.Accumulator(ref Accumulator_4000Hz_Leq);
            stream.Accumulator(ref Accumulator_8000Hz_Leq);
        }
        #endregion
    }
}
