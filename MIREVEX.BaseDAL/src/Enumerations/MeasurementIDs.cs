/*
 * Assigns the numeric IDs of measured and derived parameters, statistics, their timestamps, logged
 * channels and calibration events. Most values are implicit, so each member's number depends on
 * its position after the last explicit value. The explicit anchors at 1, 10, 22 and 436 fix the
 * runs between them, and the gaps at 9 and 18 to 21 have no member. No member is 0, so a
 * default-initialized field matches none of them.
 */
namespace MIREVEX.BaseDAL.Enumerations
{
    /// <summary>
    /// Measurements (Parameters) IDs
    /// </summary>
    public enum MeasurementIDs
    {
        /// <summary>
        /// Measurement is not relevant (Not applicable) or not yet specified.
        /// </summary>
        NotApplicable = -1,

        /// <summary>
        /// Dose starts the first run at 1, and Pdose through Leq follow as 2 to 8.
        /// </summary>
        Dose = 1,

        Pdose,

        Lavg,

        SPL,

        Lmin,

        Lmax,

        Lpk,

        Leq,

        /// <summary>
        /// Lepd is pinned to 10, which leaves 9 unassigned; TWA through Takt then take 11 to 17,
        /// and changing this explicit value would renumber all of them.
        /// </summary>
        Lepd = 10,

        TWA,

        Rtime,

        OLtime,

        OLPercent,

        CNEL,

        ULtime,

        Takt,

        /// <summary>
        /// PKcnt is pinned to 22, which leaves 18 to 21 unassigned. Every implicit member from here
        /// to UserDefinedField13 counts up from it, so for example WetBulb is 132 and
        /// LoggedDataDust is 240.
        /// </summary>
        PKcnt = 22,

        URtime,

        SEL,

        ExpSec,

        LDN,

        Ln10,

        Accel,

        Vel,

        Dspl,

        OL,

        URPercent,

        UR,

        ExpHrs,

        SPL1S,

        SPL100,

        Ln90,

        LnC1,

        LnC2,

        LnC3,

        LnC4,

        Mntime,

        Mxtime,

        PKtime,

        PeakToPeak,

        RMS,

        MTVV,

        VDV,

        Takt3,

        Takt5,

        LnC5,

        LnC6,

        LnC7,

        LnC8,

        LnC9,

        LnC10,

        MeterFloor,

        /// <summary>
        /// Each Max and Min of Slow, Fast and Impulse is followed at once by its Tm partner, taking
        /// 58 to 69.
        /// </summary>
        SlowMax,

        SlowMaxTm,

        SlowMin,

        SlowMinTm,

        FastMax,

        FastMaxTm,

        FastMin,

        FastMinTm,

        ImpulseMax,

        ImpulseMaxTm,

        ImpulseMin,

        ImpulseMinTm,

        ProjectedTWA,

        Dose8,

        SlowCeiling,

        FastCeiling,

        NoMic,

        LowBattShutdown,

        Amin,

        Amax,

        Aeq,

        Amp,

        CF,

        CFmp,

        /// <summary>
        /// Heat-stress statistics come in groups of five per quantity, in the order Max, Avg, Min,
        /// MaxTime, MinTime, so WetBulbMax is 82 and WetBulbMinTime is 86.
        /// </summary>
        WetBulbMax,

        WetBulbAvg,

        WetBulbMin,

        WetBulbMaxTime,

        WetBulbMinTime,

        DryBulbMax,

        DryBulbAvg,

        DryBulbMin,

        DryBulbMaxTime,

        DryBulbMinTime,

        GlobeMax,

        GlobeAvg,

        GlobeMin,

        GlobeMaxTime,

        GlobeMinTime,

        WBGTInMax,

        WBGTInAvg,

        WBGTInMin,

        WBGTInMaxTime,

        WBGTInMinTime,

        WBGTOutMax,

        WBGTOutAvg,

        WBGTOutMin,

        WBGTOutMaxTime,

        WBGTOutMinTime,

        WBGTCustomMax,

        WBGTCustomAvg,

