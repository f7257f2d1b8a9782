namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The setup of one meter of the newer meters: its number (from 1), RMS and peak weighting, time
    /// response, integration threshold (0 when off), exchange rate, criterion level, upper limit and
    /// projection time (hours).
    /// </summary>
    public class MeterConfigObject : SESObject
    {
        #region Enumerations
        public enum Weighting : byte
        {
            Flat = 0,
            A = 1,
            C = 2,
            R = 3,
            Z = 4,
            Linear = 5
        }

        public enum Response : byte
        {
            Slow = 0,
            Fast = 1,
            Impulse = 2
        }
        #endregion

        #region Public fields
        public byte MeterNumber;
        public Weighting RMSWeighting;
        public Weighting PeakWeighting;
        public Response TimeResponse;
        public byte IntegrationThreshold;
        public byte ExchangeRate;
        public byte CriterionLevel;
        public byte UpperLimitLevel;
        public byte ProjectionTime;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.MeterConfig; }
        }

        /// <summary>
        /// The integration threshold; 0 means that none is set.
        /// </summary>
        public byte Threshold
        {
            get { return IntegrationThreshold; }
        }

        public bool ThresholdEnabled
        {
            get { return IntegrationThreshold != 0; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Byte(ref MeterNumber);
            stream.Enum(ref RMSWeighting);
            stream.Enum(ref PeakWeighting);
            stream.Enum(ref TimeResponse);
            stream.Byte(ref IntegrationThreshold);
            stream.Byte(ref ExchangeRate);
            stream.Byte(ref CriterionLevel);
            stream.Byte(ref UpperLimitLevel);
            stream.Byte(ref ProjectionTime);
        }
        #endregion
    }
}
