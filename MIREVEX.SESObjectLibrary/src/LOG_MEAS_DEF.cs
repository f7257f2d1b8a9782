namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// One logged quantity of an enhanced logging definition.
    /// </summary>
    public struct LOG_MEAS_DEF
    {
        public LoggingMeasurement Measurement;
    }
}