        WBGTCustomMin,

        WBGTCustomMaxTime,

        WBGTCustomMinTime,

        HumidityMax,

        HumidityAvg,

        HumidityMin,

        HumidityMaxTime,

        HumidityMinTime,

        HeatIndexMax,

        HeatIndexAvg,

        HeatIndexMin,

        HeatIndexMaxTime,

        HeatIndexMinTime,

        HumidexMax,

        HumidexAvg,

        HumidexMin,

        HumidexMaxTime,

        HumidexMinTime,

        WindSpeedMax,

        WindSpeedAvg,

        WindSpeedMin,

        WindSpeedMaxTime,

        WindSpeedMinTime,

        /// <summary>
        /// The plain readings without a statistic suffix follow the grouped statistics, from
        /// WetBulb at 132 to WBGTISOCustom at 144.
        /// </summary>
        WetBulb,

        DryBulb,

        Globe,

        Humidity,

        HeatIndex,

        Humidex,

        WindSpeed,

        WBGTIn,

        WBGTOut,

        WBGTCustom,

        WBGTISOIn,

        WBGTISOOut,

        WBGTISOCustom,

        /// <summary>
        /// The two speech intelligibility scores take 145 and 146.
        /// </summary>
        SpeechIntelligibilitySTIPAScore,

        SpeechIntelligibilitySTICISScore,

        SEA,

        Lasmx,

        Lafmx,

        Lcsmx,

        Lcfmx,

        Lasmn,

        Lafmn,

        Lcsmn,

        Lcfmn,

        Lcpk,

        Lzpk,

        Lapk,

        LCMinusA,

        /// <summary>
        /// Each gas or air sensor has five members in the order Ave, Min, Max, STEL, TWA, starting
        /// with DustAve at 160 and ending with AirVelocityTWA at 239.
        /// </summary>
        DustAve,

        DustMin,

        DustMax,

        DustSTEL,

        DustTWA,

        CarbonDioxideAve,

        CarbonDioxideMin,

        CarbonDioxideMax,

        CarbonDioxideSTEL,

        CarbonDioxideTWA,

        CarbonMonoxideAve,

        CarbonMonoxideMin,

        CarbonMonoxideMax,

        CarbonMonoxideSTEL,

        CarbonMonoxideTWA,

        ChlorineAve,

        ChlorineMin,

        ChlorineMax,

        ChlorineSTEL,

        ChlorineTWA,

        EthyleneOxideAve,

        EthyleneOxideMin,

        EthyleneOxideMax,

        EthyleneOxideSTEL,

        EthyleneOxideTWA,

        HydrogenCyanideAve,

        HydrogenCyanideMin,

        HydrogenCyanideMax,

        HydrogenCyanideSTEL,

        HydrogenCyanideTWA,

        HydrogenSulfideAve,

        HydrogenSulfideMin,

        HydrogenSulfideMax,

        HydrogenSulfideSTEL,

        HydrogenSulfideTWA,

        NitricOxideAve,

        NitricOxideMin,

        NitricOxideMax,

        NitricOxideSTEL,

        NitricOxideTWA,

        NitrogenDioxideAve,

        NitrogenDioxideMin,

        NitrogenDioxideMax,

        NitrogenDioxideSTEL,

        NitrogenDioxideTWA,

        OxygenAve,

        OxygenMin,

        OxygenMax,

        OxygenSTEL,

        OxygenTWA,

        SuplhurDioxideAve,

        SuplhurDioxideMin,

        SuplhurDioxideMax,

        SuplhurDioxideSTEL,

        SuplhurDioxideTWA,

        PhotoIonizationDetectorPPMAve,

        PhotoIonizationDetectorPPMMin,

        PhotoIonizationDetectorPPMMax,

        PhotoIonizationDetectorPPMSTEL,

        PhotoIonizationDetectorPPMTWA,

        PressureDifferentialAve,

        PressureDifferentialMin,

        PressureDifferentialMax,

        PressureDifferentialSTEL,

        PressureDifferentialTWA,

        BarometricPressureAve,

