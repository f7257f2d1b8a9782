namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The quantities a logging configuration or an enhanced logging definition can name.
    /// </summary>
    public enum LoggingMeasurement : byte
    {
        ExpLeqLavg = 1,
        Exposure = 2,
        Peak = 3,
        Linear = 4,
        Kurtosis = 5,
        CMinusALeq = 6,
        Leq = 7,
        LPeak = 8,
        Max = 9,
        Min = 10,
        Time = 11,
        LMA = 12,
        LMax = 13,
        LMin = 14
    }
}
