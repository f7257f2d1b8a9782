namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// The settings of a SoundPro setup image (the Data part of SetupFile), as big-endian words in the
    /// order below. Single flags and small fields share words; the nested enums give their bits and
    /// codes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SetupFileData
    {
        #region Enumerations
        /// <summary>
        /// Bits of AlarmStatus: the four date alarms, the two day-of-week alarms and the timed run.
        /// </summary>
        public enum AlarmStatusValues
        {
            Alarm1Enable = 0x0001,
            Alarm2Enable = 0x0002,
            Alarm3Enable = 0x0004,
            Alarm4Enable = 0x0008,
            Alarm5Enable = 0x0010,
            Alarm6Enable = 0x0020,
            TimedRunEnable = 0x0040
        }

        /// <summary>
        /// Bits of CommunityNoiseSetup.
        /// </summary>
        public enum CommunityNoiseValues
        {
            LN1Enable = 0x0001,
            LN2Enable = 0x0002,
            LN3Enable = 0x0004,
            LN4Enable = 0x0008,
            LDNEnable = 0x0010,
            CNELEnable = 0x0020,
            CMinusAEnable = 0x0040,
            TakMax3Enable = 0x0080,
            TakMax5Enable = 0x0100
        }

        /// <summary>
        /// Bits of DataLoggingMeter1 and DataLoggingMeter2: the logged quantities.
        /// </summary>
        public enum DataLoggingVaues
        {
            Average = 0x0001,
            Peak = 0x0002,
            Max = 0x0004,
            Min = 0x0008,
            Ceiling = 0x0010,
            L1 = 0x0020,
            L2 = 0x0040,
            LevelAtEachFilter = 0x0080
        }

        /// <summary>
        /// Bits of a day-of-week alarm's DayOfWeek.
        /// </summary>
        public enum DayOfWeekValues
        {
            Sunday = 0x0001,
            Monday = 0x0002,
            Tuesday = 0x0004,
            Wednesday = 0x0008,
            Thursday = 0x0010,
            Friday = 0x0020,
            Saturday = 0x0040
        }

        /// <summary>
        /// Bits of DigitalIOStatus.
        /// </summary>
        public enum DigitalIOStatusValues
        {
            DigIOModeRunStop = 0x0001,
            ExternalInputEnabled = 0x0002,
            RunOnLogicHighInput = 0x0004,
            OutputOneEnabled = 0x0008,
            OutputTwoEnabled = 0x0010,
            OutputThreeEnabled = 0x0020,
            LogicHighOutput1RunOn = 0x0040,
            LogicHighOutput2Trigger = 0x0080,
            LogicHighOutput3Trigger = 0x0100,
            Curve1Enabled = 0x0200
        }

        /// <summary>
        /// Bits of the level trigger word, LevelTriggeredRunStatus with LevelTriggeredRunStatusHiWord as
        /// its upper byte; the two curve selections are two-bit fields from bit 5 and from bit 7.
        /// </summary>
        public enum LevelTriggerRunStatusValues
        {
            EnableMeter1ONLimit = 0x0001,
            EnableMeter1OFFLimit = 0x0002,
            ApplyToF2Band = 0x0004,
            ApplyToOctave13 = 0x0008,
            LevelTriggerModeRunStop = 0x0010,
            Meter1_ON_SelectedCurve = 0x0060,
            Meter1_OFF_SelectedCurve = 0x0180,
            LevelTriggerWindowed = 0x0200
        }

        /// <summary>
        /// Codes of a meter's measurement parameter word: the weighting in bits 0 to 2 (A is 0), the
        /// response in bits 5 to 7.
        /// </summary>
        public enum MeasurementParameterValues
        {
            CWeighting = 0x01,
            ZWeighting = 0x02,
            FlatWeighting = 0x03,
            SlowResponse = 0x20,
            FastResponse = 0x40,
            ImpulseResponse = 0x80
        }

        /// <summary>
        /// The two meters.
        /// </summary>
        public enum Meter
        {
            Meter_1 = 0,
            Meter_2 = 1
        }

        /// <summary>
        /// Codes of MeterMode.
        /// </summary>
        public enum MeterModeValues
        {
            SLM = 0,
            Filter_1_1 = 1,
            Filter_1_3 = 2,
            Reverb = 3,
            Speech = 4
        }

        /// <summary>
        /// Averaging codes in bits 6 and 7 of ReverbCfg.
        /// </summary>
        public enum ReverbAveragingValues
        {
            ReverbMeasurement = 0x40,
            ReverbEnsemble = 0x80
        }

        /// <summary>
        /// Method codes in bits 3 to 5 of ReverbCfg.
        /// </summary>
        public enum ReverbMethodValues
        {
            InterruptedNoise = 0x08,
            Impulse = 0x10
        }

        /// <summary>
        /// Band mode codes in bits 0 to 2 of ReverbCfg.
        /// </summary>
        public enum ReverbModeValues
        {
            Single = 1,
            Third = 2
        }

        /// <summary>
        /// Bits of RealTimeClockStatus.
        /// </summary>
        public enum RTCStatusValues
        {
            AutoOnMode = 0x0001,
            SpecificDate = 0x0002,
            WeekDay = 0x0004,
            TimedRun = 0x0008,
            LevelTriggered = 0x0010
        }

        /// <summary>
        /// Bits of SecurityStatus.
        /// </summary>
        public enum SecurityStatusValues
        {
            SecuritySetup = 0x0001,
            SecurityRun = 0x0002
        }

        /// <summary>
        /// Codes of a curve evaluation word.
        /// </summary>
        public enum SoundCurveMethod
        {
            _Tangent = 0,
            _S12_2 = 1
        }

        /// <summary>
        /// Codes of CurveMode.
        /// </summary>
        public enum SoundCurveMode
        {
            DISABLED = 0,
            INVESTIGATION = 1,
            EVALUATION = 2
        }

        /// <summary>
        /// Codes of CurveType.
        /// </summary>
        public enum SoundCurveType
        {
            _NC = 0,
            _PNC = 1,
            _NCB = 2,
            _NR = 3,
            _RC = 4,
            _Capture = 5,
            _Audiometric_ANSI = 6,
            _Audiometric_OSHA = 7
        }

        /// <summary>
        /// The first setup file version of firmware 2.32, which added speech, reverberation and sound curves.
        /// </summary>
        public enum SoundProFirmwareVersion
        {
            v2_32 = 4
        }

        /// <summary>
        /// What starts or stops a level-triggered run, as Octave11Number0To9 and Octave13Number0To32 hold
        /// it from version v2_32 on: a meter, a band (its third-octave index from 12.5 Hz plus 2; an
        /// octave band takes the index of its centre), a curve, the external input or a time. Older files
        /// hold the band index alone.
        /// </summary>
        public enum TriggerSource
        {
            Meter1 = 0,
            Meter2 = 1,
            BAND1_3_0 = 2,
            BAND1_3_1 = 3,
            BAND1_3_2 = 4,
            BAND1_3_3 = 5,
            BAND1_3_4 = 6,
            BAND1_3_5 = 7,
            BAND1_3_6 = 8,
            BAND1_3_7 = 9,
            BAND1_3_8 = 10,
            BAND1_3_9 = 11,
            BAND1_3_10 = 12,
            BAND1_3_11 = 13,
            BAND1_3_12 = 14,
            BAND1_3_13 = 15,
            BAND1_3_14 = 16,
            BAND1_3_15 = 17,
            BAND1_3_16 = 18,
            BAND1_3_17 = 19,
            BAND1_3_18 = 20,
            BAND1_3_19 = 21,
            BAND1_3_20 = 22,
            BAND1_3_21 = 23,
            BAND1_3_22 = 24,
            BAND1_3_23 = 25,
            BAND1_3_24 = 26,
            BAND1_3_25 = 27,
            BAND1_3_26 = 28,
            BAND1_3_27 = 29,
            BAND1_3_28 = 30,
            BAND1_3_29 = 31,
            BAND1_3_30 = 32,
            BAND1_3_31 = 33,
            BAND1_3_32 = 34,
            BAND1_1_1 = BAND1_3_1,
            BAND1_1_4 = BAND1_3_4,
            BAND1_1_7 = BAND1_3_7,
            BAND1_1_10 = BAND1_3_10,
            BAND1_1_13 = BAND1_3_13,
            BAND1_1_16 = BAND1_3_16,
            BAND1_1_19 = BAND1_3_19,
            BAND1_1_22 = BAND1_3_22,
            BAND1_1_25 = BAND1_3_25,
            BAND1_1_28 = BAND1_3_28,
            BAND1_1_31 = BAND1_3_31,
            Curve = 35,
            External = 36,
            Timed = 37
        }
        #endregion

        #region Public fields
        public Word32 OffsetSessionStart;
        public Word32 OffsetStudyOne;
        public Word32 OffsetLoggingDefinition;
        public Word32 OffsetMeterHistory;
        public Word16 MeterMode;
        public Word16 Meter1MeasurementParameterValues;
        public Word16 Meter2MeasurementParameterValues;
        public Word16 ExchangeRateMeter1;
        public Word16 ExchangeRateMeter2;
        public Word16 CriterionLevelMeter1;
        public Word16 CriterionLevelMeter2;
        public Word16 UpperLimitMeter1;
        public Word16 UpperLimitMeter2;
        public Word16 CeilingLevelMeter1;
        public Word16 CeilingLevelMeter2;
        public Word16 ProjectionTimeMeter1;
        public Word16 ProjectionTimeMeter2;
        public Word16 ThresholdMeter1;
        public Word16 ThresholdMeter2;
        public Word16 Threshold;
        public Word16 CommunityNoiseSetup;
        public Word16 ExceedanceLevel1;
        public Word16 ExceedanceLevel2;
        public Word16 ExceedanceLevel3;
        public Word16 ExceedanceLevel4;
        public Word16 Exceedance1Meter1;
        public Word16 Exceedance2Meter1;
        public Word16 DataLoggingMeter1;
        public Word16 DataLoggingMeter2;
        public Word16 DataLogInterval;
        public Word16 RealTimeClockStatus;
        public Word16 AlarmStatus;
        public SetupDateAlarm DateAlarm1;
        public SetupDateAlarm DateAlarm2;
        public SetupDateAlarm DateAlarm3;
        public SetupDateAlarm DateAlarm4;
        public SetupDayOfWeekAlarm Dow1;
        public SetupDayOfWeekAlarm Dow2;
        public Word32 TimedRunSeconds;
        public Word32 DelayTimeSeconds;
        public Word16 LevelTriggeredRunStatus;
        public Word16 LevelTriggeredRunStatusHiWord;
        public Word16 Meter1OnLevel;
        public Word16 Meter1OffLevel;
        public Word16 TriggerLevel1;
        public Word16 TriggerLevel2;
        public Word16 Octave11Number0To9;
        public Word16 Octave13Number0To32;
        public Word16 DigitalIOStatus;
        public Word16 SecurityStatus;
        public Word16 SecurityCode1Byte1;
        public Word16 SecurityCode1Byte2;
        public Word16 SecurityCode1Byte3;
        public Word16 SecurityCode1Byte4;
        public Word16 SecurityCode2Byte1;
        public Word16 SecurityCode2Byte2;
        public Word16 SecurityCode2Byte3;
        public Word16 SecurityCode2Byte4;
        public Word16 CurveMode;
        public Word16 CurveType;
        public Word16 NCCurveCriterion;
        public Word16 NCCurveEvaluation;
        public Word16 PNCCurveCriterion;
        public Word16 PNCCurveEvaluation;
        public Word16 NCBCurveCriterion;
        public Word16 NCBCurveEvaluation;
        public Word16 NRCurveCriterion;
        public Word16 NRCurveEvaluation;
        public Word16 RCCurveCriterion;
        public Word16 RCCurveEvaluation;
        public Word16 CapturedCurveCriterion;
        public Word16 CapturedCurveEvaluation;
        public Word16 ANSIAudiometricCurveCriterion;
        public Word16 ANSIAudiometricCurveEvaluation;
        public Word16 OSHAAudiometricCurveCriterion;
        public Word16 OSHAAudiometricCurveEvaluation;
        public Word16 SpeechIntelligibilityConfig;
        public Word16 SpeechIntelligibilityHIRange;
        public Word16 ReverbCfg;
        public Word16 Measure;
        public Word16 MaxTime;
        #endregion
    }
}
