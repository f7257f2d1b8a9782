/*
 * Converts a parsed Edge sound level meter file, given as a list of SES objects, into database
 * sessions, studies, setup parameters, summaries and logged measurement streams. BuildDataSet
 * checks the configuration objects and caches them in fields. For each StudyMapping entry it then
 * switches to that entry's table set and log manager and calls BuildEdgeDerivedObjects to assemble
 * the session, the per-meter summaries and the decoded log records. The results are written
 * through the base-class database calls. The derived fields (_studiesEdge, _meterSummaries,
 * _sessionSummaries, _studyDataLogs, _flagListsByStudy) are rebuilt for each entry and must be
 * filled before AddEdgeSessionSummaryToDB and AddEdgeStudies read them. A C minus A measurement is
 * derived from the first two meters' averages when the meter configuration allows it.
 */
using DMS.DataTables;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using BralaNex.Diagnostics;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.SESObjectLibrary;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseModule.DataFiles;
using MIREVEX.CommonClasses;
using MIREVEX.EdgeParserObjects;

namespace MIREVEX.EdgeModule
{
    /// <summary>
    /// Edge parser built on AcousticSessionParser. BuildDataSet fills the instance fields, and the
    /// private methods read them in a fixed order.
    /// </summary>
    public class EdgeSessionParser : AcousticSessionParser
    {
        #region private members

        /// <summary>
        /// Bit masks for the status word that opens each logged record, applied after its two bytes
        /// are swapped. Only Overload is tested in this class.
        /// </summary>
        private enum LogFlagDef
        {
            Overload = 0x0001,
            MeterOneReal = 0x0002,
            MeterTwoReal = 0x0004
        }

        /// <summary>
        /// Trace switch shared by all instances. Its level decides which of the info, warning,
        /// verbose and super-verbose trace lines below are written.
        /// </summary>
        private static readonly BralaNex.Diagnostics.ExTraceSwitch trace =
            new BralaNex.Diagnostics.ExTraceSwitch("EdgeDownloadTraceSwitch", "MIREVEX.EdgeModule.EdgeSessionParser File Download Traces.");
        /// <summary>
        /// Allowed range for the number of MeterConfigObject entries in a native file. The legacy
        /// migration path always creates exactly MIN_NUMBER_OF_METERS meters.
        /// </summary>
        private static readonly int MIN_NUMBER_OF_METERS = 2;
        private static readonly int MAX_NUMBER_OF_METERS = 3;

        /// <summary>
        /// Added to every min, max and peak time before UTC conversion. The constructor sets it to
        /// zero, and nothing in this class changes it afterwards.
        /// </summary>
        private System.TimeSpan _timeOffset;

        /// <summary>
        /// Sample value that marks a logged point as invalid. The short constant has the same bit
        /// pattern, -32768, so signed samples can be compared without casting.
        /// </summary>
        private const ushort InvalidSamplePoint = 0x8000;
        private const short InvalidSamplePointShort = unchecked((short)InvalidSamplePoint);
        /// <summary>
        /// Meter floor in tenths, used when the file has no MicrophoneObject. It is stored as is in
        /// the MeterFloor parameter and divided by ten (58.0) for the accumulator.
        /// </summary>
        private const int MicrophoneFloorDefault = 580;
        /// <summary>
        /// Number of 16-bit words read from each LoggingDataObject. It is also the divisor when
        /// working out how many of those objects a study should contain.
        /// </summary>
        private const int EdgeMaxDataInLdo = 32762;
        /// <summary>
        /// Flag value stored with a log record whose status word has the Overload bit set.
        /// </summary>
        private const ushort OverloadDataFlag = 2;

        private RevisionObject _rev;
        private SerialNumberObject _sno;
        private SLMConfig2Object _slmConfig;
        /// <summary>
        /// Per-meter configuration in file order, filled by BuildDataSet or
        /// MigrateSLMConfigurationObject. Index 0 is treated as meter 1 everywhere. The list count
        /// drives the log layout and setup loops.
        /// </summary>
        private List<MeterConfigObject> _meterConfig = new List<MeterConfigObject>();
        private MeterFeaturesObject _mtrFtr;
        private ILoggingConfigInfo _logConfig;
        private MicrophoneObject _mic;

        private PsuedoSessionObject _edgeSession;
        /// <summary>
        /// Selected studies of the current mapping entry, indexed by their position in the
        /// selection. Set by CreateEdgeSession.
        /// </summary>
        private StudyInfoObject[] _studiesEdge;
        private List<CalibrationObject> _calObjectList;
        private List<CalibrationVerificationObject> _calVerList;
        private List<SLMNamesObject> _slmNames;
        /// <summary>
        /// Grid indexed [study position][MeterNumber - 1], built by CreateEdgeSession and folded
        /// per meter into _sessionSummaries.
        /// </summary>
        private MeterSummaryObject[][] _meterSummaries;
        private EdgeSessionMeterSummaryObject[] _sessionSummaries;
        /// <summary>
        /// Highest MeterNumber among the selected meter summaries. It also sets the length of
        /// _sessionSummaries and of each row of _meterSummaries.
        /// </summary>
        private ushort _edgeMeterCount;
        private GPSLocationObject[] _gps;

        /// <summary>
        /// Status words of each study's logged records, keyed by study position. BuildLoggedRecords
        /// fills it, AddEdgeStudies reads it, and BuildDataSet clears it for each mapping entry.
        /// </summary>
        private Dictionary<int, RLEList> _flagListsByStudy = new Dictionary<int, RLEList>();
        /// <summary>
        /// One list of logged measurements per study position. It is not built when the file has no
        /// LoggingConfigObject.
        /// </summary>
        private List<LoggedMeasurement>[] _studyDataLogs;

        /// <summary>
        /// Decided once per file by GetIsCMinusAEnabledInSession. It controls whether the derived C
        /// minus A summaries and log stream are produced.
        /// </summary>
        private bool _isCMinusAEnabledInSession;

        /// <summary>
        /// Edge_eg_5 for the EdgeNoise and EdgeOctave personalities and Edge otherwise. It decides
        /// whether weightings are written per meter and whether the CMinusAEnabled parameter is
        /// written.
        /// </summary>
        private DeviceModelTypes _deviceModel;
        #endregion

        public EdgeSessionParser(LogNotificationMessageCallback callback)
            : base(callback)
        {
            _timeOffset = new System.TimeSpan(0); // time set at end of session, no need for adjustment
        }

        #region Overridden properties and methods

        /// <summary>
        /// Gives the base class a fresh EdgeTables set whenever it asks for blank tables.
        /// </summary>
        protected override DMSDataSet BlankTables
        {
            get { return new EdgeTables(); }
        }

