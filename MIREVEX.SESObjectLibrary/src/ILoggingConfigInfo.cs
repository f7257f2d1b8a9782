namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// What a session logged: the interval, and which quantities of which meter.
    /// </summary>
    public interface ILoggingConfigInfo
    {
        /// <summary>
        /// Seconds between two logged records.
        /// </summary>
        ushort DataLoggingInterval { get; }

        bool ContainsMeasurement(int meter, LoggingMeasurement measurement);

        bool ContainsMeasurement(int meter, int channel, LoggingMeasurement measurement);

        bool IsFilterLoggingEnabled(int meter, LoggingMeasurement measurement);

        int FindMeasurementMeterInfo(int meter, int channel, LoggingMeasurement measurement);
    }
}
