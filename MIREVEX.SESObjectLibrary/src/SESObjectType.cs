/*
 * Gives each kind of session file record a 16-bit code. Every SESObject subclass returns its own
 * member from RecordType; for example, SIConfigurationObject returns SIConfiguration (25).
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// Type codes of the objects of a session file, one per record class.
    /// </summary>
    public enum SESObjectType : ushort
    {
        /// <summary>
        /// Codes run from 1 to 32 without gaps, and none is 0, so a default SESObjectType value
        /// matches no record class.
        /// </summary>
        SerialNumber = 1,
        Revision = 2,
        Microphone = 3,
        MeterFeatures = 4,
        Calibration = 5,
        CalibrationV2 = 6,
        CalibrationVerification = 7,
        StudyInfo = 8,
        SLMStudy = 9,
        SLMConfiguration = 10,
        SLMConfig2 = 11,
        MeterConfig = 12,
        MeterSummary = 13,
        SLMNames = 14,
        AddInfoConfig = 15,
        AdditionalInfo = 16,
        OLUR = 17,
        StatisticsTable = 18,
        SLMFilterData = 19,
        SoundCurve = 20,
        SoundCurveConfig = 21,
        ReverbConfig = 22,
        ReverbDecayCurve = 23,
        ImpulseResponseCurve = 24,
        SIConfiguration = 25,
        STIPAStudy = 26,
        STIPABackgroundNoise = 27,
        GPSLocation = 28,
        LoggingConfig = 29,
        EnhancedLoggingDefinition = 30,
        LoggingData = 31,
        EnhancedLoggedData = 32
    }
}