        BarometricPressureMin,

        BarometricPressureMax,

        BarometricPressureSTEL,

        BarometricPressureTWA,

        TemperatureAve,

        TemperatureMin,

        TemperatureMax,

        TemperatureSTEL,

        TemperatureTWA,

        AirVelocityAve,

        AirVelocityMin,

        AirVelocityMax,

        AirVelocitySTEL,

        AirVelocityTWA,

        /// <summary>
        /// One LoggedData channel per sensor follows, 240 to 257, in a sensor order that the later
        /// Min and Max blocks repeat.
        /// </summary>
        LoggedDataDust,

        LoggedDataTemperature,

        LoggedDataHumidity,

        LoggedDataCarbonDioxide,

        LoggedDataCarbonMonoxide,

        LoggedDataChlorine,

        LoggedDataEthyleneOxide,

        LoggedDataHydrogenCyanide,

        LoggedDataHydrogenSulfide,

        LoggedDataNitricOxide,

        LoggedDataNitrogenDioxide,

        LoggedDataOxygen,

        LoggedDataSulphurDioxide,

        LoggedDataPIDPPM,

        LoggedDataAirVelocity,

        LoggedDataPressureDifferential,

        LoggedDataBarometricPressure,

        LoggedDataPIDPPB,

        /// <summary>
        /// Timestamp members start here at 258; pressure differential, barometric pressure,
        /// temperature and air velocity have only Min and Max times, while the other sensors also
        /// have a STEL time.
        /// </summary>
        DustMinTime,

        DustMaxTime,

        DustSTELTime,

        CarbonDioxideMinTime,

        CarbonDioxideMaxTime,

        CarbonDioxideSTELTime,

        CarbonMonoxideMinTime,

        CarbonMonoxideMaxTime,

        CarbonMonoxideSTELTime,

        ChlorineMinTime,

        ChlorineMaxTime,

        ChlorineSTELTime,

        EthyleneOxideMinTime,

        EthyleneOxideMaxTime,

        EthyleneOxideSTELTime,

        HydrogenCyanideMinTime,

        HydrogenCyanideMaxTime,

        HydrogenCyanideSTELTime,

        HydrogenSulfideMinTime,

        HydrogenSulfideMaxTime,

        HydrogenSulfideSTELTime,

        NitricOxideMinTime,

        NitricOxideMaxTime,

        NitricOxideSTELTime,

        NitrogenDioxideMinTime,

        NitrogenDioxideMaxTime,

        NitrogenDioxideSTELTime,

        OxygenMinTime,

        OxygenMaxTime,

        OxygenSTELTime,

        SuplhurDioxideMinTime,

        SuplhurDioxideMaxTime,

        SuplhurDioxideSTELTime,

        PhotoIonizationDetectorPPMMinTime,

        PhotoIonizationDetectorPPMMaxTime,

        PhotoIonizationDetectorPPMSTELTime,

        PressureDifferentialMinTime,

        PressureDifferentialMaxTime,

        BarometricPressureMinTime,

        BarometricPressureMaxTime,

        TemperatureMinTime,

        TemperatureMaxTime,

        AirVelocityMinTime,

        AirVelocityMaxTime,

        PhotoIonizationDetectorPPBMinTime,

        PhotoIonizationDetectorPPBMaxTime,

        PhotoIonizationDetectorPPBSTELTime,

        /// <summary>
        /// The logged Min block starts at 305 and lists the same eighteen sensors in the same order
        /// as the LoggedData channels.
        /// </summary>
        LoggedDataDustMin,

        LoggedDataTemperatureMin,

        LoggedDataHumidityMin,

        LoggedDataCarbonDioxideMin,

        LoggedDataCarbonMonoxideMin,

        LoggedDataChlorineMin,

        LoggedDataEthyleneOxideMin,

        LoggedDataHydrogenCyanideMin,

        LoggedDataHydrogenSulfideMin,

        LoggedDataNitricOxideMin,

        LoggedDataNitrogenDioxideMin,

        LoggedDataOxygenMin,

