namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Collections.Generic;
    #endregion

    /// <summary>
    /// The logging setup of the SoundExaminer: the interval in milliseconds and the logged quantities,
    /// in the order their values follow one another in each logged record.
    /// </summary>
    public class EnhancedLoggingDefinition : SESObject
    {
        #region Public fields
        public uint DataLoggingInterval;
        public List<LOG_MEAS_DEF> Measurements = new List<LOG_MEAS_DEF>();
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.EnhancedLoggingDefinition; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt32(ref DataLoggingInterval);
            int count = stream.Count(Measurements.Count);
            for (int i = 0; i < count; ++i)
            {
                LOG_MEAS_DEF definition = stream.IsReading ? new LOG_MEAS_DEF() : Measurements[i];
                stream.Enum(ref definition.Measurement);
                if (stream.IsReading)
                {
                    Measurements.Add(definition);
                }
            }
        }
        #endregion
    }
}
