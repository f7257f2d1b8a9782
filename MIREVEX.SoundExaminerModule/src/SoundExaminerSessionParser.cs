/*
 * Parses a downloaded list of meter objects into per-study arrays and logs, then writes the
 * session, its setup parameters, calibrations, summaries and studies to the database. BuildDataSet
 * drives it: BuildSoundExaminerDerivedObjects first fills the private fields, because every later
 * step reads them. It then derives session-wide levels from the per-study summaries and, when a
 * logging definition exists, splits the interleaved log stream into one LoggedMeasurement per
 * logged quantity. AddSoundExaminerStudies runs last; it inserts each study's log points and hands
 * tick, flag and start-tick maps to _logManager.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.IO;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL;
using MIREVEX.Mediator;
using MIREVEX.CommonClasses;
using BralaNex.Diagnostics;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.SoundExaminerParserObjects;
using MIREVEX.SESObjectLibrary;


namespace MIREVEX.SoundExaminerModule
{
    /// <summary>
    /// Parses a SLM (.ses) file.
    /// </summary>
    public class SoundExaminerSessionParser : AcousticSessionParser
    {
        /// <summary>
        /// Checked with TraceInfo, TraceWarning, TraceError, TraceVerbose and TraceSuperVerbose
        /// below, so the amount of download tracing is set through this switch's level.
        /// </summary>
        private static readonly ExTraceSwitch trace = new ExTraceSwitch("SoundExaminerDownloadTraceSwitch", "MIREVEX.SoundExaminerModule.SoundExaminerSessionParser File Download Traces.");
        #region Constants

        /// <summary>
        /// The magic value for encoding NaN sample points
        /// </summary>
        const ushort InvalidSamplePoint = 32768;

        /// <summary>
        /// The magic value for encoding NaN sample points in log data
        /// </summary>
        const short InvalidSamplePointShort = -32768;

        /// <summary>
        /// Default microphone floor
        /// </summary>
        const int MicrophoneFloorDefault = 580;
        #endregion Constants

        #region Objects & Structures
        #region Sub Structures

        /// <summary>
        /// Bit masks over the per-record Status word kept in _flagListsByStudy; only Overload is
        /// tested, turning a logged point into an inserted record with flag 2.
        /// </summary>
        private enum LogFlagDef
        {
            Overload = 0x0001,
            MeterOneReal = 0x0002,
            MeterTwoReal = 0x0004,
        }
        #endregion Sub Structures
        #endregion // Objects & Structures

        #region Members

        /// <summary>
        /// Added to every min, max and peak time before UTC conversion in SummaryMeasurementHelper;
        /// it stays zero unless assigned elsewhere.
        /// </summary>
        private TimeSpan _timeOffset = new TimeSpan(0);

        /// <summary>
        /// Revision object.
        /// </summary>
        RevisionObject _revision;
        /// <summary>
        /// Serial number object.
        /// </summary>
        SerialNumberObject _serialNumberObject;
        /// <summary>
        /// Slm configuration object.
        /// </summary>
        SLMConfig2Object _slmConfig;
        /// <summary>
        /// Meter configuration object.
        /// </summary>
        MeterConfigObject _meterConfig;
        /// <summary>
        /// Logging definition object (null if logging was disabled.)
        /// </summary>
        EnhancedLoggingDefinition _loggingDefinition;
        /// <summary>
        /// Microphone configuration object (may be null).
        /// </summary>
        MicrophoneObject _mic;
        /// <summary>
        /// The session information.
        /// </summary>
        PsuedoSessionObject _session;
        /// <summary>
        /// The calibration records.
        /// </summary>
        List<CalibrationObject> _cal;
        /// <summary>
        /// The calibration verification records.
        /// </summary>
        List<CalibrationVerificationObject> _calVer;
        /// <summary>
        /// The study records.
        /// </summary>
        StudyInfoObject[] _studyInfoObjects;
        /// <summary>
        /// All meter summaries
        /// </summary>
        MeterSummaryObject[][] _soundExaminerSummaries;
        /// <summary>
        /// Session summaries
        /// </summary>
        SoundExaminerSessionMeterSummaryObject[] _sessionSummaries;
        /// <summary>
        /// The number of meters present in the file.
        /// </summary>
        ushort _meterCount;
        /// <summary>
        /// The log records.
        /// </summary>
        List<LoggedMeasurement>[] _studyDataLogs;
        /// <summary>
        /// Status flags of the logged records, by study.
        /// </summary>

        Dictionary<int, RLEList> _flagListsByStudy = new Dictionary<int, RLEList>();

        /// <summary>
        /// The device type this download represents.
        /// </summary>
        DeviceModelTypes _modeType;

        #endregion Members

        #region Constructors

        /// <summary>
        /// The callback goes to the base parser, which uses it for progress notices such as the
        /// ones sent by ShowEvent while log data is inserted.
        /// </summary>
        public SoundExaminerSessionParser(LogNotificationMessageCallback callback)
            : base(callback)
        { }

        #endregion Constructors

        #region Properties

        protected override DMS.DataTables.DMSDataSet BlankTables
        {
            // Builds a new, empty table set on every read, so each caller gets its own instance.
            get { return new SoundExaminerTables(); }
        }
        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Builds the data set.
        /// </summary>
        /// <param name="fileName">Filename</param>
        /// <param name="objList">Object list</param>
        public override void BuildDataSet(string fileName, List<SESObject> objList)
        {

            // Every field read below is filled by this call, so it must come first; it throws
            // SESException when a required object is missing or the study tags do not line up.
            ExTrace.WriteLineIf(trace.TraceInfo, "Extracting session");
            this.BuildSoundExaminerDerivedObjects(fileName, objList);
            var serial = this.GetDeviceSerialNumber(this._serialNumberObject.SerialNumber, this._revision.FirmwareRevision, this._modeType);
            string s = System.IO.Path.GetFileNameWithoutExtension(this.FileName);
            string name = s;
            System.DateTime dt;
            // When the file name does not already contain the serial, the session is named
            // serial_YYYYMMDD_HHMMSS from the local clock, because the file name cannot identify
            // the device.
            if (s.IndexOf(serial) < 0)
            {
                name = serial;
                name += "_";
                dt = DateTime.Now;
                name +=  String.Format("{0:0000}{1:00}{2:00}_", dt.Year, dt.Month, dt.Day);
                name += String.Format("{0:00}{1:00}{2:00}", dt.Hour, dt.Minute, dt.Second);
                ExTrace.WriteLineIf(trace.TraceError, "Serial number not found in file path.   Forcing session name: " + name);
            }

            // The session spans the first study's start to the last study's end, as computed in
            // BuildSoundExaminerDerivedObjects.
            System.Guid sessionTag = this.AddSessionToDatabase(serial, 0, name, String.Empty, this._session.StartTime, this._session.StopTime);
            this.AddSessionParameter(sessionTag, ParameterIDs.SessionDeviceFirmwareRev, -1, this._revision.FirmwareRevision);
            this.AddSoundExaminerSetupToDB(sessionTag);

            if (this._cal != null)
            {
                // Calibrations with a zero Level are skipped, and each record runs in its own try
                // block, so one bad record is traced and the others are still inserted.
                foreach (var calibration in this._cal)
                {
                    try
                    {
                        if (calibration.Level != 0)
                        {
                            // Only the V2 form carries LevelDelta, so it takes the longer
                            // InsertCalibration overload; both forms truncate Level to int.
                            if (calibration is CalibrationObjectV2)
                            {
                                CalibrationObjectV2 calV2 = calibration as CalibrationObjectV2;
                                this.InsertCalibration(sessionTag, false, calV2.Date.Value, String.Empty, -1, (int)calV2.Level, -1, -1, (int)calV2.LevelDelta, 0);
                            }
                            else
                            {
                                this.InsertCalibration(sessionTag, false, calibration.Date.Value, String.Empty, -1, (int)calibration.Level);
                            }

                        }
                    }
                    catch (Exception e)
                    {
                        ExTrace.WriteLineIf(trace.TraceWarning, "Ignoring bad calibration object: " + e.Message);
                    }
                }
            }

            // Session summaries run before the studies, and calibration verifications are inserted
            // inside this call.
            this.AddSoundExaminerSessionSummaryToDB(sessionTag, this._session, this._sessionSummaries, new AddDBSummary(this.AddSessionSummaryValue));

            this.AddSoundExaminerStudies(sessionTag);
        }
        #endregion Public Methods

        #region Private Methods

        private void BuildSoundExaminerDerivedObjects(string fileName, List<SESObject> objList)
        {
            // Each required object is checked in turn, and the first missing one stops parsing
            // with an SESException naming the file.
            this._serialNumberObject = FindSingleObject<SerialNumberObject>(objList);
            if (this._serialNumberObject == null)
                throw new SESException("No SerialNumberObject in file.  File name: " + this.FileName);

            List<StudyInfoObject> studies = FindMultipleObjects<StudyInfoObject>(objList);
            if (studies.Count() == 0)
                throw new SESException("No studies in file.  File name: " + this.FileName);

            this._revision = FindSingleObject<RevisionObject>(objList);
            if (this._revision == null)
                throw new SESException("No RevisionObject in file.  File name: " + this.FileName);

            this._slmConfig = FindSingleObject<SLMConfig2Object>(objList);
            if (this._slmConfig == null)
                throw new SESException("No SLMConfigObject or SLMConfig2Object in file.  File name: " + this.FileName);

            List<MeterConfigObject> mcObjs = FindMultipleObjects<MeterConfigObject>(objList);
            // Exactly one meter configuration is accepted; none and several are both rejected.
            if (mcObjs.Count() != 1)
                throw new SESException("Incorrect number of MeterConfigObject objects in file.  File name: " + this.FileName);

            this._meterConfig = mcObjs.ElementAt(0);
            // Only a MeterMode of 0 is accepted, so the bandwidth switch in
            // AddSoundExaminerSetupToDB always sees 0 here.
            if (this._slmConfig.MeterMode != 0)
                throw new SESException("Meter mode not set to SLM in SoundExaminer file.   File name: " + this.FileName);

            this._cal = FindMultipleObjects<CalibrationObject>(objList);
            this._calVer  = FindMultipleObjects<CalibrationVerificationObject>(objList);

            this._modeType = DeviceModelTypes.SoundExaminer;

            this._mic = FindSingleObject<MicrophoneObject>(objList);

            this._session = GetEmptyStructure<PsuedoSessionObject>();
            this._session.StudyCount = studies.Count();
            this._session.RunTimeTicks = 0;

            // StudyTag is 1-based; each tag goes to slot tag - 1. Tags must be unique and no
            // greater than the study count, so N studies must carry tags 1..N and every slot ends
            // up filled.
            this._studyInfoObjects = new StudyInfoObject[this._session.StudyCount];
            foreach (StudyInfoObject obj in studies)
            {
                int zeroBasedIndex = obj.StudyTag - 1;
                if (zeroBasedIndex >= this._session.StudyCount)
                    throw new SESException("Got STUDY object StudyTag value greater than study object count.  File name: " + this.FileName);

                if (this._studyInfoObjects[zeroBasedIndex] != null)
                    throw new SESException("Got duplicate StudyTag in study objects.  File name: " + this.FileName);

                this.ValidateDateTime(obj.StartTime.Value, "Start Time", zeroBasedIndex);
                this._studyInfoObjects[zeroBasedIndex] = obj;

                // RunTimeTicks sums RunTime in samples over all studies; later code divides it by
                // SampleCountPerSecond to get seconds. For example, two studies of 18000 samples
                // at 10 per second total 36000 ticks, or 3600 s.
                this._session.RunTimeTicks += (int)obj.RunTime;
            }

            this._meterCount = 0;

            List<MeterSummaryObject> msos = FindMultipleObjects<MeterSummaryObject>(objList);
            if (msos.Count() == 0)
                throw new SESException("No MeterSummaryObject in file.  File name: " + this.FileName);

            MeterSummaryObject[] meterSummaryObjects = new MeterSummaryObject[msos.Count()];

            for (int i = 0; i < msos.Count(); i++)
            {
                meterSummaryObjects[i] = msos.ElementAt(i);
                // Every summary is assigned meter 1, so _meterCount always ends at 1 and each
                // study has a single meter column.
                meterSummaryObjects[i].MeterNumber = 1;

                if (meterSummaryObjects[i].MeterNumber > this._meterCount)
                    this._meterCount = meterSummaryObjects[i].MeterNumber;
            }

            this._sessionSummaries = new SoundExaminerSessionMeterSummaryObject[this._meterCount];

            this._soundExaminerSummaries = new MeterSummaryObject[this._studyInfoObjects.Length][];

            for (int i = 0; i < this._studyInfoObjects.Length; i++)
            {
                this._soundExaminerSummaries[i] = new MeterSummaryObject[this._meterCount];
            }

            // Places each summary by its study tag and meter number; a study that has no matching
            // summary keeps a null slot, and a later match for the same cell overwrites an earlier
            // one.
            for (int studyIndex = 0; studyIndex < this._studyInfoObjects.Length; studyIndex++)
                for (int meterIndex = 0; meterIndex < this._meterCount; meterIndex++)
                    for (int soundExaminerSummaryIndex = 0; soundExaminerSummaryIndex < meterSummaryObjects.Length; soundExaminerSummaryIndex++)
                    {
                        MeterSummaryObject obj = meterSummaryObjects[soundExaminerSummaryIndex];

                        if (obj.MeterNumber == (meterIndex + 1) &&
                            obj.StudyTag == (studyIndex + 1))
                        {
                            this.ValidateDateTime(obj.MaxTime.Value, "Mxtime", studyIndex);
                            this.ValidateDateTime(obj.MinTime.Value, "Mntime", studyIndex);
                            this.ValidateDateTime(obj.PeakTime.Value, "PKtime", studyIndex);

                            this._soundExaminerSummaries[studyIndex][meterIndex] = obj;
                        }
                    }

            // Needs _studyInfoObjects sorted by tag: the session stops at the last study's start
            // plus its RunTime converted to whole seconds, using integer division. For example,
            // 36005 samples at 10 per second adds 3600 s.
            this._session.StopTime = this._studyInfoObjects[this._studyInfoObjects.Length - 1].StartTime.Value;
            this._session.StopTime += new TimeSpan(0, 0, (int)this._studyInfoObjects[this._studyInfoObjects.Length - 1].RunTime / this._slmConfig.SampleCountPerSecond);

            this._session.StartTime = this._studyInfoObjects[0].StartTime.Value;

            // Runs only after the summary grid is filled, because it folds each study's summary
            // into the session summary.
            this.BuildSessionBroadBandData();

            this._loggingDefinition = FindSingleObject<EnhancedLoggingDefinition>(objList);

            // Without a logging definition, _studyDataLogs stays null, and AddSoundExaminerStudies
            // then skips inserting log points.
            if (this._loggingDefinition != null)
                this.BuildLoggedRecords(fileName);
        }

        private MeasurementIDs GetLeqLavgForMeter()
        {
            // An exchange rate of 3 with no threshold is reported as LAeq, anything else as LAvg;
            // SummaryIntegrationMeasurementHelper applies the same rule.
            MeasurementIDs ret = this._meterConfig.ExchangeRate == 3 && this._meterConfig.Threshold == 0 ? MeasurementIDs.Leq : MeasurementIDs.Lavg;
            return ret;
        }

        private void AddLoggedMeasurement(int studyIndex, MeasurementIDs measureID, int meter, FilterIDs filterID)
        {
            var mLog = new LoggedMeasurement();
            mLog.FilterID = filterID;

            // The filter is replaced by NoFilter for a linear, unweighted filter or for meter 1;
            // the only caller passes meter 0 and NoFilter.
            if (mLog.FilterID == FilterIDs.OFF ||  meter == 1)
                mLog.FilterID = FilterIDs.OFF;
 
            mLog.Meter = meter;
            mLog.MeasurementID = measureID;
            // The list's order sets the interleaving order in BuildLoggedRecords: value k of each
            // record set goes to the k-th entry added here.
            this._studyDataLogs[studyIndex].Add(mLog);
        }

        private void BuildLoggedRecords(string fileName)
        {
            // One list of logged quantities and one status list are built per study, in the order
            // of the logging definition.
            this._studyDataLogs = new List<LoggedMeasurement>[this._session.StudyCount];

            for (int studyIndex = 0; studyIndex < this._session.StudyCount; studyIndex++)
            {
                this._studyDataLogs[studyIndex] = new List<LoggedMeasurement>();
                var result = new RLEList();

                // Setup
                foreach (LOG_MEAS_DEF definition in this._loggingDefinition.Measurements)
                {
                    MeasurementIDs? mID = null;

                    switch (definition.Measurement)
                    {
                        case LoggingMeasurement.LMA:
                            mID = this.GetLeqLavgForMeter();
                            break;
                        case LoggingMeasurement.Peak:
                            mID = MeasurementIDs.Lpk;
                            break;
                        case LoggingMeasurement.LMax:
                            mID = MeasurementIDs.Lmax;
                            break;
                        case LoggingMeasurement.LMin:
                            mID = MeasurementIDs.Lmin;
                            break;
                        default:
                            // An unknown measurement is reported and not added, so it has no slot
                            // in the record set; the stream is divided only among the recognised
                            // measurements.
                            MessageMediator.Instance.SendMessage(new ParsingMessageCommand("Unknown measurement ID: " + (int)definition.Measurement, "SoundExaminerSessionParser.BuildLoggedRecords"));
                            break;
                    }

                    if (mID != null)
                    {
                        this.AddLoggedMeasurement(studyIndex, mID.Value, 0, FilterIDs.OFF);
                    }
                }

                // Calc a length for the data
                int totalLogRecordCount = (int)(this._studyInfoObjects[studyIndex].RunTime * 1000L / this._slmConfig.SampleCountPerSecond / this._loggingDefinition.DataLoggingInterval);
                int totalCount = totalLogRecordCount * this._studyDataLogs[studyIndex].Count;

                var key = studyIndex + 1;

                LogDataStorage data;
                if (this.StudyLogRecords.Storage.TryGetValue(key, out data))
                {
                    Int64 count = data.RecordCount;
                }

                int interCount = 0;

                EnhancedLoggedDataObject ediloggedDataObject;
                // Starts at -1 so that the first increment selects measurement 0; despite its
                // name, it is the index of the measurement within the current set.
                int overloadCount = -1;

                bool keepGoing = false;

                uint invalidCount = 0;
                uint overloadMeter1LogCount = 0;
                uint validCount = 0;
                uint currentStreamOffset = 0;

                // Blocks belonging to other studies are skipped, and each block's position must
                // follow the previous one, otherwise parsing stops with an SESException.
                LoggedDataCollection logDataCollection = GetLogDataCollection(key);
                foreach (ILoggedDataObject loggedDataObject in logDataCollection)
                {
                    ediloggedDataObject = (EnhancedLoggedDataObject)loggedDataObject;
                    if (ediloggedDataObject.StudyTag != key)
                        continue;

                    if (!ediloggedDataObject.ValidateStreamPosition(ref currentStreamOffset))
                        throw new SESException(
                            String.Format("LoggingDataObject block tag [{0}] does not match current tag [{1}] - LDO is out of sequence.  File name: {2}, Study: {3}",
                            ediloggedDataObject.StreamOffset, currentStreamOffset - 1, fileName, key));

                    // Values are interleaved one per measurement. With 2 measurements and 2
                    // expected sets: v0 goes to 0, v1 to 1, v2 wraps (interCount 1) to 0, v3 goes
                    // to 1, and v4 wraps to interCount 2, which stops reading. Values past the
                    // expected count are dropped.
                    for (int i = 0; i < ediloggedDataObject.Data.Length; i++)
                    {
                        var value = (short)ediloggedDataObject.Data[i];
                        overloadCount++;
                        if (overloadCount >= this._studyDataLogs[studyIndex].Count)
                        {
                            if (++interCount == totalLogRecordCount) 
                            {
                                keepGoing = true;
                                break;
                            }
                            overloadCount = 0;
                        }

                        LoggedMeasurement l = this._studyDataLogs[studyIndex][overloadCount];
                        l.AddLoggedData(value);

                        // The block status is recorded once per set, so the study's status list
                        // has one entry per log record, shared by all its measurements.
                        if (overloadCount == 0)  // first one of every set
                            result.AddValue((int)ediloggedDataObject.Status);

                        ExTrace.WriteLineIf(trace.TraceVerbose, String.Format("Study:{0}  Sample:{1}  Meter:{2}  MeasurementID:{3}  Value:{4}", key, interCount, l.Meter, l.MeasurementID, value));
                    }

                    if (keepGoing)
                        break;
                }
                this._flagListsByStudy.Add(studyIndex, result);

                ExTrace.WriteLineIf(trace.TraceInfo, String.Format("Study {0} sample summary.  Total samples:{1}  Valid samples:{2}  Invalid samples:{3}  Overload count:{4}", 
                    key, totalCount, validCount, invalidCount, overloadMeter1LogCount));
            }

            // Prepare logged measurements for reading
            foreach (List<LoggedMeasurement> mList in this._studyDataLogs)
                foreach (LoggedMeasurement mLog in mList)
                {
                    // Every study's measurements are finished only after all blocks are read,
                    // before AddSoundExaminerStudies reads them back.
                    mLog.FinishUp();
                }
        }

        private bool IsNewSessionMaxLevel(int sessionMax, int studyMaxLevel)
        {
            const ushort nan = Word16.SP_NAN;

            // A NaN study value never wins, and a NaN session value always loses to a real one. So
            // the session, seeded with NaN, takes the first real study value: NaN vs 850 gives
            // true, then 850 vs 900 gives true, then 900 vs 870 gives false.
            if (studyMaxLevel == nan)
                return false;

            if (sessionMax == nan)
                return true;

            return sessionMax < studyMaxLevel;
        }

        private bool IsNewSessionMinLevel(int sessionMin, int studyMinLevel)
        {
            const ushort nan = Word16.SP_NAN;

            // Mirrors IsNewSessionMaxLevel, but a strictly lower study value replaces the session
            // value, and ties keep the earlier study's time.
            if (studyMinLevel == nan)
                return false;

            if (sessionMin == nan)
                return true;

            return sessionMin > studyMinLevel;
        }

        private void BuildSessionBroadBandData()
        {
            for (int soundExaminerIndex = 0; soundExaminerIndex < this._sessionSummaries.Length; soundExaminerIndex++)
            {
                // Each meter's session summary starts with NaN levels and invalid dates, so any
                // real study value replaces them; if every study is NaN, the NaN and invalid time
                // are stored.
                SoundExaminerSessionMeterSummaryObject so = GetEmptyStructure<SoundExaminerSessionMeterSummaryObject>();
                this._sessionSummaries[soundExaminerIndex] = so;
                so.MeterNumber = (byte)(soundExaminerIndex + 1);
                SPDatePackedInvalid date = new SPDatePackedInvalid();
                so.PeakLevel = Word16.SP_NAN;
                so.PeakTime = date.Value;
                so.MinLevel = Word16.SP_NAN;
                so.MinTime = date.Value;
                so.MaxLevel = Word16.SP_NAN;
                so.MaxTime = date.Value;
                so.Overload = 0;
                so.UnderRange = 0;
                so.UpperLimitLevel = 0;


                for (int studyIndex = 0; studyIndex < this._session.StudyCount; studyIndex++)
                {
                    MeterSummaryObject mo = this._soundExaminerSummaries[studyIndex][soundExaminerIndex];

                    if (this.IsNewSessionMaxLevel(so.PeakLevel, mo.PeakLevel))
                    {
                        so.PeakLevel = mo.PeakLevel;
                        so.PeakTime = mo.PeakTime.Value;
                    }

                    if (this.IsNewSessionMinLevel(so.MinLevel, mo.MinLevel))
                    {
                        so.MinLevel = mo.MinLevel;
                        so.MinTime = mo.MinTime.Value;
                    }

                    if (this.IsNewSessionMaxLevel(so.MaxLevel, mo.MaxLevel))
                    {
                        so.MaxLevel = mo.MaxLevel;
                        so.MaxTime = mo.MaxTime.Value;
                    }

                    // The study's raw 12-byte accumulator is added into the session total, giving
                    // a session accumulator that the integration helper turns into averages, dose
                    // and exposure.
                    this.AppendAccumulator(so.Accumulator, mo.Accumulator.Value);

                    // Overload, under-range and upper-limit counts are summed over studies; the
                    // session percentages are later taken against RunTimeTicks.
                    so.Overload += Convert.ToInt32(mo.Overload);
                    so.UnderRange += Convert.ToInt32(mo.UnderRange);
                    so.UpperLimitLevel += Convert.ToInt32(mo.UpperLimitLevel);
                }
            }
        }

        void AppendAccumulator(Accumulator12Packed destA, byte[] source)
        {
            // Adds two little-endian byte counters byte by byte with carry. For example, 0xF0 +
            // 0x20 gives 0x110, stores 0x10 and carries 1 into the next byte. A carry out of the
            // last source byte is dropped. The destination must hold at least as many bytes as the
            // source.
            byte[] rval = (byte[])destA.Value;

            UInt16 data = 0;
            byte carry = 0;

            for (int i = 0; i < source.Length; i++)
            {
                data = (UInt16)(rval[i] + source[i] + carry);
                rval[i] = (byte)(data & 0xFF);

                if ((data & 0xFF00) != 0)
                    carry = 1;
                else
                    carry = 0;
            }

            // The sums are written back through the twelve byte fields, so the result lands in
            // destA itself.
            destA._Acc0 = rval[0];
            destA._Acc1 = rval[1];
            destA._Acc2 = rval[2];
            destA._Acc3 = rval[3];
            destA._Acc4 = rval[4];
            destA._Acc5 = rval[5];
            destA._Acc6 = rval[6];
            destA._Acc7 = rval[7];
            destA._Acc8 = rval[8];
            destA._Acc9 = rval[9];
            destA._Acc10 = rval[10];
            destA._Acc11 = rval[11];
        }

        private void AddSoundExaminerSessionSummaryToDB(Guid SessionID, PsuedoSessionObject s, SoundExaminerSessionMeterSummaryObject[] so, AddDBSummary DBCall)
        {
            // Only meter index 0 of the session summaries is written, and every row uses meter 0
            // and NoFilter.
            SummaryPercentHelper(SessionID, 0, MeasurementIDs.OLPercent, FilterIDs.OFF, s.RunTimeTicks, so[0].Overload, DBCall);
            SummaryPercentHelper(SessionID, 0, MeasurementIDs.URPercent, FilterIDs.OFF, s.RunTimeTicks, so[0].UnderRange, DBCall);

            // Upper-limit samples are turned into whole seconds, then into tenths by
            // SummaryTimeHelper. For example, 55 samples at 10 per second gives 5 s, stored as 50.
            SummaryTimeHelper(SessionID, 0, MeasurementIDs.ULtime, FilterIDs.OFF, so[0].UpperLimitLevel / this._slmConfig.SampleCountPerSecond, DBCall);

            int SessionRunSeconds = s.RunTimeTicks / this._slmConfig.SampleCountPerSecond;

            SummaryTimeHelper(SessionID, 0, MeasurementIDs.Rtime, FilterIDs.OFF, SessionRunSeconds, DBCall);

            int dummyInt = 0;

            SummaryMeasurementHelper(SessionID, 0, so[0].MinLevel, so[0].MinTime, so[0].MaxLevel, so[0].MaxTime, so[0].PeakLevel, so[0].PeakTime,
                FilterIDs.OFF, DBCall, true);

            // The average is returned through the out value but not used here; nothing is written
            // when the session accumulator is zero.
            SummaryIntegrationMeasurementHelper(SessionID, so[0].Accumulator.Value, FilterIDs.OFF, DBCall, 
                s.RunTimeTicks, out dummyInt);

            if (this._calVer != null)
            {
                foreach (CalibrationVerificationObject calibration in this._calVer)
                {
                    try
                    {
                        // Verifications with a zero Level are skipped; the true argument marks
                        // these rows as verifications rather than calibrations.
                        if (calibration.Level != 0)
                            this.InsertCalibration(SessionID, true, calibration.Date.Value, String.Empty, -1, (int)calibration.Level);
                    }
                    catch (Exception e)
                    {
                        // Passing true writes the message and exception regardless of the switch
                        // level.
                        ExTrace.WriteLineIf(true, "Ignoring bad calibration verification object.");
                        ExTrace.WriteLineNoPreambleIf(true, e.ToString());
                    }
                }
            }
        }

        private void AddSoundExaminerSetupToDB(System.Guid SessionID)
        {
            this.AddSessionParameter(SessionID, ParameterIDs.Exchange_Rate, 0, Convert.ToInt32(this._meterConfig.ExchangeRate));
            // Criterion level and range ceiling are stored multiplied by 10; projection time is
            // multiplied by 60, and the accumulator path multiplies the same value by 3600 to get
            // seconds.
            this.AddSessionParameter(SessionID, ParameterIDs.CriterionLevel, 0, Convert.ToInt32(this._meterConfig.CriterionLevel) * 10);
            this.AddSessionParameter(SessionID, ParameterIDs.IntegrationTime, 0, 8);
            this.AddSessionParameter(SessionID, ParameterIDs.CountRate, 0, Convert.ToInt32(this._slmConfig.SampleCountPerSecond));
            this.AddSessionParameter(SessionID, ParameterIDs.ProjectionTime, 0, Convert.ToInt32(this._meterConfig.ProjectionTime)*60);

            // A threshold row is written only when a threshold is set, and IsExchangeActive is
            // true exactly in that case.
            if (this._meterConfig.Threshold != 0)
                this.AddSessionParameter(SessionID, ParameterIDs.Threshold, 0, Convert.ToInt32(this._meterConfig.Threshold));

            this.AddSessionParameter(SessionID, ParameterIDs.IntegratingThresholdEnable, 0, this._meterConfig.Threshold == 0 ? false : true);

            this.AddSessionParameter(SessionID, ParameterIDs.MeterFloor, -1, this._mic == null ? MicrophoneFloorDefault : Convert.ToInt32(this._mic.Floor));

            if (this._loggingDefinition != null)
            {
                this.AddSessionParameter(SessionID, ParameterIDs.LogRate, 0, this._loggingDefinition.DataLoggingInterval);
            }

            int val;
            // Index 0 stores RMS weighting and index 1 peak weighting; any value not listed keeps
            // the A-weighted default.
            MeterConfigObject.Weighting[] w = new MeterConfigObject.Weighting[] { this._meterConfig.RMSWeighting, this._meterConfig.PeakWeighting };
            for (int i = 0; i < w.Length; i++)
            {
                val = Convert.ToInt32(WeightingIDs.A);
                switch (w[i])
                {
                    case MeterConfigObject.Weighting.A:
                        val = Convert.ToInt32(WeightingIDs.A);
                        break;
                    case MeterConfigObject.Weighting.C:
                        val = Convert.ToInt32(WeightingIDs.C);
                        break;
                    case MeterConfigObject.Weighting.Z:
                        val = Convert.ToInt32(WeightingIDs.Z);
                        break;
                    case MeterConfigObject.Weighting.Linear:
                        val = Convert.ToInt32(WeightingIDs.Linear);
                        break;
                }

                this.AddSessionParameter(SessionID, i == 0 ? ParameterIDs.WeightingID : ParameterIDs.PeakWeightingId, 0, val);
            }

            // Only one response is stored, at index 0; unlisted values default to Fast.
            MeterConfigObject.Response[] r = new MeterConfigObject.Response[] { this._meterConfig.TimeResponse };
            for (int i = 0; i < r.Length; i++)
            {
                val = Convert.ToInt32(ResponseIDs.Fast);
                switch (r[i])
                {
                    case MeterConfigObject.Response.Impulse:
                        val = Convert.ToInt32(ResponseIDs.Impulse);
                        break;
                    case MeterConfigObject.Response.Slow:
                        val = Convert.ToInt32(ResponseIDs.Slow);
                        break;
                    case MeterConfigObject.Response.Fast:
                        val = Convert.ToInt32(ResponseIDs.Fast);
                        break;
                }

                this.AddSessionParameter(SessionID, ParameterIDs.ResponseID, i, val);
            }

            val = Convert.ToInt32(BandwidthIDs.OFF);
            // Since a nonzero MeterMode is rejected at parse time, this always stores NoFilter.
            switch (this._slmConfig.MeterMode)
            {
                case 1:
                    val = Convert.ToInt32(BandwidthIDs.Octave1_1);
                    break;
                case 2:
                    val = Convert.ToInt32(BandwidthIDs.Octave1_3);
                    break;
                case 0:
                    val = Convert.ToInt32(BandwidthIDs.OFF);
                    break;
            }
            this.AddSessionParameter(SessionID, ParameterIDs.BandwidthID, 0, val);

            val = Convert.ToInt32(this._slmConfig.RangeCeiling);

            this.AddSessionParameter(SessionID, ParameterIDs.RangeCeiling, 0, val * 10);
            // The range floor is always 800, regardless of configuration.
            this.AddSessionParameter(SessionID, ParameterIDs.DynamicRange, 0, 800);
        }

        private void AddSoundExaminerStudySummaryToDB(Guid StudyID, int studyIndex, AddDBSummary DBCall)
        {
            StudyInfoObject so = this._studyInfoObjects[studyIndex];
            // Only meter 0 of the study is summarised, matching the single meter column built at
            // parse time.
            MeterSummaryObject mo = this._soundExaminerSummaries[studyIndex][0];

            int RunSeconds = (int) so.RunTime;

            // Percentages for the study are taken against RunTime in samples, the same unit as the
            // overload and under-range counts.
            this.SummaryPercentHelper(StudyID, 0, MeasurementIDs.OLPercent, FilterIDs.OFF, RunSeconds, (int)mo.Overload, DBCall);
            this.SummaryPercentHelper(StudyID, 0, MeasurementIDs.URPercent, FilterIDs.OFF, RunSeconds, (int)mo.UnderRange, DBCall);

            // Run time in tenths of a second: RunTime × 10 / samples per second. For example,
            // 36000 samples at 10 per second gives 36000, which is 3600 s.
            DBCall(StudyID, MeasurementIDs.Rtime, 0, FilterIDs.OFF, (int)(so.RunTime*10 / this._slmConfig.SampleCountPerSecond));

            // True asks the helper to also store the UTC times of min, max and peak.
            this.SummaryMeasurementHelper(StudyID, 0, mo.MinLevel, mo.MinTime.Value, mo.MaxLevel, mo.MaxTime.Value, mo.PeakLevel, mo.PeakTime.Value, FilterIDs.OFF, DBCall, true);

            int dummyInt = 0;

            // The out average is discarded; this study gets no integration rows when its
            // accumulator is zero.
            this.SummaryIntegrationMeasurementHelper(StudyID, mo.Accumulator.Value, FilterIDs.OFF, DBCall, (int) so.RunTime, out dummyInt);
        }

        private void AddAccumulatorsToDB(Guid ID, int studyIndex, AddDBAccumulator DBCall)
        {
             StudyInfoObject so = this._studyInfoObjects[studyIndex];
             MeterSummaryObject mo1 = this._soundExaminerSummaries[studyIndex][0];
             // A second accumulator is added only when the study row has more than one meter; with
             // _meterCount of 1, only meter 0 is stored.
             MeterSummaryObject mo2 = this._soundExaminerSummaries[studyIndex].Length > 1 ? this._soundExaminerSummaries[studyIndex][1] : null;

             DBCall(ID, MeasurementIDs.NotApplicable, 0, FilterIDs.OFF, mo1.Accumulator.Value);

             if (mo2 != null)
             {
                 DBCall(ID, MeasurementIDs.NotApplicable, 1, FilterIDs.OFF, mo2.Accumulator.Value);
             }
        }

        private void AddSoundExaminerStudies(Guid sessionID)
        {
            // Keyed by the log measurement id returned from AddLogAcousticMeasurement and handed
            // to _logManager at the end; Add throws if an id repeats.
            Dictionary<int, RLEList> RecordLMax = new Dictionary<int, RLEList>();
            Dictionary<int, RLEList> RecordActual = new Dictionary<int, RLEList>();
            Dictionary<int, int> StartTicks = new Dictionary<int, int>();
            for (int studyIndex = 0; studyIndex < this._session.StudyCount; studyIndex++)
            {
                StudyInfoObject studyObject = this._studyInfoObjects[studyIndex];

                string comment = string.Empty;
                TimeSpan start = studyObject.StartTime.Value - this._session.StartTime;
                DateTime stopTime = studyObject.StartTime.Value + new TimeSpan(0, 0, (int)(studyObject.RunTime / this._slmConfig.SampleCountPerSecond));
                TimeSpan stop = stopTime - this._session.StartTime;

                // Start and stop are offsets from the session start in tenths of a second. For
                // example, a study starting 90 s into the session gives 900. Its logged streams
                // start at the same offset in milliseconds, the unit of their ticks (90000).
                int startms = Convert.ToInt32(start.TotalSeconds) * 1000;

                var sTag = CreateStudy(sessionID, this.Translate("Study") + " " + Convert.ToString(studyIndex + 1), comment, (int)start.TotalSeconds * 10, (int)stop.TotalSeconds * 10, 0);

                this.AddSoundExaminerStudySummaryToDB(sTag, studyIndex, new AddDBSummary(this.AddStudySummaryValue));
                this.AddAccumulatorsToDB(sTag, studyIndex, new AddDBAccumulator(this.AddStudyAccumulator));

                // If the study is empty, don't add points
                if (this._studyDataLogs != null && this._studyDataLogs.Length > 0)
                {
                    uint invalidCount = 0;
                    uint overloadCount = 0;
                    uint validCount = 0;

                    // Each log record advances time by the logging interval; ticks start at one
                    // interval, not zero.
                    int subTick = (int)this._loggingDefinition.DataLoggingInterval; ;
                    int studyLogPointCount = 0;

                    RLEList newList;
                    bool isFastResponse, isAWeighted;
                    MeterConfigObject.Weighting peakWeighting;

                    foreach (LoggedMeasurement mLog in this._studyDataLogs[studyIndex])
                    {
                        newList = new RLEList();

                        // Response Fast selects the fast IDs and RMS weighting A selects the
                        // A-weighted IDs; otherwise the F IDs are used. Peak weighting A or C
                        // selects its own peak ID, and anything else falls to Z, as in
                        // SummaryMeasurementHelper.
                        isFastResponse = this._meterConfig.TimeResponse == MeterConfigObject.Response.Fast;
                        isAWeighted = this._meterConfig.RMSWeighting == MeterConfigObject.Weighting.A;
                        peakWeighting = this._meterConfig.PeakWeighting;

                        FilterIDs filterID = FilterIDs.OFF;
                        if (mLog.FilterID > FilterIDs.OFF)
                            filterID = mLog.FilterID;

                        if (mLog.MeasurementID == MeasurementIDs.Lpk)
                        {
                            if (peakWeighting == MeterConfigObject.Weighting.A)
                                mLog.MeasurementID = MeasurementIDs.Lapk;
                            else
                                if (peakWeighting == MeterConfigObject.Weighting.C)
                                    mLog.MeasurementID = MeasurementIDs.Lcpk;
                                else
                                    mLog.MeasurementID = MeasurementIDs.Lzpk;
                        }
                        else
                        {
                            if (mLog.MeasurementID == MeasurementIDs.Lmax)
                            {
                                if (isFastResponse)
                                    mLog.MeasurementID = isAWeighted ? MeasurementIDs.Lafmx : MeasurementIDs.FastMax;
                                else
                                    mLog.MeasurementID = isAWeighted ? MeasurementIDs.Lasmx : MeasurementIDs.SlowMax;

                            }
                            else
                            {
                                if (mLog.MeasurementID == MeasurementIDs.Lmin)
                                {
                                    if (isFastResponse)
                                        mLog.MeasurementID = isAWeighted ? MeasurementIDs.Lafmn : MeasurementIDs.FastMin;
                                    else
                                        mLog.MeasurementID = isAWeighted ? MeasurementIDs.Lasmn : MeasurementIDs.SlowMin;
                                }
                            }
                        }


                        int studyLogMeasurementId = this.AddLogAcousticMeasurement(sTag, mLog.MeasurementID, mLog.Meter, filterID, true);

                        RLEList l = null;
                        // The study's status list from BuildLoggedRecords is shared by all of its
                        // measurements; an empty list is created when none was recorded.
                        this._flagListsByStudy.TryGetValue(studyIndex, out l);
                        if (l == null)
                        {
                            l = new RLEList();
                            this._flagListsByStudy.Add(studyIndex, l);
                        }
                        // Its stream is handed the status of each record it keeps, one per inserted record.
                        RLEList keptStatus = new RLEList();
                        RecordActual.Add(studyLogMeasurementId, keptStatus);

                        mLog.SetupForRead();

                        // Rewinds the shared status list before each measurement, so each one
                        // reads the study's status from the start.
                        l.ResetValue();

                        int ticks = 0;

                        for (int i = 0; i < mLog.RecordCount; i++)
                        {
                            ticks += subTick;
                            short val = (short)mLog.GetNextRecord();
                            ushort flag = 0;

                            bool keep = true;
                            int status = l.NextValue(); // one status per log record, valid or not

                            // Invalid points are counted and never inserted; for valid points an
                            // overload bit in the record's status sets record flag 2.
                            if ((ushort)val == SoundExaminerSessionParser.InvalidSamplePoint)
                            {
                                invalidCount++;
                                if (mLog.MeasurementID == MeasurementIDs.LCMinusA)
                                {
                                    keep = false;
                                }
                                else
                                {
                                    val = 0;
                                    keep = false;
                                }
                            }
                            else
                            {
                                if ((status & (int)LogFlagDef.Overload) > 0)
                                {
                                    flag = 2; // overload flag
                                    overloadCount++;
                                }
                                validCount++;
                            }

                            // Tick entries start at the first kept point and then include every
                            // later record. For example, with a 1000 ms interval, points invalid,
                            // valid, valid add 2000 (true) and 3000 (true) only.
                            if (keep || newList.Count > 0)
                                newList.AddDelta(ticks, keep);

                            if (keep)
                            {
                                keptStatus.AddValue(status);
                                this.InsertAcousticLogRecord(studyLogMeasurementId, 0, flag, val);
                                ExTrace.WriteLineIf(trace.TraceSuperVerbose, String.Format("Inserted acoustic record.  StudyID:{0} Meter:{1} MeasurementID:{2} LogMeasurementID:{3} Tick:{4} Flags:{5} Value:{6}",
                                    sTag, mLog.Meter, mLog.MeasurementID, studyLogMeasurementId, newList[newList.Count - 1], flag, val));
                            }
                        }
                        studyLogPointCount++;
                        this.ShowEvent(LogNotificationType.ExtractMessage, String.Format("Log data read {0} of {1}.", studyLogPointCount, this._studyDataLogs[studyIndex].Count));

                        // Every measurement of the study shares that study's start offset in
                        // milliseconds.
                        StartTicks.Add(studyLogMeasurementId, startms);
                        RecordLMax.Add(studyLogMeasurementId, newList);
                    }


                    ExTrace.WriteLineIf(trace.TraceInfo, String.Format("Study {0} database insert.  Total samples:{1}  Valid samples:{2}  Invalid samples:{3}  Overload count:{4}",
                        studyIndex + 1, validCount + invalidCount, validCount, invalidCount, overloadCount));
                }
                // Logged values are released study by study once inserted, since they are no
                // longer needed after their rows are written.
                if (this._studyDataLogs != null)
                {
                    foreach (LoggedMeasurement mLog in this._studyDataLogs[studyIndex])
                    {
                        mLog.CleanUp();
                    }
                    this._studyDataLogs[studyIndex].Clear();
                }
            }

            // Ticks, flags and start offsets are handed over together, and all three maps share
            // the same log measurement ids as keys.
            this._logManager.LogDataType = LoggingDataType.INT16;
            this._logManager.StartTicks = StartTicks;
            this._logManager.Flags = RecordActual;
            this._logManager.Ticks = RecordLMax;
        }
        private void SummaryPercentHelper(Guid SessionID, int Meter, MeasurementIDs MeasurementID, FilterIDs FilterID, int RunTicks, int Value, AddDBSummary DBCall)
        {
            int DBVal = 0;
            // The result is per thousand of run ticks. For example, 30 overload samples in 6000
            // gives 5; zero run ticks stores 0.
            if (RunTicks > 0) // exclude divide by zero internal error
                DBVal = Convert.ToInt32((Convert.ToDouble(Value) / Convert.ToDouble(RunTicks)) * 1000.0);

            DBCall(SessionID, MeasurementID, Meter, FilterID, DBVal);
        }

        private void SummaryTimeHelper(Guid ID, int Meter, MeasurementIDs MeasurementID, FilterIDs FilterID, int Value, AddDBSummary DBCall)
        {
            DBCall(ID, MeasurementID, Meter, FilterID, Value * 10); // Database holds times in tenths of a second.
        }

        private void SummaryMeasurementHelper(Guid ID, int Meter, int minLevel, DateTime minTime, int maxLevel, DateTime maxTime, int peakLevel, DateTime peakTime, FilterIDs FilterID, AddDBSummary DBCall, bool InsertTime)
        {
            MeasurementIDs minID, maxID, peakID;
            bool isFastResponse = this._meterConfig.TimeResponse == MeterConfigObject.Response.Fast;
            bool isAWeighted = this._meterConfig.RMSWeighting == MeterConfigObject.Weighting.A;
            MeterConfigObject.Weighting peakWeighting = this._meterConfig.PeakWeighting;

            if (isFastResponse)
            {
                minID = isAWeighted ? MeasurementIDs.Lafmn : MeasurementIDs.FastMin;
                maxID = isAWeighted ? MeasurementIDs.Lafmx : MeasurementIDs.FastMax;
            }
            else
            {
                minID = isAWeighted ? MeasurementIDs.Lasmn : MeasurementIDs.SlowMin;
                maxID = isAWeighted ? MeasurementIDs.Lasmx : MeasurementIDs.SlowMax;
            }

            if (peakWeighting == MeterConfigObject.Weighting.A)
                peakID = MeasurementIDs.Lapk;
            else
                if (peakWeighting == MeterConfigObject.Weighting.C)
                    peakID = MeasurementIDs.Lcpk;
                else
                    peakID = MeasurementIDs.Lzpk;

            DBCall(ID, minID, Meter, FilterID, minLevel);
            if (InsertTime)
                DBCall(ID, MeasurementIDs.Mntime, Meter, FilterID, Conversion.ConvertToUTC(minTime + this._timeOffset));
            DBCall(ID, maxID, Meter, FilterID, maxLevel);
            if (InsertTime)
                DBCall(ID, MeasurementIDs.Mxtime, Meter, FilterID, Conversion.ConvertToUTC(maxTime + this._timeOffset));
            DBCall(ID, peakID, Meter, FilterID, peakLevel);
            if (InsertTime)
                DBCall(ID, MeasurementIDs.PKtime, Meter, FilterID, Conversion.ConvertToUTC(peakTime + this._timeOffset));
        }

        /// <summary>
        /// Returns false and writes nothing when the accumulator sum is zero; otherwise it writes
        /// the average (as LAeq or LAvg by the same rule as GetLeqLavgForMeter), SEL, TWA, dose
        /// and, for exchange rate 3, exposure, each multiplied by 10 (exposure percent by 1000).
        /// </summary>
        private bool SummaryIntegrationMeasurementHelper(Guid ID, Byte[] accumulatorData, FilterIDs filterID, AddDBSummary DBCall, int runTimeTicks, out int Lavg)
        {
            bool ret;

            Lavg = 0;
            int exchangeRate = this._meterConfig.ExchangeRate;
            int criterionLevel = this._meterConfig.CriterionLevel;
            bool useThreshold = this._meterConfig.Threshold == 0 ? false : true;

            Accumulator a = Accumulator.MakeAccumulator(accumulatorData);

            // The criterion time is fixed at 8 hours, whatever the meter setup.
            a.CriterionTimeSeconds = 8 * 60 * 60;

            if (a.AccumulatorValue != 0)
            {
                a.CountRate = this._slmConfig.SampleCountPerSecond;
                a.CriterionLevel = criterionLevel;
                a.ExchangeRate = exchangeRate;
                a.RunCount = runTimeTicks;
                // The microphone floor is stored multiplied by ten, so dividing by 10 gives the
                // level; 58.0 is used when no microphone object was read.
                a.Floor = this._mic == null ? 58.0 : (this._mic.Floor / 10.0);
                a.ProjectedTimeSeconds = this._meterConfig.ProjectionTime * 3600;

                Lavg = (int)(a.Average * 10.0);

                if (exchangeRate == 3 && !useThreshold)
                {
                    DBCall(ID, MeasurementIDs.Leq, 0, filterID, Lavg);
                }
                else
                {
                    DBCall(ID, MeasurementIDs.Lavg, 0, filterID, Lavg);
                }
                DBCall(ID, MeasurementIDs.SEL, 0, filterID, (int)(a.SEL * 10.0));
                DBCall(ID, MeasurementIDs.TWA, 0, filterID, (int)(a.TWA * 10.0));
                DBCall(ID, MeasurementIDs.ProjectedTWA, 0, filterID, (int)(a.ProjectedTWA * 10.0));
                DBCall(ID, MeasurementIDs.Dose, 0, filterID, (int)(a.Dose * 10.0));
                DBCall(ID, MeasurementIDs.Pdose, 0, filterID, (int)(a.ProjectedDose * 10.0));
                DBCall(ID, MeasurementIDs.Dose8, 0, filterID, (int)(a.Dose8 * 10.0));

                if (exchangeRate == 3)
                {
                    DBCall(ID, MeasurementIDs.ExpSec, 0, filterID, (int)(a.ExpSec * 10.0));
                    DBCall(ID, MeasurementIDs.ExpHrs, 0, filterID, (int)(a.ExpHrs * 1000.0));
                }
                ret = true;
            }
            else
            {
                ret = false;
            }

            return ret;
        }

        private void SummaryCMinusAMeasurementHelper(Guid ID, int Meter, FilterIDs FilterID, AddDBSummary DBCall, int LavgA, int LavgC)
        {
            // Stores C minus A for one meter. For example, LavgC 905 and LavgA 880 give 25.
            int Val = LavgC - LavgA;

            DBCall(ID, MeasurementIDs.LCMinusA, Meter, FilterID, Val);
        }
        #endregion Private Methods
    }
}