        LoggedDataSulphurDioxideMin,

        LoggedDataPIDPPMMin,

        LoggedDataAirVelocityMin,

        LoggedDataPressureDifferentialMin,

        LoggedDataBarometricPressureMin,

        LoggedDataPIDPPBMin,

        LoggedDataDustMax,

        LoggedDataTemperatureMax,

        LoggedDataHumidityMax,

        LoggedDataCarbonDioxideMax,

        LoggedDataCarbonMonoxideMax,

        LoggedDataChlorineMax,

        LoggedDataEthyleneOxideMax,

        LoggedDataHydrogenCyanideMax,

        LoggedDataHydrogenSulfideMax,

        LoggedDataNitricOxideMax,

        LoggedDataNitrogenDioxideMax,

        LoggedDataOxygenMax,

        LoggedDataSulphurDioxideMax,

        LoggedDataPIDPPMMax,

        LoggedDataAirVelocityMax,

        LoggedDataPressureDifferentialMax,

        LoggedDataBarometricPressureMax,

        LoggedDataPIDPPBMax,

        /// <summary>
        /// The logged STEL block starts at 341 and holds thirteen members, leaving out Temperature,
        /// Humidity, AirVelocity, PressureDifferential and BarometricPressure; the TWA block that
        /// follows leaves out the same five.
        /// </summary>
        LoggedDataDustSTEL,

        LoggedDataCarbonDioxideSTEL,

        LoggedDataCarbonMonoxideSTEL,

        LoggedDataChlorineSTEL,

        LoggedDataEthyleneOxideSTEL,

        LoggedDataHydrogenCyanideSTEL,

        LoggedDataHydrogenSulfideSTEL,

        LoggedDataNitricOxideSTEL,

        LoggedDataNitrogenDioxideSTEL,

        LoggedDataOxygenSTEL,

        LoggedDataSulphurDioxideSTEL,

        LoggedDataPIDPPMSTEL,

        LoggedDataPIDPPBSTEL,

        LoggedDataDustTWA,

        LoggedDataCarbonDioxideTWA,

        LoggedDataCarbonMonoxideTWA,

        LoggedDataChlorineTWA,

        LoggedDataEthyleneOxideTWA,

        LoggedDataHydrogenCyanideTWA,

        LoggedDataHydrogenSulfideTWA,

        LoggedDataNitricOxideTWA,

        LoggedDataNitrogenDioxideTWA,

        LoggedDataOxygenTWA,

        LoggedDataSulphurDioxideTWA,

        LoggedDataPIDPPMTWA,

        LoggedDataPIDPPBTWA,

        /// <summary>
        /// The logged Avg block starts at 367.
        /// </summary>
        LoggedDataDustAvg,

        LoggedDataTemperatureAvg,

        LoggedDataHumidityAvg,

        LoggedDataCarbonDioxideAvg,

        LoggedDataCarbonMonoxideAvg,

        LoggedDataChlorineAvg,

        LoggedDataEthyleneOxideAvg,

        LoggedDataHydrogenCyanideAvg,

        LoggedDataHydrogenSulfideAvg,

        LoggedDataNitricOxideAvg,

        LoggedDataNitrogenDioxideAvg,

        LoggedDataOxygenAvg,

        LoggedDataSulphurDioxideAvg,

        /// <summary>
        /// In this block PIDPPB comes before AirVelocity and PIDPPM is last, unlike the other
        /// LoggedData blocks, so a sensor cannot be found here at the same offset as in those
        /// blocks.
        /// </summary>
        LoggedDataPIDPPBAvg,

        LoggedDataAirVelocityAvg,

        LoggedDataPressureDifferentialAvg,

        LoggedDataBarometricPressureAvg,

        LoggedDataPIDPPMAvg,

        /// <summary>
        /// The PPB detector statistics sit at 385 to 389, apart from the PPM group earlier in the
        /// list.
        /// </summary>
        PhotoIonizationDetectorPPBAve,

        PhotoIonizationDetectorPPBMin,

        PhotoIonizationDetectorPPBMax,

