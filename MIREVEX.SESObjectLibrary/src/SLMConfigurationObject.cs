namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The setup of a two-meter sound level meter: mode (Mode), samples per second, and per meter the
    /// weighting, response, exchange rate, criterion level, upper limit, projection time (hours) and
    /// integration threshold with its enable flag, then the measuring range.
    /// </summary>
    public class SLMConfigurationObject : SESObject
    {
        #region Enumerations
        public enum Mode : byte
        {
            Broadband = 0,
            SingleOctave = 1,
            ThirdOctave = 2,
            Statistics = 3
        }

        public enum Weighting : byte
        {
            A = 0,
            B = 1,
            C = 2,
            Z = 3
        }

        public enum Response : byte
        {
            Slow = 0,
            Fast = 1,
            Impulse = 2
        }
        #endregion

        #region Public fields
        public byte MeterMode;
        public ushort SampleCountPerSecond;
        public Weighting Weighting1;
        public Weighting Weighting2;
        public Response Response1;
        public Response Response2;
        public byte ExchangeRateMeter1;
        public byte ExchangeRateMeter2;
        public byte CriterionLevelMeter1;
        public byte CriterionLevelMeter2;
        public byte UpperLimitMeter1;
        public byte UpperLimitMeter2;
        public byte ProjectionTimeMeter1;
        public byte ProjectionTimeMeter2;
        public byte Threshold1;
        public byte Threshold2;
        public bool ThresholdEnabled1;
        public bool ThresholdEnabled2;
        public byte MeterRange;
        public byte MeterRangeHigh;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SLMConfiguration; }
        }

        /// <summary>
        /// Meter 1's integration threshold, 0 when it is not enabled.
        /// </summary>
        public byte ThresholdMeter1
        {
            get { return ThresholdEnabled1 ? Threshold1 : (byte)0; }
        }

        /// <summary>
        /// Meter 2's integration threshold, 0 when it is not enabled.
        /// </summary>
        public byte ThresholdMeter2
        {
            get { return ThresholdEnabled2 ? Threshold2 : (byte)0; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Byte(ref MeterMode);
            stream.UInt16(ref SampleCountPerSecond);
            stream.Enum(ref Weighting1);
            stream.Enum(ref Weighting2);
            stream.Enum(ref Response1);
            stream.Enum(ref Response2);
            stream.Byte(ref ExchangeRateMeter1);
            stream.Byte(ref ExchangeRateMeter2);
            stream.Byte(ref CriterionLevelMeter1);
            stream.Byte(ref CriterionLevelMeter2);
            stream.Byte(ref UpperLimitMeter1);
            stream.Byte(ref UpperLimitMeter2);
            stream.Byte(ref ProjectionTimeMeter1);
            stream.Byte(ref ProjectionTimeMeter2);
            stream.Byte(ref Threshold1);
            stream.Byte(ref Threshold2);
            stream.Bool(ref ThresholdEnabled1);
            stream.Bool(ref ThresholdEnabled2);
            stream.Byte(ref MeterRange);
            stream.Byte(ref MeterRangeHigh);
        }
        #endregion
    }
}
