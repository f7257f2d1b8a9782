/*
 * Reads a binary .nfd dosimeter file into memory and turns each session in it into a new set of
 * in-memory data tables plus a log-data manager, which ParseFile returns together. BuildTables
 * drives the work. For every session it adds the device, session, parameter, summary, statistics
 * and exceedance rows, then walks each study to add its summaries and, for every model type except
 * DeviceModelTypes.NoisePro, its logged interval packets. The Add* wrappers write into
 * _currentTable and into the tick and flag dictionaries, and BuildTables replaces all of these at
 * the start of each session. So every store call must run after that reset, and after
 * GetDeviceSerialNumber has set the model type and meter count. The routines at the end find
 * sessions through a page table near the start of the file, then copy fixed-layout structs or
 * byte-swapped big-endian words out of the shared buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using DMS.DataTables;
using MIREVEX.NoiseProModule;
using MIREVEX.NoiseProModule.Communication;
using MIREVEX.Localizer;
using MIREVEX.SESObjectLibrary;

namespace MIREVEX.ModuleManager
{

    public partial class NFDFileParser
    {

        #region Constants, Enums, and Structures

        #region Constants

        // Constants
        private const int InvalidDeviceId = 0;
        private const int InvalidSessionId = 0;
        private const int InvalidStudyId = 0;


        /// <summary>
        /// Range ceilings on the same tenth-unit scale as the statistics levels; the one chosen
        /// always follows meter D1's RangeType, and StoreParameterSet also stores it as each
        /// enabled meter's range parameter.
        /// </summary>
        private const int HighRangeCeiling = 1400;
        private const int LowRangeCeiling = 1100;

        /// <summary>
        /// Span subtracted from the ceiling, with a further 60, to find the lowest statistics
        /// level: for the high range 1400 - 700 - 60 gives a first bin of 640, and 820 bins then
        /// reach 1459, which is exactly the top level BuildExceedanceTable starts from (1400 + 59).
        /// </summary>
        private const int NoiseProDbRange = 700;
        /// <summary>
        /// Scale applied to the overload ratio and to exposure hours: 5 overloaded samples out of
        /// 1000 become 5, and 2.5 exposure hours become 2500.
        /// </summary>
        private const double VALUE_FACTOR_DOUBLE_TWO_DIGIT_ROUND = 1000;
        /// <summary>
        /// Number of four-byte bins in each of the fast and slow statistics tables, and the bound
        /// FastStatTable and SlowStatTable check offsets against.
        /// </summary>
        private const int StatsTableCount = 820;
        /// <summary>
        /// Smallest buffer GetSessionPageOffset accepts before reading the two-byte page table
        /// entries that begin at byte 16.
        /// </summary>
        private const int MINIMUM_LENGTH = 215;
        /// <summary>
        /// Smallest buffer DeviceSerialNumber accepts before reading its nine ASCII bytes from
        /// offset 4.
        /// </summary>
        private const int MINIMUM_SERIAL_NUMBER_LENGTH = 14;
        /// <summary>
        /// Byte index of the one-byte session count; the session page table follows immediately at
        /// byte 16.
        /// </summary>
        private const int NUMBER_OF_SESSIONS_POSITION = 15;

        #region Raw data layout constants

        /// <summary>
        /// Multiplier that turns a page number from the table into a byte offset: page 3 lands at 3
        /// * 264 + 224 = 1016.
        /// </summary>
        private const uint Atmel_Dataflash_PageSize = 264;
        /// <summary>
        /// Added to every page-based session offset computed by GetSessionPageOffset.
        /// </summary>
        private const uint SessionDataStart = 224;
        private const uint FastStatTableOffset = 286; // Offset from session data ptr to integration statistics fast table : uint 4 bytes / 820 Statistics
        /// <summary>
        /// The slow table follows the fast one directly: 286 + 820 * 4 = 3566.
        /// </summary>
        private const uint SlowStatTableOffset = 3566; // Offset from session data ptr to integration statistics slow table : uint 4 bytes / 820 statistics
        /// <summary>
        /// 3566 + 820 * 4 = 6846, so this offset points just past the end of the slow statistics
        /// table.
        /// </summary>
        private const uint Study_1_Offset = 6846;
        /// <summary>
        /// Distance from a study's offset to its first interval packet; GetIntervalPacket adds
        /// packet * itemsPerPacket * 2 on top of it.
        /// </summary>
        private const uint IntervalPacketsOffset = 146;

        #endregion

        #endregion

        #endregion

        #region Private Members

        /// <summary>
        /// Path of the file being parsed; ShowEvent also passes it to the callback so listeners can
        /// tell which file a message belongs to.
        /// </summary>
        private string _fileName = string.Empty;

        /// <summary>
        /// One table set per session, in file order; cleared at the start of BuildTables and handed
        /// out as WorkingDataSets.
        /// </summary>
        private List<DMSDataSet> _tableList = new List<DMSDataSet>();

        /// <summary>
        /// Log managers, one per session, added in step with _tableList so the same index describes
        /// the same session; handed out as LogManagerList.
        /// </summary>
        private List<ManageLogData> _logManagerList = new List<ManageLogData>();

        // Globals
        private NoiseProTables _currentTable = null;
        /// <summary>
        /// Manager for the session being built; AddSessionStudyLoggedData appends values to it, and
        /// BuildTables assigns its tick and flag data and finishes it after the session's studies.
        /// </summary>
        private ManageLogData _logManager = null;
        /// <summary>
        /// Start tick, in tenths of a second from session start, of the study being stored; copied
        /// into _startTicks whenever a new logged measurement row is created.
        /// </summary>
        private int _startTick;

        // Summary Globals
        string _firmwareRevision = string.Empty;

        /// <summary>
        /// Maps a logged measurement id to the start tick of the study that created it; handed to
        /// the log manager as StartTicks.
        /// </summary>
        Dictionary<int, int> _startTicks = null;

        /// <summary>
        /// Per logged measurement id, a run-length list of flags; every value appended in this
        /// class is 0.
        /// </summary>
        private Dictionary<int, RLEList> _flags = null;
        /// <summary>
        /// Per logged measurement id, a run-length list of tick steps; each logged value appends
        /// the current _loggingInterval.
        /// </summary>
        internal Dictionary<int, RLEList> _ticks = null;

        // Interval
        int _loggingInterval = 10;

        // Callback
        LogNotificationMessageCallback _callback = null;

        // Buffer
        byte[] _workingData = null;

        /// <summary>
        /// Set from the serial number prefix during GetDeviceSerialNumber and returned by
        /// FindDeviceType; the two DLX model types get four meters, D3/D4 handling and ceiling
        /// counts.
        /// </summary>
        DeviceModelTypes _modelType;

        /// <summary>
        /// Either 2 or 4 after GetDeviceSerialNumber; bounds the meter loops in both
        /// integration-data methods.
        /// </summary>
        int _meterCount;

        /// <summary>
        /// Cached serial number; null until DeviceSerialNumber first reads it from the buffer.
        /// </summary>
        string _serialNumber = null;

        #endregion

        #region Public Building Tables

        /// <summary>
        /// Loads and parses the named file, returning the per-session table sets and log managers,
        /// or null when any exception escapes BuildTables. Progress and errors go through the
        /// callback, which may be null. DeviceType is read after BuildTables because it reports the
        /// model type GetDeviceSerialNumber set while parsing.
        /// </summary>
        public ParsedData ParseFile(string fileName, LogNotificationMessageCallback callback)
        {
            // ShowEvent reads both fields and BuildTables reads the file named here, so these
            // assignments must come before anything else.
            _fileName = fileName;
            _callback = callback;

            // Any failure while reading or storing, including the buffer range checks and
            // conversion overflows further down, ends in this handler, which reports the exception
            // message and returns null.
            try
            {
                // Every event raised from this class passes -1 as its percent.
                ShowEvent(LogNotificationType.LoadMessage, "Loading file", -1);
                BuildTables();
            }
            catch (Exception ex)
            {
                ShowEvent(LogNotificationType.ExtractError, "Failed to load file: " + ex.Message, -1);
                return null;
            }

            // The two lists are the instance's own fields, passed by reference rather than copied.
            ParsedData result = new ParsedData()
            {
                FileName = fileName,
                WorkingDataSets = _tableList,
                LogManagerList = _logManagerList,
                DeviceType = this.FindDeviceType(),
                SchemaVersion = NoiseProModule.NoiseProModule.GetSchemaVersion()
            };

            return result;
        }

        #endregion

        /// <summary>
        /// Returns the model type recorded while parsing; before BuildTables has run, the field
        /// still holds the enum's default value.
        /// </summary>
        private DeviceModelTypes FindDeviceType()
        {
            return _modelType;
        }

        #region Building Tables

        /// <summary>
        /// Reads the whole file into _workingData, then builds one table set and one log manager
        /// per session. Within a session, StoreSessionData must run first because it creates the
        /// GUID every later row is keyed by. Studies are stored last, and the log manager can only
        /// be finished once they have filled the tick and flag lists.
        /// </summary>
        private void BuildTables()
        {
            // read in nfd as bytes
            _workingData = File.ReadAllBytes(_fileName);


            //we will get the number of sessions
            int sessionCount = this.NumberOfSessions;
            _tableList.Clear();

            // The session count comes from a single byte, so at most 255 sessions are walked,
            // though GetSessionPageOffset throws for any index above 99.
            for (int sessionNum = 0; sessionNum < sessionCount; sessionNum++)
            {
                //CLEAR OUT THE SESSION TIMESTAMPS SO THAT THEY DON'T GET CARRIED OVER FOR MULTIPLE FILES
                _startTicks = new Dictionary<int, int>();
                _flags = new Dictionary<int, RLEList>();
                _ticks = new Dictionary<int, RLEList>();

                // Every Add* wrapper writes into _currentTable, so it must be replaced before any
                // row for this session is added.
                _currentTable = new NoiseProTables();

                _tableList.Add(_currentTable);

                // Created alongside the table set so index i of both lists describes session i.
                _logManager = new ManageLogData();
                _logManagerList.Add(_logManager);

                // Called once per session, so each session's table set gets its own device row; it
                // also sets _modelType and _meterCount, which the store methods below read.
                string deviceType = this.GetDeviceSerialNumber(); // Add the device to the tables going by serial number
                SessionSummaryInfo session = GetSessionSummaryInfo(sessionNum);
                // Raw interval from the session header; the scaled value becomes both the tick
                // step stored with each logged value and the default tick written below, while
                // NumIntervalPackets and StoreLoggedData's SEA check still read the raw header
                // value.
                _loggingInterval = session.instSetupEx.loggingInterval.LittleEndian;
                _loggingInterval *= 10; // loggingIntervals in nfd files are stored in tenths of seconds, we want seconds
                                        // create new session record
                Guid newSessionID = this.StoreSessionData(sessionNum, deviceType);
                // update the session record with extra info from the file
                this.StoreSessionParameters(newSessionID, sessionNum, deviceType);

                // parent the results for the session
                StoreDosimeterSpecificSessionParameters(newSessionID, sessionNum, deviceType);
                // Session-wide results from the header: level extremes with their times, overload
                // figures, and per-meter upper-limit and run times.
                StoreSessionSummaryData(newSessionID, sessionNum, deviceType);
                // Per-meter averages, doses, SEL, TWA and exposure derived from the session
                // header's accumulators.
                StoreSessionSummaryIntegrationData(newSessionID, sessionNum, deviceType);
                // Statistics and exceedance both read the same 820-bin fast and slow tables of
                // this session.
                StoreSessionStatistics(newSessionID, sessionNum, deviceType);
                StoreSessionExceedance(newSessionID, sessionNum, deviceType);
                // The study count comes from the session header; each StoreStudyData call adds
                // logged values into the dictionaries reset at the top of this loop.
                for (int studyNum = 0; studyNum < session.data.StudiesInSession; studyNum++)
                {
                    StoreStudyData(sessionNum, studyNum, newSessionID);
                }


                //we can't assume exactly center time as the times wont' line up!
                foreach (RLEList rle in _ticks.Values)
                {
                    // Makes sure every tick list holds at least one entry, the session logging
                    // interval, before the dictionaries go to the log manager.
                    if (rle.Count == 0)
                    {
                        rle.AddValue(_loggingInterval);
                    }
                }

                //we can't assume exactly center time as the times wont' line up!
                foreach (RLEList rle in _flags.Values)
                {
                    // Same guarantee for the flag lists, using the flag value 0.
                    if (rle.Count == 0)
                    {
                        rle.AddValue(0);
                    }
                }

                // Matches the short cast AddSessionStudyLoggedData applies to every logged value.
                _logManager.LogDataType = LoggingDataType.INT16;
                _logManager.Flags = this._flags;
                _logManager.Ticks = this._ticks;
                _logManager.StartTicks = _startTicks;
                // Runs after Flags, Ticks and StartTicks are assigned, so it sees the complete
                // session data.
                _logManager.FinishUp();
            }
            // Sent only when every session was built; a failure skips it and ParseFile reports an
            // error instead.
            ShowEvent(LogNotificationType.Complete, "Finished loading file", -1);               
        }

        /// <summary>
        /// Reads the firmware revision from session 0's header, derives the model type from the
        /// serial number prefix, adds the device row to the current table set and returns the
        /// serial number, which the session row uses as its device key. The meter count is set here
        /// for every model type, including unknown prefixes, which get 2.
        /// </summary>
        private string GetDeviceSerialNumber()
        {
            SessionSummaryInfo session0 = GetSessionSummaryInfo(0);
            // Kept in a field because StoreStudyData parses it to decide whether microphone and
            // battery states are stored.
            _firmwareRevision = session0.instSetupEx.firmwareRev.ToString();

            // GetModelTypeId returns -1 for an unknown prefix, and that value is still cast and
            // stored here.
            this._modelType = (DeviceModelTypes)GetModelTypeId(DeviceSerialNumber);
            // The serial number is passed as both device name and serial; AddNewDevice returns it
            // unchanged.
            string deviceType = AddNewDevice(DeviceSerialNumber, DeviceSerialNumber, _firmwareRevision, (int)_modelType);

            if (_modelType == DeviceModelTypes.NoisePro_DLX || _modelType == DeviceModelTypes.NoisePro_DLX_1)
            {
                _meterCount = 4;
            }
            else
            {
                _meterCount = 2;
            }

            return deviceType;
        }

        /// <summary>
        /// Sums StudiesInSession over all sessions, reading each session header from the buffer
        /// once.
        /// </summary>
        private int TotalStudies()
        {
            int numberOfStudies = 0;

            int numSess = this.NumberOfSessions;
            for (int i = 0; i < numSess; i++)
            {
                numberOfStudies += this.GetSessionSummaryInfo(i).data.StudiesInSession;
            }
            return numberOfStudies;
        }


        /// <summary>
        /// Creates the session row and returns its new GUID. The stop time is not read from the
        /// header but taken as the session start plus the last study's start offset plus that
        /// study's length. For example, a last study starting 5400 s after the session with 72000
        /// samples at a rate of 20 gives 5400 + 3600 = 9000 s.
        /// </summary>
        private Guid StoreSessionData(int sessionNum, string deviceId)
        {
            SessionSummaryInfo sessionHeader = this.GetSessionSummaryInfo(sessionNum);

            DateTime dSessionStart = sessionHeader.data.startTime.ToDateTime();
            int sampleRate = sessionHeader.instSetupEx.sampleRate;

            // The timestamp of the time the session was taken is not appended to the nfd file properly
            // We must calculate it from when the last study's final 1/30 second is recorded as that is
            // when the session is stopped.
            StudyDataInfo lastStudy = this.GetStudyDataInfo(sessionNum, sessionHeader.data.StudiesInSession - 1);
            DateTime lastStudyStart = lastStudy.startTime.ToDateTime();
            // Rounded to whole seconds and clamped to the int range by TimeOffsetSeconds.
            int lastStudyStartToSessionStart = this.TimeOffsetSeconds(lastStudyStart, dSessionStart); // seconds till last study recording is started after the session has started
            // Whole seconds only; samples past the last full second are dropped by the integer
            // division.
            int lastStudyDurationSeconds = (int)(lastStudy.s_count.LittleEndian / sampleRate); // duration of the last study recording in seconds

			int sessionDurationSeconds = lastStudyStartToSessionStart + lastStudyDurationSeconds;
			DateTime dStopped = dSessionStart.AddSeconds(sessionDurationSeconds);

            // The name is the serial number, an underscore, day, month and year without padding,
            // then an underscore and the session start's hour, minute and second, each padded to
            // two digits.
            string sSession = String.Format("{0}_{1}{2}{3}", this.DeviceSerialNumber, dSessionStart.Day.ToString(),
                                                            dSessionStart.Month.ToString(), dSessionStart.Year.ToString());
            sSession += String.Format("_{0:00}{1:00}{2:00}", dSessionStart.Hour, dSessionStart.Minute, dSessionStart.Second);

            // insert session into the tables
            Guid newSessionID = AddSessionToDatabase(deviceId, -1, sSession, string.Empty, dSessionStart, dStopped);
	        return newSessionID;
        }

        /// <summary>
        /// Writes session-level acoustic parameters: ceiling-count switches, vibration switches,
        /// their levels where enabled, logging interval, projection time, sample rate and firmware
        /// revision. Parameter ids are fixed numbers the tables expect, and the three-argument
        /// overload stores each value under meter -1.
        /// </summary>
        private void StoreSessionParameters(Guid sessionId, int sessionNum, string deviceId)
        {
            SessionSummaryInfo sessionHeader = this.GetSessionSummaryInfo(sessionNum);

            ushort flagMeasuredItems; // active measured items during logging intervals
            int dataPackets;
            // Only the flag word is used here; its high byte holds the other-metric logging bits
            // and its low byte the dosimeter bits, as NumPacketIntervalItems builds it.
            dataPackets = this.NumPacketIntervalItems(sessionNum, out flagMeasuredItems);

        //Loggings and Ceilings Counts
            bool bAvgMetrix = (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.SlowCeilingCount));
            bool altMetrix = (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.FastCeilingCount));

        // Vibration
            bool isVibration = ((sessionHeader.instSetupEx.vibControl & 0x0001) == 1);
            bool bVibMetrics = ((sessionHeader.instSetupEx.vibControl & 0x0002) == 2);

            this.AddSessionDosimeterParameter(sessionId, 104, bAvgMetrix);
            this.AddSessionDosimeterParameter(sessionId, 105, altMetrix);
            this.AddSessionDosimeterParameter(sessionId, 100, isVibration);
            this.AddSessionDosimeterParameter(sessionId, 101, bVibMetrics);


            // The ceiling levels and vibration values are written only when their switch is on, so
            // readers see no row rather than a zero when it is off.
            if (bAvgMetrix)
            this.AddSessionDosimeterParameter(sessionId, 96, sessionHeader.instSetupEx.intervalSlowCeilingLevel.LittleEndian);

            if (altMetrix)
            this.AddSessionDosimeterParameter(sessionId, 97, sessionHeader.instSetupEx.intervalFastCeilingLevel.LittleEndian);

            if (isVibration)
            this.AddSessionDosimeterParameter(sessionId, 102, sessionHeader.instSetupEx.vibTwa);

            if (bVibMetrics)
            this.AddSessionDosimeterParameter(sessionId, 103, sessionHeader.instSetupEx.vibLogLavg);

            // The raw header value, not the scaled _loggingInterval used for ticks.
            this.AddSessionDosimeterParameter(sessionId, 3, sessionHeader.instSetupEx.loggingInterval.LittleEndian);

        // Projection Time
            // Value must be in minutes
            int projection = sessionHeader.instSetupEx.projTimeForDoseLEP.LittleEndian / 60;
            // Stored with meter -1 given explicitly; for example, a header value of 28800 stores
            // 480.
            this.AddSessionDosimeterParameter(sessionId, 21, -1, projection);

        // Sample/Count Rate
            this.AddSessionDosimeterParameter(sessionId, 85, sessionHeader.instSetupEx.sampleRate);
            this.AddSessionDosimeterParameter(sessionId, 170, sessionHeader.instSetupEx.firmwareRev.ToString());
        }

        /// <summary>
        /// Stores the per-meter setup for D1 and D2 on every model, and for D3 and D4 only on the
        /// two DLX model types, each with its named-setup label.
        /// </summary>
        private void StoreDosimeterSpecificSessionParameters(Guid sessionId, int sessionNum, string deviceId)
        {
            SessionSummaryInfo session = this.GetSessionSummaryInfo(sessionNum);

            this.StoreParameterSet(sessionId, 0, session.instSetupEx.SettingD1, session.instSetupEx.NamedSetupD1.ToString());
            this.StoreParameterSet(sessionId, 1, session.instSetupEx.SettingD2, session.instSetupEx.NamedSetupD2.ToString());

            if (this._modelType == DeviceModelTypes.NoisePro_DLX || this._modelType == DeviceModelTypes.NoisePro_DLX_1)
            {
                this.StoreParameterSet(sessionId, 2, session.instSetupEx.SettingD3, session.instSetupEx.NamedSetupD3.ToString());
                this.StoreParameterSet(sessionId, 3, session.instSetupEx.SettingD4, session.instSetupEx.NamedSetupD4.ToString());
            }
        }

        /// <summary>
        /// Writes one meter's settings, but only when that meter was enabled. Threshold, upper
        /// limit, criterion and alarm limits are multiplied by 10 before storing, so a criterion of
        /// 85 becomes 850, while exchange rate and criterion time go in unchanged. Response maps
        /// Fast, Slow and Impulse to 1, 2 and 3, and any other value leaves 0.
        /// </summary>
        private void StoreParameterSet(Guid sessionId, int meterNumber, CustomSetup setting, string DosimeterSettingName)
        {
            if (setting.Enabled) // ensure the meter was enabled during the session
            {
                int responseSetting = 0;
                switch (setting.ResponseSetting)
                {
                    case ResponseType.Fast: // fast
                        responseSetting = 1;
                        break;
                    case ResponseType.Slow: // slow
                        responseSetting = 2;
                        break;
                    case ResponseType.Impulse: // Impulse
                        responseSetting = 3;
                        break;
                }
                this.AddSessionDosimeterParameter(sessionId, 13, meterNumber, responseSetting);// Response

                // Threshold
                if (setting.TH != 0)
                {
                    // the setting for threshold is stored -X*0.1dB where X is setting with threshold
                    int threshold = setting.TH*10;
                    // Threshold value and its on flag are written together; a zero threshold
                    // writes only the flag, as false.
                    this.AddSessionDosimeterParameter(sessionId, 15, meterNumber, threshold);
                    this.AddSessionDosimeterParameter(sessionId, 47, meterNumber, true);// use threshold
                }
                else
                {
                    this.AddSessionDosimeterParameter(sessionId, 47, meterNumber, false);// use threshold
                }

                // Exchange Rate
                this.AddSessionDosimeterParameter(sessionId, 12, meterNumber, setting.EX);

				// Upper Limit
				int upperLimit = setting.UL*10;
				this.AddSessionDosimeterParameter(sessionId, 22, meterNumber, upperLimit);

				// Criterion Level
				int criterion = setting.CL*10;
				this.AddSessionDosimeterParameter(sessionId, 19, meterNumber, criterion);

				// Criterion Time
				this.AddSessionDosimeterParameter(sessionId, 20, meterNumber, setting.CT);

				// Alarm Limit 1/2
				if (setting.AL1 != 0)
				{
					// Each alarm limit is written only when non-zero, so a zero limit leaves no
					// row for that meter.
					int alarmLimit = setting.AL1*10;
					this.AddSessionDosimeterParameter(sessionId, 82, meterNumber, alarmLimit);
				}
				if (setting.AL2 != 0)
				{
					int alarmLimit = setting.AL2*10;
					this.AddSessionDosimeterParameter(sessionId, 83, meterNumber, alarmLimit);
				}
				// Range High/Low
				this.AddSessionDosimeterParameter(sessionId, 8, meterNumber, (setting.Range == RangeType.High ? HighRangeCeiling : LowRangeCeiling));

				// Span
				this.AddSessionDosimeterParameter(sessionId, 27, meterNumber, NoiseProDbRange);

				// RMS Weighting
				int rms = 0;
				// A maps to 1, C to 2 and anything else to 0; the same variable is reused for peak
				// weighting below.
				switch (setting.RMSWeighting)
				{
					case RMSWeightingType.A:// A
						rms = 1;
						break;
					case RMSWeightingType.C:// C
						rms = 2;
						break;
					case RMSWeightingType.Unknown:// Unknown
					default:
						rms = 0; // This corresponds to "NA"
						break;
				}
				this.AddSessionDosimeterParameter(sessionId, 4, meterNumber, rms);

				// Peak Weighting
				switch (setting.PeakWeighting)
				{
					// Peak weighting adds Z as 3 to the A/C mapping; the result overwrites rms
					// before it is stored under parameter 84.
					case PeakWeightingType.A:// A
						rms = 1;
						break;
					case PeakWeightingType.C:// C
						rms = 2;
						break;
					case PeakWeightingType.Z:// Z
						rms = 3;
						break;
					case PeakWeightingType.Unknown:// Unknown
					default:
						rms = 0; // This corresponds to "NA"
						break;
				}
				this.AddSessionDosimeterParameter(sessionId, 84, meterNumber, rms);
				// The named-setup label passed in by StoreDosimeterSpecificSessionParameters.
				this.AddSessionDosimeterParameter(sessionId, 117, meterNumber, DosimeterSettingName);
			}
		}

        /// <summary>
        /// Stores session-wide summary values from the header. Each extreme level is paired with
        /// its time in tenths of a second after session start, so a peak 95 s in is stored as 950.
        /// Upper-limit and run times are written per enabled meter, and run time is the sum of each
        /// study's whole seconds rather than one session-wide count.
        /// </summary>
        private void StoreSessionSummaryData(Guid sessionId, int sessionNum, string deviceId)
        {

            SessionSummaryInfo summary = this.GetSessionSummaryInfo(sessionNum);
            DateTime startTime = summary.data.startTime.ToDateTime();


            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.SlowMax, (int)summary.data.SlowMaxLevel.LittleEndian);
            int seconds = this.TimeOffsetSeconds(summary.data.SlowMaxLevelTime.ToDateTime(), startTime) * 10; //sec to 10th
            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.SlowMaxTm, seconds);

            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.FastMax, (int)summary.data.FastMaxLevel.LittleEndian);
            seconds = this.TimeOffsetSeconds(summary.data.FastMaxLevelTime.ToDateTime(), startTime) * 10;
            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.FastMaxTm, seconds);

            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.SlowMin, (int)summary.data.SlowMinLevel.LittleEndian);
            seconds = this.TimeOffsetSeconds(summary.data.SlowMinLevelTime.ToDateTime(), startTime) * 10;
            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.SlowMinTm, seconds);

            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.FastMin, (int)summary.data.FastMinLevel.LittleEndian);
            seconds = this.TimeOffsetSeconds(summary.data.FastMinLevelTime.ToDateTime(), startTime) * 10;
            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.FastMinTm, seconds);

            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.Lpk, (int)summary.data.PeakLevel.LittleEndian);
            seconds = this.TimeOffsetSeconds(summary.data.PeakLevelTime.ToDateTime(), startTime) * 10;
            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.PKtime, seconds);

            // Stored as 1 or 0 so queries can find any session that overloaded.
            int overloadFlag = (summary.data.ol_count.LittleEndian > 0 ? 1 : 0);
            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.OL, overloadFlag);

            // Ratio times 1000, rounded: 5 overloaded samples out of 1000 store 5. A zero sample
            // count gives NaN or infinity, which Convert.ToInt32 rejects with an OverflowException
            // that ends the load through ParseFile's handler.
            int percent = System.Convert.ToInt32((double)summary.data.ol_count.LittleEndian / (double)summary.data.s_count.LittleEndian * VALUE_FACTOR_DOUBLE_TWO_DIGIT_ROUND);
            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.OLPercent, percent);
            int seconds1 = System.Convert.ToInt32(summary.data.ol_count.LittleEndian / summary.instSetupEx.sampleRate); // overload count is reported in # of samples. Not seconds!
            this.AddSessionDosimeterSummary(sessionId, MeasurementIDs.OLtime, seconds1);

            int runTimeSeconds = 0;

            // Each study's samples are divided by the rate before adding, so partial seconds are
            // lost per study: two studies of 10.5 s each total 20 s.
            for (int i = 0; i < summary.data.StudiesInSession; i++)
            {
                StudyDataInfo studyData = this.GetStudyDataInfo(sessionNum, i);
                runTimeSeconds += (int)studyData.s_count.LittleEndian / summary.instSetupEx.sampleRate;
            }

            // Meters D1 to D4 are chosen by their Enabled flag alone, whatever the model type.
            if (summary.instSetupEx.SettingD1.Enabled)
            {
                // Upper-limit samples become whole seconds here and tenths of a second through the
                // * 10 below.
                int ul = (int)summary.data.ul_countD1.LittleEndian / summary.instSetupEx.sampleRate;
                this.AddSessionDosimeterSummary(sessionId, 0, MeasurementIDs.ULtime, ul * 10);
                this.AddSessionDosimeterSummary(sessionId, 0, MeasurementIDs.Rtime, runTimeSeconds * 10);
            }
            if (summary.instSetupEx.SettingD2.Enabled)
            {
                int ul = (int)summary.data.ul_countD2.LittleEndian / summary.instSetupEx.sampleRate;
                this.AddSessionDosimeterSummary(sessionId, 1, MeasurementIDs.ULtime, ul * 10);
                this.AddSessionDosimeterSummary(sessionId, 1, MeasurementIDs.Rtime, runTimeSeconds * 10);
            }
            if (summary.instSetupEx.SettingD3.Enabled)
            {
                int ul = (int)summary.data.ul_countD3.LittleEndian / summary.instSetupEx.sampleRate;
                this.AddSessionDosimeterSummary(sessionId, 2, MeasurementIDs.ULtime, ul * 10);
                this.AddSessionDosimeterSummary(sessionId, 2, MeasurementIDs.Rtime, runTimeSeconds * 10);
            }
            if (summary.instSetupEx.SettingD4.Enabled)
            {
                int ul = (int)summary.data.ul_countD4.LittleEndian / summary.instSetupEx.sampleRate;
                this.AddSessionDosimeterSummary(sessionId, 3, MeasurementIDs.ULtime, ul * 10);
                this.AddSessionDosimeterSummary(sessionId, 3, MeasurementIDs.Rtime, runTimeSeconds * 10);
            }
        }

        /// <summary>
        /// Builds an Accumulator for each meter up to _meterCount from that meter's setup and the
        /// session header's accumulator, then stores averages, doses, SEL and TWA values scaled by
        /// 10 and truncated to int. Disabled meters store nothing at all. Enabled meters with a
        /// zero accumulator still get their exposure rows and an accumulator row.
        /// </summary>
        private void StoreSessionSummaryIntegrationData(Guid sessionId, int sessionNum, string deviceId)
        {
            SessionSummaryInfo summary = this.GetSessionSummaryInfo(sessionNum);

            for (int meter = 0; meter < _meterCount; meter++)
            {
                // feed the values out of the header into our accumulator
                Accumulator accumulated = new Accumulator();
                CustomSetup customSetup = new CustomSetup();

                decimal accumulator = new decimal(0);
                // Picks the setup and accumulator for this meter index; the header is re-read from
                // the buffer for each lookup.
                switch (meter) // where some values are stored
                {
                    case 0:
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD1;
                        accumulator = GetSessionSummaryInfo(sessionNum).data.AccD1.ToDecimal();
                        break;
                    case 1:
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD2;
                        accumulator = GetSessionSummaryInfo(sessionNum).data.AccD2.ToDecimal();
                        break;
                    case 2:
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD3;
                        accumulator = GetSessionSummaryInfo(sessionNum).data.AccD3.ToDecimal();
                        break;
                    case 3:
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD4;
                        accumulator = GetSessionSummaryInfo(sessionNum).data.AccD4.ToDecimal();
                        break;
                    default: // Handle error
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD1;
                        accumulator = GetSessionSummaryInfo(sessionNum).data.AccD1.ToDecimal();
                        break;
                }
                // Inputs for the Accumulator; criterion time goes from hours to seconds, so 8
                // becomes 28800.
                if (customSetup.Enabled)
                {
                    accumulated.ExchangeRate = (int)customSetup.EX;
					accumulated.CriterionLevel = (double)customSetup.CL;
					accumulated.ProjectedTimeSeconds = summary.instSetupEx.projTimeForDoseLEP.LittleEndian;
					accumulated.CriterionTimeSeconds = customSetup.CT * 3600; // Hours per session
					accumulated.AccumulatorValue = accumulator;
					accumulated.CountRate = summary.instSetupEx.sampleRate;
					// The session's total sample count serves as the run count.
					accumulated.RunCount = summary.data.s_count.LittleEndian;

                    if (accumulated.AccumulatorValue != new decimal(0))
                    {
                        bool invalid = (accumulator == new decimal(0) && summary.data.s_count.LittleEndian != 0);

                        // store the data as we have it.. let the calculator figure it out
                        if (customSetup.TH == 0 && customSetup.EX == 3)
                        {
                            // Leq is chosen when the meter has no threshold and an exchange rate
                            // of 3; every other setup stores the same average under Lavg.
                            this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.Leq, (invalid ? 0 : (int)(accumulated.Average * 10)));
                        }
                        else
                        {
                            this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.Lavg, (invalid ? 0 : (int)(accumulated.Average * 10)));
                        }
                        // Values are scaled by 10 and truncated, so a dose of 45.67 stores 456.
                        this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.Dose, (int)(accumulated.Dose * 10));
                        this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.Pdose, (int)(accumulated.ProjectedDose * 10));
                        this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.Dose8, (int)(accumulated.Dose8 * 10));
                        this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.SEL, (invalid ? 0 : (int)(accumulated.SEL * 10)));
                        this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.TWA, (invalid ? 0 : (int)(accumulated.TWA * 10)));
                        this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.ProjectedTWA, (invalid ? 0 : (int)(accumulated.ProjectedTWA * 10)));
                    }
                        // EXPOSURE
                        this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.ExpSec, (int)(accumulated.ExpSec * 10));//Exposure time
                        // Exposure hours times 1000, truncated: 2.3456 h stores 2345.
                        this.AddSessionDosimeterSummary(sessionId, meter, MeasurementIDs.ExpHrsTwoDigitRound, (int)(accumulated.ExpHrs * VALUE_FACTOR_DOUBLE_TWO_DIGIT_ROUND)); // LDur
                        // The raw accumulator is kept alongside the values derived from it.
                        this.AddSessionAccumulator(sessionId, meter, MeasurementIDs.NotApplicable, FilterIDs.NotSpecified, accumulator);
                }
            }
        }
        /// <summary>
        /// Stores the fast statistics table as 820 rows, one per level, starting 760 below the D1
        /// range ceiling and rising by one per bin, each carrying the raw bin count. The slow table
        /// follows with response 2 unless D1 uses Impulse response. Only meter D1's range and
        /// response decide the levels and labels.
        /// </summary>
        private void StoreSessionStatistics(Guid sessionId, int sessionNum, string deviceId)
        {
            const int histogramTableEntries = StatsTableCount;

                SessionSummaryInfo sessionHeader = this.GetSessionSummaryInfo(sessionNum);

                // Start the db values below the range CEILING.
                int db = (sessionHeader.instSetupEx.SettingD1.Range == RangeType.High ? HighRangeCeiling : LowRangeCeiling) - NoiseProDbRange - 60;

                // Get the response type based on meter
                int responseType = 0;
                // Fast and Slow both label the fast table 1, Impulse labels it 3, and any other
                // response leaves 0.
                switch (sessionHeader.instSetupEx.SettingD1.ResponseSetting)
                {
                    case ResponseType.Fast: // fast
                    case ResponseType.Slow: // slow
                        responseType = 1;
                        break;
                    case ResponseType.Impulse: // Impulse
                        responseType = 3;
                        break;
                    default:
                        break;
                }

                uint denominator = 0;

                //* Process the Fast Stat Table *//
                // for each histogram entry in fast table
                for (int i = 0; i < histogramTableEntries; i++)
                {
                    // add the number of times a decibel occurs for the entry to the denominator
                    denominator += this.FastStatTable(sessionNum, i);
                }

                // for each histogram entry in fast table
                for (int i = 0; i < histogramTableEntries; i++)
                {
                    // Passes the raw bin count in the percent slot; the first level is 640 for the
                    // high range and 340 for the low one.
                    this.AddSessionStatistic(sessionId, db, (int)this.FastStatTable(sessionNum, i), responseType);
                    db++;
                }

                // With Impulse response no slow table rows are written.
                if (sessionHeader.instSetupEx.SettingD1.ResponseSetting != ResponseType.Impulse)
                {
                    denominator = 0;
                    // for each histogram entry in slow table
                    for (int i = 0; i < histogramTableEntries; i++)
                    {
                        // get the number of times a decibel occurs from the file
                        denominator += this.SlowStatTable(sessionNum, i);
                    }
                    // Reset so the slow table uses exactly the same levels as the fast one.
                    db = (sessionHeader.instSetupEx.SettingD1.Range == RangeType.High ? HighRangeCeiling : LowRangeCeiling) - NoiseProDbRange - 60;

                    // for each histogram entry in slow table
                    for (int i = 0; i < histogramTableEntries; i++)
                    {
                        this.AddSessionStatistic(sessionId, db, (int)this.SlowStatTable(sessionNum, i), 2); // 2 = slow response
                        db++;
                    }
                }
        }

        /// <summary>
        /// Builds the 1% to 100% exceedance levels from a statistics table, starting at the range ceiling.
        /// </summary>
        private int[] BuildExceedanceTable(uint[] StatTable, int RangeCeiling)
        {

            // Total count over all bins; exceedanceStep is 1% of it, for example 2 for a total of
            // 200.
            long denominator = 0;
            for (int i = 0; i < StatTable.Length; i++)
            {
                denominator += Convert.ToInt64(StatTable[i]);
            } // for i


            double exceedanceStep = Convert.ToDouble(denominator) * 0.01; // aka 1%

            int[] exceedanceTable = new int[100];
            int db = RangeCeiling + 59; // the level of the top statistics bin, in tenths of a dB
            int totalCount = 0;
            // Walks from the top bin down, counting samples one at a time; when the running count
            // reaches the next multiple of 1% of the total, the current bin's level is recorded
            // for that percentage. With a total of 200, the 1% entry is the level holding the
            // second-highest sample and the 100% entry the level of the lowest sample.
            for (int i = StatTable.Length - 1, expos = 1; i >= 0; i--)
            {
                // At most one percentage advances per counted sample, so with fewer than 100
                // samples the entries past that count stay 0, and an empty table leaves all 100 at
                // 0.
                for (long n = 0; n < StatTable[i]; n++)
                {

                    totalCount++;
                    if (totalCount >= Convert.ToInt32(exceedanceStep * expos))
                    {
                        //add the bin to the exceedanceTable
                        exceedanceTable[expos - 1] = db;
                        expos++; // move to the next exceedanceTable position
                    }
                }

                //lower the db value to see if the next exceedance is reached

                db--;

            }
            return exceedanceTable;
        }

        /// <summary>
        /// Turns the fast statistics table, and the slow one unless D1 uses Impulse response, into
        /// 100 exceedance rows each, for percentages 1 to 100. The response labels match those
        /// StoreSessionStatistics uses.
        /// </summary>
        private void StoreSessionExceedance(Guid sessionId, int sessionNum, string deviceId)
        {
            SessionSummaryInfo sessionHeader = this.GetSessionSummaryInfo(sessionNum);

            // Start the db values at the range CEILING.
            int rangeCeiling = (sessionHeader.instSetupEx.SettingD1.Range == RangeType.High ? HighRangeCeiling : LowRangeCeiling);

            // Get the response type based on meter
            int responseType = 0;
            switch (sessionHeader.instSetupEx.SettingD1.ResponseSetting)
            {
                case ResponseType.Fast: // fast
                    responseType = 1;
                    break;
                case ResponseType.Slow: // slow
                    responseType = 1;
                    break;
                case ResponseType.Impulse: // Impulse
                    responseType = 3;
                    break;
                default:
                    break;
            }

            // One buffer serves both tables; every element is overwritten before each
            // BuildExceedanceTable call.
            uint[] statTable = new uint[StatsTableCount];
            int[] exceedanceTable;

            //* Process the Fast Stat Table *//
            // for each histogram entry in fast table
            for (int i = 0; i < statTable.Length; i++)
            {
                statTable[i] = this.FastStatTable(sessionNum, i);
            }

            exceedanceTable = this.BuildExceedanceTable(statTable, rangeCeiling);
            for (int i = 0; i < exceedanceTable.Length; i++)
            {
                // The row's percentage is i + 1, so entry 0 is stored as 1%.
                this.AddSessionExceedance(sessionId, exceedanceTable[i], i + 1, responseType, FilterIDs.NotSpecified);
            }

            if (sessionHeader.instSetupEx.SettingD1.ResponseSetting != ResponseType.Impulse)
            {
                //* Process the Slow Stat Table *//
                // for each histogram entry in slow table
                for (int i = 0; i < statTable.Length; i++)
                {
                    statTable[i] = this.SlowStatTable(sessionNum, i);
                }

                exceedanceTable = this.BuildExceedanceTable(statTable, rangeCeiling);
                for (int i = 0; i < exceedanceTable.Length; i++)
                {
                    this.AddSessionExceedance(sessionId, exceedanceTable[i], i + 1, 2, FilterIDs.NotSpecified); // 2 = slow response
                }
            }

        }

        /// <summary>
        /// Adds one study row, named with the localized word for study and a number counted from 1,
        /// spanning tenths of a second from session start. It then adds the study's calibrations,
        /// summary values, per-meter times and integration data. Logged interval data comes last,
        /// for every model type except DeviceModelTypes.NoisePro, because it relies on the
        /// _startTick set here.
        /// </summary>
        private void StoreStudyData(int sessionNum, int studyNum, Guid sessionId)
        {
            string studyName = string.Format(MIREVEXLocalizer.TranslateString("Study") + " {0}", studyNum + 1);

            SessionSummaryInfo session = this.GetSessionSummaryInfo(sessionNum);
            DateTime sessionStart = session.data.startTime.ToDateTime();

            StudyDataInfo study = this.GetStudyDataInfo(sessionNum, studyNum);
            int startTickCount = this.TimeOffsetSeconds(study.startTime.ToDateTime(), sessionStart) * 10;//sec to 10th
            // Read by AddSessionStudyLoggedData whenever it creates a new logged measurement row
            // for this study.
            this._startTick = startTickCount;

            int sampleRate = session.instSetupEx.sampleRate;

            // Whole seconds; for example, 3700 samples at a rate of 10 give 370 s and a stop tick
            // 3700 after the start tick.
            uint duration = study.s_count.LittleEndian / (uint)sampleRate;
            int stopTickCount = startTickCount + ((int)duration) * 10;//sec to 10th

            Guid studyId = this.AddSessionStudy(sessionId, studyName, startTickCount, stopTickCount);

            // Every study of a session reads the same pre-calibration from the session header, so
            // the existence check keeps it to one row per session and date; a zero calibration
            // level adds none.
            if (session.instSetupEx.dosimeterCalLevel.LittleEndian != 0 && !this.DoesCalibrationExist(sessionId, false, session.instSetupEx.dosimeterPrecal.ToDateTime()))
            {
                this.InsertCalibration(sessionId, false, session.instSetupEx.dosimeterPrecal.ToDateTime(), string.Empty, -1, (int)session.instSetupEx.dosimeterCalLevel.LittleEndian);
            }

            // Post-calibration comes from the study itself and is added for each study with a
            // non-zero level, with no existence check.
            if (study.postCalLevel.LittleEndian != 0)
            {
                this.InsertCalibration(sessionId, true, study.postCalLevelTime.ToDateTime(), string.Empty, -1, (int)study.postCalLevel.LittleEndian);
            }

            //set the overall maximums for the study
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.SlowMax, (int)study.SlowMaxLevel.LittleEndian);
            // Study extremes are timed from the session start, not from the study start.
            int seconds = this.TimeOffsetSeconds(study.SlowMaxLevelTime.ToDateTime(), sessionStart) * 10;//sec to 10th
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.SlowMaxTm, seconds);

            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.FastMax, (int)study.FastMaxLevel.LittleEndian);
            seconds = this.TimeOffsetSeconds(study.FastMaxLevelTime.ToDateTime(), sessionStart) * 10;//sec to 10th
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.FastMaxTm, seconds);

            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.SlowMin, (int)study.SlowMinLevel.LittleEndian);
            seconds = this.TimeOffsetSeconds(study.SlowMinLevelTime.ToDateTime(), sessionStart) * 10;//sec to 10th
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.SlowMinTm, seconds);

            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.FastMin, (int)study.FastMinLevel.LittleEndian);
            seconds = this.TimeOffsetSeconds(study.FastMinLevelTime.ToDateTime(), sessionStart) * 10;//sec to 10th
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.FastMinTm, seconds);

            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.Lpk, (int)study.PeakLevel.LittleEndian);
            seconds = this.TimeOffsetSeconds(study.PeakLevelTime.ToDateTime(), sessionStart) * 10;//sec to 10th
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.PKtime, seconds);


            // overload count overall
            int overloadFlag = (session.data.ol_count.LittleEndian > 0 ? 1 : 0);
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.OL, overloadFlag); // boolean for data queries of all sessions with an overload

            // overload count overall -> Percent
            int percent = System.Convert.ToInt32((double)session.data.ol_count.LittleEndian / (double)session.data.s_count.LittleEndian * VALUE_FACTOR_DOUBLE_TWO_DIGIT_ROUND);
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.OLPercent, percent);

            // overload count overall samples -> converted into seconds of overload detected
            int seconds1 = System.Convert.ToInt32((int)session.data.ol_count.LittleEndian / session.instSetupEx.sampleRate); // overload count is reported in # of samples. Not seconds!
            this.AddStudyDosimeterSummary(studyId, MeasurementIDs.OLtime, seconds1);

            // Microphone and battery states are only reported by later firmware versions.
            if (Convert.ToInt32(_firmwareRevision.Substring(1, _firmwareRevision.Length-1)) > 157)
            {
                // Reached only when the revision string, read without its first character, parses
                // to more than 157; a non-numeric remainder makes Convert.ToInt32 throw and fails
                // the whole load.
                this.AddStudyDosimeterSummary(studyId, MeasurementIDs.NoMic, (int)study.noMic);
                this.AddStudyDosimeterSummary(studyId, MeasurementIDs.LowBattShutdown, (int)study.lowBatteryShutdown);
            }

            // store the data in the table for meter 0, 1, 2, and 3
            int ule;
            // Run time here is this study's whole-second duration in tenths, written for each
            // enabled meter.
            if (session.instSetupEx.SettingD1.Enabled)
            {
                ule = (int)study.ul_countD1.LittleEndian / session.instSetupEx.sampleRate; ;
                this.AddStudyDosimeterSummary(studyId, 0, MeasurementIDs.ULtime, ule * 10);
                this.AddStudyDosimeterSummary(studyId, 0, MeasurementIDs.Rtime, (int)duration * 10);
            }
            if (session.instSetupEx.SettingD2.Enabled)
            {
                ule = (int)study.ul_countD2.LittleEndian / session.instSetupEx.sampleRate; ;
                this.AddStudyDosimeterSummary(studyId, 1, MeasurementIDs.ULtime, ule * 10);
                this.AddStudyDosimeterSummary(studyId, 1, MeasurementIDs.Rtime, (int)duration * 10);
            }
            if (session.instSetupEx.SettingD3.Enabled)
            {
                ule = (int)study.ul_countD3.LittleEndian / session.instSetupEx.sampleRate; ;
                this.AddStudyDosimeterSummary(studyId, 2, MeasurementIDs.ULtime, ule * 10);
                this.AddStudyDosimeterSummary(studyId, 2, MeasurementIDs.Rtime, (int)duration * 10);
            }
            if (session.instSetupEx.SettingD4.Enabled)
            {
                ule = (int)study.ul_countD4.LittleEndian / session.instSetupEx.sampleRate; ;
                this.AddStudyDosimeterSummary(studyId, 3, MeasurementIDs.ULtime, ule * 10);
                this.AddStudyDosimeterSummary(studyId, 3, MeasurementIDs.Rtime, (int)duration * 10);
            }
            

            // Integration values here come from this study's own accumulators rather than the
            // session header's.
            this.StoreStudySummaryIntegrationData(sessionNum, studyNum, studyId);

            if (this._modelType != DeviceModelTypes.NoisePro) // Logged data
            {
                // Needs _startTick, set at the top of this method, for any measurement row it
                // creates.
                this.StoreLoggedData(sessionNum, studyNum, sessionId, studyId);
            }
        }

        /// <summary>
        /// Mirrors the session integration pass but uses the study's accumulators and sample count.
        /// Here invalid, true when the study accumulator is zero while the session counted samples,
        /// also zeroes the exposure values, which the session pass always writes as computed.
        /// </summary>
        private void StoreStudySummaryIntegrationData(int sessionNum, int studyNum, Guid studyId)
        {
            SessionSummaryInfo session = this.GetSessionSummaryInfo(sessionNum);
            StudyDataInfo study = this.GetStudyDataInfo(sessionNum, studyNum);

            for (int meter = 0; meter < _meterCount; meter++)
            {
                // feed the values out of the header into our accumulator
                Accumulator accumulated = new Accumulator();
                CustomSetup customSetup = new CustomSetup();

                decimal accumulator = new decimal(0);          
                switch (meter) // where some values are stored
                {
                    case 0:
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD1;
                        accumulator = study.AccD1.ToDecimal();
                        break;
                    case 1:
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD2;
                        accumulator = study.AccD2.ToDecimal();
                        break;
                    case 2:
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD3;
                        accumulator = study.AccD3.ToDecimal();
                        break;
                    case 3:
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD4;
                        accumulator = study.AccD4.ToDecimal();
                        break;
                    default: // Handle error
                        customSetup = GetSessionSummaryInfo(sessionNum).instSetupEx.SettingD1;
                        accumulator = study.AccD1.ToDecimal();
                        break;
                }

                if (customSetup.Enabled)
                {
                    accumulated.ExchangeRate = (int)customSetup.EX;
                    accumulated.CriterionLevel = (double)customSetup.CL;
                    accumulated.ProjectedTimeSeconds = session.instSetupEx.projTimeForDoseLEP.LittleEndian;
                    accumulated.CriterionTimeSeconds = customSetup.CT * 3600;
                    accumulated.AccumulatorValue = accumulator;
                    accumulated.CountRate = session.instSetupEx.sampleRate;
                    accumulated.RunCount = study.s_count.LittleEndian;

                    bool invalid = (accumulator == new decimal(0) && session.data.s_count.LittleEndian != 0);

                    if (accumulated.AccumulatorValue != new decimal(0))
                    {
                        // store the data as we have it.. let the calculator figure it out

                        if (customSetup.TH == 0 && customSetup.EX == 3)
                        {
                            this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.Leq, (invalid ? 0 : (int)(accumulated.Average * 10)));
                        }
                        else
                        {
                            this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.Lavg, (invalid ? 0 : (int)(accumulated.Average * 10)));
                        }

                        this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.Dose, (int)(accumulated.Dose * 10));
                        this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.Pdose, (int)(accumulated.ProjectedDose * 10));

                        this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.Dose8, (int)(accumulated.Dose8 * 10));

                        this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.SEL, (invalid ? 0 : (int)(accumulated.SEL * 10)));
                        this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.TWA, (invalid ? 0 : (int)(accumulated.TWA * 10)));
                        this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.ProjectedTWA, (invalid ? 0 : (int)(accumulated.ProjectedTWA * 10)));
                     }

                    this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.ExpSec, (invalid ? 0 : (int)(accumulated.ExpSec * 10)));
                    this.AddStudyDosimeterSummary(studyId, meter, MeasurementIDs.ExpHrsTwoDigitRound, (invalid ? 0 : (int)(accumulated.ExpHrs * VALUE_FACTOR_DOUBLE_TWO_DIGIT_ROUND)));
            
                    // Meter is the real index but measurement and filter ids are -1, unlike the
                    // session accumulator rows.
                    this.AddStudyAccumulator(studyId, meter, -1, -1, accumulator); // DEFAULTS OF NEGATIVE ONE (1) must be used
                }
            }
        }

        /// <summary>
        /// Reads each interval packet of the study and stores its values through
        /// StoreStudyDataPacket at tick start + interval * _loggingInterval. When D1's peak
        /// weighting is C and the raw logging interval is 1, logged peaks also feed an SEA
        /// measurement. If that measurement ends up valid, it is stored times ten.
        /// </summary>
        private void StoreLoggedData(int sessionNum, int studyNum, Guid sessionId, Guid studyId)
        {
            SessionSummaryInfo session = this.GetSessionSummaryInfo(sessionNum);
            StudyDataInfo study = this.GetStudyDataInfo(sessionNum, studyNum);

            DateTime sessionStart = session.data.startTime.ToDateTime();
            int startTickCount = this.TimeOffsetSeconds(study.startTime.ToDateTime(), sessionStart) * 10; // sec to 10th

            //* Handle Storage for Interval Data including Alternate Metrics(SEL/Max/Min) *//

            UInt32 numPackets = this.NumIntervalPackets(sessionNum, studyNum);

            // Calculate SEA if we can - C-based values
            SEAMeasurement sea = new SEAMeasurement();
            if (session.instSetupEx.SettingD1.PeakWeighting == PeakWeightingType.C && session.instSetupEx.loggingInterval.LittleEndian == 1)
            {
                sea.Enabled = true;
            }

            // And store our data
            IntervalPacket packet;
            int L_timeStamp = 0;
            ushort flagMeasuredItems = 0; // active measured items during logging intervals
            for (int interval = 0; interval < numPackets; interval++)
            {
                // For example, a start tick of 600 and a step of 100 put the third packet
                // (interval 2) at 800.
                L_timeStamp = startTickCount + (interval * _loggingInterval);
                // Pull outer packet param values
                packet = this.GetIntervalPacket(sessionNum, studyNum, interval, out flagMeasuredItems);
                // Pass packet measured values along with timestamp for logging status
                this.StoreStudyDataPacket(sessionNum, studyId, packet, flagMeasuredItems, L_timeStamp);

                // Only packets that logged a peak contribute, scaled down by ten.
                if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.LPeak))
                    sea.Insert(packet.peak / 10.0);
            }


            if (sea.IsValid())
            {
                this.AddStudyDosimeterSummary(studyId, MeasurementIDs.SEA, (int)sea.SEAx10);
            }
        }
        //params: _IN int sessionNum, Guid studyId, IntervalPacket ip, ushort flagMeasuredItems, int tickCount
        private void StoreStudyDataPacket(int sessionNum, Guid studyId, IntervalPacket ip, ushort flagMeasuredItems, int tickCount)
        {
            // Writes one packet's logged items for a tick. A dosimeter average needs both its
            // logging bit and an enabled meter, with D3 and D4 only on DLX model types; it is
            // stored as Leq without threshold and at exchange rate 3, otherwise as Lavg.
            // Instrument-wide values use meter -1 and depend on their logging bit alone, and
            // ceiling counts again need a DLX model type.
            SessionSummaryInfo session = this.GetSessionSummaryInfo(sessionNum);

            MeasurementIDs measurementId;
            // d1
            if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.Dosimeter1LAvg) && session.instSetupEx.SettingD1.Enabled)
            {
                if (session.instSetupEx.SettingD1.EX == 3 && session.instSetupEx.SettingD1.TH == 0)
                {
                    measurementId = MeasurementIDs.Leq;
                }
                else
                {
                    measurementId = MeasurementIDs.Lavg;
                }

                this.AddSessionStudyLoggedData(studyId, 0, measurementId, ip.d1, -1, tickCount);
            }
            // d2
            if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.Dosimeter2LAvg) && session.instSetupEx.SettingD2.Enabled)
            {
                if (session.instSetupEx.SettingD2.EX == 3 && session.instSetupEx.SettingD2.TH == 0)
                {
                    measurementId = MeasurementIDs.Leq;
                }
                else
                {
                    measurementId = MeasurementIDs.Lavg;
                }

                this.AddSessionStudyLoggedData(studyId, 1, measurementId, ip.d2, -1, tickCount);
            }
            // d3 and d4 for noise pro x only
            if (this._modelType == DeviceModelTypes.NoisePro_DLX || this._modelType == DeviceModelTypes.NoisePro_DLX_1) // NoiseProX
            {
                // d3
                if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.Dosimeter3LAvg) && session.instSetupEx.SettingD3.Enabled)
                {
                    if (session.instSetupEx.SettingD3.EX == 3 && session.instSetupEx.SettingD3.TH == 0)
                    {
                        measurementId = MeasurementIDs.Leq;
                    }
                    else
                    {
                        measurementId = MeasurementIDs.Lavg;
                    }

                    this.AddSessionStudyLoggedData(studyId, 2, measurementId, ip.d3, -1, tickCount);
                }
                // d4
                if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.Dosimeter4LAvg) && session.instSetupEx.SettingD4.Enabled)
                {
                    if (session.instSetupEx.SettingD4.EX == 3 && session.instSetupEx.SettingD4.TH == 0)
                    {
                        measurementId = MeasurementIDs.Leq;
                    }
                    else
                    {
                        measurementId = MeasurementIDs.Lavg;
                    }

                    this.AddSessionStudyLoggedData(studyId, 3, measurementId, ip.d4, -1, tickCount);
                }
            }
            // Metrics
            if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.SlowLMax))
            {
                this.AddSessionStudyLoggedData(studyId, -1, MeasurementIDs.SlowMax, ip.slowMax, -1, tickCount);
            }
            if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.FastLMax))
            {
                this.AddSessionStudyLoggedData(studyId, -1, MeasurementIDs.FastMax, ip.fastMax, -1, tickCount);
            }
            if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.SlowLMin))
            {
                this.AddSessionStudyLoggedData(studyId, -1, MeasurementIDs.SlowMin, ip.slowMin, -1, tickCount);
            }
            if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.FastLMin))
            {
                this.AddSessionStudyLoggedData(studyId, -1, MeasurementIDs.FastMin, ip.fastMin, -1, tickCount);
            }
            if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.LPeak))
            {
                this.AddSessionStudyLoggedData(studyId, -1, MeasurementIDs.Lpk, ip.peak, -1, tickCount);
            }

            // NFX specific Ceiling count

            if (this._modelType == DeviceModelTypes.NoisePro_DLX || this._modelType == DeviceModelTypes.NoisePro_DLX_1)
            {
                if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.FastCeilingCount))
                {
                    this.AddSessionStudyLoggedData(studyId, -1, MeasurementIDs.FastCeiling, ip.intervalFastCeilingCount, -1, tickCount); // 2 bytes
                }

                if (LoggingFlagSet(flagMeasuredItems, DataPacketLoggingFlags.SlowCeilingCount))
                {
                    this.AddSessionStudyLoggedData(studyId, -1, MeasurementIDs.SlowCeiling, ip.intervalSlowCeilingCount, -1, tickCount); // 2 bytes
                }
            }
        }

        #endregion

        #region Generic Utilities

        /// <summary>
        /// Returns t1 minus t2 in seconds, rounded to the nearest int by Convert.ToInt32 with
        /// halves going to even, and clamped to the int range instead of overflowing. A t1 one day
        /// after t2 returns 86400; a t1 before t2 gives a negative value.
        /// </summary>
        private Int32 TimeOffsetSeconds(DateTime t1, DateTime t2)
        {
            TimeSpan offset = t1.Subtract(t2);

            // The computed value below could potentially exceed the limits of the 
            // capacity of an Int32 (int), we will impose a range on the value
            // to ensure it is within the limits of an Int32 (int).
            double scalar = offset.TotalSeconds;

            if (scalar > 2.147483647e+009)
            {
                scalar = 2.147483647e+009;
            }
            else if (scalar < (-1) * 2.147483648e+009)
            {
                scalar = (-1) * 2.147483648e+009;
            }

            return Convert.ToInt32(scalar);
        }

        /// <summary>
        /// Maps the first two characters of the serial number to a model type id, or -1 for an
        /// unknown prefix. A known prefix also sets _modelType and _meterCount; an unknown one
        /// leaves both as they were.
        /// </summary>
        private int GetModelTypeId(string serialNum)
        {
            // Substring throws for strings shorter than two characters; the nine characters
            // DeviceSerialNumber reads always suffice.
            string prefix = serialNum.Substring(0, 2);
            int modelType = -1;

            switch (prefix)
            {
                case "NP":// Noise-Pro
                    modelType = 54;
                    break;
                case "NL":
                    modelType = 55;
                    break;
                case "NX":// Noise-Pro X
                    modelType = 56;
                    break;
                case "NN":// Noise-Pro NF
                    modelType = 57;
                    break;
            }

            if (modelType != -1)
            {
                this._modelType = (DeviceModelTypes)modelType;

                if (this._modelType == DeviceModelTypes.NoisePro_DLX || this._modelType == DeviceModelTypes.NoisePro_DLX_1)
                {
                    this._meterCount = 4;
                }
                else
                {
                    this._meterCount = 2;
                }
            }

            return modelType;
        }

        /// <summary>
        /// Forwards an event to the callback when one is set; any exception the callback throws is
        /// swallowed, so reporting cannot interrupt parsing.
        /// </summary>
        private void ShowEvent(LogNotificationType eventType, string message, int percent)
        {
            if (_callback != null)
            {
                try
                {
                    _callback(eventType, this._fileName, message, percent);
                }
                catch
                {
                    // continue
                }
            }
        }

        #endregion

        #region Database Storage

        #region Adding calls (Wrappers)

        /// <summary>
        /// Adds the device row to the current table set; a null or empty firmware revision is
        /// stored as the text "null". The serial number is returned as the device key.
        /// </summary>
        private string AddNewDevice(string deviceName, string serialNumber, string firmwareRev, int modelTypeId)
        {
            this._currentTable.tblDevices.AddtblDevicesRow(deviceName, serialNumber, modelTypeId,
                                                                string.IsNullOrEmpty(firmwareRev) ? "null" : firmwareRev);
            return serialNumber;
        }

        /// <summary>
        /// Creates the session row under a new GUID; the remaining text columns are left empty.
        /// </summary>
        private Guid AddSessionToDatabase( string deviceID, int serviceSessionID, string sessionName, string comments, DateTime dtStart, DateTime dtStop)
        {
            Guid sessionID = Guid.NewGuid();
            this._currentTable.tblSessions.AddtblSessionsRow(sessionID, deviceID, dtStart, dtStop, comments, sessionName,
                                                                string.Empty, string.Empty, string.Empty, string.Empty,
                                                                string.Empty, string.Empty, string.Empty);
            return sessionID;
        }

        /// <summary>
        /// Session-wide parameter, stored under meter -1.
        /// </summary>
        private void AddSessionDosimeterParameter(Guid sessionId, int parameterId, object paramValue)
        {
            AddSessionDosimeterParameter(sessionId, parameterId, -1, paramValue);
        }

        /// <summary>
        /// paramValue is an object, so bools, ints and strings all go into the same column.
        /// </summary>
        private void AddSessionDosimeterParameter(Guid sessionId, int parameterId, int meterNumber, object paramValue)
        {
            NoiseProTables tables = this._currentTable;

            tables.tblSessionAcousticParameters.AddtblSessionAcousticParametersRow(sessionId, parameterId, meterNumber, paramValue);
        }

        /// <summary>
        /// Session-wide summary, stored under meter -1 with no filter.
        /// </summary>
        private void AddSessionDosimeterSummary(Guid sessionId, MeasurementIDs measurementId, int summaryValue)
        {
            this.AddSessionDosimeterSummary(sessionId, -1, measurementId, summaryValue, FilterIDs.NotSpecified);
        }

        private void AddSessionDosimeterSummary(Guid sessionId, int meterNumber, MeasurementIDs measurementId, int summaryValue)
        {
            this.AddSessionDosimeterSummary(sessionId, meterNumber, measurementId, summaryValue, FilterIDs.NotSpecified);
        }

        public void AddSessionDosimeterSummary(Guid sessionId, int meterNumber, MeasurementIDs measurementId, int summaryValue, FilterIDs filterId)
        {
            NoiseProTables tables = this._currentTable;

            tables.tblSessionAcousticSummary.AddtblSessionAcousticSummaryRow(sessionId, meterNumber, (int)measurementId,
                                                                                (int)filterId, summaryValue);
        }

        public void AddSessionAccumulator(Guid sessionID, int meter, MeasurementIDs measurementID, FilterIDs filterID, decimal accumulator)
        {
            NoiseProTables tables = this._currentTable;
            tables.tblSessionAccumulator.AddtblSessionAccumulatorRow(sessionID, meter, (int)measurementID, (int)filterID, accumulator);
        }

        private void AddSessionStatistic(Guid sessionId, int dbValue, int percentValue, int meterNumber, FilterIDs filterId)
        {
            this.AddSessionStatistic(sessionId, dbValue, percentValue, meterNumber, filterId, -1);
        }

        /// <summary>
        /// Statistics rows carry no meter (-1) or filter; responseId, as chosen by
        /// StoreSessionStatistics, tells the fast, slow and impulse tables apart.
        /// </summary>
        private void AddSessionStatistic(Guid sessionId, int dbValue, int percentValue, int responseId)
        {
            this.AddSessionStatistic(sessionId, dbValue, percentValue, -1, FilterIDs.NotSpecified, responseId);
        }

        private void AddSessionStatistic(Guid sessionId, int dbValue, int percentValue, int meterNumber, FilterIDs filterId, int responseId)
        {
            NoiseProTables tables = this._currentTable;
            tables.tblSessionStatistics.AddtblSessionStatisticsRow(sessionId, dbValue, percentValue, meterNumber, responseId, (int)filterId);
        }

        private void AddSessionExceedance(Guid sessionId, int dbValue, int percentValue, int meterNumber)
        {
            this.AddSessionExceedance(sessionId, dbValue, percentValue, meterNumber, FilterIDs.NotSpecified, -1);
        }

        /// <summary>
        /// Used by StoreSessionExceedance; its fourth argument is a response id, whereas the
        /// four-argument overload above takes a meter number there.
        /// </summary>
        private void AddSessionExceedance(Guid sessionId, int dbValue, int percentValue, int responseId, FilterIDs filterId)
        {
            this.AddSessionExceedance(sessionId, dbValue, percentValue, -1, filterId, responseId);
        }

        private void AddSessionExceedance(Guid sessionId, int dbValue, int percentValue, int meterNumber, FilterIDs filterId, int responseId)
        {
            NoiseProTables tables = this._currentTable;
            // The row takes the percentage before the level, the reverse of this method's
            // parameter order.
            tables.tblSessionExceedance.AddtblSessionExceedanceRow(sessionId, percentValue, dbValue, meterNumber, responseId, (int)filterId);
        }

        /// <summary>
        /// Creates the study row under a new GUID with its start and stop ticks; status is 0 and
        /// the descriptive fields are empty.
        /// </summary>
        private Guid AddSessionStudy(Guid sessionId, string studyName, int startTickCount, int stopTickCount)
        {
            Guid studyId = Guid.NewGuid();
            this._currentTable.tblStudies.AddtblStudiesRow(studyId, studyName, 0 /*StudyStatus*/, 
                                                            string.Empty /*StudyTitle*/, 
                                                            string.Empty /*StudySite*/,
                                                            string.Empty /*StudyDescription*/,
                                                            string.Empty /*Performed By*/, 
                                                            string.Empty /*Comments*/, 
                                                            sessionId, 
                                                            startTickCount, 
                                                            stopTickCount,
                                                            string.Empty /* External Reference ID */);
            return studyId;
        }

        #region Calibration

        /// <summary>
        /// True when the current table set already holds a calibration for this session with the
        /// same verification flag and the exact same date.
        /// </summary>
        public bool DoesCalibrationExist(Guid sessionID, bool isVerification, DateTime date)
        {
            var result = this._currentTable.tblCalibrationHistory.Where(ch => ch.QS_SessionID == sessionID
                                                                            && ch.IsVerification == isVerification
                                                                            && ch.Date == date);

            return result.Count() > 0;
        }



        private void InsertCalibration(Guid QS_SessionID, bool IsVerification, DateTime Date)
        {
            this.InsertCalibration(QS_SessionID, IsVerification, Date, string.Empty, -1, -1, -1, -1, int.MaxValue, 0);
        }

        /// <summary>
        /// Fills microphone and meter number with -1, deviation with int.MaxValue and range ceiling
        /// with 0.
        /// </summary>
        private void InsertCalibration(Guid QS_SessionID, bool IsVerification, DateTime Date, string CalibratorDeviceID, int CalibratorFrequency, int CalibratorLevel)
        {
            this.InsertCalibration(QS_SessionID, IsVerification, Date, CalibratorDeviceID, CalibratorFrequency, CalibratorLevel, -1, -1, int.MaxValue, 0);
        }

        public void InsertCalibration(Guid sessionID, bool isVerification, DateTime calDate, string CalibratorDeviceID, int CalibratorFrequency, int CalibratorLevel, int MeterNumber, int Microphone, int Deviation, int RangeCeiling)
        {
            NoiseProTables tables = this._currentTable;

            // Ids are one more than the current row count, so they stay unique only while rows are
            // added and never removed.
            int id = tables.tblCalibrationHistory.Count + 1;
            tables.tblCalibrationHistory.AddtblCalibrationHistoryRow(id, sessionID, MeterNumber, Microphone, Deviation, RangeCeiling, CalibratorDeviceID, CalibratorFrequency, CalibratorLevel, calDate, isVerification);
        }

        #endregion

        private void AddStudyDosimeterSummary(Guid studyId, int meterNumber, MeasurementIDs measurementId, int summaryValue)
        {
            this.AddStudyDosimeterSummary(studyId, meterNumber, measurementId, summaryValue, FilterIDs.NotSpecified);
        }

        /// <summary>
        /// Study-wide summary, stored under meter -1 with no filter.
        /// </summary>
        private void AddStudyDosimeterSummary(Guid studyId, MeasurementIDs measurementId, int summaryValue)
        {
            this.AddStudyDosimeterSummary(studyId, -1, measurementId, summaryValue, FilterIDs.NotSpecified);
        }

        private void AddStudyDosimeterSummary(Guid studyId, int meterNumber, MeasurementIDs measurementId, int summaryValue, FilterIDs filterId)
        {
            NoiseProTables tables = this._currentTable;

            tables.tblStudyAcousticSummary.AddtblStudyAcousticSummaryRow(studyId, meterNumber, (int)measurementId, 
                                                                            (int)filterId, summaryValue);
        }

        public void AddStudyAccumulator(Guid QS_StudyID, int Meter, int MeasurementID, int FilterID, decimal accumulator)
        {
            NoiseProTables tables = this._currentTable;
            tables.tblStudyAccumulator.AddtblStudyAccumulatorRow(QS_StudyID, Meter, MeasurementID, FilterID, accumulator);
        }

        /// <summary>
        /// Finds or creates the logged measurement row for this study, meter and measurement. It
        /// then appends flag 0 and a tick step of _loggingInterval to that id's lists, and the
        /// value to the log manager. A new row takes the next id after the row count and records
        /// the current study's start tick. Values are cast to short to match the INT16 log data
        /// type.
        /// </summary>
        private void AddSessionStudyLoggedData(Guid studyId, int meterNumber, MeasurementIDs measurementId,
                                                int loggedValue, int editedLoggedValue, int tickCount)
        {
            var ids = this._currentTable.tblLoggedAcousticMeasurements.Where(lam => lam.MeasurementID == (int)measurementId
                                                                                && lam.MeterNumber == meterNumber
                                                                                && lam.QS_StudyID == studyId)
                                    .Select(lam => lam.QS_LogMeasurementID);

            int id = 1;
            if ((ids != null) && (ids.Count() > 0))
            {
                id = ids.First();
            }
            else
            {
                id = this._currentTable.tblLoggedAcousticMeasurements.Count + 1;
                this._currentTable.tblLoggedAcousticMeasurements.AddtblLoggedAcousticMeasurementsRow(id, (int)measurementId, meterNumber, 0, studyId);

                // _startTick must already hold this study's start, which StoreStudyData sets
                // before it stores logged data.
                this._startTicks[id] = this._startTick;
            }

            RLEList list = null;

            // The flag and tick lists for an id are created on first use and each receives one
            // value per call, so they grow in step.
            this._flags.TryGetValue(id, out list);
            if (list == null)
            {
                list = new RLEList();
                this._flags.Add(id, list);
            }

            list.AddValue(0);

            this._ticks.TryGetValue(id, out list);
            if (list == null)
            {
                list = new RLEList();
                this._ticks.Add(id, list);
            }
            list.AddValue(this._loggingInterval);

            this._logManager.AddLoggedData(id, (short)loggedValue, (short)loggedValue);
        }

        #endregion

        #endregion

        #region Routines To Navigate the Raw Data Binary Image

        #region Helper Functions

        /// <summary>
        /// Returns the byte at index 15 as the session count, or 0 when no file has been loaded.
        /// </summary>
        private int NumberOfSessions
        {
            get
            {
                int count = 0;

                if (this._workingData != null)
                {
                    if (this._workingData.Length < NUMBER_OF_SESSIONS_POSITION)
                    {
                        throw new Exception("The raw data buffer does not have enough data for this field.");
                    }
                    count = Convert.ToInt32(this._workingData[NUMBER_OF_SESSIONS_POSITION]);
                }

                return count;
            }
        }

        /// <summary>
        /// Note: The serial number is the same for both the NoiseProX and NoisePro (LX)
        /// </summary>
        private string DeviceSerialNumber
        {
            get
            {
                if (this._serialNumber == null && this._workingData != null) // Only obtain the serial number once
                {
                    if (this._workingData.Length < MINIMUM_SERIAL_NUMBER_LENGTH)
                    {
                        throw new Exception("The raw data buffer does not have enough data for this field.");
                    }
                    // The 9 character serial number starts at offset 4 of the nfd block.
                    _serialNumber = System.Text.Encoding.ASCII.GetString(this._workingData, 4, 9);
                }
                
                return this._serialNumber;
            }
            set
            {
                this._serialNumber = value;
            }
        }

        #endregion

        #region General Tools

        /// <summary>
        /// True only when every bit of flag is also set in source.
        /// </summary>
        private static bool LoggingFlagSet(ushort source, DataPacketLoggingFlags flag)
        {
            return ((source & (ushort)flag) == (ushort)flag);
        }

        /// <summary>
        /// Throws when the span from offset for length bytes does not lie wholly inside the buffer,
        /// or either value is negative.
        /// </summary>
        private void EnsureBufferRange(long offset, int length)
        {
            if (offset < 0 || length < 0 || offset + length > this._workingData.Length)
            {
                throw new Exception("The raw data buffer does not have enough data for this information.");
            }
        }

        /// <summary>
        /// Finds a session's byte offset by reading its big-endian 16-bit page number from the
        /// table at byte 16 + session * 2, then multiplying by the page size and adding
        /// SessionDataStart. For session 2 the entry sits at bytes 20 and 21, and a page number of
        /// 3 gives 1016.
        /// </summary>
        private uint GetSessionPageOffset(int session)
        {
            if (session < 0 || session > 99) // Should never happen
            {
                throw new ArgumentOutOfRangeException("session", session, "Invalid page. Value must be between [0-99] inclusive.");
            }

            if (this._workingData.Length < MINIMUM_LENGTH)
            {
                throw new Exception("The raw data buffer does not have enough data for this information.");
            }

            uint pageNumber;
            lock (this._workingData)
            {
                // BitConverter reads the bytes in host order and NetworkToHostOrder converts from
                // big-endian, so the file's value is recovered on either host byte order.
                pageNumber = (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(this._workingData, 16 + (session * 2)));
            }
            uint offset =  pageNumber * Atmel_Dataflash_PageSize + SessionDataStart;

            return offset;
        }

        #endregion

        #region Session Routines

        /// <summary>
        /// Copies a SessionSummaryInfo struct straight from the session's page offset after
        /// checking that the whole struct fits in the buffer. Each call re-reads the bytes into a
        /// new struct value, so callers may call it as often as they like.
        /// </summary>
        private SessionSummaryInfo GetSessionSummaryInfo(int session)
        {
            uint offset = this.GetSessionPageOffset(session);

			SessionSummaryInfo sessionSummaryInfo;
            unsafe
            {
                this.EnsureBufferRange(offset, sizeof(SessionSummaryInfo));
                lock (this._workingData)
                {
                    fixed (byte* pSessionChar = this._workingData)
                    {
                        byte* pointer = pSessionChar;

				pointer += offset;

				sessionSummaryInfo = *(SessionSummaryInfo*)pointer;

            }   // fixed char of file buffer   
        }   // scope for lock
        }   // unsafe

            return sessionSummaryInfo;
        }

        /// <summary>
        /// Returns bin offset of the session's fast statistics table, a big-endian uint at session
        /// offset + 286 + offset * 4. Bin 10 of a session at 1016 is read from byte 1342.
        /// </summary>
        private uint FastStatTable(int session, int offset)
        {
            // Should never happen
            if (offset < 0 || offset > (StatsTableCount - 1))
            {
                throw new ArgumentOutOfRangeException("offset", offset, "The value must be [0-819] inclusive.");
            }

            uint session_offset = this.GetSessionPageOffset(session);

            uint result;

            unsafe
            {
                lock (this._workingData)
                {
                    fixed (byte* pChar = this._workingData)
                    {
                        byte* pDword = pChar;

                        uint position = session_offset + FastStatTableOffset + ((uint)offset * 4);
                        this.EnsureBufferRange(position, sizeof(uint));
                        pDword += position;
                        result = *((uint*)pDword);
                    }
                }
            }

            return (uint)IPAddress.NetworkToHostOrder((int)result);
        }

        /// <summary>
        /// Same as FastStatTable but at SlowStatTableOffset, so slow bin 0 lies 3280 bytes after
        /// fast bin 0.
        /// </summary>
        private uint SlowStatTable(int session, int offset)
        {
            // Should never happen
            if (offset < 0 || offset > (StatsTableCount - 1))
            {
                throw new ArgumentOutOfRangeException("offset", offset, "The value must be [0-819] inclusive.");
            }

            uint session_offset = this.GetSessionPageOffset(session);

            uint result;

            unsafe
            {
                lock (this._workingData)
                {
                    fixed (byte* pChar = this._workingData)
                    {
                        byte* pDword = pChar;

                        uint position = session_offset + SlowStatTableOffset + ((uint)offset * 4);
                        this.EnsureBufferRange(position, sizeof(uint));
                        pDword += position;
                        result = *((uint*)pDword);
                    }
                }
            }

            return (uint)IPAddress.NetworkToHostOrder((int)result);
        }

        #endregion

        #region Study Routines


        /// <summary>
        /// Copies the StudyDataInfo struct at the offset GetSessionStudyOffset gives for this
        /// session and study, after checking that it fits in the buffer.
        /// </summary>
        private StudyDataInfo GetStudyDataInfo(int session, int study)
        {
            uint offset = this.GetSessionStudyOffset(session, study);
			StudyDataInfo studyDataInfo;

            unsafe
            {
                this.EnsureBufferRange(offset, sizeof(StudyDataInfo));
                lock (this._workingData)
                {
                    fixed (byte* pSessionChar = this._workingData)
                    {
                        byte* pointer = pSessionChar;

                        pointer += offset;
				        
                        studyDataInfo = *(StudyDataInfo*)pointer;
                    }
                }
            }
        
            return studyDataInfo;
        }

        /// <summary>
        /// Packet count is recorded whole seconds divided by the raw logging interval, rounded up:
        /// 370 s at an interval of 60 give 6 full packets plus one partial, so 7.
        /// </summary>
        private UInt32 NumIntervalPackets(int session, int study)
        {
            // NUMBER OF PACKETS = recorded seconds / logging interval, rounded up
            SessionSummaryInfo session_summary_info = this.GetSessionSummaryInfo(session);
            StudyDataInfo study_data_info = this.GetStudyDataInfo(session, study);

            ushort logInterval = session_summary_info.instSetupEx.loggingInterval.LittleEndian;
            uint numIntervalPkts = study_data_info.s_count.LittleEndian / session_summary_info.instSetupEx.sampleRate;

			UInt32 nip = numIntervalPkts/logInterval;
			if (numIntervalPkts%logInterval>0) nip++;

			return nip;
		}

        /// <summary>
        /// Counts the logging items enabled in the session header, up to 4 dosimeter bits and 7
        /// other-metric bits, and returns the combined flag word with other metrics in the high
        /// byte and dosimeter bits in the low byte. With logLavg 0x03 and logOther 0x05, the count
        /// is 4 and the flags are 0x0503.
        /// </summary>
        private int NumPacketIntervalItems(int session, out ushort flagMeasuredItems)
        {
            SessionSummaryInfo sessionSummaryInfo = this.GetSessionSummaryInfo(session); // Logging data

            int count = 0;

            // Mask D-Meter Logging Params
			byte flagDosimeter = sessionSummaryInfo.instSetupEx.logLavg;
			// Mask Alternate Other Logging Params
            byte flagOtherMetrics = sessionSummaryInfo.instSetupEx.logOther;

            // Number of data items that were enabled for the recording

            byte mask;

            for (int i = 0; i < 4; i++)
            {
                mask = (byte)(1 << i);
                // Shifting the masked bit back down adds exactly 0 or 1 per bit.
                count += (flagDosimeter & mask) >> i;
            }

            for (int i = 0; i < 7; ++i)
            {
                mask = (byte)(1 << i);
                count += (flagOtherMetrics & mask) >> i;
            }

            // Other metrics in the high byte, dosimeter averages in the low byte
            flagMeasuredItems = (UInt16)((255 & flagOtherMetrics) << 8);
            flagMeasuredItems += flagDosimeter;

            return count;
        }
        //params: _IN int session, int study, uint packet, _OUT ushort &flagMeasuredItems
        private IntervalPacket GetIntervalPacket(int session, int study, int packet, out ushort flagMeasuredItems)
        {
            // Checks the packet index against the study's packet count and finds the packet at
            // study offset + 146 + packet * items * 2. It then fills an IntervalPacket from
            // consecutive big-endian 16-bit words, one per set flag bit, from bit 0 upward. Fields
            // whose flag is clear keep 0, so the session's flag word fixes each packet's layout.
            uint numPackets = this.NumIntervalPackets(session, study);

            if (packet < 0) // Should never happen
            {
                throw new ArgumentOutOfRangeException("packet", packet, "Value must be positive integer.");
            }
            else if (packet >= numPackets)
            {
                throw new ArgumentOutOfRangeException("packet", packet, "Value exceeds interval packets stored.");
            }

            ushort flagMeasuredItems1 = 0; // active measured items during logging intervals
            int itemsPerPacket = this.NumPacketIntervalItems(session, out flagMeasuredItems1);
            // Two bytes per item; with 4 items each packet is 8 bytes, so packet 5 starts 40 bytes
            // into the packet area.
            int lengthOfPacketItems = itemsPerPacket * sizeof(Int16);
            flagMeasuredItems = flagMeasuredItems1;

            uint sessionStudyPageOffset = this.GetSessionStudyOffset(session, study);
            uint offset = sessionStudyPageOffset + IntervalPacketsOffset +
                            (uint)(packet * (lengthOfPacketItems));

			ushort packetValue=0;
			int currentPacketItem=0;
			ushort flagMasked;
			IntervalPacket ip = new IntervalPacket();
            
            // iterate through logging data items
			for (byte i=0; i<sizeof(UInt16)*8; i++)
			{
                // Offset of the next word to read; the loop stops once it would pass the buffer
                // end, leaving the remaining fields at 0 instead of throwing.
                int lastGoodPacketOffset = (int)offset + (currentPacketItem * 2);
                if (lastGoodPacketOffset > (this._workingData.Length - 2))
                {
                    break;
                }

				flagMasked = (ushort)(1<<i);
				// Only set bits consume a word, so the item counter advances only inside this
				// branch.
				if ((flagMasked & flagMeasuredItems) != 0)
				{
                    ushort rawPacketValue = BitConverter.ToUInt16(this._workingData, lastGoodPacketOffset);
					// Converts the big-endian word from the file into host order.
					packetValue = (ushort)IPAddress.NetworkToHostOrder((short)rawPacketValue);

					// A set bit with no matching case still consumes its word, which keeps the
					// later items aligned.
					switch((DataPacketLoggingFlags)flagMasked)
					{
						case DataPacketLoggingFlags.Dosimeter1LAvg:
							ip.d1 = packetValue;
							break;
						case DataPacketLoggingFlags.Dosimeter2LAvg:
							ip.d2 = packetValue;
							break;
						case DataPacketLoggingFlags.Dosimeter3LAvg:
							ip.d3 = packetValue;
							break;
						case DataPacketLoggingFlags.Dosimeter4LAvg:
							ip.d4 = packetValue;
							break;
						case DataPacketLoggingFlags.SlowLMax:
							ip.slowMax = packetValue;
							break;
						case DataPacketLoggingFlags.FastLMax:
							ip.fastMax = packetValue;
							break;
						case DataPacketLoggingFlags.SlowLMin:
							ip.slowMin = packetValue;
							break;
						case DataPacketLoggingFlags.FastLMin:
							ip.fastMin = packetValue;
							break;
						case DataPacketLoggingFlags.LPeak:
							ip.peak = packetValue;
							break;
						case DataPacketLoggingFlags.FastCeilingCount:
							ip.intervalFastCeilingCount = packetValue;
							break;
						case DataPacketLoggingFlags.SlowCeilingCount:
							ip.intervalSlowCeilingCount = packetValue;
							break;
					}
					currentPacketItem++;
				}
			}

			return ip;

		}   // end of GetIntervalPacket
        #endregion
        #endregion

    } // class NFDFileParser
}  // namespace ModuleManager