        PhotoIonizationDetectorPPBSTEL,

        PhotoIonizationDetectorPPBTWA,

        /// <summary>
        /// The reverb values take 390 to 393.
        /// </summary>
        ReverbMeasure,

        ReverbThreshold,

        ReverbT60,

        ReverbRValue,

        /// <summary>
        /// Dew point has Min, Max and Ave from 394, then logged channels and two time members.
        /// </summary>
        DewPointMin,

        DewPointMax,

        DewPointAve,

        LoggedDataDewPoint,

        LoggedDataDewPointMax,

        LoggedDataDewPointMin,

        LoggedDataDewPointAvg,

        DewPointMinTime,

        DewPointMaxTime,

        /// <summary>
        /// At 403 this is a separate ID from ExpHrs, which is 34.
        /// </summary>
        ExpHrsTwoDigitRound,

        /// <summary>
        /// The ozone channels and statistics take 404 to 416.
        /// </summary>
        LoggedDataOzone,

        LoggedDataOzoneMax,

        LoggedDataOzoneMin,

        LoggedDataOzoneAvg,

        LoggedDataOzoneSTEL,

        OzoneAvg,

        OzoneMin,

        OzoneMax,

        OzoneSTEL,

        OzoneTWA,

        OzoneMinTime,

        OzoneMaxTime,

        OzoneSTELTime,

		/// <summary>
		/// Ear temperature iTemp
		/// </summary>
        EarTemp,

		/// <summary>
		/// Mold temperature iTemp
		/// </summary>
        MoldTemp,

		/// <summary>
		/// Oral temperature iTemp
		/// </summary>
        OralTemp,

		/// <summary>
		/// Max Ear temperature iTemp
		/// </summary>
        EarTempMax,

		/// <summary>
		/// Max Mold temperature iTemp
		/// </summary>
        MoldTempMax,

		/// <summary>
		/// Max Oral temperature iTemp
		/// </summary>
        OralTempMax,

		/// <summary>
		/// Min Ear temperature iTemp
		/// </summary>
        EarTempMin,

		/// <summary>
		/// Min Mold temperature iTemp
		/// </summary>
        MoldTempMin,

		/// <summary>
		/// Min Oral temperature iTemp
		/// </summary>
        OralTempMin,

        /// <summary>
        /// After the nine iTemp members at 417 to 425, their Max and Min time members take 426 to
        /// 431.
        /// </summary>
        EarTempMaxTime,

        MoldTempMaxTime,

        OralTempMaxTime,

        EarTempMinTime,

        MoldTempMinTime,

        OralTempMinTime,

        /// <summary>
        /// UserDefinedField10 to 13 take 432 to 435, ending the implicit run one below LinearLeq. A
        /// member added anywhere from PKcnt up to here without a value would push
        /// UserDefinedField13 to 436, where it would share its value with LinearLeq.
        /// </summary>
        UserDefinedField10,

        UserDefinedField11,

        UserDefinedField12,

        UserDefinedField13,

        /// <summary>
        /// From here every value is explicit, 436 to 453, so these numbers stay fixed whatever is
        /// inserted above them.
        /// </summary>
        LinearLeq = 436,

        KurtosisValue = 437,

        CmLeqA = 438,

        CmLeqC = 439,

        /// <summary>
        /// The calibration events come as Start and End pairs taking 440 to 447, with AutoCalStart
        /// and AutoCalEnd at 444 and 445.
        /// </summary>
        AcousticCalibrationStart = 440,

        AcousticCalibrationEnd = 441,

        PreMeasurementCalibrationStart = 442,

        PreMeasurementCalibrationEnd = 443,

        AutoCalStart = 444,

        AutoCalEnd = 445,

        PostMeasurementCalibrationStart = 446,

        PostMeasurementCalibrationEnd = 447,

        InstrumentUTCOffset = 448,

        TrimmedThresholdLevel = 449,

        ExchangeRate = 450,

        LogTickCountTime = 451,

        Leqt = 452,

        Lavgt = 453,
    }
}
