/*
 * Turns the record list parsed from one sound level meter session file into rows of the session
 * data tables. BuildDataSet picks one of three paths: ordinary meter studies, STIPA speech
 * intelligibility studies, or study-info records that are first turned into empty meter studies.
 * The meter path runs in a fixed order. BuildSLMDerivedObjects validates the records and fills
 * per-study arrays indexed by StudyTag minus one, plus the running session summary. The Add
 * methods then write setup, calibrations, summaries, statistics and each study with its logs and
 * curves. Last, the collected log tick and flag lists go to the log manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses;
using MIREVEX.SESObjectLibrary;
using MIREVEX.SoundProModule.Enumerations;
using MIREVEX.SoundProModule.ParseSESFile;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// One instance is filled field by field during a BuildDataSet call. Only _ldoIndex is reset at
    /// its start: the setup fields, study arrays and log dictionaries keep whatever an earlier call
    /// left. Because _flagStudyList.Add throws on a repeated study index, a second meter file
    /// parsed with the same instance would fail while decoding its logs.
    /// </summary>
    public class SLMSessionParser : AcousticSessionParser
    {
        /// <summary>
        /// Sentinel that CalculateLeq returns when the setup or microphone record is missing or the
        /// average is not a finite number. Callers compare against it and then skip only the
        /// summary value; the raw accumulator is still written.
        /// </summary>
        private const int InvalidLEQValue = -1000;
        /// <summary>
        /// Number of 16-bit words in one logging data object. BuildLoggedRecords uses it to work
        /// out how many objects a study must have, and as the loop bound over each object's Data.
        /// </summary>
        private static int SOUNDPRO_LOGGED_PACKET_SIZE = 256;
        /// <summary>
        /// This date and the one below mean "no time recorded". SummaryMeasurementHelper still
        /// writes a min, max or peak level whose time equals either date, but it leaves out the
        /// time itself.
        /// </summary>
        private static DateTime InvalidDateTime_1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
        private static DateTime InvalidDateTime_2006 = new DateTime(2006, 1, 1, 0, 0, 0);
        /// <summary>
        /// Bound applied to dose, projected dose and exposure values, which are already scaled by
        /// ten, before conversion to Int32. Anything at or beyond plus or minus 99999 is stored as
        /// that bound.
        /// </summary>
        private static double ClampedValue = 99999d;
        /// <summary>
        /// Expected StreamOffset of the next logging data object. It runs across all studies of the
        /// session, so objects must be numbered consecutively from 0 over the whole file. As a byte
        /// it wraps from 255 back to 0 in the default unchecked context.
        /// </summary>
        private byte _ldoIndex;

        /// <summary>
        /// Set by BuildDataSet before either extraction path runs. Both paths read its firmware
        /// revision for the device serial number lookup and for a session parameter, so a file
        /// without it is rejected up front.
        /// </summary>
        private RevisionObject rev;
        /*Setup*/
        private SLMConfigurationObject config;
        /// <summary>
        /// May be null only in a reverberation session, because BuildSLMDerivedObjects throws
        /// otherwise. Exceedances, L settings, C minus A, and the Ldn, CNEL and TAKT results all
        /// test it before use.
        /// </summary>
        private AddInfoConfigObject configAinfo;
        private CalibrationObject cal;
        /// <summary>
        /// All calibration verification records in file order. The meter path stores only those
        /// whose level is non-zero.
        /// </summary>
        private List<CalibrationVerificationObject> calVer;
        private MeterFeaturesObject mtrFtr;
        /// <summary>
        /// Non-null only when the file holds a logging setup record. Its presence alone decides
        /// whether BuildLoggedRecords runs, whether the log interval parameter is stored, and
        /// whether C minus A log settings are written per study.
        /// </summary>
        private ILoggingConfigInfo logConfig;
        private MicrophoneObject mike;
        private SoundCurveConfigObject configSC;
        private ReverbConfigObject reverbConfig;

        /// <summary>
        /// Session-wide values derived from all studies: study count, summed run ticks, start and
        /// stop times, overload and under-range totals, the last additional-info record, and the
        /// running broadband and per-band summaries.
        /// </summary>
        private SLMSessionObject Session;
        /// <summary>
        /// Element i of this array and of the arrays below belongs to study i + 1. olurs, stats,
        /// ainfos, curves and filters stay null when the file lacks that record type. In a
        /// reverberation session they also stay null when the record count does not match the study
        /// count.
        /// </summary>
        private SLMStudyObject[] Studies;
        private OLURObject[] olurs;
        private AdditionalInfoObject[] ainfos;
        private SLMFilterDataObject[] filters;
        private StatisticsTableObject[] stats;
        private SoundCurveObject[] curves;
        private GPSLocationObject[] gps;
        /// <summary>
        /// Per-study list of logged channels, in the exact order their words appear after the flag
        /// word in each logged record.
        /// </summary>
        private List<LoggedMeasurement>[] studyDataLogs;
        /// <summary>
        /// Per-study lists of reverberation decay curves, and below them impulse response curves,
        /// grouped by StudyTag. A study may have several curves or none.
        /// </summary>
        private List<ReverbDecayCurveObject>[] reverbDecayCurves;
        private List<ImpulseResponseCurveObject>[] impulseRespCurves;
        /// <summary>
        /// Added to every min, max and peak time before conversion to UTC. It starts at zero, and
        /// no code in this class changes it.
        /// </summary>
        private TimeSpan _TimeOffset = new TimeSpan(0);
        /// <summary>
        /// Maps a log measurement id to its study's start offset, in tenths of a second from the
        /// session start. It is handed to the log manager together with _flags and _ticks.
        /// </summary>
        private Dictionary<int, int> _startTicks = new Dictionary<int, int>();
        /// <summary>
        /// Maps a log measurement id to its study's flag list. Every channel of one study shares
        /// the same RLEList instance.
        /// </summary>
        private Dictionary<int, RLEList> _flags = new Dictionary<int, RLEList>();
        /// <summary>
        /// Maps a log measurement id to the run-length list of times at which values were stored
        /// for that channel.
        /// </summary>
        private Dictionary<int, RLEList> _ticks = new Dictionary<int, RLEList>();
        /// <summary>
        /// Maps a 0-based study index to the byte-swapped flag words read from that study's logged
        /// records, one per record.
        /// </summary>
        private Dictionary<int, RLEList> _flagStudyList = new Dictionary<int, RLEList>();
        /// <summary>
        /// Computed once by GetIsCMinusAEnabledInSession while the records are loaded. It is then
        /// reused for the setup parameter, the session summary and each study summary.
        /// </summary>
        private bool IsCMinusAEnabledInSession;

        public SLMSessionParser(LogNotificationMessageCallback callback)
            : base(callback)
        {
        }

        /// <summary>
        /// Returns a new SoundProTables each time. The insert helpers at the end of the class cast
        /// the current table set to this type, so the two must stay matched.
        /// </summary>
        protected override DMS.DataTables.DMSDataSet BlankTables
        {
            get { return new SoundProTables(); }
        }

        /// <summary>
        /// Build data set values.
        /// </summary>
        /// <param name="fileName">File name of .SES file.</param>
        /// <param name="objList">List of objects found in file.</param>
        public override void BuildDataSet(String fileName, List<SESObject> objList)
        {
            // Make sure that we are starting at the first item in list.
            _ldoIndex = 0;
            ShowEvent(LogNotificationType.ExtractMessage, "Extracting session");

            // All three lookups run up front. The path chosen depends only on whether the serial
            // number exists and which study lists are non-empty.
            List<SLMStudyObject> slmStudies = SESParser.FindMultipleObjects<SLMStudyObject>(objList);
            List<STIPAStudyObject> stipaStudies = SESParser.FindMultipleObjects<STIPAStudyObject>(objList);
            SerialNumberObject sno = SESParser.FindSingleObject<SerialNumberObject>(objList);

            // Every path needs the revision record, since both extractors pass its firmware
            // revision on, so its absence fails before any path is chosen.
            rev = SESParser.FindSingleObject<RevisionObject>(objList);
            if (rev == null)
            {
                throw new SESException("No RevisionObject in file.  File name: " + fileName);
            }

            // SLM SESSION
            if (sno != null && slmStudies.Count() != 0)
            {
                // A serial number plus at least one meter study selects the meter path, even when
                // STIPA studies are also present.
                ExtractSLMSession(sno, fileName, objList);
            }

            // STIPA SESSION
            else if (sno != null && stipaStudies.Count() != 0)
            {
                // Reached only when the file has no meter studies but does have STIPA studies and
                // a serial number.
                ExtractSTIPASession(stipaStudies, sno, fileName, objList);
            }
            else
            {
                // Handles files with study-info records and a reverberation setup but no meter
                // studies. The study-info records are first added to objList as placeholder meter
                // studies, so the unchanged meter path can read them.
                List<StudyInfoObject> sios = SESParser.FindMultipleObjects<StudyInfoObject>(objList);
                List<ReverbConfigObject> revObjs = SESParser.FindMultipleObjects<ReverbConfigObject>(objList);
                if (sno != null && sios.Count() != 0 && revObjs.Count() != 0)
                {
                    MigrateStudyInfoObjects(sios, objList);
                    ExtractSLMSession(sno, fileName, objList);
                }
                else
                {
                    // Every other combination ends here, including a missing serial number or a
                    // file with none of the study kinds.
                    throw new System.Exception("Missing file objects");
                }
            }
        }

        /// <summary>
        /// The order matters. BuildSLMDerivedObjects must fill config, mtrFtr, Session and the
        /// study arrays before anything is written, and the session row must exist before any
        /// parameter, calibration or study refers to its id. Studies are written last, because
        /// AddSLMStudies also hands the collected log data to the log manager.
        /// </summary>
        private void ExtractSLMSession(SerialNumberObject sno, String fileName, List<SESObject> objList)
        {
            BuildSLMDerivedObjects(fileName, objList);

            // The DL flag of the meter features record chooses which device model the serial
            // number is registered under.
            String tempSN = GetDeviceSerialNumber(sno.SerialNumber, rev.FirmwareRevision, mtrFtr.IsDL ? DeviceModelTypes.SoundPro_DL : DeviceModelTypes.SoundPro_SE);
            String fName = Path.GetFileNameWithoutExtension(fileName);
            // The session row is named after the file without its extension. It spans from the
            // first study's start to the last study's end, as computed in BuildSLMDerivedObjects.
            var sessionID = AddSessionToDatabase(tempSN, 0, fName, String.Empty, Session.StartTime, Session.StopTime);
  
            AddSessionParameter(sessionID, ParameterIDs.SessionDeviceFirmwareRev, -1, rev.FirmwareRevision);

            AddSLMSetupToDB(sessionID);

            SetFeatureCode(sessionID, mtrFtr.Features);
            
            // Calibrations
            if (cal != null && cal.Level != 0)
            {
                // A calibration with level 0 counts as absent and is not stored. The level is
                // truncated to int, and Date.Value must exist for any stored calibration.
                InsertCalibration(sessionID, false, cal.Date.Value, String.Empty, -1, (int)cal.Level);
            }

            if (calVer != null)
            {
                foreach (CalibrationVerificationObject o in calVer)
                {
                    if (o.Level != 0)
                    {
                        // Verification records follow the same rule: a zero level is skipped and
                        // any other level is stored as a verification entry.
                        InsertCalibration(sessionID, true, o.Date.Value, String.Empty, -1, (int)o.Level);
                    }
                }
            }

            // Overload, under-range, upper-limit and run-time totals, broadband levels and
            // integrated results come from the Session object filled during validation.
            AddSLMSessionSummaryToDB(sessionID, Session, AddSessionSummaryValue, IsCMinusAEnabledInSession);

            if (configAinfo != null && ainfos != null && ainfos.Length > 0)
            {
                // Exceedance levels come only from the last study's additional-info record. Index
                // Studies.Length - 1 equals ainfos.Length - 1, because both arrays are sized by
                // the study count.
                AddSLMSessionExceedancesToDB(sessionID, configAinfo, ainfos[Studies.Length - 1], AddSessionSummaryValue);
            }

            // Each of these three returns early, or writes nothing, when the session has no
            // filter, statistics or study data of that kind; only AddSLMStudies always creates
            // rows.
            AddSLMSessionFilterSummaryToDB(sessionID);
            AddSLMStatistics(sessionID);
            AddSLMStudies(sessionID);
        }

        /// <summary>
        /// Builds a session from STIPA study records without the meter-study validation of
        /// BuildSLMDerivedObjects. Only the setup and meter features records are required. Each
        /// STIPA study is then written in list order, together with its background noise and
        /// overload records.
        /// </summary>
        private void ExtractSTIPASession(List<STIPAStudyObject> stipas, SerialNumberObject sno, String fileName, List<SESObject> objList)
        {
            config = SESParser.FindSingleObject<SLMConfigurationObject>(objList);
            if (config == null)
            {
                throw new SESException("No SLMConfigurationObject in file.  File name: " + fileName);
            }

            // Start and stop begin at the first study's start time. The loop then moves them to
            // the earliest and the latest study start.
            DateTime start = stipas.First().StartTime.Value;
            DateTime stop = stipas.First().StartTime.Value;
            foreach (STIPAStudyObject study in stipas)
            {
                if (study.StartTime.Value < start)
                    start = study.StartTime.Value;
                if (study.StartTime.Value > stop)
                    stop = study.StartTime.Value;
            }

            // Stop is pushed out by the first study's run time converted to seconds. For example,
            // a RunTime of 600 at 20 samples per second adds 30 seconds.
            stop = stop.AddSeconds(stipas.First().RunTime / config.SampleCountPerSecond);

            mtrFtr = SESParser.FindSingleObject<MeterFeaturesObject>(objList);
            if (mtrFtr == null)
            {
                throw new SESException("No MeterFeaturesObject in file.  File name: " + fileName);
            }

            // The device model is chosen from the DL flag, as on the meter path.
            String tempSN = GetDeviceSerialNumber(sno.SerialNumber, rev.FirmwareRevision, mtrFtr.IsDL ? DeviceModelTypes.SoundPro_DL : DeviceModelTypes.SoundPro_SE);
            String fName = Path.GetFileNameWithoutExtension(fileName);
            var ID = AddSessionToDatabase(tempSN, 0, fName, String.Empty, start, stop);

            AddSessionParameter(ID, ParameterIDs.SessionDeviceFirmwareRev, -1, rev.FirmwareRevision);

            // Calibrations
            SaveCalibration(ID, objList);
            // The STIPA setup is stored for meter indexes 0 and 1 from the single setup record.
            // Speech intelligibility settings are stored only when their record exists.
            SaveSTIPAConfiguration(ID, objList);
            SaveSIConfiguration(ID, objList);

            // A fixed feature code is stored here instead of the one carried by the meter features
            // record.
            SetFeatureCode(ID, 32L);

            // Position i in the STIPA list becomes study i + 1. The background noise and overload
            // records are matched by StudyTag i + 1, so the list order must follow the tags.
            for (int i = 0; i < stipas.Count(); i++)
            {
                STIPAStudyObject study = stipas.ElementAt(i);
                var studyID = SaveSTIPAStudy(ID, start, study, i, objList);
                SaveBackgroundNoise(studyID, i, objList);
                // The study's run time, in ticks, is the denominator for its overload and
                // under-range percentages.
                SaveSTIPA_OLUR(studyID, i, (int)study.RunTime, objList);
            }
        }

        /// <summary>
        /// Turns each study-info record into a meter study that carries only its tag, start time
        /// and run time. Levels are set to the NaN marker, times to the invalid date and both
        /// accumulators to zero, so these studies carry no measured values. Because the new studies
        /// are appended to objList, BuildSLMDerivedObjects later finds them like ordinary meter
        /// studies.
        /// </summary>
        private void MigrateStudyInfoObjects(List<StudyInfoObject> studyInfos, List<SESObject> objList)
        {
            List<SLMStudyObject> slmStudies = SESParser.FindMultipleObjects<SLMStudyObject>(objList);
            // The lookup is guarded against null so that AddRange always receives a list.
            if (slmStudies == null)
            {
                slmStudies = new List<SLMStudyObject>();
            }

            SLMStudyObject slmStudy;
            foreach (var study in studyInfos)
            {
                slmStudy = new SLMStudyObject();
                slmStudy.StudyTag = study.StudyTag;
                slmStudy.StartTime = study.StartTime;
                slmStudy.RunTime = study.RunTime;
                slmStudy.Meter1MaxLevel = QBitConverter.Int16NAN;
                slmStudy.Meter1MaxTime = SPDate.Invalid;
                slmStudy.Meter1MinLevel = QBitConverter.Int16NAN;
                slmStudy.Meter1MinTime = SPDate.Invalid;
                slmStudy.Meter1PeakLevel = QBitConverter.Int16NAN;
                slmStudy.Meter1PeakTime = SPDate.Invalid;
                slmStudy.Meter1Accumulator = new Accumulator6(0, 0, 0, 0, 0, 0);
                slmStudy.Meter2MaxLevel = QBitConverter.Int16NAN;
                slmStudy.Meter2MaxTime = SPDate.Invalid;
                slmStudy.Meter2MinLevel = QBitConverter.Int16NAN;
                slmStudy.Meter2MinTime = SPDate.Invalid;
                slmStudy.Meter2PeakLevel = QBitConverter.Int16NAN;
                slmStudy.Meter2PeakTime = SPDate.Invalid;
                slmStudy.Meter2Accumulator = new Accumulator6(0, 0, 0, 0, 0, 0);
                slmStudies.Add(slmStudy);
            }
            // This path runs only when no meter studies exist, so slmStudies starts empty and only
            // the new placeholder studies are appended.
            objList.AddRange(slmStudies);
        }

        /// <summary>
        /// Unlike the meter path, calibrations with a zero level are stored too. Each record must
        /// carry a date.
        /// </summary>
        private void SaveCalibration(Guid sessionID, List<SESObject> objList)
        {
            CalibrationObject cal = SESParser.FindSingleObject<CalibrationObject>(objList);
            if (cal != null)
            {
                InsertCalibration(sessionID, false, cal.Date.Value, String.Empty, -1, (int)cal.Level);
            }

            List<CalibrationVerificationObject> calVer = SESParser.FindMultipleObjects<CalibrationVerificationObject>(objList);
            foreach (CalibrationVerificationObject o in calVer)
            {
                InsertCalibration(sessionID, true, o.Date.Value, String.Empty, -1, (int)o.Level);
            }
        }
        
        /// <summary>
        /// Writes meter 0 and meter 1 parameters straight from the setup record, with a fixed band
        /// width. Thresholds, criterion levels and upper limits are multiplied by ten, and
        /// projection times by 60. This is the same scaling AddSLMSetupToDB uses, so both session
        /// kinds read back alike.
        /// </summary>
        private void SaveSTIPAConfiguration(Guid sessionID, List<SESObject> objList)
        {
            SLMConfigurationObject config = SESParser.FindSingleObject<SLMConfigurationObject>(objList);
            if (config != null)
            {
                AddSessionParameter(sessionID, ParameterIDs.BandwidthID, 0, 2);
                AddSessionParameter(sessionID, ParameterIDs.WeightingID, 0, ConvertWeighting(config.Weighting1));
                AddSessionParameter(sessionID, ParameterIDs.WeightingID, 1, ConvertWeighting(config.Weighting2));
                AddSessionParameter(sessionID, ParameterIDs.ResponseID, 0, ConvertResponse(config.Response1));
                AddSessionParameter(sessionID, ParameterIDs.ResponseID, 1, ConvertResponse(config.Response2));
                AddSessionParameter(sessionID, ParameterIDs.Threshold, 0, config.Threshold1 * 10);
                AddSessionParameter(sessionID, ParameterIDs.Threshold, 1, config.Threshold2 * 10);
                AddSessionParameter(sessionID, ParameterIDs.IntegratingThresholdEnable, 0, config.ThresholdEnabled1);
                AddSessionParameter(sessionID, ParameterIDs.IntegratingThresholdEnable, 1, config.ThresholdEnabled2);
                AddSessionParameter(sessionID, ParameterIDs.Exchange_Rate, 0, config.ExchangeRateMeter1);
                AddSessionParameter(sessionID, ParameterIDs.Exchange_Rate, 1, config.ExchangeRateMeter2);
                AddSessionParameter(sessionID, ParameterIDs.CriterionLevel, 0, config.CriterionLevelMeter1 * 10);
                AddSessionParameter(sessionID, ParameterIDs.CriterionLevel, 1, config.CriterionLevelMeter2 * 10);
                AddSessionParameter(sessionID, ParameterIDs.ULL, 0, config.UpperLimitMeter1 * 10);
                AddSessionParameter(sessionID, ParameterIDs.ULL, 1, config.UpperLimitMeter2 * 10);
                AddSessionParameter(sessionID, ParameterIDs.ProjectionTime, 0, config.ProjectionTimeMeter1 * 60);
                AddSessionParameter(sessionID, ParameterIDs.ProjectionTime, 1, config.ProjectionTimeMeter2 * 60);
            }
        }

        /// <summary>
        /// The background noise curve index is stored one higher than in the file, so 0 becomes 1.
        /// The gender and scale flags map to enum value 1 when true and 2 when false.
        /// </summary>
        private void SaveSIConfiguration(Guid SessionID, List<SESObject> objList)
        {
            SIConfigurationObject si = SESParser.FindSingleObject<SIConfigurationObject>(objList);
            if (si != null)
            {
                AddSessionParameter(SessionID, ParameterIDs.SpeechIntelligibilityBackgroundNoiseCurve, -1, (si.BackgroundNoiseCurve + 1));
                AddSessionParameter(SessionID, ParameterIDs.SpeechIntelligibilityPostProcessingEnabled, -1, si.PostProcessingEnabled);
                AddSessionParameter(SessionID, ParameterIDs.SpeechIntelligibilityGenderID, -1, (SpeechIntelligibilityGenderIDs)(si.GenderMale ? 1 : 2));
                AddSessionParameter(SessionID, ParameterIDs.SpeechIntelligibilityScaleID, -1, (SpeechIntelligibilityScaleIDs)(si.ScaleCIS ? 1 : 2));
                AddSessionParameter(SessionID, ParameterIDs.SpeechIntelligibilityMethodID, -1, ConvertSIMethod(si.SIMethod));
            }
        }

        /// <summary>
        /// Creates one STIPA study row, with start and end stored as offsets from the session start
        /// in tenths of a second. It then stores a Leq summary and the raw accumulator for
        /// A-weighted broadband (meter 1), Z-weighted broadband (meter 0) and the seven octave
        /// bands from 125 Hz to 8 kHz. The modulation transfer data and the two intelligibility
        /// scores follow.
        /// </summary>
        private Guid SaveSTIPAStudy(Guid SessionID, DateTime SessionStart, STIPAStudyObject study, int Index, List<SESObject> objList)
        {
            TimeSpan start = study.StartTime.Value - SessionStart;
            // The run time is converted to whole seconds before the stop time is built from it.
            DateTime stop = study.StartTime.Value + new TimeSpan(0, 0, (int)(study.RunTime / config.SampleCountPerSecond));
            TimeSpan end = stop - SessionStart;
            // The cast to int happens before the multiplication, so offsets are whole seconds
            // times ten: 12.7 s becomes 120.
            var studyID = CreateStudy(SessionID, Translate("Study") + " " + Convert.ToString(Index + 1), String.Empty, (int)start.TotalSeconds * 10, (int)end.TotalSeconds * 10, 0);

            // Each Leq is written only when CalculateLeq did not return the sentinel. The
            // accumulator below it is written either way.
            int tempLeq = CalculateLeq(1, study.AccumulatorBroadbandAWeightingMeter2, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 1, FilterIDs.NotSpecified, tempLeq, GetAverageID(1, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.Leq, -1, FilterIDs.NotSpecified, study.AccumulatorBroadbandAWeightingMeter2.Value);

            tempLeq = CalculateLeq(0, study.AccumulatorBroadbandZWeightingMeter1, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.OFF, tempLeq, GetAverageID(0, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.LinearLeq, -1, FilterIDs.NotSpecified, study.AccumulatorBroadbandZWeightingMeter1.Value);

            // The octave bands use meter 0's setup, in CalculateLeq and in GetAverageID.
            tempLeq = CalculateLeq(0, study.Accumulator_125Hz_Leq, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.Hz125, tempLeq, GetAverageID(0, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.LinearLeq, -1, FilterIDs.Hz125, study.Accumulator_125Hz_Leq.Value);

            tempLeq = CalculateLeq(0, study.Accumulator_250Hz_Leq, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.Hz250, tempLeq, GetAverageID(0, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.LinearLeq, -1, FilterIDs.Hz250, study.Accumulator_250Hz_Leq.Value);

            tempLeq = CalculateLeq(0, study.Accumulator_500Hz_Leq, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.Hz500, tempLeq, GetAverageID(0, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.LinearLeq, -1, FilterIDs.Hz500, study.Accumulator_500Hz_Leq.Value);

            tempLeq = CalculateLeq(0, study.Accumulator_1000Hz_Leq, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.Hz1000, tempLeq, GetAverageID(0, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.LinearLeq, -1, FilterIDs.Hz1000, study.Accumulator_1000Hz_Leq.Value);

            tempLeq = CalculateLeq(0, study.Accumulator_2000Hz_Leq, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.Hz2000, tempLeq, GetAverageID(0, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.LinearLeq, -1, FilterIDs.Hz2000, study.Accumulator_2000Hz_Leq.Value);

            tempLeq = CalculateLeq(0, study.Accumulator_4000Hz_Leq, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.Hz4000, tempLeq, GetAverageID(0, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.LinearLeq, -1, FilterIDs.Hz4000, study.Accumulator_4000Hz_Leq.Value);

            tempLeq = CalculateLeq(0, study.Accumulator_8000Hz_Leq, (int)study.RunTime, objList);
            if (tempLeq != InvalidLEQValue)
            {
                InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.Hz8000, tempLeq, GetAverageID(0, objList));
            }
            AddStudyAccumulator(studyID, MeasurementIDs.LinearLeq, -1, FilterIDs.Hz8000, study.Accumulator_8000Hz_Leq.Value);

            /* Now for the STIPA specific data */
            byte[] mtfData = new byte[14];
            // The fourteen transfer-function bytes go two per octave band, the lower modulation
            // frequency first, from 125 Hz up to 8 kHz. Readers of this blob depend on this order.
            mtfData[0] = study.ModulationTransferFunction_125Hz_1Hz;
            mtfData[1] = study.ModulationTransferFunction_125Hz_5Hz;
            mtfData[2] = study.ModulationTransferFunction_250Hz_1Hz;
            mtfData[3] = study.ModulationTransferFunction_250Hz_5Hz;
            mtfData[4] = study.ModulationTransferFunction_500Hz_p63Hz;
            mtfData[5] = study.ModulationTransferFunction_500Hz_3p15Hz;
            mtfData[6] = study.ModulationTransferFunction_1000Hz_2Hz;
            mtfData[7] = study.ModulationTransferFunction_1000Hz_10Hz;
            mtfData[8] = study.ModulationTransferFunction_2000Hz_1p25Hz;
            mtfData[9] = study.ModulationTransferFunction_2000Hz_6p25Hz;
            mtfData[10] = study.ModulationTransferFunction_4000Hz_p80Hz;
            mtfData[11] = study.ModulationTransferFunction_4000Hz_4Hz;
            mtfData[12] = study.ModulationTransferFunction_8000Hz_2p5Hz;
            mtfData[13] = study.ModulationTransferFunction_8000Hz_12p5Hz;
            // The QC flag word is narrowed to short for the table row.
            AddStudySpeechIntelligibilityTransferFunction(studyID, 1, mtfData, (short)study.ModulationTableQCFlags);

            // Both intelligibility scores are passed through unchanged, under meter 0 and the
            // broadband filter.
            InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.OFF, study.IntelligibilityScoreSTIPA, MeasurementIDs.SpeechIntelligibilitySTIPAScore);
            InsertAcousticStudySummaryValue(studyID, 0, FilterIDs.OFF, study.IntelligibilityScoreSTICIS, MeasurementIDs.SpeechIntelligibilitySTICISScore);

            return studyID;
        }

        /// <summary>
        /// Finds the first background noise record tagged studyObjectIndex + 1. It writes that
        /// record's A-weighted broadband level under meter 1 and its Z-weighted broadband level
        /// under meter 0. The seven octave levels follow, each with the weighting code of the meter
        /// it is filed under. Nothing is written when the matching record or the setup record is
        /// missing.
        /// </summary>
        private void SaveBackgroundNoise(Guid StudyID, Int32 studyObjectIndex, List<SESObject> objList)
        {
            SLMConfigurationObject si = SESParser.FindSingleObject<SLMConfigurationObject>(objList);
            List<STIPABackgroundNoiseObject> backgrounds = SESParser.FindMultipleObjects<STIPABackgroundNoiseObject>(objList);
            STIPABackgroundNoiseObject bg = null;
            foreach (STIPABackgroundNoiseObject tempbg in backgrounds)
            {
                if (tempbg.StudyTag == studyObjectIndex + 1)
                {
                    bg = tempbg;
                    break;
                }
            }
            if (bg != null && si != null)
            {
                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 1, FilterIDs.NotSpecified, bg.BroadbandLevelAWeighted, ConvertWeighting(si.Weighting2));
                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 0, FilterIDs.NotSpecified, bg.BroadbandLevelZWeighted, ConvertWeighting(si.Weighting1));

                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 0, FilterIDs.Hz125, bg.FrequencyLevel_125Hz, ConvertWeighting(si.Weighting1));
                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 0, FilterIDs.Hz250, bg.FrequencyLevel_250Hz, ConvertWeighting(si.Weighting1));
                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 0, FilterIDs.Hz500, bg.FrequencyLevel_500Hz, ConvertWeighting(si.Weighting1));
                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 0, FilterIDs.Hz1000, bg.FrequencyLevel_1000Hz, ConvertWeighting(si.Weighting1));
                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 0, FilterIDs.Hz2000, bg.FrequencyLevel_2000Hz, ConvertWeighting(si.Weighting1));
                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 0, FilterIDs.Hz4000, bg.FrequencyLevel_4000Hz, ConvertWeighting(si.Weighting1));
                AddStudySpeechIntelligibilityBackgroundNoiseElement(StudyID, 0, FilterIDs.Hz8000, bg.FrequencyLevel_8000Hz, ConvertWeighting(si.Weighting1));
            }
        }

        /// <summary>
        /// Finds the first overload/under-range record tagged studyObjectIndex + 1 and writes both
        /// meters' percentages over the study's ticks. When ticks is zero, SummaryPercentHelper
        /// stores 0. When no record matches, nothing is written.
        /// </summary>
        private void SaveSTIPA_OLUR(Guid StudyID, Int32 studyObjectIndex, int ticks, List<SESObject> objList)
        {
            // FOR STIPA, THE OVERRANGE/UNDERLOAD IS IN THE SESSION SLMCONFIGURATION OBJECT
            SLMConfigurationObject setup = SESParser.FindSingleObject<SLMConfigurationObject>(objList);

            List<OLURObject> olurs = SESParser.FindMultipleObjects<OLURObject>(objList);
            OLURObject olur = null;
            foreach (OLURObject tempolur in olurs)
            {
                if (tempolur.StudyTag == studyObjectIndex + 1)
                {
                    olur = tempolur;
                    break;
                }
            }
            if (olur != null)
            {
                SummaryPercentHelper(StudyID, 0, MeasurementIDs.OLPercent, FilterIDs.OFF, ticks, (int)olur.Meter1Overload, AddStudySummaryValue);
                SummaryPercentHelper(StudyID, 1, MeasurementIDs.OLPercent, FilterIDs.OFF, ticks, (int)olur.Meter2Overload, AddStudySummaryValue);
                SummaryPercentHelper(StudyID, 0, MeasurementIDs.URPercent, FilterIDs.OFF, ticks, (int)olur.Meter1UnderRange, AddStudySummaryValue);
                SummaryPercentHelper(StudyID, 1, MeasurementIDs.URPercent, FilterIDs.OFF, ticks, (int)olur.Meter2UnderRange, AddStudySummaryValue);
            }
        }

        /// <summary>
        /// Break down the data file and build each data structure.
        /// </summary>
        private void BuildSLMDerivedObjects(String fileName, List<SESObject> objList)
        {
            // A reverberation setup record marks the file as a reverberation session. That relaxes
            // the additional-info, overload, statistics and filter count checks below.
            reverbConfig = SESParser.FindSingleObject<ReverbConfigObject>(objList);
            bool IsReverbSession = (reverbConfig != null);

            // Meter studies are mandatory here, including the placeholder studies added by
            // MigrateStudyInfoObjects.
            List<SLMStudyObject> slmStudies = SESParser.FindMultipleObjects<SLMStudyObject>(objList);
            if (slmStudies.Count() == 0)
            {
                throw new SESException("No studies in file.  File name: " + fileName);
            }

            config = SESParser.FindSingleObject<SLMConfigurationObject>(objList);
            if (config == null)
            {
                throw new SESException("No SLMConfigurationObject in file.  File name: " + fileName);
            }

            configAinfo = SESParser.FindSingleObject<AddInfoConfigObject>(objList);
            // Outside reverberation sessions the additional-info setup is required, because
            // exceedance, Ldn, CNEL and TAKT handling depend on it.
            if (configAinfo == null && !IsReverbSession)
            {
                throw new SESException("No SLMAdditionalInfoConfigurationObject in file.  File name: " + fileName);
            }

            configSC = SESParser.FindSingleObject<SoundCurveConfigObject>(objList);
            cal = SESParser.FindSingleObject<CalibrationObject>(objList);
            calVer = SESParser.FindMultipleObjects<CalibrationVerificationObject>(objList);

            mtrFtr = SESParser.FindSingleObject<MeterFeaturesObject>(objList);
            if (mtrFtr == null)
            {
                throw new SESException("No MeterFeaturesObject in file.  File name: " + fileName);
            }

            // Must run after config and configAinfo are loaded, since it reads both.
            IsCMinusAEnabledInSession = GetIsCMinusAEnabledInSession();

            mike = SESParser.FindSingleObject<MicrophoneObject>(objList);
            if (mike == null)
            {
                throw new SESException("No MicrophoneObject in file.  File name: " + fileName);
            }

            // Session starts empty, and its run ticks are rebuilt below as the sum over all
            // studies.
            this.Session = GetEmptyStructure<SLMSessionObject>();
            Int32 count = slmStudies.Count();
            this.Session.StudyCount = count;
            this.Session.RunTimeTicks = 0;

            // Setup studies
            this.Studies = new SLMStudyObject[count];
            foreach (SLMStudyObject study in slmStudies)
            {
                // StudyTags are 1-based. A tag larger than the study count throws an SESException.
                // A tag of 0 gives index -1, and the duplicate check on the next line then throws
                // IndexOutOfRangeException.
                int index = study.StudyTag - 1;
                if (index >= count)
                {
                    throw new SESException("Found STUDY object StudyTag value greater than study object count.  File name: " + fileName);
                }
                else if (this.Studies[index] != null)
                {
                    throw new SESException("Found duplicate StudyTag in study objects.  File name: " + fileName);
                }
                else
                {
                    // Every study time must pass validation before the study is accepted, so one
                    // bad date rejects the whole file.
                    ValidateDateTime(study.StartTime.Value, "Start Time", index);
                    ValidateDateTime(study.Meter1MaxTime.Value, "Mxtime", index);
                    ValidateDateTime(study.Meter1MinTime.Value, "Mntime", index);
                    ValidateDateTime(study.Meter1PeakTime.Value, "PKtime", index);
                    ValidateDateTime(study.Meter2MaxTime.Value, "Mxtime", index);
                    ValidateDateTime(study.Meter2MinTime.Value, "Mntime", index);
                    ValidateDateTime(study.Meter2PeakTime.Value, "PKtime", index);

                    this.Studies[index] = study;
                    // Run ticks add up over all studies. The total is the denominator for session
                    // percentages and the run count for session integration.
                    this.Session.RunTimeTicks += (int)study.RunTime;
                }
            }
            // Each tag is unique and below count, so by the end of the loop every slot is filled.
            // The last slot is the study with the highest tag, and the session ends at its start
            // plus its run time in seconds.
            this.Session.StopTime = this.Studies[count - 1].StartTime.Value;
            this.Session.StopTime = this.Session.StopTime.AddSeconds(this.Studies[count - 1].RunTime / config.SampleCountPerSecond);
            this.Session.StartTime = Studies[0].StartTime.Value;

            // OLUR's
            List<OLURObject> localOlurs = SESParser.FindMultipleObjects<OLURObject>(objList);
            int count2 = localOlurs.Count();
            // Ordinary sessions need exactly one overload/under-range record per study.
            // Reverberation sessions may have any number, but the records are kept only when the
            // counts match; otherwise olurs stays null.
            if (count2 != count && !IsReverbSession)
            {
                throw new SESException("OLUR object count not equal to STUDY object count.  File name: " + fileName);
            }

            if (count2 == count)
            {
                olurs = new OLURObject[count];
                foreach (OLURObject olur in localOlurs)
                {
                    int index = olur.StudyTag - 1;
                    if (index >= count)
                    {
                        throw new SESException("Found OLUR object studyTag value greater than study object count.  File name: " + fileName);
                    }
                    else if (this.olurs[index] != null)
                    {
                        throw new SESException("Found duplicate StudyTag in OLUR objects.  File name: " + fileName);
                    }
                    else
                    {
                        this.olurs[index] = olur;
                    }
                }
            }

            // GPS records are kept as found. AddSLMStudies later matches each study with the first
            // record carrying its tag.
            gps = SESParser.FindMultipleObjects<GPSLocationObject>(objList).ToArray();

            // Statistics
            List<StatisticsTableObject> localStats = SESParser.FindMultipleObjects<StatisticsTableObject>(objList);
            count2 = localStats.Count();
            // Statistics tables follow the same count rule as the overload records.
            if (count2 != count && !IsReverbSession)
            {
                throw new SESException("StatTableObject object count not equal to STUDY object count.  File name: " + fileName);
            }

            if (count2 == count)
            {
                stats = new StatisticsTableObject[count];
                foreach (StatisticsTableObject stat in localStats)
                {
                    int index = stat.StudyTag - 1;
                    if (index >= count)
                    {
                        throw new SESException("Found StatTableObject object StudyTag value greater than study object count.  File name: " + fileName);
                    }
                    else if (this.stats[index] != null)
                    {
                        throw new SESException("Found duplicate StudyTag in StatTableObject objects.  File name: " + fileName);
                    }
                    else
                    {
                        this.stats[index] = stat;
                    }
                }
            }

            // A-Info
            List<AdditionalInfoObject> inputainfos = SESParser.FindMultipleObjects<AdditionalInfoObject>(objList);
            count2 = inputainfos.Count();
            // Additional-info records are optional, but when any are present there must be exactly
            // one per study.
            if (count2 > 0 && count2 != count)
            {
                throw new SESException("SLMAdditionalInfoObject object count not equal to STUDY object count.  File name: " + fileName);
            }

            if (inputainfos.Count() > 0)
            {
                ainfos = new AdditionalInfoObject[count];
				foreach (AdditionalInfoObject a in inputainfos)
				{
					int index = a.StudyTag - 1;
					if (index >= count)
					{
						throw new SESException("Found SLMAdditionalInfoObject object StudyTag value greater than study object count.  File name: " + fileName);
					}
					else if (this.ainfos[index] != null)
					{
						throw new SESException("Found duplicate StudyTag in SLMAdditionalInfoObject objects.  File name: " + fileName);
					}
					else
					{
						this.ainfos[index] = a;
					}
				}
				// The session keeps the last study's additional-info record. The session summary
				// reads its upper-limit counts and its Ldn, CNEL and TAKT accumulators.
				Session.aInfo = ainfos[ainfos.Length - 1];
            }

            List<SoundCurveObject> inputcurves = SESParser.FindMultipleObjects<SoundCurveObject>(objList);
            count2 = inputcurves.Count();
            // If there are sound curves, they should equal count
            if (count2 > 0 && count2 != count)
            {
                throw new SESException("SoundCurveObject object count not equal to STUDY object count.  File name: " + fileName);
            }
            // Sound curves are optional. When present they are placed by tag like the other
            // per-study records.
            if (count2 > 0)
            {
                curves = new SoundCurveObject[count];
                foreach (SoundCurveObject c in inputcurves)
                {
                    int index = c.StudyTag - 1;
                    if (index >= count)
                    {
                        throw new SESException("Found SoundCurveObject object StudyTag value greater than study object count.  File name: " + fileName);
                    }
                    else if (this.curves[index] != null)
                    {
                        throw new SESException("Found duplicate StudyTag in SoundCurveObject objects.  File name: " + fileName);
                    }
                    else
                    {
                        this.curves[index] = c;
                    }
                }
            }

            // Must run after olurs and ainfos are filled, because it totals their counts. Filter
            // bands are summarised separately below, once filters is loaded.
            BuildSessionBroadBandData();

            // Filter records are read only in octave and third-octave modes. In every other mode
            // filters stays null, and all filter summaries and filter accumulators are skipped.
            switch ((SLMConfigurationObject.Mode)config.MeterMode)
            {
                case SLMConfigurationObject.Mode.SingleOctave:
                case SLMConfigurationObject.Mode.ThirdOctave:
                    // FilterDataObject rev.2
                    List<SLMFilterDataObject> inputfilters = SESParser.FindMultipleObjects<SLMFilterDataObject>(objList);
                    count2 = inputfilters.Count();
                    if (count2 != count && !IsReverbSession)
                    {
                        throw new SESException("SLMFilterDataObject object count not equal to STUDY object count.  File name: " + fileName);
                    }
                    // Unlike the optional records, the filter array is always created here.
                    // Missing tags leave null entries, which only reverberation sessions may have.
                    filters = new SLMFilterDataObject[count];
                    foreach (SLMFilterDataObject fobj in inputfilters)
                    {
                        int index = fobj.StudyTag - 1;
                        if (index >= count)
                        {
                            throw new SESException("Found SLMFilterDataObject object StudyTag value greater than study object count.  File name: " + fileName);
                        }
                        else if (filters[index] != null)
                        {
                            throw new SESException("Found duplicate StudyTag in SLMFilterDataObject objects.  File name: " + fileName);
                        }
                        else
                        {
                            filters[index] = fobj;
                        }
                    }

                    // BuildSessionFilters loops over every entry of filters and skips slots
                    // left null by missing tags.
                    BuildSessionFilters();
                    break;
            }

            // Logs are decoded only when a logging setup exists. The decoder needs Studies and
            // Session.StudyCount, which are set above.
            logConfig = SESParser.FindSingleObject<LoggingConfigObject>(objList);
            if (logConfig != null)
            {
                BuildLoggedRecords(fileName);
            }

            // Reverberation
            // Reverberation Decay Curve
            List<ReverbDecayCurveObject> revDecayCurves = SESParser.FindMultipleObjects<ReverbDecayCurveObject>(objList);
            count2 = revDecayCurves.Count();
            // A study can own several reverberation curves. Each study gets a list, possibly
            // empty, of the curves carrying its tag. Curves with a tag outside 1 to count are
            // silently dropped.
            if (count2 > 0)
            {
                reverbDecayCurves = new List<ReverbDecayCurveObject>[count];
                for (int i = 0; i < count; i++)
                {
                    reverbDecayCurves[i] = new List<ReverbDecayCurveObject>();

                    foreach (ReverbDecayCurveObject rdc in revDecayCurves)
                    {
                        if (rdc.StudyTag == i + 1)
                        {
                            reverbDecayCurves[i].Add(rdc);
                        }
                    }
                }
            }

            // Impulse Response Curve
            List<ImpulseResponseCurveObject> reverbImpResCurves = SESParser.FindMultipleObjects<ImpulseResponseCurveObject>(objList);
            count2 = reverbImpResCurves.Count();
            if (count2 > 0)
            {
                impulseRespCurves = new List<ImpulseResponseCurveObject>[count];
                for (int i = 0; i < count; i++)
                {
                    impulseRespCurves[i] = new List<ImpulseResponseCurveObject>();

                    foreach (ImpulseResponseCurveObject rdc in reverbImpResCurves)
                    {
                        if (rdc.StudyTag == i + 1)
                        {
                            impulseRespCurves[i].Add(rdc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// C minus A is reported only when the additional-info setup enables it and the two meters
        /// differ only in weighting. Meter 1 must be A-weighted and meter 2 C-weighted, with the
        /// same response and exchange rate. Either both thresholds are off, or both are on at the
        /// same level. A missing setup record gives false.
        /// </summary>
        private bool GetIsCMinusAEnabledInSession()
        {
            bool rv = false;
            if (config != null && configAinfo != null)
            {
                if ((configAinfo.CA_Enabled) &&
                    (config.Weighting1 == SLMConfigurationObject.Weighting.A) && 
                    (config.Weighting2 == SLMConfigurationObject.Weighting.C) &&
                    (config.Response1 == config.Response2) &&
                    (config.ExchangeRateMeter1 == config.ExchangeRateMeter2)
                    )
                {
                    if ((!config.ThresholdEnabled1 && !config.ThresholdEnabled2) ||
                        (config.ThresholdEnabled1 && config.ThresholdEnabled2 && config.Threshold1 == config.Threshold2))
                    {
                        rv = true;
                    }
                }
            }
            return rv;
        }

        /// <summary>
        /// Chooses which average id a meter's level reports. Exchange rate 3 with that meter's
        /// threshold off gives Leq. Any other combination, such as rate 5 or rate 3 with a
        /// threshold, gives Lavg. GetAverageID applies the same rule to the setup record it looks
        /// up.
        /// </summary>
        private MeasurementIDs GetLeqLavgForMeter(int meter)
        {
            MeasurementIDs rv;
            byte exchRateToUse = 0;
            bool thresholdEnabled = false;
            if (meter == 0)
            {
                exchRateToUse = config.ExchangeRateMeter1;
                thresholdEnabled = config.ThresholdEnabled1;
            }
            else
            {
                exchRateToUse = config.ExchangeRateMeter2;
                thresholdEnabled = config.ThresholdEnabled2;
            }

            if ((exchRateToUse == 3) && (!thresholdEnabled))
            {
                rv = MeasurementIDs.Leq;
            }
            else
            {
                rv = MeasurementIDs.Lavg;
            }
            return rv;
        }

        /// <summary>
        /// Appends one channel to the study's log layout. A channel's position in the list is the
        /// word position inside each logged record, so the order of calls decides how
        /// BuildLoggedRecords assigns the data.
        /// </summary>
        private void AddLoggedMeasurement(int studyIndex, MeasurementIDs measureID, int meter, FilterIDs filterID)
        {
            LoggedMeasurement lm = new LoggedMeasurement();
            lm.SignificantDigits = 1;

            lm.FilterID = filterID;

            // Broadband channels and every meter 2 channel are stored with filter id 0. Only meter
            // 1 band channels keep their band id.
            if ((lm.FilterID == FilterIDs.OFF) || (meter == 1))
            {
                lm.FilterID = 0;
            }
            
            lm.Meter = meter;
            lm.MeasurementID = measureID;
            studyDataLogs[studyIndex].Add(lm);
        }

        /// <summary>
        /// Adds up to four channels for one band, checked against meter 1's logging set. They are
        /// added in the same average, exposure, peak, linear order as the broadband channels.
        /// </summary>
        private void AddLoggedOctaveMeasurement(int studyIndex, FilterIDs filterID)
        {
            int meter = 0; // octave filters only measure on meter1, no A, B, or MAX
            if (logConfig.ContainsMeasurement(meter, LoggingMeasurement.ExpLeqLavg))
            {
                AddLoggedMeasurement(studyIndex, GetLeqLavgForMeter(0), 0, filterID);
            }
            if (logConfig.ContainsMeasurement(meter, LoggingMeasurement.Exposure))
            {
                AddLoggedMeasurement(studyIndex, MeasurementIDs.Leq, 0, filterID);
            }
            if (logConfig.ContainsMeasurement(meter, LoggingMeasurement.Peak))
            {
                AddLoggedMeasurement(studyIndex, MeasurementIDs.Lpk, 0, filterID);
            }
            if (logConfig.ContainsMeasurement(meter, LoggingMeasurement.Linear))
            {
                AddLoggedMeasurement(studyIndex, MeasurementIDs.LinearLeq, 0, filterID);
            }
        }

        /// <summary>
        /// Eleven octave bands in ascending frequency. Their order must match the order in which
        /// band words follow the broadband words in each record.
        /// </summary>
        private void AddSingleOctaveFiltersToLoggedMeasurements(int studyIndex)
        {
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz16);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz31_5);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz63);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz125);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz250);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz500);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz1000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz2000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz4000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz8000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz16000);
        }

        /// <summary>
        /// Third-octave bands from 12.5 Hz to 20 kHz in ascending frequency. Bands that fall on
        /// octave centres reuse the single-octave filter ids.
        /// </summary>
        private void AddThirdOctaveFiltersToLoggedMeasurements(int studyIndex)
        {
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz12_5);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz16);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz20);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz25);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz31_5);
            // 40
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz40);
            // 50
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz50);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz63);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz80);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz100);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz125);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz160);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz200);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz250);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz315);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz400);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz500);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz630);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz800);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz1000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz1250);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz1600);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz2000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz2500);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz3150);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz4000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz5000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz6300);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz8000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz10000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz12500);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz16000);
            AddLoggedOctaveMeasurement(studyIndex, FilterIDs.Hz20000);
        }

        /// <summary>
        /// For each study it builds the channel layout from the logging setup. It checks that the
        /// study has exactly the number of logging objects that layout and run time need. It then
        /// reads their words as one stream of records, each a flag word followed by one word per
        /// channel, until the expected record count is reached. Values go into each
        /// LoggedMeasurement and flags into _flagStudyList.
        /// </summary>
        private void BuildLoggedRecords(string fileName)
        {
            // Setup log measurements.
            studyDataLogs = new List<LoggedMeasurement>[Session.StudyCount];
            for (int i = 0; i < Session.StudyCount; i++)
            {
                studyDataLogs[i] = new List<LoggedMeasurement>();

                // Meter 1 broadband channels come first, then meter 2's, then meter 1's band
                // channels. This is the word order inside every record.
                if (logConfig.ContainsMeasurement(0, LoggingMeasurement.ExpLeqLavg))
                {
                    AddLoggedMeasurement(i, GetLeqLavgForMeter(0), 0, FilterIDs.OFF);
                }
                if (logConfig.ContainsMeasurement(0, LoggingMeasurement.Exposure))
                {
                    AddLoggedMeasurement(i, MeasurementIDs.Leq, 0, FilterIDs.OFF);
                }
                if (logConfig.ContainsMeasurement(0, LoggingMeasurement.Peak))
                {
                    AddLoggedMeasurement(i, MeasurementIDs.Lpk, 0, FilterIDs.OFF);
                }
                if (logConfig.ContainsMeasurement(0, LoggingMeasurement.Linear))
                {
                    AddLoggedMeasurement(i, MeasurementIDs.LinearLeq, 0, FilterIDs.OFF);
                }
                // Kurtosis and crest factor channels are both added when the meter 1 kurtosis
                // option is set.
                if (logConfig.ContainsMeasurement(0, 0, LoggingMeasurement.Kurtosis))
                {
                    AddLoggedMeasurement(i, MeasurementIDs.KurtosisValue, 0, FilterIDs.OFF);
                }
                if (logConfig.ContainsMeasurement(0, 0, LoggingMeasurement.Kurtosis))
                {
                    AddLoggedMeasurement(i, MeasurementIDs.CF, 0, FilterIDs.OFF);
                }

                if (logConfig.ContainsMeasurement(1, LoggingMeasurement.ExpLeqLavg))
                {
                    AddLoggedMeasurement(i, GetLeqLavgForMeter(1), 1, FilterIDs.OFF);
                }
                if (logConfig.ContainsMeasurement(1, LoggingMeasurement.Exposure))
                {
                    AddLoggedMeasurement(i, MeasurementIDs.Leq, 1, FilterIDs.OFF);
                }
                if (logConfig.ContainsMeasurement(1, LoggingMeasurement.Peak))
                {
                    AddLoggedMeasurement(i, MeasurementIDs.Lpk, 1, FilterIDs.OFF);
                }
                if (logConfig.ContainsMeasurement(1, LoggingMeasurement.Linear))
                {
                    AddLoggedMeasurement(i, MeasurementIDs.LinearLeq, 1, FilterIDs.OFF);
                }

                // Band channels are added only when linear logging is enabled for meter 1's
                // filters and the meter is in octave or third-octave mode.
                if (logConfig.IsFilterLoggingEnabled(0, LoggingMeasurement.Linear))
                {
                    if (config.MeterMode == (byte)SLMConfigurationObject.Mode.SingleOctave)
                    {
                        AddSingleOctaveFiltersToLoggedMeasurements(i);
                    }
                    else if (config.MeterMode == (byte)SLMConfigurationObject.Mode.ThirdOctave)
                    {
                        AddThirdOctaveFiltersToLoggedMeasurements(i);
                    }
                }

                // Now transfer the log data
                int recordCount = (int)(Studies[i].RunTime / config.SampleCountPerSecond / logConfig.DataLoggingInterval);
                // Each record takes one flag word plus one word per channel. For example, RunTime
                // 3600 ticks at 1 sample per second with a 60 s interval gives 60 records. With 4
                // channels that is 300 words, and 300 / 256 leaves a remainder, so 2 objects are
                // expected.
                int recordsNeeded = recordCount * (1 + studyDataLogs[i].Count);      // 1 flag + records
                int objectsNeeded = recordsNeeded / SOUNDPRO_LOGGED_PACKET_SIZE;
                if ((recordsNeeded % SOUNDPRO_LOGGED_PACKET_SIZE) != 0)
                {
                    objectsNeeded++;
                }

                int aci = 0;
                LogDataStorage lds;
                // Stored log objects are keyed by StudyTag. A study with no entry expects zero
                // objects, which passes the check below only when its record count is also zero.
                if (base.StudyLogRecords.Storage.TryGetValue(i + 1, out lds))
                {
                    aci = lds.RecordCount;
                }

                if (objectsNeeded != aci)
                {
                    throw new SESException(String.Format("The count of LoggingDataObjects found ({0}) for study {1} does not match the expected count ({2}) based upon run time and meter configuration.  File name: {3}.",
                        aci, i + 1, objectsNeeded, fileName));
                }

                // count is the position inside the current record, with 0 as the flag word and 1
                // to N as channel words. It carries over from one object to the next, so a record
                // may straddle two objects.
                int globalRecordCount = 0;
                int count = 0;
                ushort flag = 0;
                ushort measureVal = 0;
                bool loadedAllRecordsPerStudy = false;
                uint flagCount = 0;
                uint recordCount2 = 0;
                RLEList flagList = new RLEList();

                // Add flags
                foreach (ILoggedDataObject ldo in base.GetLogDataCollection(i + 1))
                {
                    // Every object must report a packet size equal to the number of channels in
                    // this study's layout.
                    if (ldo.PacketSize != studyDataLogs[i].Count)
                    {
                        throw new SESException("LoggingDataObject packet size does not match meter measurement count configuration.  File name: " + fileName);
                    }

                    // The offset must equal the running counter, which is then advanced. Objects
                    // out of sequence anywhere in the file stop the parse.
                    if (ldo.StreamOffset != _ldoIndex++)
                    {
                        throw new SESException("LoggingDataObject block tag does not match current tag.  File name: " + fileName);
                    }

                    for (int j = 0; j < SOUNDPRO_LOGGED_PACKET_SIZE; j++)
                    {
                        if (count == 0)
                        {
                            measureVal = ldo.Data[j];
                            // Each word has its two bytes swapped before use, so 0x0100 becomes
                            // 0x0001.
                            flag = (ushort)(((measureVal >> 8) & 0xff) | ((measureVal << 8) & 0xff00));
                            flagList.AddValue(flag);
                        }
                        else if (count > studyDataLogs[i].Count)
                        {
                            // The word after the last channel means the record is complete. If it
                            // was the last expected record, the rest of this object is ignored.
                            // Otherwise count is set to -1 and j stepped back, so that after both
                            // increments this same word is read again as the next record's flag.
                            globalRecordCount++;
                            if (globalRecordCount == recordCount)
                            {
                                loadedAllRecordsPerStudy = true;
                                break;
                            }
                            else
                            {
                                count = -1;
                                j--;
                            }
                        }
                        else
                        {
                            measureVal = ldo.Data[j];
                            short outputShort = (short)(((measureVal >> 8) & 0xff) | ((measureVal << 8) & 0xff00));
                            if ((flag & 0x01) != 0)
                            {
                                flagCount++;
                            }
                            else
                            {
                                recordCount2++;
                            }
                            // Channel words 1 to N go to studyDataLogs[i][count - 1], in the order
                            // the channels were added.
                            LoggedMeasurement oneMeasure = studyDataLogs[i][count - 1];
                            oneMeasure.AddLoggedData(outputShort);
                        }

                        count++;
                    }
                    if (loadedAllRecordsPerStudy)
                    {
                        break;
                    }
                }

                // Stores one flag list per study index. Dictionary.Add throws if this parser
                // already holds an entry for the index.
                _flagStudyList.Add(i, flagList);
            }

            // FinishUp runs only after every study has been read, for every channel of every
            // study.
            foreach (List<LoggedMeasurement> recList in studyDataLogs)
            {
                foreach (LoggedMeasurement rec in recList)
                {
                    rec.FinishUp();
                }
            }
        }

        /// <summary>
        /// The study level wins when it is not the NaN marker and the session value is still the
        /// marker or is lower. For example, session 850 with study 872 gives 872, while a study
        /// holding the marker leaves the session value unchanged.
        /// </summary>
        private bool IsNewSessionMaxLevel(int sessionMax, int studyMaxLevel)
        {
            return studyMaxLevel != QBitConverter.Int16NAN
                && (sessionMax == QBitConverter.Int16NAN
                    || sessionMax < studyMaxLevel);
        }

        /// <summary>
        /// This is the mirror of the max test: a real study level wins when the session value is
        /// still the marker or is higher.
        /// </summary>
        private bool IsNewSessionMinLevel(int sessionMin, int studyMinLevel)
        {
            return studyMinLevel != QBitConverter.Int16NAN
                && (sessionMin == QBitConverter.Int16NAN
                    || sessionMin > studyMinLevel);
        }

        /// <summary>
        /// Folds per-study broadband results into Session.Summary.MeasurementBroadband. Levels
        /// start at the NaN marker with invalid times. Each study may replace them and brings its
        /// own time with the replacement. Both meters' accumulators are summed byte-wise, and
        /// overload, under-range and upper-limit counts are totalled.
        /// </summary>
        private void BuildSessionBroadBandData()
        {
            var meterBB = this.Session.Summary.MeasurementBroadband;
            meterBB.Meter1PeakLevel = QBitConverter.Int16NAN;
            meterBB.Meter1PeakTime = SPDate.Invalid;
            meterBB.Meter1MinLevel = QBitConverter.Int16NAN;
            meterBB.Meter1MinTime = SPDate.Invalid;
            meterBB.Meter1MaxLevel = QBitConverter.Int16NAN;
            meterBB.Meter1MaxTime = SPDate.Invalid;

            meterBB.Meter2PeakLevel = QBitConverter.Int16NAN;
            meterBB.Meter2PeakTime = SPDate.Invalid;
            meterBB.Meter2MinLevel = QBitConverter.Int16NAN;
            meterBB.Meter2MinTime = SPDate.Invalid;
            meterBB.Meter2MaxLevel = QBitConverter.Int16NAN;
            meterBB.Meter2MaxTime = SPDate.Invalid;

            this.Session.Meter1OLCount = 0;
            this.Session.Meter1URCount = 0;
            this.Session.Meter2OLCount = 0;
            this.Session.Meter2URCount = 0;
            meterBB.Meter1ULCount = 0;
            meterBB.Meter2ULCount = 0;

            if (Studies.Length > 0)
            {
                for (int i = 0; i < Studies.Length; i++)
                {
                    SLMStudyObject study = Studies[i];
                    if (IsNewSessionMaxLevel(meterBB.Meter1PeakLevel, study.Meter1PeakLevel))
                    {
                        meterBB.Meter1PeakLevel = study.Meter1PeakLevel;
                        meterBB.Meter1PeakTime.Value = study.Meter1PeakTime.Value;
                    }

                    if (IsNewSessionMinLevel(meterBB.Meter1MinLevel, study.Meter1MinLevel))
                    {
                        meterBB.Meter1MinLevel = study.Meter1MinLevel;
                        meterBB.Meter1MinTime.Value = study.Meter1MinTime.Value;
                    }

                    if (IsNewSessionMaxLevel(meterBB.Meter1MaxLevel, study.Meter1MaxLevel))
                    {
                        meterBB.Meter1MaxLevel = study.Meter1MaxLevel;
                        meterBB.Meter1MaxTime.Value = study.Meter1MaxTime.Value;
                    }

                    if (IsNewSessionMaxLevel(meterBB.Meter2PeakLevel, study.Meter2PeakLevel))
                    {
                        meterBB.Meter2PeakLevel = study.Meter2PeakLevel;
                        meterBB.Meter2PeakTime.Value = study.Meter2PeakTime.Value;
                    }

                    if (IsNewSessionMinLevel(meterBB.Meter2MinLevel, study.Meter2MinLevel))
                    {
                        meterBB.Meter2MinLevel = study.Meter2MinLevel;
                        meterBB.Meter2MinTime.Value = study.Meter2MinTime.Value;
                    }

					if (IsNewSessionMaxLevel(meterBB.Meter2MaxLevel, study.Meter2MaxLevel))
					{
						meterBB.Meter2MaxLevel = study.Meter2MaxLevel;
						meterBB.Meter2MaxTime.Value = study.Meter2MaxTime.Value;
					}

					// The study accumulators are added into the session accumulators, which are
					// then summed further for every later study.
					AppendAccumulator(meterBB.Meter1Accumulator, study.Meter1Accumulator.Value);
					AppendAccumulator(meterBB.Meter2Accumulator, study.Meter2Accumulator.Value);
                }

                // olurs and ainfos are null when the file lacked them, and the totals then stay at
                // zero.
                if (olurs != null)
                {
                    for (int i = 0; i < olurs.Length; i++)
                    {
                        this.Session.Meter1OLCount += (int)olurs[i].Meter1Overload;
                        this.Session.Meter1URCount += (int)olurs[i].Meter1UnderRange;
                        this.Session.Meter2OLCount += (int)olurs[i].Meter2Overload;
                        this.Session.Meter2URCount += (int)olurs[i].Meter2UnderRange;
                    }
                }

                if (ainfos != null)
                {
                    for (int i = 0; i < ainfos.Length; i++)
                    {
                        meterBB.Meter1ULCount += ainfos[i].Meter1UpperLimitLevel;
                        meterBB.Meter2ULCount += ainfos[i].Meter2UpperLimitLevel;
                    }
                }
            }
        }

        /// <summary>
        /// Each band's max and peak start at short.MinValue and its min at short.MaxValue, so the
        /// first study's values always replace them and later studies can only widen the range.
        /// Bands found only in third-octave mode are reset and compared only in that mode.
        /// </summary>
        private void BuildSessionFilters()
        {
            bool isThirdOctave = config.MeterMode == (byte) SLMConfigurationObject.Mode.ThirdOctave;
            this.Session.Summary.Measurement16Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement16Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement16Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement31_5Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement31_5Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement31_5Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement63Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement63Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement63Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement125Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement125Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement125Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement250Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement250Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement250Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement500Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement500Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement500Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement1000Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement1000Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement1000Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement2000Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement2000Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement2000Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement4000Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement4000Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement4000Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement8000Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement8000Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement8000Hz.PeakLevel = short.MinValue;

            this.Session.Summary.Measurement16000Hz.MaxLevel = short.MinValue;
            this.Session.Summary.Measurement16000Hz.MinLevel = short.MaxValue;
            this.Session.Summary.Measurement16000Hz.PeakLevel = short.MinValue;

            if (isThirdOctave)
            {
                this.Session.Summary.Measurement12_5Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement12_5Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement12_5Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement20Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement20Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement20Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement25Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement25Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement25Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement40Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement40Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement40Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement50Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement50Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement50Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement80Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement80Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement80Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement100Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement100Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement100Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement160Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement160Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement160Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement200Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement200Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement200Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement315Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement315Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement315Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement400Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement400Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement400Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement630Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement630Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement630Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement800Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement800Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement800Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement1250Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement1250Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement1250Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement1600Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement1600Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement1600Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement2500Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement2500Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement2500Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement3150Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement3150Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement3150Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement5000Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement5000Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement5000Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement6300Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement6300Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement6300Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement10000Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement10000Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement10000Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement12500Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement12500Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement12500Hz.PeakLevel = short.MinValue;

                this.Session.Summary.Measurement20000Hz.MaxLevel = short.MinValue;
                this.Session.Summary.Measurement20000Hz.MinLevel = short.MaxValue;
                this.Session.Summary.Measurement20000Hz.PeakLevel = short.MinValue;
            }

            // NOTE: since all studies will usually be the same filter, I cannot
            // clear out the old info, thus the compares and MIN MAX inits above
            for (ushort i = 0; i < this.filters.Length; i++)
            {
                if (this.filters[i] == null)
                {
                    continue;
                }
                BuildSessionFilter(this.Session.Summary.Measurement16Hz, this.filters[i].Measurement16Hz);
                BuildSessionFilter(this.Session.Summary.Measurement31_5Hz, this.filters[i].Measurement31_5Hz);
                BuildSessionFilter(this.Session.Summary.Measurement63Hz, this.filters[i].Measurement63Hz);
                BuildSessionFilter(this.Session.Summary.Measurement125Hz, this.filters[i].Measurement125Hz);
                BuildSessionFilter(this.Session.Summary.Measurement250Hz, this.filters[i].Measurement250Hz);
                BuildSessionFilter(this.Session.Summary.Measurement500Hz, this.filters[i].Measurement500Hz);
                BuildSessionFilter(this.Session.Summary.Measurement1000Hz, this.filters[i].Measurement1000Hz);
                BuildSessionFilter(this.Session.Summary.Measurement2000Hz, this.filters[i].Measurement2000Hz);
                BuildSessionFilter(this.Session.Summary.Measurement4000Hz, this.filters[i].Measurement4000Hz);
                BuildSessionFilter(this.Session.Summary.Measurement8000Hz, this.filters[i].Measurement8000Hz);
                BuildSessionFilter(this.Session.Summary.Measurement16000Hz, this.filters[i].Measurement16000Hz);
                if (isThirdOctave)
                {
                    BuildSessionFilter(this.Session.Summary.Measurement12_5Hz, this.filters[i].Measurement12_5Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement20Hz, this.filters[i].Measurement20Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement25Hz, this.filters[i].Measurement25Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement40Hz, this.filters[i].Measurement40Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement50Hz, this.filters[i].Measurement50Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement80Hz, this.filters[i].Measurement80Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement100Hz, this.filters[i].Measurement100Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement160Hz, this.filters[i].Measurement160Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement200Hz, this.filters[i].Measurement200Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement315Hz, this.filters[i].Measurement315Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement400Hz, this.filters[i].Measurement400Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement630Hz, this.filters[i].Measurement630Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement800Hz, this.filters[i].Measurement800Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement1250Hz, this.filters[i].Measurement1250Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement1600Hz, this.filters[i].Measurement1600Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement2500Hz, this.filters[i].Measurement2500Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement3150Hz, this.filters[i].Measurement3150Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement5000Hz, this.filters[i].Measurement5000Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement6300Hz, this.filters[i].Measurement6300Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement10000Hz, this.filters[i].Measurement10000Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement12500Hz, this.filters[i].Measurement12500Hz);
                    BuildSessionFilter(this.Session.Summary.Measurement20000Hz, this.filters[i].Measurement20000Hz);
                }
            }
        }

        /// <summary>
        /// Max and peak keep the larger value and min keeps the smaller. The band accumulator is
        /// added byte-wise into the session copy.
        /// </summary>
        private void BuildSessionFilter(SP_DataFileMeasurementFilterStudy dest, DataFileSLMFilterDataStudy src)
        {
            if (dest.MaxLevel < src.MaxLevel)
            {
                dest.MaxLevel = src.MaxLevel;
            }
            if (dest.MinLevel > src.MinLevel)
            {
                dest.MinLevel = src.MinLevel;
            }
            if (dest.PeakLevel < src.PeakLevel)
            {
                dest.PeakLevel = src.PeakLevel;
            }
            AppendAccumulator(dest.Accumulator, src.Accumulator.Value);
        }
        
        /// <summary>
        /// Adds source into destA.Value byte by byte, with index 0 least significant, and carries 1
        /// into the next byte whenever a sum exceeds 0xFF. For example, dest[0] 0xFF plus source[0]
        /// 0x02 gives 0x101, so dest[0] becomes 0x01 and 1 goes into dest[1]. A carry out of the
        /// last byte is lost, and dest must be at least as long as source.
        /// </summary>
        private void AppendAccumulator(Accumulator6 destA, Byte[] source)
        {
            Byte[] dest = destA.Value;
            ushort data;
            ushort current = 0;

            for (ushort i = 0; i < source.Length; i++)
            {
                data = (ushort)(dest[i] + source[i] + current);
                dest[i] = (Byte)(data & 0x00ff);
                if ((data & 0xff00) != 0)
                {
                    current = 1;
                }
                else
                {
                    current = 0;
                }
            }

            // The six 16-bit fields are rebuilt from byte pairs, with the even byte as the high
            // half. The pairs fill _Acc2, _Acc1, _Acc4, _Acc3, _Acc6 and _Acc5 in that order.
            destA._Acc2 = (UInt16)((dest[0] << 8) | dest[1]);
            destA._Acc1 = (UInt16)((dest[2] << 8) | dest[3]);
            destA._Acc4 = (UInt16)((dest[4] << 8) | dest[5]);
            destA._Acc3 = (UInt16)((dest[6] << 8) | dest[7]);
            destA._Acc6 = (UInt16)((dest[8] << 8) | dest[9]);
            destA._Acc5 = (UInt16)((dest[10] << 8) | dest[11]);
        }

        /// <summary>
        /// Writes the meter setup as session parameters for meter indexes 0 and 1. Criterion,
        /// threshold and upper-limit levels are multiplied by ten, so 80 becomes 800. Projection
        /// times are multiplied by 60. The criterion time is fixed at 8 for both meters, matching
        /// the 28800-second criterion time in the integration helpers.
        /// </summary>
        private void AddSLMSetupToDB(Guid sessionID)
        {
            AddSessionParameter(sessionID, ParameterIDs.Exchange_Rate, 0, Convert.ToInt32(config.ExchangeRateMeter1));
            AddSessionParameter(sessionID, ParameterIDs.Exchange_Rate, 1, Convert.ToInt32(config.ExchangeRateMeter2));
            AddSessionParameter(sessionID, ParameterIDs.CriterionLevel, 0, Convert.ToInt32(config.CriterionLevelMeter1) * 10);
            AddSessionParameter(sessionID, ParameterIDs.CriterionLevel, 1, Convert.ToInt32(config.CriterionLevelMeter2) * 10);
            AddSessionParameter(sessionID, ParameterIDs.CriterionTime, 0, 8);
            AddSessionParameter(sessionID, ParameterIDs.CriterionTime, 1, 8);
            AddSessionParameter(sessionID, ParameterIDs.CountRate, 0, Convert.ToInt32(config.SampleCountPerSecond));
            AddSessionParameter(sessionID, ParameterIDs.CountRate, 1, Convert.ToInt32(config.SampleCountPerSecond));
            // The integration helpers treat this same field as hours and multiply it by 3600 to
            // get seconds. The multiplication by 60 here therefore stores minutes.
            AddSessionParameter(sessionID, ParameterIDs.ProjectionTime, 0, Convert.ToInt32(config.ProjectionTimeMeter1) * 60);
            AddSessionParameter(sessionID, ParameterIDs.ProjectionTime, 1, Convert.ToInt32(config.ProjectionTimeMeter2) * 60);
            AddSessionParameter(sessionID, ParameterIDs.Threshold, 0, Convert.ToInt32(config.Threshold1) * 10);
            AddSessionParameter(sessionID, ParameterIDs.Threshold, 1, Convert.ToInt32(config.Threshold2) * 10);
            AddSessionParameter(sessionID, ParameterIDs.IntegratingThresholdEnable, 0, config.ThresholdEnabled1);
            AddSessionParameter(sessionID, ParameterIDs.IntegratingThresholdEnable, 1, config.ThresholdEnabled2);
            AddSessionParameter(sessionID, ParameterIDs.ULL, 0, Convert.ToInt32(config.UpperLimitMeter1) * 10);
            AddSessionParameter(sessionID, ParameterIDs.ULL, 1, Convert.ToInt32(config.UpperLimitMeter2) * 10);
            if (configAinfo != null)
            {
                // The four exceedance level settings are stored only when the additional-info
                // setup exists, and always under meter 0.
                AddSessionParameter(sessionID, ParameterIDs.Ln1, 0, Convert.ToInt32(configAinfo.ExceedanceLevelL1));
                AddSessionParameter(sessionID, ParameterIDs.Ln2, 0, Convert.ToInt32(configAinfo.ExceedanceLevelL2));
                AddSessionParameter(sessionID, ParameterIDs.Ln3, 0, Convert.ToInt32(configAinfo.ExceedanceLevelL3));
                AddSessionParameter(sessionID, ParameterIDs.Ln4, 0, Convert.ToInt32(configAinfo.ExceedanceLevelL4));
            }
            AddSessionParameter(sessionID, ParameterIDs.MeterFloor, 0, Convert.ToInt32(mike.Floor));
            if (logConfig != null)
            {
                AddSessionParameter(sessionID, ParameterIDs.LogRate, 0, logConfig.DataLoggingInterval);
            }

            int slmWeighting;
            int weighting1 = ConvertWeighting(config.Weighting1);
            int weighting2 = ConvertWeighting(config.Weighting2);
            AddSessionParameter(sessionID, ParameterIDs.WeightingID, 0, weighting1);
            AddSessionParameter(sessionID, ParameterIDs.WeightingID, 1, weighting2);
            // The weighting codes are stored a second time as upgraded weightings, with the same
            // values.
            AddSessionParameter(sessionID, ParameterIDs.FilterWeightingID, 0, weighting1);
            AddSessionParameter(sessionID, ParameterIDs.FilterWeightingID, 1, weighting2);

            // Fast, Impulse and Slow map to their ResponseIDs. Any other value keeps the SLOW
            // default.
            SLMConfigurationObject.Response[] responses = new SLMConfigurationObject.Response[] { config.Response1, config.Response2 };
            for (int i = 0; i < responses.Length; i++)
            {
                slmWeighting = Convert.ToInt32(ResponseIDs.Slow);
                switch (responses[i])
                {
                    case SLMConfigurationObject.Response.Fast:
                        slmWeighting = Convert.ToInt32(ResponseIDs.Fast);
                        break;
                    case SLMConfigurationObject.Response.Impulse:
                        slmWeighting = Convert.ToInt32(ResponseIDs.Impulse);
                        break;
                    case SLMConfigurationObject.Response.Slow:
                        slmWeighting = Convert.ToInt32(ResponseIDs.Slow);
                        break;
                }

                AddSessionParameter(sessionID, ParameterIDs.ResponseID, i, slmWeighting);
            }

            // Band width defaults to BB for any mode not listed. The mode decides which band
            // summaries are written elsewhere.
            slmWeighting = Convert.ToInt32(BandwidthIDs.LevelMeter);
            switch ((SLMConfigurationObject.Mode)config.MeterMode)
            {
                case SLMConfigurationObject.Mode.SingleOctave:
                    slmWeighting = Convert.ToInt32(BandwidthIDs.Octave1_1);
                    break;
                case SLMConfigurationObject.Mode.ThirdOctave:
                    slmWeighting = Convert.ToInt32(BandwidthIDs.Octave1_3);
                    break;
                case SLMConfigurationObject.Mode.Broadband:
                    slmWeighting = Convert.ToInt32(BandwidthIDs.LevelMeter);
                    break;
                case SLMConfigurationObject.Mode.Statistics:
                    slmWeighting = Convert.ToInt32(BandwidthIDs.LevelMeter);
                    break;
            }
            AddSessionParameter(sessionID, ParameterIDs.BandwidthID, 0, slmWeighting);

            if (configSC != null)
            {
                // Sound curve parameters are written only when a sound curve setup exists with a
                // non-zero mode.
                if (configSC.Mode != 0)
                {
                    // These tables are indexed by values from the file. Mode 1 gives 1 and mode 2
                    // gives 2; mode 0 never gets this far. Type t gives t + 1, and evaluation 0 or
                    // 1 gives 1 or 2. An index past the end of a table throws
                    // IndexOutOfRangeException.
                    int[] SCModeTable = { 3, 1, 2 };
                    int[] SCTypeTable = { 1, 2, 3, 4, 5, 6, 7, 8 };
                    int[] SCEval = { 1, 2 };

                    AddSessionParameter(sessionID, ParameterIDs.SoundCurveModeID, 0, SCModeTable[configSC.Mode]);
                    AddSessionParameter(sessionID, ParameterIDs.SoundCurveTypeID, 0, SCTypeTable[configSC.Type]);

                    byte eval;
                    byte crit;
                    // The evaluation and criterion bytes are taken from the fields of the selected
                    // curve type. Any unlisted type falls to the OSHA fields through the default
                    // label.
                    switch ((SoundCurveTypeIDs)SCTypeTable[configSC.Type])
                    {
                        default:
                        case SoundCurveTypeIDs.AudiometricOSHA:
                            eval = configSC.EvalOSHA;
                            crit = configSC.CriterionOSHA;
                            break;
                        case SoundCurveTypeIDs.NC:
                            eval = configSC.EvalNC;
                            crit = configSC.CriterionNC;
                            break;
                        case SoundCurveTypeIDs.PNC:
                            eval = configSC.EvalPNC;
                            crit = configSC.CriterionPNC;
                            break;
                        case SoundCurveTypeIDs.NCB:
                            eval = configSC.EvalNCB;
                            crit = configSC.CriterionNCB;
                            break;
                        case SoundCurveTypeIDs.NR:
                            eval = configSC.EvalNR;
                            crit = configSC.CriterionNR;
                            break;
                        case SoundCurveTypeIDs.RC:
                            eval = configSC.EvalRC;
                            crit = configSC.CriterionRC;
                            break;
                        case SoundCurveTypeIDs.Capture:
                            eval = configSC.EvalCaptured;
                            crit = configSC.CriterionCaptured;
                            break;
                        case SoundCurveTypeIDs.AudiometricANSI:
                            eval = configSC.EvalAudiometric;
                            crit = configSC.CriterionANSI;
                            break;
                    }

                    AddSessionParameter(sessionID, ParameterIDs.SoundCurveMethodID, 0, SCEval[eval]);
                    // Only mode 2 adds the criterion set point.
                    if (configSC.Mode == 2)
                    {
                        AddSessionParameter(sessionID, ParameterIDs.SoundCurveCriterionIndex, 0, crit);
                    }
                }
            }

            if (reverbConfig != null)
            {
                // Reverberation settings are stored only for reverberation sessions. Mode, method
                // and averaging go through the lookups below, and the other three are stored as
                // read.
                AddSessionParameter(sessionID, ParameterIDs.ReverbModeID, 0, ReverbModeLookup(reverbConfig.Mode));
                AddSessionParameter(sessionID, ParameterIDs.ReverbMethodID, 0, ReverbMethodLookup(reverbConfig.Method));
                AddSessionParameter(sessionID, ParameterIDs.ReverbAveragingID, 0, ReverbAveragingLookup(reverbConfig.Averaging));
                AddSessionParameter(sessionID, ParameterIDs.ReverbMeasurement, 0, reverbConfig.Measurement);
                AddSessionParameter(sessionID, ParameterIDs.ReverbThreshold, 0, reverbConfig.Threshold);
                AddSessionParameter(sessionID, ParameterIDs.ReverbMaxTime, 0, reverbConfig.MaxTime);
            }

            // Only show C-A when current session parameters equal C-A spec.
            AddSessionParameter(sessionID, ParameterIDs.CMinusAEnabled, -1, IsCMinusAEnabledInSession);
        }

        /// <summary>
        /// Lookup the mode for the target.
        /// </summary>
        /// <param name="modeFromFile">Mode from file.</param>
        /// <returns>Mode that we care about showing from the file.</returns>
        private int ReverbModeLookup(int modeFromFile)
        {
            int display = 1;

            // File value 1 maps to 2 and 2 maps to 3. Anything else, including 0, maps to 1.
            switch (modeFromFile)
            {
                case 1:
                    display = 2;
                    break;
                case 2:
                    display = 3;
                    break;
                case 0:
                default:
                    break;
            }

            return display;
        }

        /// <summary>
        /// Lookup the method for the target.
        /// </summary>
        /// <param name="methodFromFile">Method from file.</param>
        /// <returns>Method that we care about showing from the file.</returns>
        private int ReverbMethodLookup(int methodFromFile)
        {
            int display = 1;

            // File value 8 maps to 2, and every other value maps to 1.
            switch (methodFromFile)
            {
                case 8:
                    display = 2;
                    break;
                case 0:
                default:
                    break;
            }

            return display;
        }

        /// <summary>
        /// Lookup the averaging for the target.
        /// </summary>
        /// <param name="averagingFromFile">Averaging from file.</param>
        /// <returns>Averaging that we care about showing from the file.</returns>
        private int ReverbAveragingLookup(int averagingFromFile)
        {
            int display = 1;

            // File value 64 maps to 2, and every other value maps to 1.
            switch (averagingFromFile)
            {
                case 64:
                    display = 2;
                    break;
                case 0:
                default:
                    break;
            }

            return display;
        }

        /// <summary>
        /// Writes the session totals through DBCall. They include overload and under-range
        /// percentages over all run ticks, upper-limit time and run time, broadband min, max and
        /// peak with their times, per-meter integrated results, Ldn, CNEL and TAKT, and C minus A
        /// when enabled. It reads s.aInfo, which BuildSLMDerivedObjects sets only when the file has
        /// additional-info records.
        /// </summary>
        private void AddSLMSessionSummaryToDB(Guid sessionID, SLMSessionObject s, AddDBSummary DBCall, bool isCMinusAEnabledInSession)
        {
            SummaryPercentHelper(sessionID, 0, MeasurementIDs.OLPercent, FilterIDs.OFF, s.RunTimeTicks, s.Meter1OLCount, DBCall);
            SummaryPercentHelper(sessionID, 1, MeasurementIDs.OLPercent, FilterIDs.OFF, s.RunTimeTicks, s.Meter2OLCount, DBCall);
            SummaryPercentHelper(sessionID, 0, MeasurementIDs.URPercent, FilterIDs.OFF, s.RunTimeTicks, s.Meter1URCount, DBCall);
            SummaryPercentHelper(sessionID, 1, MeasurementIDs.URPercent, FilterIDs.OFF, s.RunTimeTicks, s.Meter2URCount, DBCall);
            // Upper-limit counts are in ticks. Dividing by the sample rate gives seconds, which
            // SummaryTimeHelper then stores in tenths.
            SummaryTimeHelper(sessionID, 0, MeasurementIDs.ULtime, FilterIDs.OFF, (int)(s.aInfo.Meter1UpperLimitLevel / config.SampleCountPerSecond), DBCall);
            SummaryTimeHelper(sessionID, 1, MeasurementIDs.ULtime, FilterIDs.OFF, (int)(s.aInfo.Meter2UpperLimitLevel / config.SampleCountPerSecond), DBCall);
            SummaryTimeHelper(sessionID, 0, MeasurementIDs.Rtime, FilterIDs.OFF, s.RunTimeTicks / config.SampleCountPerSecond, DBCall);
            SummaryTimeHelper(sessionID, 1, MeasurementIDs.Rtime, FilterIDs.OFF, s.RunTimeTicks / config.SampleCountPerSecond, DBCall);

            DataFileMeasurementBroadbandStudy m = s.Summary.MeasurementBroadband;
            SummaryMeasurementHelper(sessionID, 0, m.Meter1MinLevel, m.Meter1MinTime.Value, m.Meter1MaxLevel, m.Meter1MaxTime.Value, m.Meter1PeakLevel, m.Meter1PeakTime.Value, FilterIDs.OFF, DBCall, true);
            int Lavg;
            // Meter 1's average is kept in Lavg for the C minus A difference below, together with
            // whether its accumulator held anything.
            bool summaryIntegrationResult = SummaryIntegrationMeasurementHelper(sessionID, 0, m.Meter1Accumulator.Value, FilterIDs.OFF, config, DBCall, s.RunTimeTicks, out Lavg); 
            SummaryIntegrationMeasurementHelper2(sessionID, 0, s.aInfo.LDN_Accumulator.Value, FilterIDs.OFF, config, DBCall, s.RunTimeTicks, MeasurementIDs.LDN);
            SummaryIntegrationMeasurementHelper2(sessionID, 0, s.aInfo.CNEL_Accumulator.Value, FilterIDs.OFF, config, DBCall, s.RunTimeTicks, MeasurementIDs.CNEL);
            int taktRatio = 0;
            if (configAinfo != null)
            {
                // The ratio is 3 when TAKMAX3_Enabled is set and 5 otherwise. The run count passed
                // is run seconds divided by the ratio: 3600 ticks at 1 per second with ratio 5
                // gives 720.
                taktRatio = (configAinfo.TAKMAX3_Enabled) ? 3 : 5;
                SummaryIntegrationMeasurementHelper2(sessionID, 0, s.aInfo.TaktMaximal_Accumulator.Value, FilterIDs.OFF, config,
                    DBCall, s.RunTimeTicks / config.SampleCountPerSecond / taktRatio, MeasurementIDs.Takt);
            }
            
            SummaryMeasurementHelper(sessionID, 1, m.Meter2MinLevel, m.Meter2MinTime.Value, m.Meter2MaxLevel, m.Meter2MaxTime.Value, m.Meter2PeakLevel, m.Meter2PeakTime.Value, FilterIDs.OFF, DBCall, true);
            int Lavg2;
            bool summaryIntegrationResult2 = SummaryIntegrationMeasurementHelper(sessionID, 1, m.Meter2Accumulator.Value, FilterIDs.OFF, config, DBCall, s.RunTimeTicks, out Lavg2);
            
            // C minus A is written only when it is enabled for the session and both meters had
            // non-zero accumulators, so both averages come from real data.
            if (isCMinusAEnabledInSession)
            {
                if (summaryIntegrationResult)
                {
                    if(summaryIntegrationResult2)
                    {
                        SessionSummaryCMinusAMeasurementHelper(sessionID, -1, FilterIDs.OFF, AddSessionSummaryValue, Lavg, Lavg2);
                    }
                }
            }
        }

        /// <summary>
        /// Stores meter 2's average minus meter 1's. GetIsCMinusAEnabledInSession guarantees these
        /// are the C-weighted and A-weighted averages, so 905 minus 850 gives 55 tenths. The value
        /// is filed under SinglePointWeighting with the meter given by the caller.
        /// </summary>
        private void SessionSummaryCMinusAMeasurementHelper(Guid SessionID, int Meter, FilterIDs FilterID, AddDBSummary DBCall, int LAvgA, int LAvgC)
        {
            FilterIDs tempFilter = FilterIDs.NotSpecified; 
            int tempValue = LAvgC - LAvgA;

            DBCall(SessionID, MeasurementIDs.LCMinusA, Meter, tempFilter, tempValue);
        }

        private void AddSLMSessionExceedancesToDB(Guid sessionID, AddInfoConfigObject cInfo, AdditionalInfoObject aInfo, AddDBSummary DBCall)
        {
            // Each enabled exceedance level is written for meter 0 broadband, truncated to int.
            // Disabled levels are left out entirely.
            if (cInfo.L1_Enabled)
            {
                DBCall(sessionID, MeasurementIDs.LnC1, 0, FilterIDs.OFF, (int)aInfo.L1Level);
            }
            if (cInfo.L2_Enabled)
            {
                DBCall(sessionID, MeasurementIDs.LnC2, 0, FilterIDs.OFF, (int)aInfo.L2Level);
            }
            if (cInfo.L3_Enabled)
            {
                DBCall(sessionID, MeasurementIDs.LnC3, 0, FilterIDs.OFF, (int)aInfo.L3Level);
            }
            if (cInfo.L4_Enabled)
            {
                DBCall(sessionID, MeasurementIDs.LnC4, 0, FilterIDs.OFF, (int)aInfo.L4Level);
            }
        }

        /// <summary>
        /// Writes one min, max and peak set and one integration set per band from the session-wide
        /// band summary, in ascending band order. Broadband-only and statistics modes return
        /// without writing anything.
        /// </summary>
        private void AddSLMSessionFilterSummaryToDB(Guid ID)
        {
            DataFileSummaryStudy s = this.Session.Summary;
            SP_FilterIDPair[] pairs;
            if (this.config.MeterMode == (byte)SLMConfigurationObject.Mode.ThirdOctave)
            {
                pairs = new SP_FilterIDPair[] {
                    new SP_FilterIDPair(s.Measurement12_5Hz, FilterIDs.Hz12_5),
                    new SP_FilterIDPair(s.Measurement16Hz, FilterIDs.Hz16),
                    new SP_FilterIDPair(s.Measurement20Hz, FilterIDs.Hz20),
                    new SP_FilterIDPair(s.Measurement25Hz, FilterIDs.Hz25),
                    new SP_FilterIDPair(s.Measurement31_5Hz, FilterIDs.Hz31_5),
                    new SP_FilterIDPair(s.Measurement40Hz, FilterIDs.Hz40),
                    new SP_FilterIDPair(s.Measurement50Hz, FilterIDs.Hz50),
                    new SP_FilterIDPair(s.Measurement63Hz, FilterIDs.Hz63),
                    new SP_FilterIDPair(s.Measurement80Hz, FilterIDs.Hz80),
                    new SP_FilterIDPair(s.Measurement100Hz, FilterIDs.Hz100),
                    new SP_FilterIDPair(s.Measurement125Hz, FilterIDs.Hz125),
                    new SP_FilterIDPair(s.Measurement160Hz, FilterIDs.Hz160),
                    new SP_FilterIDPair(s.Measurement200Hz, FilterIDs.Hz200),
                    new SP_FilterIDPair(s.Measurement250Hz, FilterIDs.Hz250),
                    new SP_FilterIDPair(s.Measurement315Hz, FilterIDs.Hz315),
                    new SP_FilterIDPair(s.Measurement400Hz, FilterIDs.Hz400),
                    new SP_FilterIDPair(s.Measurement500Hz, FilterIDs.Hz500),
                    new SP_FilterIDPair(s.Measurement630Hz, FilterIDs.Hz630),
                    new SP_FilterIDPair(s.Measurement800Hz, FilterIDs.Hz800),
                    new SP_FilterIDPair(s.Measurement1000Hz, FilterIDs.Hz1000),
                    new SP_FilterIDPair(s.Measurement1250Hz, FilterIDs.Hz1250),
                    new SP_FilterIDPair(s.Measurement1600Hz, FilterIDs.Hz1600),
                    new SP_FilterIDPair(s.Measurement2000Hz, FilterIDs.Hz2000),
                    new SP_FilterIDPair(s.Measurement2500Hz, FilterIDs.Hz2500),
                    new SP_FilterIDPair(s.Measurement3150Hz, FilterIDs.Hz3150),
                    new SP_FilterIDPair(s.Measurement4000Hz, FilterIDs.Hz4000),
                    new SP_FilterIDPair(s.Measurement5000Hz, FilterIDs.Hz5000),
                    new SP_FilterIDPair(s.Measurement6300Hz, FilterIDs.Hz6300),
                    new SP_FilterIDPair(s.Measurement8000Hz, FilterIDs.Hz8000),
                    new SP_FilterIDPair(s.Measurement10000Hz, FilterIDs.Hz10000),
                    new SP_FilterIDPair(s.Measurement12500Hz, FilterIDs.Hz12500),
                    new SP_FilterIDPair(s.Measurement16000Hz, FilterIDs.Hz16000),
                    new SP_FilterIDPair(s.Measurement20000Hz, FilterIDs.Hz20000)
                };
            }
            else if (this.config.MeterMode == (byte)SLMConfigurationObject.Mode.SingleOctave)
            {
                pairs = new SP_FilterIDPair[] {
                    new SP_FilterIDPair(s.Measurement16Hz, FilterIDs.Hz16),
                    new SP_FilterIDPair(s.Measurement31_5Hz, FilterIDs.Hz31_5),
                    new SP_FilterIDPair(s.Measurement63Hz, FilterIDs.Hz63),
                    new SP_FilterIDPair(s.Measurement125Hz, FilterIDs.Hz125),
                    new SP_FilterIDPair(s.Measurement250Hz, FilterIDs.Hz250),
                    new SP_FilterIDPair(s.Measurement500Hz, FilterIDs.Hz500),
                    new SP_FilterIDPair(s.Measurement1000Hz, FilterIDs.Hz1000),
                    new SP_FilterIDPair(s.Measurement2000Hz, FilterIDs.Hz2000),
                    new SP_FilterIDPair(s.Measurement4000Hz, FilterIDs.Hz4000),
                    new SP_FilterIDPair(s.Measurement8000Hz, FilterIDs.Hz8000),
                    new SP_FilterIDPair(s.Measurement16000Hz, FilterIDs.Hz16000)
                };
            }
            else
            {
                return;
            }

            foreach (SP_FilterIDPair pair in pairs)
            {
                // InsertTime is false, so the DateTime.Now arguments are never written. Only the
                // band levels are stored, under meter 0.
                SummaryMeasurementHelper(ID, 0, pair.Filter.MinLevel, DateTime.Now, pair.Filter.MaxLevel, DateTime.Now, pair.Filter.PeakLevel, DateTime.Now, pair.FilterID, AddSessionSummaryValue, false);
                int integrationLAvgResult;
                SummaryIntegrationMeasurementHelper(ID, 0, pair.Filter.Accumulator.Value, pair.FilterID, config,
                    AddSessionSummaryValue, this.Session.RunTimeTicks, out integrationLAvgResult);
            }
        }

        /// <summary>
        /// Session statistics come from the last study's statistics table, stored together with the
        /// microphone floor. Nothing is written when the file had no tables.
        /// </summary>
        private void AddSLMStatistics(Guid sessionID)
        {
            if (stats != null && stats.Length > 0)
            {
                Int32[] vals = stats[stats.Length - 1].Statistics;
                Int32 floor = mike.Floor;
                AddSessionStatistics(sessionID, vals, floor);
            }

        }

        /// <summary>
        /// For each study, in tag order, it creates the study row and writes sound curve,
        /// measurement, summary, filter and accumulator data, then the logged time histories and
        /// reverberation curves. Log data is released per study once it is written. After the loop
        /// the collected start ticks, flags and tick lists go to the log manager, so this must run
        /// after BuildLoggedRecords.
        /// </summary>
        private void AddSLMStudies(Guid sessionID)
        {
            for (int i = 0; i < Session.StudyCount; i++)
            {
                ShowEvent(LogNotificationType.ExtractMessage, String.Format("Extracting study {0} of {1}", i + 1, Session.StudyCount));
                SLMStudyObject study = Studies[i];

                string gpsLocation = "";
                // Only the first GPS record with this study's tag is used. It is turned into one
                // readable location line.
                for (int j = 0; gps != null && j < gps.Length; j++)
                {
                    GPSLocationObject g = gps[j];
                    if (g.StudyTag == i + 1)
                    {
                        string latString = g.LatitudeString;
                        string lonString = g.LongitudeString;
                        string locationString = g.GPSLocation.ToString();
                        // Altitude is divided by ten with integer division, so 1234 gives 123.
                        UInt32 altString = g.Altitude / 10;
                        // The UTC date comes from the study start converted to universal time, and
                        // the clock time from the GPS record's UTC fields.
                        DateTime position = study.StartTime.Value.ToUniversalTime();
                        DateTime timeUTC = new DateTime(position.Year, position.Month, position.Day, g.UTC_Hours, g.UTC_Minutes, g.UTC_Seconds);
                        String combinedString = latString + "  ";
                        combinedString += lonString + ", ";
                        combinedString += locationString + ", ";
                        combinedString += Translate("Altitude") + ": " + altString + " " + Translate("meters") + ", ";
                        combinedString += timeUTC.ToString() + " " + Translate("UTC");
                        // The combined text is cut to at most 150 characters.
                        gpsLocation = combinedString.Substring(0, combinedString.Length > 150 ? 150 : combinedString.Length);
                        break;
                    }
                }

                // Start and end are offsets from the session start. Each is truncated to whole
                // seconds before being multiplied by ten.
                TimeSpan start = study.StartTime.Value - Session.StartTime;
                DateTime stop = study.StartTime.Value.AddSeconds(study.RunTime / config.SampleCountPerSecond);
                TimeSpan end = stop - Session.StartTime;

                var studyID = CreateStudy(sessionID, Translate("Study") + " " + Convert.ToString(i + 1), gpsLocation, (int)start.TotalSeconds * 10, (int)end.TotalSeconds * 10, 0);

                AddSLMStudySoundCurve(studyID, i);
                AddSLMStudyMeasurementToDB(studyID, i, AddStudyMeasurementValue);
                AddSLMStudySummaryToDB(studyID, i, AddStudySummaryValue);
                AddSLMStudyFilterSummaryToDB(studyID, i);
                AddAccumulatorsToDB(studyID, i, AddStudyAccumulator);

                // Log Data if there is any
                if (studyDataLogs != null && studyDataLogs.Length > 0)
                {
                    UInt32 addCount = 0;
                    UInt32 writeCount = 0;
                    // One interval of 60 seconds becomes 600 in tenths of a second.
                    int logTimeInterval = (int)logConfig.DataLoggingInterval * 10; // in 100ms intervals
                    int tticks = (int)start.TotalSeconds * 10;
                    SEAMeasurement slmLogLinLeqMeas = new SEAMeasurement();
                    SEAMeasurement aslmLogLinLeqMeas = new SEAMeasurement();
                    int studyIndex = 0;
                    foreach (LoggedMeasurement inp in studyDataLogs[i])
                    {
                        RLEList ticks = new RLEList();
                        bool isLinear1 = false;
                        bool isLinear2 = false;
                        // A linear Leq channel on an A-weighted meter, logged once a second, also
                        // feeds an exposure average. After the channel is read, that average
                        // becomes the meter's Leq summary for the study.
                        if ((inp.MeasurementID == MeasurementIDs.LinearLeq) && (inp.Meter == 0) && (config.Weighting1 == SLMConfigurationObject.Weighting.A) && (logConfig.DataLoggingInterval == 1))
                        {
                            slmLogLinLeqMeas.Enabled = true;
                            isLinear1 = true;
                        }
                        if ((inp.MeasurementID == MeasurementIDs.LinearLeq) && (inp.Meter == 1) && (config.Weighting2 == SLMConfigurationObject.Weighting.A) && (logConfig.DataLoggingInterval == 1))
                        {
                            aslmLogLinLeqMeas.Enabled = true;
                            isLinear2 = true;
                        }
                        //add study measurement information
                        FilterIDs filterID = 0;
                        // Any filter id that is not positive is stored as 0.
                        if ((int)inp.FilterID > 0)
                        {
                            filterID = inp.FilterID;
                        }

                        int studyLogID = AddLogAcousticMeasurement(studyID, inp.MeasurementID, inp.Meter, filterID, true);
                        // All channels of one study share the study's flag list from
                        // BuildLoggedRecords.
                        _flags.Add(studyLogID, _flagStudyList[i]);

                        inp.SetupForRead();
                        int record = 0;
                        for (int j = 0; j < inp.RecordCount; j++)
                        {
                            // record is the time of the current value in tenths of a second from
                            // the study start. It is advanced before use, so the first value sits
                            // one interval in.
                            record += logTimeInterval;
                            short data = (short)inp.GetNextRecord();
                            // A value equal to SPL_NAN is dropped, and so is a value above MAX_DB
                            // once divided by ten. Dropped values are only counted.
                            bool addRecord = (data != MIREVEX.SESObjectLibrary.ConversionConstants.SPL_NAN);
                            if (((double)data / 10.0) > MIREVEX.BaseDAL.SystemLimits.MAX_DB)
                            {
                                addRecord = false;
                            }

                            if (addRecord)
                            {
                                InsertAcousticLogRecord(studyLogID, 0, (UInt16)0, data);
                                addCount++;
                                if (isLinear1)
                                {
                                    slmLogLinLeqMeas.Insert(data / 10.0);
                                }
                                else if (isLinear2)
                                {
                                    aslmLogLinLeqMeas.Insert(data / 10.0);
                                }
                            }
                            else
                            {
                                writeCount++;
                            }

                            // The tick list starts at the first stored value. Values skipped
                            // before it leave no entry, while later skipped values are entered
                            // with addRecord false.
                            if (addRecord || ticks.Count > 0)
                            {
                                ticks.AddDelta(record, addRecord);
                            }
                        }
                        studyIndex++;
                        ShowEvent(LogNotificationType.ExtractMessage, String.Format("Log data read {0} of {1}.", studyIndex, studyDataLogs[i].Count));
                        // Dictionary.Add throws if AddLogAcousticMeasurement ever returns an id
                        // that is already a key.
                        _startTicks.Add(studyLogID, tticks);  // make lookup dictionary studyLogID (1,2,3) / tticks
                        _ticks.Add(studyLogID, ticks);   // store values for writing    (studyLogID (1,2,3), ticks)
                    }

                    // Add the Mean Leq values we collected.
                    if (slmLogLinLeqMeas.IsValid())
                    {
                        // Written only when the exposure average reports itself valid. The value
                        // is stored in tenths, under meter 0 broadband.
                        AddStudySummaryValue(studyID, MeasurementIDs.Leq, 0, FilterIDs.OFF, (int)slmLogLinLeqMeas.SEAx10);
                    }

                    if (aslmLogLinLeqMeas.IsValid())
                    {
                        // The meter 2 average is filed under SinglePointWeighting rather than
                        // BroadBand.
                        AddStudySummaryValue(studyID, MeasurementIDs.Leq, 1, FilterIDs.NotSpecified, (int)aslmLogLinLeqMeas.SEAx10);
                    }
                }

                if (studyDataLogs != null)
                {
                    foreach (LoggedMeasurement d in studyDataLogs[i])
                    {
                        // Each channel's buffers are cleaned up and the list emptied once the
                        // study is written, so only one study's log data stays loaded.
                        d.CleanUp();
                    }
                    studyDataLogs[i].Clear();
                }
                // Add Reverb Data
                if (reverbDecayCurves != null && reverbConfig != null)
                {
                    // Reverberation results are written only when both the curves and the
                    // reverberation setup exist. Each curve's results and samples are filed under
                    // its frequency index, cast to a filter id.
                    foreach (ReverbDecayCurveObject rdc in reverbDecayCurves[i])
                    {
                        AddReverbStudySummaryToDB(studyID, AddStudySummaryValue, rdc);

                        // t_QS2RevCurve table data
                        InsertStudyReverbDecayCurve(studyID, rdc.SamplingFreq, (FilterIDs)rdc.FrequencyIndex, 
                            rdc.RegressionEnd, rdc.IsDeleted, rdc.Data);
                    }
                }

                if (impulseRespCurves != null)
                {
                    foreach (var irc in impulseRespCurves[i])
                    {
                        // t_QS2ReverImpResponseCurve table data
                        InsertStudyImpulseResponseCurve(studyID, irc.SamplingFreq, (FilterIDs)irc.FrequencyIndex,
                            irc.RegressionEnd, irc.Data);
                    }
                }
            }

            // Now that all data read from logs is saved into the session files, 
            // set up the SQL log file writer.

            _logManager.LogDataType = LoggingDataType.INT16;
            // The log manager receives the dictionaries themselves once all studies are done.
            // Entries added after this point would still be visible to it.
            _logManager.StartTicks = _startTicks;
            _logManager.Flags = _flags;
            _logManager.Ticks = _ticks;
        }

        /// <summary>
        /// Adds summary percent measurements for SLM.
        /// E.g. Lxx: Dose %, Projected Dose %, Overload %, Underrange %
        /// </summary>
        private void SummaryPercentHelper(Guid SessionID, int Meter, MeasurementIDs MeasurementID, FilterIDs FilterID,  int RunTicks, int Value, AddDBSummary DBCall)
        {
            // The result is Value divided by RunTicks and multiplied by 1000, which is a
            // percentage in tenths: 5 overload ticks out of 1000 gives 5, meaning 0.5 percent.
            // Convert.ToInt32 rounds to the nearest whole number, with ties going to the even one.
            int Percent = 0; // don't want to divide by zero

            // Band wideband is always FilterIDs.BroadBand for SPL
            //  so set wideband meter1 FilterIDs = FilterIDs.BroadBand
            //     set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
           FilterIDs tempFilterID = (Meter == 1) ? 0 : FilterID;  

            if (RunTicks > 0)
            {
                Percent = Convert.ToInt32((Convert.ToDouble(Value) / Convert.ToDouble(RunTicks)) * 1000);
            }

            DBCall(SessionID, MeasurementID, Meter, tempFilterID, Percent);
        }

        /// <summary>
        /// Adds summary time (seconds) measurements for SLM.
        /// E.g. time, ULT %
        /// </summary>
        private void SummaryTimeHelper(Guid ID, int Meter, MeasurementIDs MeasurementID, FilterIDs FilterID,  int Value, AddDBSummary DBCall)
        {
            // Band wideband is always FilterIDs.BroadBand for SPL
            // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
            // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
            FilterIDs tempFilterID = (Meter == 1) ? 0 : FilterID;  
            // Value is in seconds and stored in tenths, so 90 seconds becomes 900.
            DBCall(ID, MeasurementID, Meter, tempFilterID, Value * 10);
        }

        /// <summary>
        /// Sub-routine to add a measurement for a filter.
        /// </summary>
        /// <param name="InsertTime">Set to true if to insert Min, Max, and Peak times along with levels</param>
        private void SummaryMeasurementHelper(Guid ID, int Meter, int minLevel, DateTime minTime, int maxLevel, DateTime maxTime, int peakLevel, DateTime peakTime, FilterIDs FilterID, AddDBSummary DBCall, bool InsertTime)
        {
            // Band wideband is always FilterIDs.BroadBand for SPL
            // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
            // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
            FilterIDs tempFilterID = (Meter == 1) ? 0 : FilterID;  
            // Each level is written only when it is not the NaN marker. Its time is written only
            // when InsertTime is true and the time is neither sentinel date. A written time is
            // first shifted by _TimeOffset and then converted to UTC.
            if (minLevel != QBitConverter.Int16NAN)
            {
                DBCall(ID, MeasurementIDs.Lmin, Meter, tempFilterID, minLevel);
                if (InsertTime && minTime != InvalidDateTime_1970 && minTime != InvalidDateTime_2006)
                {
                    DBCall(ID, MeasurementIDs.Mntime, Meter, tempFilterID, Conversion.ConvertToUTC(minTime + _TimeOffset));
                }
            }
            if (maxLevel != QBitConverter.Int16NAN)
            {
                DBCall(ID, MeasurementIDs.Lmax, Meter, tempFilterID, maxLevel);
                if (InsertTime && maxTime != InvalidDateTime_1970 && maxTime != InvalidDateTime_2006)
                {
                    DBCall(ID, MeasurementIDs.Mxtime, Meter, tempFilterID, Conversion.ConvertToUTC(maxTime + _TimeOffset));
                }
            }
            if (peakLevel != QBitConverter.Int16NAN)
            {
                DBCall(ID, MeasurementIDs.Lpk, Meter, tempFilterID, peakLevel);
                if (InsertTime && peakTime != InvalidDateTime_1970 && peakTime != InvalidDateTime_2006)
                {
                    DBCall(ID, MeasurementIDs.PKtime, Meter, tempFilterID, Conversion.ConvertToUTC(peakTime + _TimeOffset));
                }
            }
        }

        /// <summary>
        /// Sub-routine to add Lea, ExpSec, ExpHrs, TWA, Doses, and ProjDoses measurements for a filter.
        /// </summary>
        private bool SummaryIntegrationMeasurementHelper(Guid ID, int meter, Byte[] accumulatorData, FilterIDs filterID, SLMConfigurationObject setup, AddDBSummary DBCall, int runTimeTicks, out int Lavg)
        {
            // Returns false and writes nothing when the accumulator totals zero, leaving Lavg at
            // 0. Otherwise it sets up the accumulator with the meter's criterion level, exchange
            // rate, projection hours and the microphone floor. It then writes the average, as Leq
            // or Lavg by the rule in GetLeqLavgForMeter, followed by SEL, TWA, projected TWA and
            // the doses. Exposure times are added only at exchange rate 3.
            Lavg = 0;
            bool retVal;
            // Band wideband is always FilterIDs.BroadBand for SPL
            // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
            // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
            FilterIDs tempFilterID = (meter == 1) ? 0 : filterID;  

            int exchRate = (meter == 0) ? setup.ExchangeRateMeter1 : setup.ExchangeRateMeter2;
            int criteriaLevel = (meter == 0) ? setup.CriterionLevelMeter1 : setup.CriterionLevelMeter2;
            bool thresholdEnabled = (meter == 0) ? setup.ThresholdEnabled1 : setup.ThresholdEnabled2;
            
            MIREVEX.BaseDAL.Accumulator acc = MIREVEX.BaseDAL.Accumulator.MakeAccumulator(accumulatorData);
            if (acc.AccumulatorValue != 0M)
            {

                #region Compute a composite report of all the exposures. This should only be proper when is_doserateexchreport is true
                acc.CountRate = config.SampleCountPerSecond;
                acc.CriterionLevel = criteriaLevel;
                // 28800 seconds is 8 hours, the same criterion time that AddSLMSetupToDB stores.
                acc.CriterionTimeSeconds = 28800;                
                acc.ExchangeRate = exchRate;
                acc.RunCount = runTimeTicks;
                // The floor is converted to a double before dividing by ten, so 255 gives 25.5.
                acc.Floor = (double)mike.Floor / 10.0;
                int projTimeHours = ((meter == 0) ? setup.ProjectionTimeMeter1 : setup.ProjectionTimeMeter2);
                acc.ProjectedTimeSeconds = projTimeHours * 3600;

                #endregion

                #region Insert Lea.

                if (acc.AccumulatorValue != 0M)
                {
                    // Lavg is kept in tenths and truncated, so an average of 85.37 gives 853. It
                    // is also returned to the caller for C minus A.
                    Lavg = (int)(acc.Average * 10);
                    if ((exchRate == 3) && (!thresholdEnabled))
                    {
                        DBCall(ID, MeasurementIDs.Leq, meter, tempFilterID, Lavg);
                    }
                    else
                    {
                        DBCall(ID, MeasurementIDs.Lavg, meter, tempFilterID, Lavg);
                    }
                    DBCall(ID, MeasurementIDs.SEL, meter, tempFilterID, (int)(acc.SEL * 10));

                    DBCall(ID, MeasurementIDs.TWA, meter, tempFilterID, (int)(acc.TWA * 10));
                    DBCall(ID, MeasurementIDs.ProjectedTWA, meter, tempFilterID, (int)(acc.ProjectedTWA * 10));
                }
                
                // Doses are scaled by ten and clamped to plus or minus 99999 before the int
                // conversion, so a very large dose cannot overflow Int32.
                DBCall(ID, MeasurementIDs.Dose, meter, tempFilterID, ClampValueToInt32(acc.Dose*10, ClampedValue));

                DBCall(ID, MeasurementIDs.Pdose, meter, tempFilterID, ClampValueToInt32(acc.ProjectedDose*10, ClampedValue));
                

                DBCall(ID,MeasurementIDs.Dose8, meter, tempFilterID, ClampValueToInt32(acc.Dose8*10, ClampedValue) );

                if (exchRate == 3)
                {
                    DBCall(ID, MeasurementIDs.ExpSec, meter, tempFilterID, ClampValueToInt32(acc.ExpSec * 10, ClampedValue));
                    DBCall(ID, MeasurementIDs.ExpHrs, meter, tempFilterID, ClampValueToInt32(acc.ExpHrs * 10, ClampedValue));
                }

                #endregion

                retVal = true;
            }
            else
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Limits input to plus or minus clampedValue, then rounds to the nearest whole number with
        /// ties going to the even one. So 123456.7 gives 99999, 12.5 gives 12 and 13.5 gives 14.
        /// </summary>
        private int ClampValueToInt32(double input, double clampedValue)
        {
            if (input >= clampedValue) input = clampedValue;
            if (input <= -clampedValue) input = -clampedValue;
            return Convert.ToInt32(input);
        }

        /// <summary>
        /// Writes one averaged result, such as Ldn, CNEL or TAKT, for an extra accumulator, always
        /// using exchange rate 3. Unlike the main helper it has no zero-accumulator check. It
        /// writes only when the average is a finite number.
        /// </summary>
        private void SummaryIntegrationMeasurementHelper2(Guid ID, int meter, Byte[] accumulatorData, FilterIDs filterID, SLMConfigurationObject setup, AddDBSummary DBCall, int runTimeTicks, MeasurementIDs measID)
        {
            // Band wideband is always FilterIDs.BroadBand for SPL
            // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
            // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
            FilterIDs tempFilterID = (meter == 1) ? 0 : filterID;

            int exchRate = 3;
            int criteriaLevel = (meter == 0) ? setup.CriterionLevelMeter1 : setup.CriterionLevelMeter2;
            bool thresholdEnabled = (meter == 0) ? setup.ThresholdEnabled1 : setup.ThresholdEnabled2;
            

            #region Compute a composite report of all the exposures. This should only be proper when is_doserateexchreport is true

            MIREVEX.BaseDAL.Accumulator acc = MIREVEX.BaseDAL.Accumulator.MakeAccumulator(accumulatorData);
            acc.CountRate = config.SampleCountPerSecond;
            acc.CriterionLevel = criteriaLevel;
            acc.CriterionTimeSeconds = 28800;
            acc.ExchangeRate = exchRate;
            acc.RunCount = runTimeTicks;
            acc.Floor = (double)mike.Floor / 10.0;
            int projTimeHours = ((meter == 0) ? setup.ProjectionTimeMeter1 : setup.ProjectionTimeMeter2);
            acc.ProjectedTimeSeconds = projTimeHours * 3600;

            #endregion

            // A NaN or infinite average, as an empty accumulator may produce, leaves the
            // measurement out instead of storing a bogus value.
            double val = acc.Average;
            if (!(Double.IsNaN(val) || Double.IsInfinity(val)))
            {
                DBCall(ID, measID, meter, tempFilterID, (int)(val * 10));
            }
        }

        /// <summary>
        /// Convert between SoundPro and NoisePro weighting codes.
        /// </summary>
        /// <param name="Weight">SoundPro weighting code.</param>
        /// <returns>NoisePro weighting code.</returns>
        private int ConvertWeighting(SLMConfigurationObject.Weighting Weight)
        {
            // Unlisted weightings fall back to 1, the same code as A.
            int retVal = 1;

            switch (Weight)
            {
                case SLMConfigurationObject.Weighting.A:
                    retVal = 1;
                    break;
                case SLMConfigurationObject.Weighting.C:
                    retVal = 2;
                    break;
                case SLMConfigurationObject.Weighting.Z:
                    retVal = 27;
                    break;
                case SLMConfigurationObject.Weighting.B:
                    retVal = 3;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Convert between SoundPro and NoisePro response codes.
        /// </summary>
        /// <param name="Resp">SoundPro response code.</param>
        /// <returns>NoisePro response code.</returns>
        private int ConvertResponse(SLMConfigurationObject.Response Resp)
        {
            // Unlisted responses fall back to 2, the same code as Slow.
            int retVal = 2;
            switch (Resp)
            {
                case SLMConfigurationObject.Response.Slow:
                    retVal = 2;
                    break;
                case SLMConfigurationObject.Response.Impulse:
                    retVal = 1;
                    break;
                case SLMConfigurationObject.Response.Fast:
                    retVal = 3;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Convert between SoundPro and NoisePro SIMethod codes.
        /// </summary>
        /// <param name="Meth">SoundPro method code.</param>
        /// <returns>NoisePro method code.</returns>
        private int ConvertSIMethod(SIConfigurationObject.Method Meth)
        {
            // Unlisted methods fall back to 1, the same code as STIPA.
            int retVal = 1;
            switch (Meth)
            {
                case SIConfigurationObject.Method.STIPA:
                    retVal = 1;
                    break;
                case SIConfigurationObject.Method.STIcis:
                    retVal = 2;
                    break;
                case SIConfigurationObject.Method.Both:
                    retVal = 3;
                    break;
            }
            return retVal;
        }

        /// <summary>
        /// Calculate Leq given the accumulator and run time.
        /// Mainly used for STIPA but would work for SLM.
        /// </summary>
        /// <param name="meter">Meter to perform calculations for.</param>
        /// <param name="accumulator">Accumulator read from file.</param>
        /// <param name="runCount">Run count for Leq conversion.</param>
        /// <param name="objList">Object list read from file.</param>
        /// <returns>Converted Leq value.</returns>
        private int CalculateLeq(int meter, Accumulator12Packed accumulator, int runCount, List<SESObject> objList)
        {
            // Setup object.  Need setup to calculate Leq.
            SLMConfigurationObject setup = SESParser.FindSingleObject<SLMConfigurationObject>(objList);
            // The setup and microphone records are looked up in objList on every call rather than
            // taken from fields, so this also works on the STIPA path, where mike is never set.
            MicrophoneObject microC = SESParser.FindSingleObject<MicrophoneObject>(objList);
            if (setup == null || microC == null)
            {
                return InvalidLEQValue;
            }
            MIREVEX.BaseDAL.Accumulator acc = MIREVEX.BaseDAL.Accumulator.MakeAccumulator(accumulator.Value);
            if (meter == 0)
            {
                acc.CriterionLevel = setup.CriterionLevelMeter1;
                acc.ExchangeRate = (int)setup.ExchangeRateMeter1;
                acc.ThresholdLevel = setup.Threshold1;
                acc.ThresholdEnabled = setup.ThresholdEnabled1;
            }
            else
            {
                acc.CriterionLevel = setup.CriterionLevelMeter2;
                acc.ExchangeRate = (int)setup.ExchangeRateMeter2;
                acc.ThresholdLevel = setup.Threshold2;
                acc.ThresholdEnabled = setup.ThresholdEnabled2;
            }
            acc.RunCount = runCount;
            // Floor is an integer type here, since it converts implicitly to Int32 in
            // AddSLMStatistics. Dividing by 10 is therefore integer division, so 255 gives 25,
            // while the summary helpers divide as doubles and get 25.5.
            acc.Floor = microC.Floor / 10;
            acc.CountRate = setup.SampleCountPerSecond;
            Double val = acc.Average;
            // A zero accumulator or an average that is not finite returns the sentinel, so the
            // caller skips the summary value.
            if (acc.AccumulatorValue == 0 || Double.IsNaN(val) || Double.IsNegativeInfinity(val) || Double.IsPositiveInfinity(val))
            {
                return InvalidLEQValue;
            }

            // The average is returned in tenths, rounded to the nearest value, so 85.37 gives 854.
            return Convert.ToInt32(val * 10);
        }

        /// <summary>
        /// Returns the average level setting used when recording data.
        /// If meter exchange rate is set to 3 and no threshold is enabled, the
        /// measurement id returned is equivalent/time average (ID = 8), otherwise
        /// the level avereage (ID = 3) is used.
        /// </summary>
        /// <param name="Meter">Meter 0 or 1.</param>
        /// <param name="objList">List of objects extracted from the file.</param>
        /// <returns>The MeasurementID used when the average was extracted from the session file.</returns>
        private MeasurementIDs GetAverageID(int Meter, List<SESObject> objList)
        {
            // Setup object.  Need setup to calculate Leq.
            SLMConfigurationObject setup = SESParser.FindSingleObject<SLMConfigurationObject>(objList);
            // Without a setup record the average is reported as Lavg.
            if (setup == null)
            {
                return MeasurementIDs.Lavg;
            }

            int exchangeRate = 3;
            bool thresholdEnabled = false;
            if (Meter == 0)
            {
                exchangeRate = setup.ExchangeRateMeter1;
                thresholdEnabled = setup.ThresholdEnabled1;
            }
            else
            {
                exchangeRate = setup.ExchangeRateMeter2;
                thresholdEnabled = setup.ThresholdEnabled2;
            }

            if (exchangeRate == 3 && !thresholdEnabled)
            {
                return MeasurementIDs.Leq;
            }
            else
            {
                return MeasurementIDs.Lavg;
            }
        }

        /// <summary>
        /// This function adds the Sound Curve information.
        /// </summary>
        /// <param name="StudyID">Study ID to associate data with</param>
        /// <param name="index">Index of Sound Curve to access</param>
        private void AddSLMStudySoundCurve(Guid StudyID, int index)
        {
            // Packs the 33 band levels, then the A and Z broadband levels, which is 35 values,
            // into 70 bytes with the low byte first. Only the low 16 bits of each value are kept.
            // Nothing is written when the file has no sound curves.
            if (curves != null)
            {
                SoundCurveObject curve = curves[index];

                int[] values = new int[] {
                    curve.Level_12_5Hz,
                    curve.Level_16Hz,
                    curve.Level_20Hz,
                    curve.Level_25Hz,
                    curve.Level_31_5Hz,
                    curve.Level_40Hz,
                    curve.Level_50Hz,
                    curve.Level_63Hz,
                    curve.Level_80Hz,
                    curve.Level_100Hz,
                    curve.Level_125Hz,
                    curve.Level_160Hz,
                    curve.Level_200Hz,
                    curve.Level_250Hz,
                    curve.Level_315Hz,
                    curve.Level_400Hz,
                    curve.Level_500Hz,
                    curve.Level_630Hz,
                    curve.Level_800Hz,
                    curve.Level_1000Hz,
                    curve.Level_1250Hz,
                    curve.Level_1600Hz,
                    curve.Level_2000Hz,
                    curve.Level_2500Hz,
                    curve.Level_3150Hz,
                    curve.Level_4000Hz,
                    curve.Level_5000Hz,
                    curve.Level_6300Hz,
                    curve.Level_8000Hz,
                    curve.Level_10000Hz,
                    curve.Level_12500Hz,
                    curve.Level_16000Hz,
                    curve.Level_20000Hz,
                    curve.Level_AWeightedBroadband,
                    curve.Level_ZWeightedBroadband
                    };

                Byte[] data = new Byte[values.Length * 2];
                int j = 0;
                for (int i = 0; i < values.Length; i++)
                {
                    data[j++] = (Byte)(values[i] & 0xff);
                    data[j++] = (Byte)((values[i] & 0xff00) >> 8);
                }
                InsertStudySoundCurve(StudyID, data);
            }
        }

        private void AddSLMStudyMeasurementToDB(Guid StudyID, int studyIndex, AddDBMeasurement DBCall)
        {
            ILoggingConfigInfo temp = logConfig;
            if (temp != null)
            {
                // The C minus A settings for meter indexes 0 and 1 are written for every study as
                // long as a logging setup exists.
                int cmlA = temp.FindMeasurementMeterInfo(0, 0, LoggingMeasurement.CMinusALeq);
                int cmlC = temp.FindMeasurementMeterInfo(0, 1, LoggingMeasurement.CMinusALeq );
                DBCall(StudyID, MeasurementIDs.CmLeqA, 0, cmlA);
                DBCall(StudyID, MeasurementIDs.CmLeqC, 0, cmlC);
            }
        }

        /// <summary>
        /// Writes the same kinds of results as the session summary, but for one study, using its
        /// own run time and its own overload and additional-info records.
        /// </summary>
        private void AddSLMStudySummaryToDB(Guid StudyID, int studyIndex, AddDBSummary DBCall)
        {
            SLMStudyObject s = Studies[studyIndex];
            if (olurs != null && olurs.Length > 0)
            {
                OLURObject o1 = olurs[studyIndex];
                int RunTicks = (int)s.RunTime;
                SummaryPercentHelper(StudyID, 0, MeasurementIDs.OLPercent, FilterIDs.OFF, RunTicks, (int)o1.Meter1Overload, DBCall);
                SummaryPercentHelper(StudyID, 1, MeasurementIDs.OLPercent, FilterIDs.OFF, RunTicks, (int)o1.Meter2Overload, DBCall);
                SummaryPercentHelper(StudyID, 0, MeasurementIDs.URPercent, FilterIDs.OFF, RunTicks, (int)o1.Meter1UnderRange, DBCall);
                SummaryPercentHelper(StudyID, 1, MeasurementIDs.URPercent, FilterIDs.OFF, RunTicks, (int)o1.Meter2UnderRange, DBCall);
            }

            if (ainfos != null && ainfos.Length > 0)
            {
                AdditionalInfoObject a = ainfos[studyIndex];
                // The upper-limit count is cast to int before the division, so whole seconds are
                // stored in tenths.
                SummaryTimeHelper(StudyID, 0, MeasurementIDs.ULtime, FilterIDs.OFF, (int)a.Meter1UpperLimitLevel / config.SampleCountPerSecond, DBCall);
                SummaryTimeHelper(StudyID, 1, MeasurementIDs.ULtime, FilterIDs.OFF, (int)a.Meter2UpperLimitLevel / config.SampleCountPerSecond, DBCall);
                SummaryIntegrationMeasurementHelper2(StudyID, 0, a.LDN_Accumulator.Value, FilterIDs.OFF, config, DBCall, 
                    (int)s.RunTime, MeasurementIDs.LDN);
                SummaryIntegrationMeasurementHelper2(StudyID, 0, a.CNEL_Accumulator.Value, FilterIDs.OFF, config, DBCall, 
                    (int)s.RunTime, MeasurementIDs.CNEL);
                int takRatio = ((configAinfo != null) && (configAinfo.TAKMAX3_Enabled)) ? 3 : 5;
                // The TAKT run count here is the run time in whole seconds, divided by a ratio of
                // 3 or 5.
                SummaryIntegrationMeasurementHelper2(StudyID, 0, a.TaktMaximal_Accumulator.Value, FilterIDs.OFF, config, 
                    DBCall, (int)(s.RunTime / config.SampleCountPerSecond) / takRatio, MeasurementIDs.Takt);
                
                // For a study, C minus A uses the additional-info record's LCA level instead of a
                // difference of averages. It is skipped when that level holds the SP_NAN marker.
                if (IsCMinusAEnabledInSession && a.LcaLevel != Word16.SP_NAN)
                {
                    DBCall(StudyID, MeasurementIDs.LCMinusA, -1, FilterIDs.NotSpecified, (int)(a.LcaLevel));
                }


            }


            // The study run time in whole seconds is written directly through DBCall for both
            // meters.
            DBCall(StudyID, MeasurementIDs.Rtime, 0, FilterIDs.OFF, (int)(s.RunTime / config.SampleCountPerSecond));
            DBCall(StudyID, MeasurementIDs.Rtime, 1, FilterIDs.OFF, (int)(s.RunTime / config.SampleCountPerSecond));
            SummaryMeasurementHelper(StudyID, 0, s.Meter1MinLevel, s.Meter1MinTime.Value, s.Meter1MaxLevel, s.Meter1MaxTime.Value, s.Meter1PeakLevel, s.Meter1PeakTime.Value, FilterIDs.OFF, DBCall, true);
            int Lavg;
            int Lavg2;
            bool reportresult1 = SummaryIntegrationMeasurementHelper(StudyID, 0, s.Meter1Accumulator.Value, FilterIDs.OFF, config, DBCall, (int)s.RunTime, out Lavg);
            SummaryMeasurementHelper(StudyID, 1, s.Meter2MinLevel, s.Meter2MinTime.Value, s.Meter2MaxLevel, s.Meter2MaxTime.Value, s.Meter2PeakLevel, s.Meter2PeakTime.Value, FilterIDs.OFF, DBCall, true);
            bool reportresult2 = SummaryIntegrationMeasurementHelper(StudyID, 1, s.Meter2Accumulator.Value, FilterIDs.OFF, config, DBCall, (int)s.RunTime, out Lavg2);
        }

        /// <summary>
        /// Writes one min, max and peak set and one integration set per band for this study's
        /// filter record. It returns early when there are no filters or the mode is not octave or
        /// third-octave.
        /// </summary>
        private void AddSLMStudyFilterSummaryToDB(Guid ID, int StudyIndex)
        {
            if (filters == null || filters[StudyIndex] == null) 
            {
                return;
            }

            SLMFilterDataObject s = filters[StudyIndex];

            SP_FilterIDPair[] pairs;
            if (this.config.MeterMode == (byte)SLMConfigurationObject.Mode.ThirdOctave)
            {
                pairs = new SP_FilterIDPair[] {
                    new SP_FilterIDPair(s.Measurement12_5Hz, FilterIDs.Hz12_5),
                    new SP_FilterIDPair(s.Measurement16Hz, FilterIDs.Hz16),
                    new SP_FilterIDPair(s.Measurement20Hz, FilterIDs.Hz20),
                    new SP_FilterIDPair(s.Measurement25Hz, FilterIDs.Hz25),
                    new SP_FilterIDPair(s.Measurement31_5Hz, FilterIDs.Hz31_5),
                    new SP_FilterIDPair(s.Measurement40Hz, FilterIDs.Hz40),
                    new SP_FilterIDPair(s.Measurement50Hz, FilterIDs.Hz50),
                    new SP_FilterIDPair(s.Measurement63Hz, FilterIDs.Hz63),
                    new SP_FilterIDPair(s.Measurement80Hz, FilterIDs.Hz80),
                    new SP_FilterIDPair(s.Measurement100Hz, FilterIDs.Hz100),
                    new SP_FilterIDPair(s.Measurement125Hz, FilterIDs.Hz125),
                    new SP_FilterIDPair(s.Measurement160Hz, FilterIDs.Hz160),
                    new SP_FilterIDPair(s.Measurement200Hz, FilterIDs.Hz200),
                    new SP_FilterIDPair(s.Measurement250Hz, FilterIDs.Hz250),
                    new SP_FilterIDPair(s.Measurement315Hz, FilterIDs.Hz315),
                    new SP_FilterIDPair(s.Measurement400Hz, FilterIDs.Hz400),
                    new SP_FilterIDPair(s.Measurement500Hz, FilterIDs.Hz500),
                    new SP_FilterIDPair(s.Measurement630Hz, FilterIDs.Hz630),
                    new SP_FilterIDPair(s.Measurement800Hz, FilterIDs.Hz800),
                    new SP_FilterIDPair(s.Measurement1000Hz, FilterIDs.Hz1000),
                    new SP_FilterIDPair(s.Measurement1250Hz, FilterIDs.Hz1250),
                    new SP_FilterIDPair(s.Measurement1600Hz, FilterIDs.Hz1600),
                    new SP_FilterIDPair(s.Measurement2000Hz, FilterIDs.Hz2000),
                    new SP_FilterIDPair(s.Measurement2500Hz, FilterIDs.Hz2500),
                    new SP_FilterIDPair(s.Measurement3150Hz, FilterIDs.Hz3150),
                    new SP_FilterIDPair(s.Measurement4000Hz, FilterIDs.Hz4000),
                    new SP_FilterIDPair(s.Measurement5000Hz, FilterIDs.Hz5000),
                    new SP_FilterIDPair(s.Measurement6300Hz, FilterIDs.Hz6300),
                    new SP_FilterIDPair(s.Measurement8000Hz, FilterIDs.Hz8000),
                    new SP_FilterIDPair(s.Measurement10000Hz, FilterIDs.Hz10000),
                    new SP_FilterIDPair(s.Measurement12500Hz, FilterIDs.Hz12500),
                    new SP_FilterIDPair(s.Measurement16000Hz, FilterIDs.Hz16000),
                    new SP_FilterIDPair(s.Measurement20000Hz, FilterIDs.Hz20000)
                };
            }
            else if (this.config.MeterMode == (byte)SLMConfigurationObject.Mode.SingleOctave)
            {
                pairs = new SP_FilterIDPair[] {
                    new SP_FilterIDPair(s.Measurement16Hz, FilterIDs.Hz16),
                    new SP_FilterIDPair(s.Measurement31_5Hz, FilterIDs.Hz31_5),
                    new SP_FilterIDPair(s.Measurement63Hz, FilterIDs.Hz63),
                    new SP_FilterIDPair(s.Measurement125Hz, FilterIDs.Hz125),
                    new SP_FilterIDPair(s.Measurement250Hz, FilterIDs.Hz250),
                    new SP_FilterIDPair(s.Measurement500Hz, FilterIDs.Hz500),
                    new SP_FilterIDPair(s.Measurement1000Hz, FilterIDs.Hz1000),
                    new SP_FilterIDPair(s.Measurement2000Hz, FilterIDs.Hz2000),
                    new SP_FilterIDPair(s.Measurement4000Hz, FilterIDs.Hz4000),
                    new SP_FilterIDPair(s.Measurement8000Hz, FilterIDs.Hz8000),
                    new SP_FilterIDPair(s.Measurement16000Hz, FilterIDs.Hz16000)
                };
            }
            else
            {
                return;
            }

            foreach (SP_FilterIDPair pair in pairs)
            {
                SummaryMeasurementHelper(ID, 0, pair.Filter.MinLevel, DateTime.Now, pair.Filter.MaxLevel, DateTime.Now, pair.Filter.PeakLevel, DateTime.Now, pair.FilterID, AddStudySummaryValue, false);
                int lAvg;
                // The band's integration uses this study's own run ticks, not the session total.
                SummaryIntegrationMeasurementHelper(ID, 0, pair.Filter.Accumulator.Value, pair.FilterID, config,
                    AddStudySummaryValue, (int)Studies[StudyIndex].RunTime, out lAvg);
            }
        }

        /// <summary>
        /// Adds the accumulator values for the SLM to the database.
        /// </summary>
        /// <param name="ID">Study's GUID.</param>
        /// <param name="StudyIndex">Index into filter measurements.</param>
        /// <param name="DBCall">Function delegate to call to insert accumulators into database.</param>
        private void AddAccumulatorsToDB(Guid ID, int StudyIndex, AddDBAccumulator DBCall)
        {
            // Band wideband is always FilterIDs.BroadBand for SPL
            // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
            // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
            DBCall(ID, MeasurementIDs.NotApplicable, 0, FilterIDs.OFF, Studies[StudyIndex].Meter1Accumulator.Value);
            // The meter 1 broadband accumulator is filed under BroadBand and the meter 2 one under
            // SinglePointWeighting.
            DBCall(ID, MeasurementIDs.NotApplicable, 1, FilterIDs.NotSpecified, Studies[StudyIndex].Meter2Accumulator.Value);

            MIREVEX.BaseDAL.Accumulator aone = MIREVEX.BaseDAL.Accumulator.MakeAccumulator(Studies[StudyIndex].Meter1Accumulator.Value);
            decimal leqa = aone.AccumulatorValue;

            MIREVEX.BaseDAL.Accumulator aTwo = MIREVEX.BaseDAL.Accumulator.MakeAccumulator(Studies[StudyIndex].Meter2Accumulator.Value);
            decimal leqLin = aTwo.AccumulatorValue;

            // Ldn, CNEL and TAKT accumulators are stored for each enabled option. All of them go
            // under meter 0 and SinglePointWeighting.
            if (configAinfo != null && ainfos != null && ainfos.Length > 0)
            {
                if (configAinfo.LDN_Enabled)
                {
                    // Band wideband is always FilterIDs.BroadBand for SPL
                    // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
                    // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
                    DBCall(ID, MeasurementIDs.LDN, 0, FilterIDs.NotSpecified, ainfos[StudyIndex].LDN_Accumulator.Value);
                }
                if (configAinfo.CNEL_Enabled)
                {
                    // Band wideband is always FilterIDs.BroadBand for SPL
                    // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
                    // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
                    DBCall(ID, MeasurementIDs.CNEL, 0, FilterIDs.NotSpecified, ainfos[StudyIndex].CNEL_Accumulator.Value);
                }
                if (configAinfo.TAKMAX3_Enabled || configAinfo.TAKMAX5_Enabled)
                {
                    // Band wideband is always FilterIDs.BroadBand for SPL
                    // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
                    // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
                    DBCall(ID, MeasurementIDs.Takt, 0, FilterIDs.NotSpecified, ainfos[StudyIndex].TaktMaximal_Accumulator.Value);
                }
            }

            if (filters == null || filters.Length <= 0 || filters[StudyIndex] == null) 
            {
                return;
            }
            SLMFilterDataObject s = filters[StudyIndex];

            SP_FilterIDPair[] pairs;
            if (this.config.MeterMode == (byte)SLMConfigurationObject.Mode.ThirdOctave)
            {
                pairs = new SP_FilterIDPair[] {
                    new SP_FilterIDPair(s.Measurement12_5Hz, FilterIDs.Hz12_5),
                    new SP_FilterIDPair(s.Measurement16Hz, FilterIDs.Hz16),
                    new SP_FilterIDPair(s.Measurement20Hz, FilterIDs.Hz20),
                    new SP_FilterIDPair(s.Measurement25Hz, FilterIDs.Hz25),
                    new SP_FilterIDPair(s.Measurement31_5Hz, FilterIDs.Hz31_5),
                    new SP_FilterIDPair(s.Measurement40Hz, FilterIDs.Hz40),
                    new SP_FilterIDPair(s.Measurement50Hz, FilterIDs.Hz50),
                    new SP_FilterIDPair(s.Measurement63Hz, FilterIDs.Hz63),
                    new SP_FilterIDPair(s.Measurement80Hz, FilterIDs.Hz80),
                    new SP_FilterIDPair(s.Measurement100Hz, FilterIDs.Hz100),
                    new SP_FilterIDPair(s.Measurement125Hz, FilterIDs.Hz125),
                    new SP_FilterIDPair(s.Measurement160Hz, FilterIDs.Hz160),
                    new SP_FilterIDPair(s.Measurement200Hz, FilterIDs.Hz200),
                    new SP_FilterIDPair(s.Measurement250Hz, FilterIDs.Hz250),
                    new SP_FilterIDPair(s.Measurement315Hz, FilterIDs.Hz315),
                    new SP_FilterIDPair(s.Measurement400Hz, FilterIDs.Hz400),
                    new SP_FilterIDPair(s.Measurement500Hz, FilterIDs.Hz500),
                    new SP_FilterIDPair(s.Measurement630Hz, FilterIDs.Hz630),
                    new SP_FilterIDPair(s.Measurement800Hz, FilterIDs.Hz800),
                    new SP_FilterIDPair(s.Measurement1000Hz, FilterIDs.Hz1000),
                    new SP_FilterIDPair(s.Measurement1250Hz, FilterIDs.Hz1250),
                    new SP_FilterIDPair(s.Measurement1600Hz, FilterIDs.Hz1600),
                    new SP_FilterIDPair(s.Measurement2000Hz, FilterIDs.Hz2000),
                    new SP_FilterIDPair(s.Measurement2500Hz, FilterIDs.Hz2500),
                    new SP_FilterIDPair(s.Measurement3150Hz, FilterIDs.Hz3150),
                    new SP_FilterIDPair(s.Measurement4000Hz, FilterIDs.Hz4000),
                    new SP_FilterIDPair(s.Measurement5000Hz, FilterIDs.Hz5000),
                    new SP_FilterIDPair(s.Measurement6300Hz, FilterIDs.Hz6300),
                    new SP_FilterIDPair(s.Measurement8000Hz, FilterIDs.Hz8000),
                    new SP_FilterIDPair(s.Measurement10000Hz, FilterIDs.Hz10000),
                    new SP_FilterIDPair(s.Measurement12500Hz, FilterIDs.Hz12500),
                    new SP_FilterIDPair(s.Measurement16000Hz, FilterIDs.Hz16000),
                    new SP_FilterIDPair(s.Measurement20000Hz, FilterIDs.Hz20000)
                };
            }
            else if (this.config.MeterMode == (byte)SLMConfigurationObject.Mode.SingleOctave)
            {
                pairs = new SP_FilterIDPair[] {
                    new SP_FilterIDPair(s.Measurement16Hz, FilterIDs.Hz16),
                    new SP_FilterIDPair(s.Measurement31_5Hz, FilterIDs.Hz31_5),
                    new SP_FilterIDPair(s.Measurement63Hz, FilterIDs.Hz63),
                    new SP_FilterIDPair(s.Measurement125Hz, FilterIDs.Hz125),
                    new SP_FilterIDPair(s.Measurement250Hz, FilterIDs.Hz250),
                    new SP_FilterIDPair(s.Measurement500Hz, FilterIDs.Hz500),
                    new SP_FilterIDPair(s.Measurement1000Hz, FilterIDs.Hz1000),
                    new SP_FilterIDPair(s.Measurement2000Hz, FilterIDs.Hz2000),
                    new SP_FilterIDPair(s.Measurement4000Hz, FilterIDs.Hz4000),
                    new SP_FilterIDPair(s.Measurement8000Hz, FilterIDs.Hz8000),
                    new SP_FilterIDPair(s.Measurement16000Hz, FilterIDs.Hz16000)
                };
            }
            else
            {
                return;
            }

            // One raw accumulator is stored per band, under meter 0, in the same band order as the
            // summaries.
            foreach (SP_FilterIDPair pair in pairs)
            {
                // Band wideband is always FilterIDs.BroadBand for SPL
                // so set wideband meter1 FilterIDs = FilterIDs.BroadBand
                // set wideband meter2 FilterIDs = FilterIDs.SinglePointWeighting
                DBCall(ID, MeasurementIDs.NotApplicable, 0, pair.FilterID, pair.Filter.Accumulator.Value );
            }
        }

        /// <summary>
        /// The four results of one decay curve are filed under meter 0 and the curve's frequency
        /// index cast to a filter id.
        /// </summary>
        private void AddReverbStudySummaryToDB(Guid StudyID, AddDBSummary DBCall, ReverbDecayCurveObject rdc)
        {
            DBCall(StudyID, MeasurementIDs.ReverbMeasure, 0, (FilterIDs) rdc.FrequencyIndex, rdc.Measure);
            DBCall(StudyID, MeasurementIDs.ReverbRValue, 0, (FilterIDs) rdc.FrequencyIndex , rdc.RValue);
            DBCall(StudyID, MeasurementIDs.ReverbT60, 0, (FilterIDs)rdc.FrequencyIndex, rdc.T60);
            DBCall(StudyID, MeasurementIDs.ReverbThreshold, 0, (FilterIDs)rdc.FrequencyIndex, rdc.Threshold);
        }


        #region Special access functions - for instances where base function use causes incorrect table usage.
        /// <summary>
        /// Insert a reverb decay curve into the database.
        /// </summary>
        /// <param name="QS_StudyID">Study in the database to add the curve to.</param>
        /// <param name="curve">Decay curve values to add to a database.</param>
        protected void InsertStudyReverbDecayCurve(Guid QS_StudyID, int samplingFreq, FilterIDs filterID,
            int regressionEnd, bool deleted, ushort[] curve)
        {
            // Each 16-bit sample is stored with its low byte first, so 0x1234 becomes 0x34 then
            // 0x12.
            byte[] data = new byte[curve.Length * 2];
            int source = 0;
            int dest = 0;

            while (source < curve.Length)
            {
                data[dest] = (byte)(curve[source] & 0xff);
                data[dest + 1] = (byte) ((curve[source] >> 8) & 0xff);
                source++;
                dest += 2;
            }
            
            // _currentTable must be a SoundProTables, the type BlankTables returns. Any other type
            // throws InvalidCastException here.
            SoundProTables tables = (SoundProTables)_currentTable;
            // regressionEnd fills two columns of the row, and so does the inverted deleted flag.
            tables.tblReverbDecayCurve.AddtblReverbDecayCurveRow(QS_StudyID, samplingFreq, (int) filterID, regressionEnd, 
                regressionEnd, !deleted, !deleted, data);
        }

        /// <summary>
        /// Insert an impulse response curve into the database.
        /// </summary>
        /// <param name="QS_StudyID">Study in the database to add the curve to.</param>
        /// <param name="samplingFreq">Sampling frequency for the filter.</param>
        /// <param name="filterID">Filter the curve belongs to.</param>
        /// <param name="regressionEnd">Regression point sample.</param>
        /// <param name="curve">Impulse response curve values being inserted into the database.</param>
        protected void InsertStudyImpulseResponseCurve(Guid QS_StudyID, int samplingFreq, FilterIDs filterID,
            int regressionEnd, ushort[] curve)
        {
            // Samples are packed low byte first, exactly as for decay curves.
            byte[] data = new byte[curve.Length * 2];
            int source = 0;
            int dest = 0;

            while (source < curve.Length)
            {
                data[dest] = (byte)(curve[source] & 0xff);
                data[dest + 1] = (byte)((curve[source] >> 8) & 0xff);
                source++;
                dest += 2;
            }

            // The cast rule is the same as for decay curves: the current table set must be
            // SoundProTables.
            SoundProTables tables = (SoundProTables)_currentTable;
            tables.tblImpulseResponseCurve.AddtblImpulseResponseCurveRow(QS_StudyID, samplingFreq, (int)filterID,
                regressionEnd, regressionEnd, data);
        }

        /// <summary>
        /// Insert a sound curve into the database.
        /// </summary>
        /// <param name="QS_StudyID">Study in the database to add the curve to.</param>
        /// <param name="Data">Sound curve values to add to a database.</param>
        protected void InsertStudySoundCurve(Guid QS_StudyID, byte[] Data)
        {
            SoundProTables tables = (SoundProTables)_currentTable;
            tables.tblStudySoundCurve.AddtblStudySoundCurveRow(QS_StudyID, Data);
        }

        protected void AddStudySpeechIntelligibilityTransferFunction(Guid StudyID, int SpeechIntelligibilityMethodID, byte[] Data, short QCFlags)
        {
            // This uses an as cast, so a table set of another type gives null, and the next line
            // then throws NullReferenceException rather than InvalidCastException.
            var tab = _currentTable as SoundProTables;
            tab.tblSpeechIntelligibilityTransferFunction.AddtblSpeechIntelligibilityTransferFunctionRow(StudyID, SpeechIntelligibilityMethodID, Data, QCFlags);
        }

        protected void AddStudySpeechIntelligibilityBackgroundNoiseElement(Guid StudyID, int Meter, FilterIDs FilterID, int Level, int WeightingID)
        {
            var tab = _currentTable as SoundProTables;
            // The filter id is stored as its integer value, with the weighting code taken from the
            // meter the level is filed under.
            tab.tblSpeechIntelligibilityBackgroundNoise.AddtblSpeechIntelligibilityBackgroundNoiseRow(StudyID, Meter, (int) FilterID, Level, WeightingID);
        }

        #endregion
    }
}