        /// <summary>
        /// Entry point. It requires a serial number object, an SLM configuration in SLM mode, meter
        /// features with an Edge personality and a revision object, and throws SESException for any
        /// that is missing or wrong. It then writes one database session per StudyMapping entry.
        /// Order matters: _meterConfig and _mtrFtr must be set before GetIsCMinusAEnabledInSession
        /// reads them.
        /// </summary>
        public override void BuildDataSet(string fileName, List<SESObject> objList)
        {
            List<StudyInfoObject> StudyList = SESParser.FindMultipleObjects<StudyInfoObject>(objList);
            // With no mapping supplied, CreateBlankEntry builds one from all studies found in the
            // file.
            if (StudyMapping == null || StudyMapping.Count == 0)
            {
                StudyMapping = StudyMapping.CreateBlankEntry(StudyList);
            }
           ExTrace.WriteLineIf(trace.TraceInfo, "Extracting session");

            // get the serial number
            _sno = SESParser.FindSingleObject<SerialNumberObject>(objList);
            if (_sno == null)   // This one is not optional
            {
                throw new SESException("No SerialNumberObject in file.  File name: " + FileName);
            }

            // Get SLM config
            SLMConfigurationObject olddata = SESParser.FindSingleObject<SLMConfigurationObject>(objList);

            // MektronIII use config2 object  this workaround for MektronI conversion
            // which uses SLMConfigurationObject
            if (olddata == null)
            {
                // Native path: the newer config object plus two or three MeterConfigObject
                // entries, which are copied into _meterConfig in file order.
                _slmConfig = SESParser.FindSingleObject<SLMConfig2Object>(objList);
                if (_slmConfig == null)
                {
                    throw new SESException("No SLMConfigObject or SLMConfig2Object in file.  File name: " + FileName);
                }

                List<MeterConfigObject> cfgList = SESParser.FindMultipleObjects<MeterConfigObject>(objList);
                int cfgListCount = cfgList.Count;
                // Example: a file with one or four MeterConfigObject entries is rejected, while
                // two or three pass.
                if (cfgListCount < MIN_NUMBER_OF_METERS || cfgListCount > MAX_NUMBER_OF_METERS)
                {
                    throw new SESException("Incorrect number of MeterConfigObject objects in file.  File name: " + FileName);
                }
                for (int index = 0; index < cfgList.Count; ++index)
                {
                    _meterConfig.Add(cfgList[index]);
                }
            }
            else
            {
                // Legacy path: builds _slmConfig and two meter configs from the older object.
                MigrateSLMConfigurationObject(olddata);
            }
            
            // Any other meter mode, including the octave modes, stops the conversion here before
            // anything is written.
            if (_slmConfig.MeterMode != (byte) MeterMode.Slm)
            {
                throw new SESException("Meter mode not set to SLM in Edge file.   File name: " + FileName);
            }

            // Get the calibration list
            _calObjectList = SESParser.FindMultipleObjects<CalibrationObject>(objList);
            _calVerList = SESParser.FindMultipleObjects<CalibrationVerificationObject>(objList);
            // Removes repeated calibration dates before the records are inserted for each session
            // below.
            CleanUpCalibrationRecords();

            // Meter-Features Object - required in EDGE
            _mtrFtr = SESParser.FindSingleObject<MeterFeaturesObject>(objList);
            if (_mtrFtr == null)
            {
                throw new SESException("No MeterFeaturesObject in file.  File name: " + FileName);
            }

            // Only the three Edge personalities are accepted. Any other value throws.
            if (_mtrFtr.Personality != (byte)SLMPersonalities.EdgeNoise && 
                _mtrFtr.Personality != (byte)SLMPersonalities.Edge && 
                _mtrFtr.Personality != (byte)SLMPersonalities.EdgeOctave)
            {
                throw new SESException("MeterFeaturesObject personality not set to Edge in Edge file.  File name: " + FileName);
            }
                  
            // Set device model based off features values
            _deviceModel = _mtrFtr.Personality == (byte)SLMPersonalities.EdgeNoise ||
                _mtrFtr.Personality == (byte)SLMPersonalities.EdgeOctave
                ? DeviceModelTypes.Edge_eg_5 : DeviceModelTypes.Edge;
            // Reads _meterConfig and _mtrFtr, both of which are set above.
            _isCMinusAEnabledInSession = GetIsCMinusAEnabledInSession(_deviceModel);

            // Slm names - for setup notes
            _slmNames = SESParser.FindMultipleObjects<SLMNamesObject>(objList);

            // Microphone is optional
            _mic = SESParser.FindSingleObject<MicrophoneObject>(objList);

            // Gps is optional
            List<GPSLocationObject> gpslocs = SESParser.FindMultipleObjects<GPSLocationObject>(objList);
            // Becomes an empty array when no GPS objects exist, so the lookup in AddEdgeStudies
            // simply finds no match.
            _gps = gpslocs.ToArray();

            // Revision number(for Mektronendian compatibility)
            _rev = SESParser.FindSingleObject<RevisionObject>(objList);
            if (_rev == null)   // This one is not optional
            {
                throw new SESException("No RevisionObject in file.  File name: " + FileName);
            }

            // Setup data set lists
            for (int i = 1; i < StudyMapping.Count; ++i)    // set to 1 since it was created already
            {
                // Adds one table set and one log manager for each mapping entry after the first,
                // so both lists line up with StudyMapping by index.
                WorkingDataSets.Add(new EdgeTables());
                ManageLogData lm = new ManageLogData();
                LogManagerList.Add(lm);
            }
            // Now use the data
            for (int index = 0; index < StudyMapping.Count; ++index)
            {
                SessionConversionInfo info = StudyMapping[index];

                // Points the base class at this entry's table set and log manager. The previous
                // manager is finished before the switch.
                _currentTable = WorkingDataSets[index];
                _logManager.FinishUp();
                _logManager = LogManagerList[index];

                // Serial number combined with firmware revision and model. It is used for the
                // session record and for the default session name.
                string devSerialNumber = GetDeviceSerialNumber(_sno.SerialNumber, _rev.FirmwareRevision, _deviceModel);
                string sessionName = info.NewSessionName;
                // With no requested name, the file name is used if it contains the device serial
                // number. Otherwise the name has the form serial_YYYYMMDD_HHMMSS, taken from the
                // local clock at conversion time.
                if(string.IsNullOrEmpty(sessionName))
                {
                    string pathTest = Path.GetFileNameWithoutExtension(FileName);
                    if (pathTest.IndexOf(devSerialNumber) < 0)
                    {
                        sessionName = devSerialNumber;
                        sessionName += "_";
                        System.DateTime now = System.DateTime.Now;
                        sessionName += string.Format("{0:0000}{1:00}{2:00}_", now.Year, now.Month, now.Day);
                        sessionName += string.Format("{0:00}{1:00}{2:00}", now.Hour, now.Minute, now.Second);
                        ExTrace.WriteLineIf(trace.TraceError, "Serial number not found in file path.   Forcing session name: " + sessionName);
                    }
                    else
                    {
                        sessionName = pathTest;
                    }
                }

                // Flag lists belong to one mapping entry. Clearing them leaves the study-position
                // keys free for BuildLoggedRecords, whose Dictionary.Add would throw on a repeated
                // key.
                _flagListsByStudy.Clear();

                // Create studies to process
                var studies = new List<StudyInfoObject>();
                // StudyIndex values index into StudyList, which holds every study found in the
                // file.
                foreach (var studyIndex in info.StudyConversion)
                {
                    // We know that no studies were filtered for edge
                    studies.Add(StudyList[studyIndex.StudyIndex]);
                }

                // Builds _edgeSession, the per-study and per-session meter summaries and the
                // decoded logs for just these studies.
                BuildEdgeDerivedObjects(fileName, objList, studies);

                // Session start and stop come from CreateEdgeSession: the first study's start and
                // the end of the last study.
                Guid sessionID = AddSessionToDatabase(devSerialNumber, 0, sessionName, string.Empty, _edgeSession.StartTime, _edgeSession.StopTime);
                AddSessionParameter(sessionID, ParameterIDs.SessionDeviceFirmwareRev, -1, _rev.FirmwareRevision);
                AddEdgeSetupToDB(sessionID);
                SetFeatureCode(sessionID, _mtrFtr.Features);

                // insert calibration records into database
                if (_calObjectList != null)
                {
                    foreach (CalibrationObject cal in _calObjectList)
                    {
                        // Bad records can show up occasionally
                        try
                        {
                            // Level-zero records are skipped. A V2 record also carries a level
                            // delta. An exception from one record is traced, and only that record
                            // is dropped.
                            if (cal.Level != 0)
                            {
                                CalibrationObjectV2 calV2 = cal as CalibrationObjectV2;
                                if (calV2 != null)
                                {
                                    InsertCalibration(sessionID, false, calV2.Date.Value, string.Empty, -1, (int)calV2.Level, -1, -1, (int)calV2.LevelDelta, 0);
                                }
                                else
                                {
                                    InsertCalibration(sessionID, false, cal.Date.Value, string.Empty, -1, (int)cal.Level);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            ExTrace.WriteLineIf(trace.TraceWarning, "Ignoring bad calibration object: " + ex.Message);
                        }
                    }
                }

                // Session summaries go in before the studies. AddEdgeStudies then consumes and
                // empties the decoded logs.
                AddEdgeSessionSummaryToDB(sessionID, _edgeSession, _sessionSummaries, new AddDBSummary(AddSessionSummaryValue), _isCMinusAEnabledInSession);
                AddEdgeStudies(sessionID, _isCMinusAEnabledInSession, info.StudyConversion);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Drops any calibration record whose date equals the date of the record just before it in
        /// list order. Example: dates A, A, B, A leave A, B, A, because only neighbours are
        /// compared. Removal happens after each scan, so the list is not changed while it is being
        /// enumerated.
        /// </summary>
        private void CleanUpCalibrationRecords()
        {
            var lastDate = System.DateTime.MinValue;
            var calibsToDelete = new List<CalibrationObject>();

            foreach (CalibrationObject cal in _calObjectList)
            {
                var current = cal.Date.Value;
                if (System.DateTime.Compare(current, lastDate) == 0)
                {
                    calibsToDelete.Add(cal);
                }
                lastDate = current;
            }

            foreach (var cal in calibsToDelete)
            {
                _calObjectList.Remove(cal);
            }

            // Applies the same neighbour check to verification records, starting again from
            // MinValue.
            lastDate = System.DateTime.MinValue;
            {
                var verifyToDelete = new List<CalibrationVerificationObject>();
                foreach (CalibrationVerificationObject cal in _calVerList)
                {
                    var current = cal.Date.Value;
                    if (System.DateTime.Compare(current, lastDate) == 0)
                    {
                        verifyToDelete.Add(cal);
                    }
                    lastDate = current;
                }

                foreach (var cal in verifyToDelete)
                {
                    _calVerList.Remove(cal);
                }
            }
        }

        /// <summary>
        /// Builds the pseudo session from the selected studies and arranges their meter summaries
        /// into _meterSummaries. Studies are stored by position, and RunTimeTicks becomes the sum
        /// of their RunTime values in sample ticks. Start and stop times are set at the end from
        /// the first and last stored studies.
        /// </summary>
        private void CreateEdgeSession(List<StudyInfoObject> selectedStudies, List<SESObject> objList)
        {
            _edgeSession = GetEmptyStructure<PsuedoSessionObject>();
            _edgeSession.StudyCount = selectedStudies.Count();
            _edgeSession.RunTimeTicks = 0;
            _studiesEdge = new StudyInfoObject[_edgeSession.StudyCount];

            int i = 0; int tag;
            foreach (StudyInfoObject sty in selectedStudies)
            {
                // The slot is the study's position in selectedStudies, not its StudyTag field.
                tag = i++;
                if (tag >= _edgeSession.StudyCount)
                {
                    throw new SESException("Got STUDY object StudyTag value greater than study object count.  File name: " + this.FileName);
                }
                if (_studiesEdge[tag] != null)
                {
                    throw new SESException("Got duplicate StudyTag in study objects.  File name: " + this.FileName);
                }
                // Each study's start time is checked before the study is stored.
                ValidateDateTime(sty.StartTime.Value, "Start Time", tag);
                _studiesEdge[tag] = sty;
                _edgeSession.RunTimeTicks += (int)sty.RunTime;
            }

            _edgeMeterCount = 0;

            // Get once since it cannot change within a function
            var selectedStudyTags = selectedStudies.Select(s => s.StudyTag);

            // selectedStudyTags is a deferred LINQ query, so it is enumerated again for every
            // meter summary examined below.
            List<MeterSummaryObject> meterSummaries = new List<MeterSummaryObject>();
            Type meterSummaryType = typeof(MeterSummaryObject);
            // find the Meter Summary Objects and store them
            for (int meter = 0; meter < objList.Count; ++meter)
            {
                SESObject so = objList[meter];
                // Keeps only the meter summaries whose StudyTag matches a selected study. The
                // first match ends the inner loop.
                if (meterSummaryType.IsInstanceOfType(so))
                {
                    MeterSummaryObject mso = (MeterSummaryObject)so;

                    // ignore all metersummaryobjects in the file that are not selected studies
                    foreach (var studyTag in selectedStudyTags)
                    {
                        if (studyTag == mso.StudyTag)
                        {
                            meterSummaries.Add(mso);
                            // we found it, move on to next meter summary
                            break;
                        }
                    }
                }
            }

            // A file with none of the selected studies' summaries is rejected.
            if (meterSummaries.Count() == 0)
            {
                throw new SESException("No MeterSummaryObject in file.  File name: " + this.FileName);
            }

            MeterSummaryObject[] m = new MeterSummaryObject[meterSummaries.Count()];
            for (int j = 0; j < meterSummaries.Count(); ++j)
            {
                m[j] = meterSummaries.ElementAt(j);
                // The meter count is the highest MeterNumber seen, not the number of distinct
                // meters.
                if (m[j].MeterNumber > _edgeMeterCount)
                {
                    _edgeMeterCount = m[j].MeterNumber;
                }
            }

            // Example: 2 studies with a highest meter number of 3 need exactly 6 summaries. Any
            // other count throws.
            if (m.Length != _edgeMeterCount * _studiesEdge.Length)
            {
                throw new SESException("Edge meter summary array count not equal to product of study count and meter count.");
            }
            // Only the array is sized here. BuildSessionBroadBandData fills one entry per meter.
            _sessionSummaries = new EdgeSessionMeterSummaryObject[_edgeMeterCount];

            _meterSummaries = new MeterSummaryObject[_studiesEdge.Length][];
            for (int j = 0; j < _studiesEdge.Length; ++j)
            {
                _meterSummaries[j] = new MeterSummaryObject[_edgeMeterCount];
            }

            int k, l, n;
            // Places each summary at [study position][MeterNumber - 1] by matching StudyTag and
            // meter number, after checking its three time fields. A slot with no matching summary
            // stays null.
            for (k = 0; k < _studiesEdge.Length; ++k)
            {
                int st = _studiesEdge[k].StudyTag;
                for (l = 0; l < _edgeMeterCount; ++l)
                {
                    for (n = 0; n < m.Length; ++n)
                    {
                        if (m[n].MeterNumber == l + 1 && m[n].StudyTag == (ushort)st)
                        {
                            ValidateDateTime(m[n].MaxTime.Value, "Mxtime", k);
                            ValidateDateTime(m[n].MinTime.Value, "Mntime", k);
                            ValidateDateTime(m[n].PeakTime.Value, "PKtime", k);
                            _meterSummaries[k][l] = m[n];
                        }
                    }
                }
            }

            // sassign session start and stop times
            _edgeSession.StopTime = 
                _studiesEdge[_studiesEdge.Length - 1].StartTime.Value;
            // Adds the last study's RunTime as whole seconds. For example, 36000 ticks at 10
            // samples per second add 3600 seconds.
            _edgeSession.StopTime += new System.TimeSpan(0, 0, (int)
                (_studiesEdge[_studiesEdge.Length - 1].RunTime /
                _slmConfig.SampleCountPerSecond));
            // The session starts at the first selected study's start time.
            _edgeSession.StartTime = _studiesEdge[0].StartTime.Value;
        }

        /// <summary>
        /// Runs in a fixed order: CreateEdgeSession sizes the arrays that BuildSessionBroadBandData
        /// fills, and BuildLoggedRecords needs _studiesEdge and _edgeSession. Logs are decoded only
        /// when a LoggingConfigObject exists. Otherwise _logConfig stays null, and AddEdgeSetupToDB
        /// skips the log rate.
        /// </summary>
        private void BuildEdgeDerivedObjects(string fileName, List<SESObject> objList, List<StudyInfoObject> selectedStudies)
        {
            CreateEdgeSession(selectedStudies, objList);

            // We are not making any distinctions between Edge-Octave and Edge-Noise
            // We make the most of this by computing broadband sound levels and discarding
            // the octave band data
            BuildSessionBroadBandData();

            if (_slmConfig.MeterMode == (byte)MeterMode.NoiseOctave || 
                _slmConfig.MeterMode == (byte)MeterMode.OctaveOnly)
            {
                ExTrace.WriteLineIf(trace.TraceWarning, "Edge octave band data detected but not yet supported by QSPII.");
            }

            _logConfig = SESParser.FindSingleObject<LoggingConfigObject>(objList);
            if (_logConfig != null)
            {
                BuildLoggedRecords(fileName);
            }
        }

        // this is to preserve current Mektron I converter
        private void MigrateSLMConfigurationObject(SLMConfigurationObject config)
        {
            // setup slmConfig
            _slmConfig = new SLMConfig2Object();
            // setup 2 MeterConfig objects
            _meterConfig = new List<MeterConfigObject>(MIN_NUMBER_OF_METERS);
            // Converts the older configuration object. Two meters numbered 1 and 2 are created and
            // then filled from the old object's per-meter fields.
            for (int meter = 0; meter < MIN_NUMBER_OF_METERS; ++meter)
            {
                MeterConfigObject mt = new MeterConfigObject();
                mt.MeterNumber = (byte)(meter + 1);
                _meterConfig.Add(mt);
            }
            _slmConfig.MeterMode = (byte)config.MeterMode;
            _slmConfig.RangeCeiling = (byte)config.MeterRangeHigh;
            _slmConfig.Range = config.MeterRange;
            // The new object stores the sample rate in a byte, so values above 255 are rejected
            // rather than cut down by the cast.
            if (config.SampleCountPerSecond > (int)byte.MaxValue)
            {
                throw new SESException("config.SampleCountPerSecond of " +
                                       config.SampleCountPerSecond + " is too large for slmConfig.SampleCountPerSecond.  File name: " +
                                       this.FileName);
            }
            _slmConfig.SampleCountPerSecond = (byte)config.SampleCountPerSecond;
            for (int meter = 0; meter < _meterConfig.Count; ++meter)
            {
                MeterConfigObject mt = _meterConfig[meter];
                // Setup meter weighting
                if (meter == 0)
                {
                    // Weightings and response are mapped by enum member name. Enum.Parse throws if
                    // an old name has no counterpart in the new enum.
                    mt.RMSWeighting = (MeterConfigObject.Weighting)Enum.Parse(typeof(MeterConfigObject.Weighting), Enum.GetName(typeof(SLMConfigurationObject.Weighting), config.Weighting1));
                    mt.PeakWeighting = (MeterConfigObject.Weighting)Enum.Parse(typeof(MeterConfigObject.Weighting), Enum.GetName(typeof(SLMConfigurationObject.Weighting), config.Weighting2));
                    mt.TimeResponse = (MeterConfigObject.Response)Enum.Parse(typeof(MeterConfigObject.Response), Enum.GetName(typeof(SLMConfigurationObject.Response), config.Response1));
                    // old data being used for meter 1  these field names are incorrect but are easier to use
                    mt.IntegrationThreshold = config.ThresholdMeter1;
                    mt.ExchangeRate = config.ExchangeRateMeter1;
                    mt.CriterionLevel = config.CriterionLevelMeter1;
                    mt.UpperLimitLevel = config.UpperLimitMeter1;
                    mt.ProjectionTime = config.ProjectionTimeMeter1;
                }
                else
                {
                    // assign same a above since EDGE has this fixed at same
                    mt.RMSWeighting = _meterConfig[0].RMSWeighting;
                    // Meter 2 takes meter 1's weightings and response. Only its dose settings come
                    // from the meter-2 fields.
                    mt.PeakWeighting = _meterConfig[0].PeakWeighting;
                    mt.TimeResponse = _meterConfig[0].TimeResponse;
                    // old data being used for meter 2 these field names are incorrect but are easier to use
                    mt.IntegrationThreshold = config.ThresholdMeter2;
                    mt.ExchangeRate = config.ExchangeRateMeter2;
                    mt.CriterionLevel = config.CriterionLevelMeter2;
                    mt.UpperLimitLevel = config.UpperLimitMeter2;
                    mt.ProjectionTime = config.ProjectionTimeMeter2;
                }
            }
        }

        /// <summary>
        /// Returns true only when the UserDefinedWeighting feature bit is set, meter 1 is Flat and
        /// meter 2 is A weighted, and both meters share exchange rate, criterion level and
        /// threshold state (both off, or both on at the same level). With fewer than two meter
        /// configs it returns false.
        /// </summary>
        private bool GetIsCMinusAEnabledInSession(DeviceModelTypes model)
        {
            bool isCMinusAEnabledInSession = false;
            if (_meterConfig.Count > 1)
            {
                MeterConfigObject meterConfigMeter1 = _meterConfig[0];
                MeterConfigObject meterConfigMeter2 = _meterConfig[1];
                if ((_mtrFtr.Features & (uint)MeasurementOptions.UserDefinedWeighting) != 0
                    && meterConfigMeter1.RMSWeighting == MeterConfigObject.Weighting.Flat
                    && meterConfigMeter2.RMSWeighting == MeterConfigObject.Weighting.A
                    && meterConfigMeter1.ExchangeRate == meterConfigMeter2.ExchangeRate
                    && ((!meterConfigMeter1.ThresholdEnabled && !meterConfigMeter2.ThresholdEnabled) ||
                        (meterConfigMeter1.ThresholdEnabled && meterConfigMeter2.ThresholdEnabled &&
                         meterConfigMeter1.Threshold == meterConfigMeter2.Threshold))
                    && meterConfigMeter1.CriterionLevel == meterConfigMeter2.CriterionLevel)
                {
                    isCMinusAEnabledInSession = true;
                }
            }
            return isCMinusAEnabledInSession;
        }

        /// <summary>
        /// Returns Leq for exchange rate 3 with Threshold zero and Lavg in every other case. For
        /// example, exchange rate 5 always gives Lavg. SummaryIntegrationMeasurementHelper applies
        /// the same rule.
        /// </summary>
        private MeasurementIDs GetLeqLavgForMeter(int meter)
        {
            // This is only used for logging
            Byte exchangeRate = _meterConfig[meter].ExchangeRate;
            bool noThresholdEnabled = _meterConfig[meter].Threshold == 0;
            MeasurementIDs measurementID =
                exchangeRate == 3
                && noThresholdEnabled
                    ? MIREVEX.BaseDAL.Enumerations.MeasurementIDs.Leq
                    : MIREVEX.BaseDAL.Enumerations.MeasurementIDs.Lavg;
            return measurementID;
        }

        /// <summary>
        /// Appends a measurement to the study's log list. Its position in that list is the position
        /// of its value inside each logged record. The filter is forced to OFF for A weighting and
        /// for meter index 1.
        /// </summary>
        private void AddLoggedMeasurement(int studyIndex, MeasurementIDs measureID, int meter, FilterIDs filterID)
        {
            LoggedMeasurement lm = new LoggedMeasurement();
            lm.FilterID = filterID;
            if (lm.FilterID == FilterIDs.A_Weighting || meter == 1)
            {
                lm.FilterID = FilterIDs.OFF;
            }
            lm.Meter = meter;
            lm.MeasurementID = measureID;
            _studyDataLogs[studyIndex].Add(lm);
            
        }

        /// <summary>
        /// Decodes each study's LoggingDataObjects into _studyDataLogs and one status-word list per
        /// study. The measurement list built first defines the record layout: a status word
        /// followed by one value per measurement, in list order. The object count and the record
        /// count are both checked against RunTime, and any mismatch throws.
        /// </summary>
        private void BuildLoggedRecords(string fileName)
        {
            _studyDataLogs = new List<LoggedMeasurement>[_edgeSession.StudyCount];

            // create a log list for each study
            for (int studyIndex = 0; studyIndex < _edgeSession.StudyCount; ++studyIndex)
            {
                // used to construct derived measurement
                int lavgALogIndex = -1;
                // Positions of the meter 1 and meter 2 Leq/Lavg entries in the list, kept for the
                // C minus A derivation. -1 means the measurement is not logged.
                int lavgCLogIndex = -1;

                int studyTag = _studiesEdge[studyIndex].StudyTag;

                _studyDataLogs[studyIndex] = new List<LoggedMeasurement>();
                RLEList flagList = new RLEList();

                // The order of these checks for each meter fixes the order of the values inside
                // each record, so it has to match the order in which the device writes them.
                for (int meter = 0; meter < _meterConfig.Count; ++meter)
                {
                    if (_logConfig.ContainsMeasurement(meter, LoggingMeasurement.Leq))
                    {
                        if (meter == 0)
                        {
                            lavgALogIndex = _studyDataLogs[studyIndex].Count;
                        }
                        else if (meter == 1)
                        {
                            // don't use lavg ior leq for meter 2 on log data since rmsWeighting broadband data can be change independant of meter
                            lavgCLogIndex = _studyDataLogs[studyIndex].Count;
                        }
                        AddLoggedMeasurement(studyIndex, GetLeqLavgForMeter(meter), meter, FilterIDs.OFF);
                    }
                    // I use lwpeak because it can be handled as a U16
                    if (_logConfig.ContainsMeasurement(meter, LoggingMeasurement.LPeak))
                    {
                        AddLoggedMeasurement(studyIndex, MeasurementIDs.Lpk, meter, FilterIDs.OFF);
                    }
                    if (_logConfig.ContainsMeasurement(meter, LoggingMeasurement.Max))
                    {
                        AddLoggedMeasurement(studyIndex, MeasurementIDs.Lmax, meter, FilterIDs.OFF);
                    }
                    if (_logConfig.ContainsMeasurement(meter, LoggingMeasurement.Min))
                    {
                        AddLoggedMeasurement(studyIndex, MeasurementIDs.Lmin, meter, FilterIDs.OFF);
                    }
                    if (meter == 0)
                    {
                        // Leqt
                        if (_logConfig.ContainsMeasurement(meter, meter, LoggingMeasurement.Time))
                        {
                            AddLoggedMeasurement(studyIndex, MeasurementIDs.Leqt, meter, FilterIDs.OFF);
                        }

                        // Lavgt
                        if (_logConfig.ContainsMeasurement(meter, meter, LoggingMeasurement.Time))
                        {
                            AddLoggedMeasurement(studyIndex, MeasurementIDs.Lavgt, meter, FilterIDs.OFF);
                        }
                    }
                    // flags log data is always derived
                }

                // Compute the expected record count based upon logging interval and runtime
                int recordCount = (int)(_studiesEdge[studyIndex].RunTime / _slmConfig.SampleCountPerSecond / _logConfig.DataLoggingInterval);
                // Each record takes one status word plus one word per measurement. Continuing the
                // example, 60 records with 4 measurements need 300 words. That fits in one object
                // of 32762 words, so exactly 1 object is expected.
                int expectedMeterObjectCount = recordCount * (1 + _studyDataLogs[studyIndex].Count);
                int expectedLogDataObjectCount = expectedMeterObjectCount / EdgeMaxDataInLdo;
                if(expectedMeterObjectCount % EdgeMaxDataInLdo != 0)
                {
                    expectedLogDataObjectCount++;
                }

                // Count the LoggingDataObject for this study
                int actual = 0;
                LogDataStorage sto;
                // A study with no stored log records counts as zero objects.
                if(StudyLogRecords.Storage.TryGetValue(studyTag, out sto))
                {
                    actual = sto.RecordCount;
                }
                
                // validate expected count
                // Should not continue to process if this is not true
                if (expectedLogDataObjectCount != actual)
                {
                    throw new SESException(string.Format("The count of LoggingDataObjects found ({0}) for study {1} does not match the expected count ({2}) based upon run time and meter configuration.  File name: {3}.", actual, studyIndex + 1, expectedLogDataObjectCount, fileName));
                }

                // Don't attempt conversion of data if there are no samples,
                // this is legal since runTime can be setup initially as zero
                // and filled during logging
                if(recordCount < 1)
                {
                    // Skipping here also skips the flag list and the C minus A stream for this
                    // study. AddEdgeStudies then creates an empty flag list for it.
                    continue;
                }

                // now fill them with actual data
                int recIx = 0; // increments every first mesure of every block
                // logIx walks through one record: 0 is the status word, 1 to Count are values, and
                // Count + 1 closes the record. It carries over from one object to the next, so a
                // record may span two LoggingDataObjects.
                int logIx = 0; // increments every logged measurement of every block
                ushort flagStatus = 0;
                bool foundLastSample = false;
                uint invalidCount = 0;
                uint overloadCount = 0;
                uint validCount = 0;
                // ValidateStreamPosition advances this offset to check that the objects arrive in
                // stream order.
                uint newStreamOffset = 0;
                LoggedDataCollection logData = GetLogDataCollection(studyTag);
                foreach(ILoggedDataObject ldo in logData)
                {
                    if(ldo.StudyTag != studyTag) // this should not happen, but...
                    {
                        continue;
                    }

                    // Stop processing if any violations to LDO configuration or stream tags are found
                    if(ldo.PacketSize != _studyDataLogs[studyIndex].Count)
                    {
                        // Every object must declare a packet size equal to the number of logged
                        // measurements.
                        throw new SESException(string.Format("LoggingDataObject packet size '[{0}]' does not match meter measurement count configuration '[{1}]'.  File name: {2}, Study: {3}, Block Tag: {4}", ldo.PacketSize, _studyDataLogs[studyIndex].Count, FileName, studyIndex + 1, ldo.StreamOffset));
                    }
                    if(!ldo.ValidateStreamPosition(ref newStreamOffset))
                    {
                        throw new SESException(string.Format("LoggingDataObject block tag [{0}] does not match current tag [{1}] - LDO is out of sequence.  File name: {2}, Study: {3}", ldo.StreamOffset, newStreamOffset - 1, fileName, studyIndex + 1));
                    }

                    int ldoIx = 0;
                    // Always walks the full object size. Indexes past Data.Length read as a zero
                    // status word or an invalid sample.
                    for(; ldoIx < EdgeMaxDataInLdo; ++ldoIx)
                    {
                        // Edge data is stored in MSB so need to convert
                        ushort rw = 0;
                        if(logIx == 0)
                        {
                            if(ldoIx < ldo.Data.Length)
                            {
                                rw = ldo.Data[ldoIx];
                            }
                            else
                            {
                                rw = 0;
                            }
                            // We store flags in the upper byte of the status word
                            flagStatus = (ushort)((((int)rw >> 8) & 0xff) | (((int)rw << 8) & 0xff00));
                            flagList.AddValue(flagStatus);
                            ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("Study:{0}  Sample:{1}  Status word:{2}", studyIndex + 1, recIx, flagStatus));
                        }
                        else if (logIx > _studyDataLogs[studyIndex].Count)
                        {
                            // The record is complete. Decoding stops at the last expected record.
                            // Otherwise the same word is read again as the next status word,
                            // because logIx becomes 0 after the increment below. Example with 3
                            // measurements: words 0 to 3 form record 0 and word 4 starts record 1.
                            if (++recIx == recordCount)
                            {
                                foundLastSample = true;
                                break;
                            }
                            logIx = -1; // we will need to test this one again
                            --ldoIx; // we need to test this one again
                        }
                        else
                        {
                            short sw;
                            if (ldoIx < ldo.Data.Length)
                            {
                                rw = ldo.Data[ldoIx];
                                // Same byte swap, read as a signed value.
                                sw = (short)((((int)rw >> 8) & 0xff) | (((int)rw << 8) & 0xff00));
                            }
                            else
                            {
                                // Padding beyond the stored data is recorded as invalid.
                                sw = InvalidSamplePointShort;
                            }

                            // logIx - 1 maps value positions 1 to Count onto the measurement list.
                            var targetMeasurement = _studyDataLogs[studyIndex][logIx - 1];
                            targetMeasurement.AddLoggedData(sw);

                            // count invalid
                            if ((ushort)sw == InvalidSamplePoint)
                            {
                                ++invalidCount;
                            }
                            else
                            {
                                ++validCount;
                            }

                            // count overloads
                            if ((flagStatus & (ushort)LogFlagDef.Overload) != 0)
                            {
                                // Overloads are counted per value, so one overloaded record with 3
                                // measurements adds 3. These counters only feed the trace line at
                                // the end of the study.
                                ++overloadCount;
                            }
                            ExTrace.WriteLineIf(trace.TraceVerbose, string.Format("Study:{0}  Sample:{1}  Meter:{2}  MeasurementID:{3}  Value:{4}", studyIndex + 1, recIx, targetMeasurement.Meter, targetMeasurement.MeasurementID, sw));
                        }
                        ++logIx;
                    } // for ldoIx
                    if (foundLastSample)
                    {
                        break;
                    }
                } // foreach logData
                // Running out of objects before the last record leaves recIx short, and that
                // throws.
                if (recIx != recordCount)
                {
                    throw new SLMObjectException(string.Format("LoggingDataObject sample count [{0}] does not match that expected for runtime and logging interval [{1}].  File name: {2}, Study: {3}", recIx, recordCount, FileName, studyIndex + 1));
                }

                // This creates the measurement in the list.  We copy the logged C-weighted
                // data as it is not available as a regular field
                // Create the derived log measurement
                if (_isCMinusAEnabledInSession)
                {
                    // Both raw average streams are needed, and they are read back by record
                    // position.
                    if (lavgCLogIndex == -1 || lavgALogIndex == -1)
                    {
                        throw new SLMObjectException(string.Format("Logged data is missing necessary Lavg sample data to derive C-A measurement.  File name: {0}, Study: {1}", FileName, studyIndex + 1));
                    }
                    // Meter -1 marks the derived entry. It is appended after decoding, so it is
                    // not part of the record layout used above.
                    int derivedIndex = _studyDataLogs[studyIndex].Count;
                    AddLoggedMeasurement(studyIndex, MeasurementIDs.LCMinusA, -1, FilterIDs.OFF);
                    LoggedMeasurement derivedMeasurement = _studyDataLogs[studyIndex][derivedIndex];
                    LoggedMeasurement lavgCRaw = _studyDataLogs[studyIndex][lavgCLogIndex];
                    LoggedMeasurement lavgARaw = _studyDataLogs[studyIndex][lavgALogIndex];
                    lavgCRaw.SetupForRead();
                    lavgARaw.SetupForRead();
                    for (int rec = 0; rec < recordCount; ++rec)
                    {
                        short rawC = (short)lavgCRaw.GetRecordAt(rec);
                        short rawA = (short)lavgARaw.GetRecordAt(rec);
                        short final;
                        // An invalid value in either input makes the derived value invalid.
                        // Otherwise the value is the meter index 1 sample minus the meter index 0
                        // sample, for example 900 - 850 = 50.
                        if (rawC == InvalidSamplePointShort || rawA == InvalidSamplePointShort)
                        {
                            final = InvalidSamplePointShort;
                        }
                        else
                        {
                            try
                            {
                                final = (short)(rawC - rawA);
                            }
                            catch(Exception e)
                            {
                                throw new SLMObjectException(string.Format("Derivation of C-A measurement for LoggingDataObject threw an exception: [{0}].  File name: {1}, Study: {2}", e.Message, FileName, studyIndex + 1));
                            }
                        }
                        derivedMeasurement.AddLoggedData(final);
                    }
                }

                // Adding flag data once for all measurements
                _flagListsByStudy.Add(studyIndex, flagList);

                ExTrace.WriteLineIf(trace.TraceInfo, string.Format("Study {0} sample summary.  Total samples:{1}  Valid samples:{2}  Invalid samples:{3}  Overload count:{4}", studyIndex + 1, expectedMeterObjectCount, validCount, invalidCount, overloadCount));
            } // end study
            // Each measurement is finished once every study has been decoded, before
            // AddEdgeStudies reads the data back.
            foreach (var seg in _studyDataLogs)
            {
                foreach (var lm in seg)
                {
                    lm.FinishUp();
                }
            }
        }

        /// <summary>
        /// A NaN study level never wins. Otherwise the study level replaces a NaN or lower session
        /// level. Example: session 900 with study 950 gives true, and a NaN study value gives
        /// false.
        /// </summary>
        private bool IsNewSessionMaxLevel(int sessionMax, int studyMaxLevel)
        {
            return studyMaxLevel != Word16.SP_NAN
                && (sessionMax == Word16.SP_NAN
                || sessionMax < studyMaxLevel);
        }

        /// <summary>
        /// Mirror of the max rule: a valid study level replaces a NaN or higher session level.
        /// </summary>
        private bool IsNewSessionMinLevel(int sessionMin, int studyMinLevel)
        {
            return studyMinLevel != Word16.SP_NAN
                && (sessionMin == Word16.SP_NAN
                || sessionMin > studyMinLevel);
        }

        /// <summary>
        /// Folds the per-study meter summaries into one session summary per meter. It keeps the
        /// highest peak and max and the lowest min with their times, sums the accumulators, and
        /// sums the overload, under-range and upper-limit counts. Levels start at NaN and times
        /// start invalid, so the first valid study value is always taken. Every slot of
        /// _meterSummaries is expected to be filled.
        /// </summary>
        private void BuildSessionBroadBandData()
        {
            for (int meter = 0; meter < _sessionSummaries.Length; ++meter)
            {
                EdgeSessionMeterSummaryObject mtr = GetEmptyStructure<EdgeSessionMeterSummaryObject>();
                _sessionSummaries[meter] = mtr;
                mtr.MeterNumber = (byte)(meter + 1);
                SPDatePackedInvalid time = new SPDatePackedInvalid();
                mtr.PeakLevel = Word16.SP_NAN;
                mtr.PeakTime = time.Value;
                mtr.MinLevel = Word16.SP_NAN;
                mtr.MinTime = time.Value;
                mtr.MaxLevel = Word16.SP_NAN;
                mtr.MaxTime = time.Value;
                mtr.Overload = 0;
                mtr.UnderRange = 0;
                mtr.UpperLimitLevel = 0;

                // Now for each study add the individual MeterSummary parts together
                for (int study = 0; study < _edgeSession.StudyCount; ++study)
                {
                    MeterSummaryObject studyMtr = _meterSummaries[study][meter];
                    if (IsNewSessionMaxLevel(mtr.PeakLevel, studyMtr.PeakLevel))
                    {
                        mtr.PeakLevel = studyMtr.PeakLevel;
                        mtr.PeakTime = studyMtr.PeakTime.Value;
                    }
                    if (IsNewSessionMinLevel(mtr.MinLevel, studyMtr.MinLevel))
                    {
                        mtr.MinLevel = studyMtr.MinLevel;
                        mtr.MinTime = studyMtr.MinTime.Value;
                    }
                    if (IsNewSessionMaxLevel(mtr.MaxLevel, studyMtr.MaxLevel))
                    {
                        mtr.MaxLevel = studyMtr.MaxLevel;
                        mtr.MaxTime = studyMtr.MaxTime.Value;
                    }

                    // Adds the study accumulator into the session accumulator as a multi-byte sum.
                    AppendAccumulator(mtr.Accumulator, studyMtr.Accumulator.Value);

                    mtr.Overload += Convert.ToInt32(studyMtr.Overload);
                    mtr.UnderRange += Convert.ToInt32(studyMtr.UnderRange);
                    mtr.UpperLimitLevel += Convert.ToInt32(studyMtr.UpperLimitLevel);
                }
            }
        }

        /// <summary>
        /// Adds source into destA byte by byte from index 0 upward with carry, which treats both as
        /// little-endian integers. Example: 0xFF + 0x02 in byte 0 gives 0x01 with a carry of 1 into
        /// byte 1. A carry out of the last byte is dropped. target must hold at least 12 bytes for
        /// the write-back below.
        /// </summary>
        private void AppendAccumulator(Accumulator12Packed destA, byte[] source)
        {
            byte[] target = destA.Value;

            ushort sum = 0;
            byte carry = 0;

            for (int byteIx = 0; byteIx < source.Length; ++byteIx)
            {
                sum = (ushort)(target[byteIx] + source[byteIx] + carry);
                target[byteIx] = (byte)(sum & 0xff);

                if ((sum & 0xff00) != 0)
                {
                    carry = 0x0001;
                }
                else
                {
                    carry = 0x0000;
                }
            }

            // Writing the twelve fields stores the sum in destA itself.
            destA._Acc0 = target[0];
            destA._Acc1 = target[1];
            destA._Acc2 = target[2];
            destA._Acc3 = target[3];
            destA._Acc4 = target[4];
            destA._Acc5 = target[5];
            destA._Acc6 = target[6];
            destA._Acc7 = target[7];
            destA._Acc8 = target[8];
            destA._Acc9 = target[9];
            destA._Acc10 = target[10];
            destA._Acc11 = target[11];
        }

        /// <summary>
        /// Writes the session-level summaries for each meter. The meter's array position serves as
        /// the meter number for the database and as the index into _meterConfig. Overload and
        /// under-range become tenths of a percent of RunTimeTicks, and times are stored in tenths
        /// of seconds. The C minus A value is written only when both of the first two meters
        /// produced an average.
        /// </summary>
        private void AddEdgeSessionSummaryToDB(Guid sessionID, PsuedoSessionObject session, EdgeSessionMeterSummaryObject[] soList, AddDBSummary DBCall, bool isCMinusAEnabledInSession)
        {
            // Used for derived measurements
            bool[] wasIntegrationComputedSuccessfully = new bool[soList.Length];
            int[] lavgs = new int[soList.Length];

            for (int i = 0; i < soList.Length; ++i)
            {
                EdgeSessionMeterSummaryObject so = soList[i];
                SummaryPercentHelper(sessionID, i, MeasurementIDs.OLPercent, FilterIDs.OFF, session.RunTimeTicks, so.Overload, DBCall);
                SummaryPercentHelper(sessionID, i, MeasurementIDs.URPercent, FilterIDs.OFF, session.RunTimeTicks, so.UnderRange, DBCall);
                // Upper-limit ticks become whole seconds before SummaryTimeHelper scales them by
                // ten.
                SummaryTimeHelper(sessionID, i, MeasurementIDs.ULtime, FilterIDs.OFF, (int)so.UpperLimitLevel / _slmConfig.SampleCountPerSecond, DBCall);
                // Integer division: 125 ticks at 10 samples per second give 12 seconds, which is
                // stored as 120.
                int runTimeSeconds = session.RunTimeTicks / _slmConfig.SampleCountPerSecond;
                SummaryTimeHelper(sessionID, i, MeasurementIDs.Rtime, FilterIDs.OFF, runTimeSeconds, DBCall);
                SummaryMeasurementHelper(sessionID, i, so.MinLevel, so.MinTime, so.MaxLevel, so.MaxTime, so.PeakLevel, so.PeakTime, FilterIDs.OFF, DBCall, true);
                wasIntegrationComputedSuccessfully[i] = SummaryIntegrationMeasurementHelper(sessionID, i, so.Accumulator.Value, FilterIDs.OFF, DBCall, session.RunTimeTicks, out lavgs[i]);
            }

            // C-A is derived
            if (isCMinusAEnabledInSession && wasIntegrationComputedSuccessfully[0] && wasIntegrationComputedSuccessfully[1])
            {
                // lavgs[0] is passed as LavgA and lavgs[1] as LavgC.
                SummaryCMinusAMeasurementHelper(sessionID, -1, FilterIDs.OFF, new AddDBSummary(AddSessionSummaryValue), lavgs[0], lavgs[1]);
            }

            // insert calibration verification records into database
            if (_calVerList != null)
            {
                // Verification records with level zero are skipped. A failing record is traced
                // unconditionally and then skipped.
                foreach (var cal in _calVerList)
                {
                    // Bad records can show up occasionally
                    try
                    {
                        if (cal.Level != 0)
                        {
                            InsertCalibration(sessionID, true, cal.Date.Value, string.Empty, -1, cal.Level);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExTrace.WriteLineIf(true, "Ignoring bad calibration verification object.");
                        ExTrace.WriteLineNoPreambleIf(true, ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Maps the meter weighting enum to the database weighting id. Any value not listed falls
        /// back to Flat.
        /// </summary>
        private static int GetWeightingParameterValue(MeterConfigObject.Weighting weighting)
        {
            int key = Convert.ToInt32(WeightingIDs.Flat);
            switch (weighting)
            {
                case MeterConfigObject.Weighting.Flat:
                    key = Convert.ToInt32(WeightingIDs.Flat);
                    break;
                case MeterConfigObject.Weighting.A:
                    key = Convert.ToInt32(WeightingIDs.A);
                    break;
                case MeterConfigObject.Weighting.R:
                    key = Convert.ToInt32(WeightingIDs.R);
                    break;
                case MeterConfigObject.Weighting.C:
                    key = Convert.ToInt32(WeightingIDs.C);
                    break;
            }
            return key;
        }

        /// <summary>
        /// Writes the setup parameters: per-meter dose settings first, then session-wide ones
        /// stored against meter -1 or 0. Several values are scaled to tenths, so a criterion level
        /// of 85 is stored as 850.
        /// </summary>
        private void AddEdgeSetupToDB(Guid SessionID)
        {
            // setup parameters
            // Since SLMs can have different setup parameters per meter, we need to pair them
            // with the meter number, but there are some setup parameters that apply to both meters
            // and these must be assigned to the meter number -1
            int parameterValue;
            // this stuff is meter specific
            foreach (MeterConfigObject mset in _meterConfig)
            {
                int meter = mset.MeterNumber - 1;	// matches DMS lists

                parameterValue = Convert.ToInt32(mset.ExchangeRate);
                AddSessionParameter(SessionID, ParameterIDs.Exchange_Rate, meter, parameterValue);

                parameterValue = Convert.ToInt32(mset.CriterionLevel) * 10;
                AddSessionParameter(SessionID, ParameterIDs.CriterionLevel, meter, parameterValue);

                // A fixed value of 8 is written for each meter.
                AddSessionParameter(SessionID, ParameterIDs.OverloadPrecisionThreshold, meter, 8);

                parameterValue = Convert.ToInt32(_slmConfig.SampleCountPerSecond);
                AddSessionParameter(SessionID, ParameterIDs.CountRate, meter, parameterValue);

                // Projection time is taken as hours (the integration helper multiplies it by
                // 3600), so multiplying by 60 stores minutes.
                parameterValue = Convert.ToInt32(mset.ProjectionTime) * 60;
                AddSessionParameter(SessionID, ParameterIDs.ProjectionTime, meter, parameterValue);

                // The threshold value is written only when it is set. The enable flag below is
                // written in both cases.
                if (mset.Threshold != 0)
                {
                    parameterValue = Convert.ToInt32(mset.Threshold);
                    AddSessionParameter(SessionID, ParameterIDs.Threshold, meter, parameterValue);
                }

                AddSessionParameter(SessionID, ParameterIDs.IntegratingThresholdEnable, meter, !(mset.Threshold == 0));

                parameterValue = Convert.ToInt32(mset.UpperLimitLevel) * 10;
                AddSessionParameter(SessionID, ParameterIDs.ULL, meter, parameterValue);

                // log interval if given
                if (_logConfig != null)
                {
                    AddSessionParameter(SessionID, ParameterIDs.LogRate, meter, _logConfig.DataLoggingInterval);
                }
            }

            // Mic floor and background level
            parameterValue = _mic == null ? MicrophoneFloorDefault : Convert.ToInt32(_mic.Floor);
            // Stored raw in tenths. 580 is used when no MicrophoneObject exists.
            AddSessionParameter(SessionID, ParameterIDs.MeterFloor, -1, parameterValue);

            // Weightings of the first meter apply to all meters unless each meter has its own
            if (_deviceModel != DeviceModelTypes.Edge_eg_5)
            {
                // Standard Edge: meter 1's RMS and peak weightings are written for every meter.
                MeterConfigObject firstMeterConfig = _meterConfig[0];
                MeterConfigObject.Weighting[] weightings = { firstMeterConfig.RMSWeighting, firstMeterConfig.PeakWeighting };
                for (int w = 0; w < weightings.Length; ++w)
                {
                    parameterValue = GetWeightingParameterValue(weightings[w]);
                    foreach (MeterConfigObject meterConfig in _meterConfig)
                    {
                        AddSessionParameter(SessionID, w == 0 ? ParameterIDs.WeightingID : ParameterIDs.PeakWeightingId, meterConfig.MeterNumber - 1, parameterValue);
                    }
                }
            }
            else
            {
                // eg_5 model: each meter keeps its own RMS and peak weightings.
                foreach (MeterConfigObject meterConfig in _meterConfig)
                {
                    MeterConfigObject.Weighting[] weightings = { meterConfig.RMSWeighting, meterConfig.PeakWeighting };
                    for (int w = 0; w < weightings.Length; ++w)
                    {
                        parameterValue = GetWeightingParameterValue(weightings[w]);
                        AddSessionParameter(SessionID, w == 0 ? ParameterIDs.WeightingID : ParameterIDs.PeakWeightingId, meterConfig.MeterNumber - 1, parameterValue);
                    }
                }
            }

            // Response ids are written by list position, not MeterNumber. An unlisted response
            // falls back to Slow.
            var responses = _meterConfig.Select(p => p.TimeResponse).ToList();
            for (int i = 0; i < responses.Count; ++i)
            {
                int key = Convert.ToInt32(ResponseIDs.Slow);
                switch (responses[i])
                {
                    case MeterConfigObject.Response.Slow:
                        key = Convert.ToInt32(ResponseIDs.Slow);
                        break;

                    case MeterConfigObject.Response.Impulse:
                        key = Convert.ToInt32(ResponseIDs.Impulse);
                        break;
                    case MeterConfigObject.Response.Fast:
                        key = Convert.ToInt32(ResponseIDs.Fast);
                        break;
                }
                AddSessionParameter(SessionID, ParameterIDs.ResponseID, i, key);
            }

            parameterValue = Convert.ToInt32(BandwidthIDs.OFF);
            // Bandwidth id from the meter mode, written against meter 0. Any mode not listed stays
            // OFF.
            switch ((MeterMode)_slmConfig.MeterMode)
            {
                case MeterMode.NoiseOctave:
                    parameterValue = Convert.ToInt32(BandwidthIDs.Octave1_1);
                    break;

                case MeterMode.OctaveOnly:
                    parameterValue = Convert.ToInt32(BandwidthIDs.Octave1_3);
                    break;

                case MeterMode.Slm:
                    parameterValue = Convert.ToInt32(BandwidthIDs.OFF);
                    break;
            }
            AddSessionParameter(SessionID, ParameterIDs.BandwidthID, 0, parameterValue);

            // Add RangeCeiling as MaxLevel since this is the new name.
            // In the SoundPro app this was known as MeterRangeHigh
            parameterValue = Convert.ToInt32(_slmConfig.RangeCeiling);
            // Scaled by ten like the other levels.
            AddSessionParameter(SessionID, ParameterIDs.RangeCeiling, 0, parameterValue * 10);

            // Update AMPLITUDE WINDOW
            AddSessionParameter(SessionID, ParameterIDs.DynamicRange, 0, 800);

            // Used for notes
            foreach (SLMNamesObject slmName in _slmNames)
            {
                // An ApplicationException is traced and skips the remaining entries of that names
                // object.
                try
                {
                    foreach (var t in slmName.ConfigNames)
                    {
                        AddSessionParameter(SessionID, ParameterIDs.DosimeterSettingName, t.MeterID, t.Text);
                    }
                }
                catch (ApplicationException ex)
                {
                    ExTrace.WriteLineIf(trace.TraceWarning, ex.Message);
                }
            }

            if (_deviceModel == DeviceModelTypes.Edge_eg_5)
            {
                // Only the eg_5 model records whether C minus A was enabled.
                AddSessionParameter(SessionID, ParameterIDs.CMinusAEnabled, -1, _isCMinusAEnabledInSession);
            }
        }

        /// <summary>
        /// Writes one study's summaries per meter, taking the meter number from each summary's
        /// MeterNumber - 1. Run time goes in as tenths straight from the ticks, so 125 ticks at 10
        /// samples per second give 125. C minus A is written whenever the session flag is set, from
        /// lavgs[0] and lavgs[1]. An average that could not be computed stays 0.
        /// </summary>
        private void AddEdgeStudySummaryToDB(Guid StudyID, int studyIndex, AddDBSummary DBCall, bool isCMinusAEnabledInSession)
        {
            StudyInfoObject studyStuff = _studiesEdge[studyIndex];
            int runTimeTicks = (int)studyStuff.RunTime;

            // used by broadband derived calculations
            int[] lavgs = new int[_meterSummaries[studyIndex].Length];

            for (int meterIx = 0; meterIx < _meterSummaries[studyIndex].Length; ++meterIx)
            {
                MeterSummaryObject studySummary = _meterSummaries[studyIndex][meterIx];
                int DBMeter = studySummary.MeterNumber - 1;     // Must be compatible with list index
                SummaryPercentHelper(StudyID, DBMeter, MeasurementIDs.OLPercent, FilterIDs.OFF, runTimeTicks, (int)studySummary.Overload, DBCall);
                SummaryPercentHelper(StudyID, DBMeter, MeasurementIDs.URPercent, FilterIDs.OFF, runTimeTicks, (int)studySummary.UnderRange, DBCall);
                SummaryTimeHelper(StudyID, DBMeter, MeasurementIDs.ULtime, FilterIDs.OFF, (int)studySummary.UpperLimitLevel / _slmConfig.SampleCountPerSecond, DBCall);
                DBCall(StudyID, MeasurementIDs.Rtime, DBMeter, FilterIDs.OFF, (int)(studyStuff.RunTime * 10 / _slmConfig.SampleCountPerSecond));
                SummaryMeasurementHelper(StudyID, DBMeter, studySummary.MinLevel, studySummary.MinTime.Value, studySummary.MaxLevel, studySummary.MaxTime.Value, studySummary.PeakLevel, studySummary.PeakTime.Value, FilterIDs.OFF, DBCall, true);
                SummaryIntegrationMeasurementHelper(StudyID, DBMeter, studySummary.Accumulator.Value, FilterIDs.OFF, DBCall, (int)(studyStuff.RunTime), out lavgs[meterIx]);
            }

            if (isCMinusAEnabledInSession)
            {
                SummaryCMinusAMeasurementHelper(StudyID, -1, FilterIDs.OFF, DBCall, lavgs[0], lavgs[1]);
            }
        }

        /// <summary>
        /// Stores each meter's raw accumulator bytes for the study, with no measurement id.
        /// </summary>
        private void AddAccumulatorsToDB(Guid ID, int studyIndex, AddDBAccumulator DBCall)
        {
            StudyInfoObject studyStuff = _studiesEdge[studyIndex];

            for (int m = 0; m < _meterSummaries[studyIndex].Length; ++m)
            {
                MeterSummaryObject meterSummary = _meterSummaries[studyIndex][m];
                int meter = meterSummary.MeterNumber - 1;     // Must be compatible with list index
                DBCall(ID, MeasurementIDs.NotApplicable, meter, FilterIDs.OFF, meterSummary.Accumulator.Value);
            }
        }

        /// <summary>
        /// Creates one study record per selected study, writes its summaries and accumulators, then
        /// inserts each logged measurement as a log stream. For every stream it builds the tick
        /// offsets and kept flags, keyed by the stream's graph index, and hands them to the log
        /// manager at the end. Each study's log lists are cleaned up and emptied after use.
        /// </summary>
        private void AddEdgeStudies(Guid sessionID, bool isCMinusAEnabledInSession, List<StudyConversionInfo> studyConversions)
        {
            Dictionary<int, RLEList> premasterFlagLists = new Dictionary<int, RLEList>();
            Dictionary<int, RLEList> premasterArrayLists = new Dictionary<int, RLEList>();
            Dictionary<int, int> ticksLogged = new Dictionary<int, int>();

            // Study data, sample count and ticks per sample are described in the logmanager provided
            for (int studyIndex = 0; studyIndex < _edgeSession.StudyCount; ++studyIndex)
            {
                StudyInfoObject study = _studiesEdge[studyIndex];

                string gpsInfo = string.Empty;

                // add gps location if there is one
                if (_gps != null)
                {
                    // GPS entries are matched by StudyTag against the study's position plus one.
                    // The first match is used.
                    for (int i = 0; i < _gps.Length; ++i)
                    {
                        if(_gps[i].StudyTag == studyIndex + 1)
                        {
                            var gps = _gps[i];
                            string lat = gps.LatitudeString;
                            string lon = gps.LongitudeString;
                            string loc = gps.GPSLocation.ToString();
                            // Altitude is divided by 10 before being shown as meters.
                            uint alt = (uint) gps.Altitude / 10;
                            System.DateTime utc = study.StartTime.Value.ToUniversalTime();
                            // The date comes from the study start in UTC and the time of day from
                            // the GPS fields.
                            System.DateTime gpsUtc = new System.DateTime(utc.Year, utc.Month, utc.Day, (int)gps.UTC_Hours, (int)gps.UTC_Minutes, (int)gps.UTC_Seconds);
                            string tempS = lat + "  ";
                            tempS += lon + ", ";
                            tempS += loc + ", ";
                            tempS += Translate("Altitude") + ": " + alt + " " + Translate("meters") + ", ";
                            tempS += gpsUtc.ToString() + " " + Translate("UTC");
                            // The text is cut to at most 150 characters.
                            gpsInfo = tempS.Substring(0, tempS.Length > 150 ? 150 : tempS.Length);
                            break;
                        }
                    }
                }

                // t is the study's start and o its end, both relative to the session start.
                // CreateStudy receives them in tenths of seconds.
                TimeSpan t = study.StartTime.Value - _edgeSession.StartTime;
                DateTime localTimeLatestSample = study.StartTime.Value + new TimeSpan(0, 0, (int)(study.RunTime / _slmConfig.SampleCountPerSecond));
                TimeSpan o = localTimeLatestSample - _edgeSession.StartTime;

                // Convert.ToInt32 rounds the seconds, while the casts passed to CreateStudy
                // truncate. For example, 12.6 seconds gives 130 here and 120 there.
                int startTicksLogged = Convert.ToInt32(t.TotalSeconds) * 10;
                // Name by position if no name was given
                string studyName;
                studyName = studyConversions[studyIndex].NewStudyName;
                if (string.IsNullOrEmpty(studyName))
                {
                    // The default name is the translated word Study plus the study's 1-based
                    // position.
                    studyName = Translate("Study") + " " + Convert.ToString(studyIndex + 1);
                }
                Guid studyID = CreateStudy(sessionID, studyName, gpsInfo, (int)t.TotalSeconds * 10, (int)o.TotalSeconds * 10, 0);

                // add Summaries for the study
                AddEdgeStudySummaryToDB(studyID, studyIndex, new AddDBSummary(AddStudySummaryValue), isCMinusAEnabledInSession);

                AddAccumulatorsToDB(studyID, studyIndex, new AddDBAccumulator(AddStudyAccumulator));

                // add logs to database
                if (_studyDataLogs != null && _studyDataLogs.Length > 0) // 024cal has no logs
                {
                    // These counters span all measurements of the study and only feed the trace
                    // line after the loop.
                    uint sampleDataCount = 0;
                    uint overloadCountTracker = 0;
                    uint invalidCount = 0;
                    int rate = (int)_logConfig.DataLoggingInterval * 10; // Convert seconds to tenths of a second
                    int counter = 0;

                    foreach (LoggedMeasurement lm in _studyDataLogs[studyIndex])
                    {
                        RLEList premasterArray = new RLEList();

                        // The derived C minus A entry (meter -1) uses meter 1's configuration.
                        MeterConfigObject config = lm.Meter < 0 ? _meterConfig[0] : _meterConfig[lm.Meter];
                        bool isFast = config.TimeResponse == MeterConfigObject.Response.Fast;
                        bool isRMSFlat = config.RMSWeighting == MeterConfigObject.Weighting.Flat;
                        var peakWeighting = config.PeakWeighting;
                        var deviceFilterId = FilterIDs.OFF;

                        // Any filter id above zero is kept for the database.
                        if ((int)lm.FilterID > 0)
                        {
                            deviceFilterId = lm.FilterID;
                        }

                        // Convert to proper definition
                        if (lm.MeasurementID == MeasurementIDs.Lpk)
                        {
                             // Generic peak, min and max ids are replaced by the specific ids for
                             // the meter's peak weighting, time response and RMS weighting. This
                             // is the same mapping SummaryMeasurementHelper uses.
                             if (peakWeighting == MeterConfigObject.Weighting.Flat)
                             {
                                 lm.MeasurementID = MeasurementIDs.Lzpk;
                             }
                             else if (peakWeighting == MeterConfigObject.Weighting.A)
                             {
                                 lm.MeasurementID = MeasurementIDs.Lapk;
                             }
                             else
                             {
                                 lm.MeasurementID = MeasurementIDs.Lcpk;
                             }
                        }
                        else if (lm.MeasurementID == MeasurementIDs.Lmin)
                        {
                            if (isFast)
                            {
                                lm.MeasurementID = isRMSFlat ? MeasurementIDs.FastMin : MeasurementIDs.Lafmn;
                            }
                            else
                            {
                                lm.MeasurementID = isRMSFlat ? MeasurementIDs.SlowMin : MeasurementIDs.Lasmn; 
                            }
                        }
                        else if (lm.MeasurementID == MeasurementIDs.Lmax)
                        {
                            if (isFast)
                            {
                                lm.MeasurementID = isRMSFlat ? MeasurementIDs.FastMax : MeasurementIDs.Lafmx;
                            }
                            else
                            {
                                lm.MeasurementID = isRMSFlat ? MeasurementIDs.SlowMax : MeasurementIDs.Lasmx; 
                            }
                        }
                        // graphIndex identifies the new stream and keys the per-stream
                        // dictionaries below. A repeated key would make Dictionary.Add throw.
                        int graphIndex = AddLogAcousticMeasurement(studyID, lm.MeasurementID, lm.Meter, deviceFilterId, true);

                        // get flags
                        RLEList premasterFlags = null;
                        // A study with no decoded flags gets an empty list here.
                        _flagListsByStudy.TryGetValue(studyIndex, out premasterFlags);
                        if (premasterFlags == null)
                        {
                            premasterFlags = new RLEList();
                            _flagListsByStudy.Add(studyIndex, premasterFlags);
                        }
                        // its stream is handed the flags of each record it keeps, one per inserted record
                        RLEList keptFlags = new RLEList();
                        premasterFlagLists.Add(graphIndex, keptFlags);

                        lm.SetupForRead();
                        // Rewinds the study's status words so each measurement reads them from the
                        // first record.
                        premasterFlags.ResetValue();
                        int delta = 0;
                        for (int i = 0; i < lm.RecordCount; ++i)
                        {
                            // delta is the record's offset in tenths of seconds. With a 60-second
                            // interval the records get 600, 1200, 1800 and so on.
                            delta += rate;
                            short sample = (short)lm.GetNextRecord();

                            ushort flags = 0;
                            short adjustedSample = sample;
                            bool addDataToArray = true;
                            int recordFlags = premasterFlags.NextValue(); // one status word per record, valid or not

                            if ((ushort)sample != InvalidSamplePoint)
                            {
                                // Overload status becomes OverloadDataFlag on the stored value.
                                // Invalid samples never carry it.
                                if ((recordFlags & (ushort)LogFlagDef.Overload) > 0)
                                {
                                    flags = OverloadDataFlag;
                                    overloadCountTracker++;
                                }
                                sampleDataCount++;
                            }
                            else
                            {
                                invalidCount++;
                                // We don't want to leave blank entries for C-A measurement
                                if (lm.MeasurementID == MeasurementIDs.LCMinusA)
                                {
                                    // Invalid C minus A points are dropped. Other invalid points
                                    // are stored as 0, so those streams keep one entry per record.
                                    addDataToArray = false;
                                }
                                else
                                {
                                    adjustedSample = 0;
                                }
                                
                            }

                            // Reduce array data
                            if (addDataToArray || premasterArray.Count > 0)
                            {
                                // The tick goes to the array for each kept point, and also for
                                // dropped points once the array is non-empty. addDataToArray tells
                                // the two cases apart.
                                premasterArray.AddDelta(delta, addDataToArray);
                            }

                            // add data to device database
                            if (addDataToArray)
                            {
                                // Flags are kept only for inserted records, so keptFlags lines up
                                // one to one with the rows of the stream.
                                keptFlags.AddValue(recordFlags);
                                InsertAcousticLogRecord(graphIndex, 0, flags, adjustedSample);
                                ExTrace.WriteLineIf(
                                    trace.TraceSuperVerbose,
                                    string.Format("Inserted acoustic record.  StudyID:{0} Meter:{1} MeasurementID:{2} LogMeasurementID:{3} Tick:{4} Flags:{5} Value:{6}",
                                        new object[]
                                            {
                                                studyID, lm.Meter, lm.MeasurementID, graphIndex,
                                                premasterArray[premasterArray.Count - 1], flags, adjustedSample
                                            }));
                            }
                        } // for(i) log record insert
                        counter++;

                        // Progress message after each measurement.
                        ShowEvent(LogNotificationType.ExtractMessage,
                            string.Format("Log data read {0} of {1}.", counter,
                                _studyDataLogs[studyIndex].Count));

                        // Every stream of the study starts at the study's offset from the session
                        // start.
                        ticksLogged.Add(graphIndex, startTicksLogged);
                        premasterArrayLists.Add(graphIndex, premasterArray);
                    } // foreach lm

                    ExTrace.WriteLineIf(trace.TraceInfo, string.Format("Study {0} database insert.  Total samples:{1}  Valid samples:{2}  Invalid samples:{3}  Overload count:{4}", studyIndex + 1, sampleDataCount + invalidCount, sampleDataCount, invalidCount, overloadCountTracker));
                }

                // Cleanup the log measurements
                if (_studyDataLogs != null)
                {
                    // Releases each measurement and empties the list once the study has been
                    // written.
                    foreach (var lm in _studyDataLogs[studyIndex])
                    {
                        lm.CleanUp();
                    }
                    _studyDataLogs[studyIndex].Clear();
                }

            } // for(studyIndex)
            // Hands the collected ticks and flags to this mapping entry's log manager, with values
            // marked as 16-bit.
            _logManager.LogDataType = LoggingDataType.INT16;
            _logManager.StartTicks = ticksLogged;
            _logManager.Flags = premasterFlagLists;
            _logManager.Ticks = premasterArrayLists;
        } // method

        /// <summary>
        /// Stores Value as tenths of a percent of RunTicks. For example, 50 overload ticks out of
        /// 1000 give 50, meaning 5.0 percent. Zero run ticks store 0 instead of dividing.
        /// </summary>
        private void SummaryPercentHelper(Guid SessionID, int Meter, MeasurementIDs MeasurementID, FilterIDs FilterID, int RunTicks, int Value, AddDBSummary DBCall)
        {
            int newValue = 0;
            if (RunTicks > 0)
            {
                newValue = Convert.ToInt32(((double)Value / (double)RunTicks) * 1000.0);
            }
            DBCall(SessionID, MeasurementID, Meter, FilterID, newValue);
        }

        /// <summary>
        /// Multiplies seconds by ten before storing, giving tenths of a second.
        /// </summary>
        private void SummaryTimeHelper(Guid ID, int Meter, MeasurementIDs MeasurementID, FilterIDs FilterID, int Value, AddDBSummary DBCall)
        {
            DBCall(ID, MeasurementID, Meter, FilterID, Value * 10);
        }

        /// <summary>
        /// Picks fast or slow, flat or non-flat min/max ids and a peak id by weighting. It then
        /// writes each level, followed by its time when InsertTime is set. Each time has
        /// _timeOffset added before conversion to UTC. meter indexes _meterConfig, so it must be a
        /// valid list position.
        /// </summary>
        private void SummaryMeasurementHelper(Guid ID, int meter, int minLevel, System.DateTime minTime, int maxLevel, System.DateTime maxTime, int peakLevel, System.DateTime peakTime, FilterIDs FilterID, AddDBSummary DBCall, bool InsertTime)
        {
            MeasurementIDs minLevelID;
            MeasurementIDs maxLevelID;
            MeasurementIDs peakLevelID;

            bool isFast = _meterConfig[meter].TimeResponse == MeterConfigObject.Response.Fast;
            bool isRMSFlat = _meterConfig[meter].RMSWeighting == MeterConfigObject.Weighting.Flat;
            var peakWeighting = _meterConfig[meter].PeakWeighting;

            // Min/Max
            if (isFast)
            {
                minLevelID = isRMSFlat ? MeasurementIDs.FastMin : MeasurementIDs.Lafmn;
                maxLevelID = isRMSFlat ? MeasurementIDs.FastMax : MeasurementIDs.Lafmx;
            }
            else
            {
                minLevelID = isRMSFlat ? MeasurementIDs.SlowMin : MeasurementIDs.Lasmn;
                maxLevelID = isRMSFlat ? MeasurementIDs.SlowMax : MeasurementIDs.Lasmx;
            }

            // Peak
            if (peakWeighting == MeterConfigObject.Weighting.Flat)
            {
                peakLevelID = MeasurementIDs.Lzpk;
            }
            else if (peakWeighting == MeterConfigObject.Weighting.A)
            {
                peakLevelID = MeasurementIDs.Lapk;
            }
            else
            {
                // C or R
                peakLevelID = MeasurementIDs.Lcpk;
            }

            DBCall(ID, minLevelID, meter, FilterID, minLevel);
            if(InsertTime)
            {
                DBCall(ID, MeasurementIDs.Mntime, meter, FilterID, Conversion.ConvertToUTC(minTime + _timeOffset));
            }
            DBCall(ID, maxLevelID, meter, FilterID, maxLevel);
            if(InsertTime)
            {
                DBCall(ID, MeasurementIDs.Mxtime, meter, FilterID, Conversion.ConvertToUTC(maxTime + _timeOffset));
            }
            DBCall(ID, peakLevelID, meter, FilterID, peakLevel);
            if(InsertTime)
            {
                DBCall(ID, MeasurementIDs.PKtime, meter, FilterID, Conversion.ConvertToUTC(peakTime + _timeOffset));
            }
        }

        /// <summary>
        /// Computes the integrated measurements from the raw accumulator using this meter's
        /// exchange rate, criterion level, floor and projection time, with an 8-hour criterion
        /// time. Results are stored times ten, except exposure hours, which are stored times 1000.
        /// Exposure values are written only for exchange rate 3. A zero accumulator writes nothing,
        /// leaves Lavg at 0 and returns false.
        /// </summary>
        private bool SummaryIntegrationMeasurementHelper(Guid ID, int meter, byte[] accumulatorData, FilterIDs FilterID, AddDBSummary DBCall, int RunTimeTicks, out int Lavg)
        {
            MIREVEX.BaseDAL.Accumulator a;
            Lavg = 0;

            int exchangeRate = _meterConfig[meter].ExchangeRate;
            int criterionLevel = _meterConfig[meter].CriterionLevel;
            bool noThresholdEnabled = _meterConfig[meter].Threshold == 0;
            a = Accumulator.MakeAccumulator(accumulatorData);
            a.CriterionTimeSeconds = 8 * 60 * 60;
            bool transferredSuccessfully; // There are tested values that can produce infinity results
            if(a.AccumulatorValue != 0)
            {
                a.CountRate = _slmConfig.SampleCountPerSecond;
                a.CriterionLevel = criterionLevel;
                a.ExchangeRate = exchangeRate;
                a.RunCount = RunTimeTicks;
                // The floor in tenths, from the microphone or the 580 default, is divided by ten,
                // so 580 becomes 58.0.
                a.Floor = _mic == null ? MicrophoneFloorDefault / 10d : _mic.Floor / 10d;
                // ProjectionTime is taken as hours and converted to seconds.
                a.ProjectedTimeSeconds = _meterConfig[meter].ProjectionTime * 3600;

                // Lavg is returned in tenths for the C minus A derivation.
                Lavg = (int) (a.Average * 10);
                if (exchangeRate == 3 && noThresholdEnabled)
                {
                    DBCall(ID, MeasurementIDs.Leq, meter, FilterID, Lavg);
                }
                else
                {
                    DBCall(ID, MeasurementIDs.Lavg, meter, FilterID, Lavg);
                }
                DBCall(ID, MeasurementIDs.SEL, meter, FilterID, (int) (a.SEL * 10));
                DBCall(ID, MeasurementIDs.TWA, meter, FilterID, (int) (a.TWA * 10));
                DBCall(ID, MeasurementIDs.ProjectedTWA, meter, FilterID, (int)(a.ProjectedTWA * 10));
                DBCall(ID, MeasurementIDs.Dose, meter, FilterID, (int)(a.Dose * 10));
                DBCall(ID, MeasurementIDs.Pdose, meter, FilterID, (int)(a.ProjectedDose * 10));
                DBCall(ID, MeasurementIDs.Dose8, meter, FilterID, (int)(a.Dose8 * 10));
                if (exchangeRate == 3)
                {
                    DBCall(ID, MeasurementIDs.ExpSec, meter, FilterID, (int)(a.ExpSec * 10));
                    DBCall(ID, MeasurementIDs.ExpHrs, meter, FilterID, (int)(a.ExpHrs * 1000));
                }

                transferredSuccessfully = true;
            }
            else
            {
                transferredSuccessfully = false;
                // There were no valid data points
                // Log manager will handle empty streams with a flag, therefore
                // we should not waste time or space here
            }

            return transferredSuccessfully;
        }

        /// <summary>
        /// Stores LavgC minus LavgA in tenths against the given meter. For example, 900 and 850
        /// give 50.
        /// </summary>
        private void SummaryCMinusAMeasurementHelper(Guid ID, int Meter, FilterIDs FilterID, AddDBSummary DBCall, int LavgA, int LavgC)
        {
            int returnVal;
            returnVal = LavgC - LavgA;

            DBCall(ID, MeasurementIDs.LCMinusA, Meter, FilterID, returnVal);
        }

        #endregion
    }
}
