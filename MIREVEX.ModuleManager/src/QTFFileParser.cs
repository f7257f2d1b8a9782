/*
 * Reads a saved instrument dump made of bracketed, checksummed packets and turns it into a
 * ParsedData that holds one filled TaltaTiaTables data set and one ManageLogData log. ParseFile
 * walks the packets with LoadPacket. Status, serial and model packets only set fields; the
 * memory-range packet hands the rest of the buffer to ExtractSession. ExtractSession copies the
 * session header into _session, decodes every logged record into _logData and derives WBGT and
 * heat index or humidex values, then writes session, parameter, summary, study and per-record log
 * rows. The summary properties and the study writer read _session and _logData, so they give
 * meaningful results only after ProcessLogData has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows;

using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using DMS.DataTables;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.GalviRen;
using MIREVEX.HeatStressFamilyModule;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;


namespace MIREVEX.ModuleManager
{
    public class QTFFileParser
    {
        /// <summary>
        /// Receives every device, session, study, parameter, summary and logged-measurement row
        /// added during one parse; ParseFile returns it as the only working data set.
        /// </summary>
        protected TaltaTiaTables _tables = new TaltaTiaTables();
        /// <summary>
        /// Created anew by each ParseFile call. InsertHeatLogRecord adds one LogDataStorage per
        /// logged value to it, and ParseFile hands it the tick, flag and start-tick maps before
        /// FinishUp.
        /// </summary>
        private ManageLogData _logManager;
        private LogNotificationMessageCallback _callback;   // callback for progress bar
        /// <summary>
        /// Keyed by the log measurement number that AddLogHeatMeasurement returns;
        /// InsertHeatLogRecord sets each entry to 0.
        /// </summary>
        private Dictionary<int, int> _startTicks = new Dictionary<int, int>();
        /// <summary>
        /// One run-length list per log measurement number, with one flag per logged value; every
        /// flag added is 0.
        /// </summary>
        private Dictionary<int, RLEList> _flags = new Dictionary<int, RLEList>();
        /// <summary>
        /// One run-length list per log measurement number, with one tick value appended for each
        /// value passed to the log manager, in the same call order.
        /// </summary>
        private Dictionary<int, RLEList> _ticks = new Dictionary<int, RLEList>();
        /// <summary>
        /// Set by the model packet. AddNewDevice, MakeIDEntry and the humidity scaling in
        /// CalcHeatIndex and CalcHumidex read it, so the model packet has to come before the memory
        /// dump to affect them.
        /// </summary>
        private DeviceModelTypes _deviceType;
        /// <summary>
        /// Set by the serial-number packet and used as the device key, the device ID and part of
        /// the session name; it stays empty if no such packet comes before the dump.
        /// </summary>
        private string _serialNumber = string.Empty;
        private string _fileName = string.Empty;

        /// <summary>
        /// Header copied out of the dump by ExtractSession. StartTime, StopTime, LoggingInterval,
        /// every Value* property and the validity checks read it, so none of them can be used
        /// before that copy.
        /// </summary>
        TaltaTiaSession _session;
        /// <summary>
        /// Supplies the temperature and humidity limits and the lookup grids that CalcHeatIndex and
        /// CalcHumidex index into.
        /// </summary>
        private HeatLookupTables _heatLookupTables = new HeatLookupTables();
        /// <summary>
        /// One entry per logged record. ProcessLogData fills it and PostProcessLogData completes
        /// the derived fields; FindMin, FindAverage and SaveStudyLoggedData then iterate it.
        /// </summary>
        HeatStressLogValue[] _logData;


        #region Parsing Methods

        /// <summary>
        /// Reads the whole file into memory and dispatches each packet by its four-character type;
        /// types not listed in the switch are skipped. After the loop it hands the collected maps
        /// to the log manager and wraps the results. An exception from LoadPacket, such as a
        /// checksum mismatch or checksum text that is not hexadecimal, or one from decoding the
        /// dump, ends the call without a result.
        /// </summary>
        public ParsedData ParseFile(string fileName, LogNotificationMessageCallback callback)
        {
            _fileName = fileName;
            _callback = callback;
            _logManager = new ManageLogData();

            byte[] buffer = File.ReadAllBytes(fileName);
            string packetType = string.Empty;
            int offset = 0;

            byte[] packetBuffer;
            // LoadPacket returns null once offset has reached the end of the buffer, and that ends
            // the loop.
            while ((packetBuffer = LoadPacket(buffer, ref offset, ref packetType)) != null)
            {
                // STAT, SERN and MODL only report or update fields. The memory dump uses the
                // serial number and device type already stored, so the dump picks up SERN and MODL
                // only when they come before LOMM.
                switch (packetType)
                {
                    case "STAT":
                        ProcessStatus(packetBuffer, callback);
                        break;
                    case "SERN":
                        ProcessSerialNumber(packetBuffer, callback);
                        break;
                    case "MODL":
                        ProcessModel(packetBuffer, callback);
                        break;
                    case "LOMM":
                        // The LOMM packet holds the device's memory range as text. Its Beginning
                        // is a device address that ProcessLogData subtracts to find logged data
                        // inside the buffer.
                        GalviRen.Communication.LengthOfMemory lom = FindLengthOfMemory(packetBuffer);
                        // The dump is everything after the LOMM packet, so the offset just past
                        // that packet's checksum is where the dump starts.
                        ProcessMemoryDump(buffer, offset, lom.Beginning, callback);
                        // Moving offset past the buffer length makes the next LoadPacket return
                        // null, so no bytes after the dump are read as packets.
                        offset += buffer.Length; // finished
                        break;
                    default:
                        // Ignore
                        break;
                }
            }

            // all done
            _logManager.LogDataType = LoggingDataType.INT32;
            // The maps are attached only after the packet loop, so they already hold every tick
            // and flag that SaveStudyLoggedData added during the dump.
            _logManager.Flags = _flags;
            _logManager.Ticks = _ticks;
            _logManager.StartTicks = _startTicks;
            _logManager.FinishUp();

            // Return a data set containing the temp data
            ParsedData ret = new ParsedData
            {
                FileName = fileName,
                WorkingDataSets = new List<DMSDataSet> { _tables },
                LogManagerList = new List<ManageLogData> { _logManager },
                DeviceType = this._deviceType,
                SchemaVersion = GalviRen.GalviRen.GetSchemaVersion()
            };
            return ret;
        }

        #region Modularity Packets

        /// <summary>
        /// Reads one packet starting at offset. The layout is a bracketed field, a four-character
        /// type, the data bytes, and then a bracketed hexadecimal checksum. The checksum is the
        /// plain sum of every byte from offset up to, but not including, the checksum's opening
        /// bracket, so it covers the leading field and the type as well as the data. On success
        /// offset moves just past the closing bracket. When offset is already at or past the end,
        /// nothing is read, offset is reset to 0 and null is returned.
        /// </summary>
        private static byte[] LoadPacket(byte[] buffer, ref int offset, ref string packetType)
        {
            int count = 0;
            byte[] packetBuffer = null;

            // beginning and recompiled offset
            if (offset < buffer.Length)
            {
                // Get the block size
                int dataBlockBegin = Array.IndexOf(buffer, Convert.ToByte(Encoding.ASCII.GetBytes("[")[0]), offset);
                int dataBlockEnd = Array.IndexOf(buffer, Convert.ToByte(Encoding.ASCII.GetBytes("]")[0]), offset);
                Encoding.ASCII.GetString(buffer, dataBlockBegin + 1, dataBlockEnd - dataBlockBegin - 1);

                // Get the packet type
                int sectionBegin = dataBlockEnd + 1;
                // Exactly four ASCII bytes are taken as the type; these four characters are what
                // the switch in ParseFile compares.
                packetType = Encoding.ASCII.GetString(buffer, sectionBegin, 4);

                // Get packet file size & checksum
                sectionBegin += 4;
                // Searching again from the end of the type, the next bracket pair holds the
                // checksum, so the data is everything between the type and that '['.
                dataBlockBegin = Array.IndexOf(buffer, Convert.ToByte(Encoding.ASCII.GetBytes("[")[0]), sectionBegin);
                dataBlockEnd = Array.IndexOf(buffer, Convert.ToByte(Encoding.ASCII.GetBytes("]")[0]), sectionBegin);
                // count becomes the index right after the checksum's ']'. It is written back to
                // offset at the end, so the next call starts at the following packet.
                count = dataBlockEnd + 1;
                string dataBlock = Encoding.ASCII.GetString(buffer, dataBlockBegin + 1, dataBlockEnd - dataBlockBegin - 1);
                // The checksum text is parsed as bare hexadecimal, so "[1F4]" gives 500; text that
                // is not hexadecimal throws here.
                int fileChecksum = int.Parse(dataBlock, System.Globalization.NumberStyles.HexNumber);

                // Get the file data
                int size = dataBlockBegin - sectionBegin;
                packetBuffer = new byte[size];
                Buffer.BlockCopy(buffer, sectionBegin, packetBuffer, 0, size);

                // Compare Checksum
                int dataChecksum = 0;
                // Bytes are summed as unsigned values into an int, so the total compares directly
                // with the parsed checksum; for example, the bytes 0x41 and 0x42 add up to 131.
                for (int i = offset; i < dataBlockBegin; ++i)
                {
                    dataChecksum += buffer[i];
                }

                if (dataChecksum != fileChecksum)
                {
                    // Any mismatch stops the whole parse, because ParseFile does not catch this
                    // exception.
                    throw new Exception("Packet checksum check failed!");
                }
            }
            // done with that packet, increment counter
            offset = count;

            // Return the file data
            return packetBuffer;
        }

        /// <summary>
        /// Tests the FirstSession bit of the first status byte. When the bit is set, it sends a
        /// localized "no tests" message through the callback and returns false; otherwise it
        /// returns true. The message goes through the _callback field, which ParseFile sets to the
        /// same delegate it passes in. An empty packet makes buffer[0] throw.
        /// </summary>
        private bool ProcessStatus(byte[] buffer, LogNotificationMessageCallback callback)
        {
            bool ret = true;
            if ((Convert.ToByte(buffer[0]) &
                // Look for empty memory...
                Convert.ToByte(GalviRen.Communication.StatusByte1.FirstSession)) ==
                    Convert.ToByte(GalviRen.Communication.StatusByte1.FirstSession))
            {
                string msg = MIREVEXLocalizer.TranslateString("The connected instrument contains no tests");
                // The -1 goes to the callback as the progress value that accompanies this message.
                ShowEvent(_callback, _fileName, LogNotificationType.ExtractMessage, msg, -1);
                ret = false;
            }
            return ret;
        }

        private bool ProcessSerialNumber(byte[] buffer, LogNotificationMessageCallback callback)
        {
            // The packet bytes are decoded as UTF-8. An empty packet gives an empty string, which
            // is replaced by a localized fallback name, so on this path the device row and session
            // name do not get an empty serial.
            _serialNumber = Encoding.UTF8.GetString(buffer);
            if (_serialNumber == string.Empty)
            {
                _serialNumber = "AlleNia " + MIREVEXLocalizer.TranslateString("Unknown");
            }
            return true;
        }

        private bool ProcessModel(byte[] buffer, LogNotificationMessageCallback callback)
        {
            // The default member is set first, so a model text that matches none of the cases
            // keeps it.
            _deviceType = DeviceModelTypes.AlleNia_30;
            string mdl = Encoding.UTF8.GetString(buffer);
            // Every "HQT" is removed and the remainder must match a case exactly. "HQT46" becomes
            // "46" and selects the _46 member; "HQT50", or "46" with a trailing space, keeps the
            // default.
            mdl = mdl.Replace("HQT", "");
            switch (mdl)
            {
                case "36":
                    _deviceType = DeviceModelTypes.AlleNia_36;
                    break;
                case "44":
                    _deviceType = DeviceModelTypes.AlleNia_44;
                    break;
                case "46":
                    _deviceType = DeviceModelTypes.AlleNia_46;
                    break;
                case "48N":
                    _deviceType = DeviceModelTypes.AlleNia_48N;
                    break;
                default:
                    // pass
                    break;
            }
            return true;
        }

        /// <summary>
        /// Adds the device row before decoding the session, using the serial number and type
        /// already parsed. The device ID it gets back is simply the serial number.
        /// </summary>
        private bool ProcessMemoryDump(byte[] buffer, int offset, int memoryStart, LogNotificationMessageCallback callback)
        {

            string deviceID = AddNewDevice();

            // Recompile into multiple sessions.
            ExtractSession(buffer, offset, memoryStart, deviceID, callback);
            return true;
        }

        #endregion

        #endregion

        #region Utilities

        /// <summary>
        /// Forwards a message or progress event only when a callback is set. Any exception thrown
        /// by the callback is swallowed, so reporting cannot interrupt parsing.
        /// </summary>
        public static void ShowEvent(LogNotificationMessageCallback callback, string fileName, LogNotificationType eventType, string message, int percent)
        {
            if (callback != null)
            {
                try
                {
                    callback(eventType, fileName, message, percent);
                }
                catch 
                {
                    // Just pass
                }
            }
        }

        #endregion

        /// <summary>
        /// Splits the packet text on commas and parses the first two fields as hexadecimal start
        /// and end addresses. Length counts both ends, so "100,1FF" gives Beginning 256, End 511
        /// and Length 256. Fewer than two fields throws an index error, and any fields after the
        /// second are ignored.
        /// </summary>
        private static GalviRen.Communication.LengthOfMemory FindLengthOfMemory(byte[] buffer)
        {
            string packetStr = Encoding.ASCII.GetString(buffer);
            string[] sizes = packetStr.Split(',');

            GalviRen.Communication.LengthOfMemory rtn = new GalviRen.Communication.LengthOfMemory();
            rtn.Beginning = int.Parse(sizes[0], System.Globalization.NumberStyles.HexNumber);
            rtn.End = int.Parse(sizes[1], System.Globalization.NumberStyles.HexNumber);
            rtn.Length = (rtn.End - rtn.Beginning) + 1;

            return rtn;
        }


        #region Storage
        // Storage procedures for the study data.

        public void AddSessionHeatParameter(Guid QS_SessionID, int parameterID, int meterNumber, object value)
        {
            // Appends one parameter row keyed by session GUID, parameter ID and meter number, with
            // the value stored as an object.
            _tables.tblSessionHeatParameters.AddtblSessionHeatParametersRow(QS_SessionID, parameterID, meterNumber, value);
        }

        /// <summary>
        /// Both summary inserters share the DBCall parameter order, but the table row takes the
        /// measurement ID before the summary value, so the last two arguments are swapped on the
        /// way in.
        /// </summary>
        private void InsertHeatSessionSummaryValue(Guid QS_SessionID, int meterNumber, int summaryValue, int measurementID)
        {
            _tables.tblSessionHeatSummary.AddtblSessionHeatSummaryRow(QS_SessionID, meterNumber, measurementID, summaryValue);
        }

        private void InsertHeatStudySummaryValue(Guid QS_StudyID, int meterNumber, int summaryValue, int measurementID)
        {
            _tables.tblStudyHeatSummary.AddtblStudyHeatSummaryRow(QS_StudyID, meterNumber, measurementID, summaryValue);
        }


        /// <summary>
        /// Numbers log measurements from 1 by taking the current row count plus one, so the first
        /// call returns 1 and the next returns 2. This row number, not the MeasurementIDs value,
        /// becomes the key in _ticks and _flags.
        /// </summary>
        public int AddLogHeatMeasurement(Guid QS_StudyID, int measurementID, int meterNumber)
        {
            int logNum = _tables.tblLoggedHeatMeasurements.Count + 1;
            _tables.tblLoggedHeatMeasurements.AddtblLoggedHeatMeasurementsRow(logNum, measurementID, meterNumber, QS_StudyID);

            return logNum;
        }


        #endregion

        #region Session & Study storage

        private string AddNewDevice()
        {
            // One device row whose key and name are both the serial number, with the model enum
            // stored as its int value.
            _tables.tblDevices.AddtblDevicesRow(this._serialNumber, this._serialNumber, (int)this._deviceType, string.Empty);
            return this._serialNumber;
        }

        private Guid AddSessionToDatabase(string serialNumber, int serviceSessionID, string sessionName,
                                            string comments, DateTime dtStart, DateTime dtStop)
        {
            // Each call creates a fresh GUID, so parsing the same dump twice yields two distinct
            // sessions; the parameter, summary and study rows for this session are keyed by it.
            Guid sessionID = Guid.NewGuid();

            // Add tickCounter to session
            _tables.tblSessions.AddtblSessionsRow(sessionID, serialNumber, dtStart, dtStop, comments, sessionName,
                                                  string.Empty, string.Empty, string.Empty,
                                                  string.Empty, comments, string.Empty, string.Empty);
            return sessionID;
        }

        private Guid AddSessionStudy(Guid sessionId, string studyName, int startTickCount, int stopTickCount)
        {
            // The study gets its own fresh GUID and the Log study type, and its start and stop are
            // stored as tick counts.
            Guid studyID = Guid.NewGuid();
            _tables.tblStudies.AddtblStudiesRow(studyID, studyName, (int)EnumStudyType.Log,
                                                string.Empty, 
                                                string.Empty, string.Empty, string.Empty, string.Empty, 
                                                sessionId, startTickCount, stopTickCount, string.Empty);
            return studyID;
        }

        /// <summary>
        /// Appends one logged value for a log measurement number. The value goes to the log manager
        /// with the entry's scale and digits, the tick goes to that number's tick list, and a 0
        /// goes to its flag list; each list is created on first use. Values for the same number are
        /// added in call order, so the lists line up with the manager's data.
        /// </summary>
        public void InsertHeatLogRecord(ManageLogData.IDStorage idStor, int tickCount, int value)
        {
            int measurementID = idStor.MeasurementID;

            // Store the value.
            LogDataStorage logData = _logManager.AddLoggedData(measurementID, value, value);
            logData.ScaleFactor = idStor.ScaleFactor;
            logData.SignificantDigits = idStor.SignificantDigits;

            // Store the TickCount 
            RLEList rleTicks = null;
            _ticks.TryGetValue(measurementID, out rleTicks);
            if (rleTicks == null)
            {
                rleTicks = new RLEList();
                _ticks.Add(measurementID, rleTicks);
            }
            rleTicks.AddValue(tickCount);

            // Store the flags
            RLEList rleFlags = null;
            _flags.TryGetValue(measurementID, out rleFlags);
            if (rleFlags == null)
            {
                rleFlags = new RLEList();
                _flags.Add(measurementID, rleFlags);
            }
            rleFlags.AddValue(0);

            // Every call sets the start tick for the number back to 0, so the map ends up with 0
            // for every measurement that was written.
            _startTicks[measurementID] = 0;
        }
        #endregion

        #region Recompiler
        // From the memory of the device...
        // recompile to logged values...
        // and recompile to summary values.

        private void ExtractSession(byte[] buffer, int bufferStart, int memoryStart, string deviceID, LogNotificationMessageCallback callback)
        {
            // Get offset for this session.
            int sessionOffset = BitConverter.ToInt32(buffer, bufferStart);
            // The dump begins with a 4-byte sessionOffset read in machine byte order. Skipping it
            // puts bufferStart at the session header, which is then copied into _session.
            // sessionOffset is later subtracted together with memoryStart to map device addresses
            // onto buffer positions.
            bufferStart += Marshal.SizeOf(typeof(int));

            // Copy the byte data into a TaltaTiaSession structure:
            _session = (TaltaTiaSession)TaltaTiaHelper.CopyBytesToStructure(
                buffer, bufferStart, typeof(TaltaTiaSession));

            // Log data has to be decoded before anything below: the summary properties read
            // _logData for their minimums and averages, and SaveStudyLoggedData writes its
            // records.
            ProcessLogData(buffer, bufferStart, memoryStart, sessionOffset);
            
            // The header's session ID counts from zero; one is added before it is used to build
            // the session name.
            int sessionID = _session.SessionID + 1;
            string sessionName = TaltaTiaHelper.GetSessionName(this._session, _serialNumber, sessionID);

            // The session row is written first so that its GUID can key the session parameters,
            // the session summary and the study.
            Guid QS_SessionID = this.AddSessionToDatabase(this._serialNumber, 0, sessionName, string.Empty, StartTime, StopTime);
            this.SaveSessionParameters(QS_SessionID);
            this.SaveSummaryData(QS_SessionID, true);

            TimeSpan length = StopTime - StartTime;
            // The cast truncates TotalSeconds before multiplying, so a 90.7 second session gives
            // 90 * 10 = 900 here, while SaveSummaryData rounds the same span to 907.
            int stopTickCount = (int)length.TotalSeconds * 10;    // accuracy = 1/10 second
            Guid studyID = AddSessionStudy(QS_SessionID,
                MIREVEXLocalizer.TranslateString("Study"),
                0, stopTickCount);

            // The summary values written for the session are written again under the study GUID,
            // followed by the per-record logged data.
            this.SaveSummaryData(studyID, false);
            this.SaveStudyLoggedData(studyID);
        }

        #region Values and Dependant Values

        // Dependant values on internal header (_session)
        private int SessionID
        {
            get { return Convert.ToInt32(_session.SessionID); }
        }

        /// <summary>
        /// StartTime and StopTime unwrap the header's stored values; like every property below,
        /// they read _session and are valid only after ExtractSession has copied it.
        /// </summary>
        DateTime StartTime
        {
            get { return _session.StartTime.Value; }
        }
        DateTime StopTime
        {
            get { return _session.StopTime.Value; }
        }

        /// <summary>
        /// Seconds between logged records. It sets each record's timestamp, the logging-interval
        /// parameter and the tick value written for every logged value.
        /// </summary>
        int LoggingInterval
        {
            get { return _session.LoggingIntervalSeconds.Value; }
        }


        // All values internal calculated from logged data.
        HeatStressValue ValueWetBulb1
        {
            // Each per-bar property combines the maximum and its time stored in the session header
            // with a minimum and an average computed over _logData for one bar, numbered 0 to 2. A
            // new value is built on every read, so each access rescans the whole log.
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWetBulb1.Measurement.Value;
                hsv.MaxTime = _session.ValueWetBulb1.Time.Value;
                FindMin(Measurement.WetBulb, 0, ref hsv);
                FindAverage(Measurement.WetBulb, 0, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWetBulb2
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWetBulb2.Measurement.Value;
                hsv.MaxTime = _session.ValueWetBulb2.Time.Value;
                FindMin(Measurement.WetBulb, 1, ref hsv);
                FindAverage(Measurement.WetBulb, 1, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWetBulb3
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWetBulb3.Measurement.Value;
                hsv.MaxTime = _session.ValueWetBulb3.Time.Value;
                FindMin(Measurement.WetBulb, 2, ref hsv);
                FindAverage(Measurement.WetBulb, 2, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueDryBulb1
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueDryBulb1.Measurement.Value;
                hsv.MaxTime = _session.ValueDryBulb1.Time.Value;
                FindMin(Measurement.DryBulb, 0, ref hsv);
                FindAverage(Measurement.DryBulb, 0, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueDryBulb2
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueDryBulb2.Measurement.Value;
                hsv.MaxTime = _session.ValueDryBulb2.Time.Value;
                FindMin(Measurement.DryBulb, 1, ref hsv);
                FindAverage(Measurement.DryBulb, 1, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueDryBulb3
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueDryBulb3.Measurement.Value;
                hsv.MaxTime = _session.ValueDryBulb3.Time.Value;
                FindMin(Measurement.DryBulb, 2, ref hsv);
                FindAverage(Measurement.DryBulb, 2, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueGlobe1
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueGlobe1.Measurement.Value;
                hsv.MaxTime = _session.ValueGlobe1.Time.Value;
                FindMin(Measurement.Globe, 0, ref hsv);
                FindAverage(Measurement.Globe, 0, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueGlobe2
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueGlobe2.Measurement.Value;
                hsv.MaxTime = _session.ValueGlobe2.Time.Value;
                FindMin(Measurement.Globe, 1, ref hsv);
                FindAverage(Measurement.Globe, 1, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueGlobe3
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueGlobe3.Measurement.Value;
                hsv.MaxTime = _session.ValueGlobe3.Time.Value;
                FindMin(Measurement.Globe, 2, ref hsv);
                FindAverage(Measurement.Globe, 2, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTIn1
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTIn1.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTIn1.Time.Value;
                FindMin(Measurement.WBGTIn, 0, ref hsv);
                FindAverage(Measurement.WBGTIn, 0, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTIn2
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTIn2.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTIn2.Time.Value;
                FindMin(Measurement.WBGTIn, 1, ref hsv);
                FindAverage(Measurement.WBGTIn, 1, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTIn3
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTIn3.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTIn3.Time.Value;
                FindMin(Measurement.WBGTIn, 2, ref hsv);
                FindAverage(Measurement.WBGTIn, 2, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTInISO
        {
            get
            {
                // The ISO values come straight from the header, as a value and its time, with no
                // minimum or average taken from the log.
                return new HeatStressValue(_session.ValueWBGTInISO.Measurement.Value, _session.ValueWBGTInISO.Time.Value);
            }
        }
        HeatStressValue ValueWBGTOut1
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTOut1.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTOut1.Time.Value;
                FindMin(Measurement.WBGTOut, 0, ref hsv);
                FindAverage(Measurement.WBGTOut, 0, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTOut2
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTOut2.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTOut2.Time.Value;
                FindMin(Measurement.WBGTOut, 1, ref hsv);
                FindAverage(Measurement.WBGTOut, 1, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTOut3
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTOut3.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTOut3.Time.Value;
                FindMin(Measurement.WBGTOut, 2, ref hsv);
                FindAverage(Measurement.WBGTOut, 2, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTOutISO
        {
            get
            {
                return new HeatStressValue(_session.ValueWBGTOutISO.Measurement.Value, _session.ValueWBGTOutISO.Time.Value);
            }
        }
        HeatStressValue ValueWBGTCustom1
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTCustom1.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTCustom1.Time.Value;
                FindMin(Measurement.WBGTCustom, 0, ref hsv);
                FindAverage(Measurement.WBGTCustom, 0, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTCustom2
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTCustom2.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTCustom2.Time.Value;
                FindMin(Measurement.WBGTCustom, 1, ref hsv);
                FindAverage(Measurement.WBGTCustom, 1, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTCustom3
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWBGTCustom3.Measurement.Value;
                hsv.MaxTime = _session.ValueWBGTCustom3.Time.Value;
                FindMin(Measurement.WBGTCustom, 2, ref hsv);
                FindAverage(Measurement.WBGTCustom, 2, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueWBGTCustomISO
        {
            get
            {
                return new HeatStressValue(_session.ValueWBGTCustomISO.Measurement.Value, _session.ValueWBGTCustomISO.Time.Value);
            }
        }

        HeatStressValue ValueHumidity1
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                // The header's humidity maximum is multiplied by 100, the same factor
                // ProcessLogData applies to each logged humidity, so the maximum, minimum and
                // average share one scale.
                hsv.Max = _session.ValueHumidity1.Measurement.Value * 100;
                hsv.MaxTime = _session.ValueHumidity1.Time.Value;
                FindMin(Measurement.Humidity, 0, ref hsv);
                FindAverage(Measurement.Humidity, 0, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueHumidity2
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueHumidity2.Measurement.Value * 100;
                hsv.MaxTime = _session.ValueHumidity2.Time.Value;
                FindMin(Measurement.Humidity, 1, ref hsv);
                FindAverage(Measurement.Humidity, 1, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueHumidity3
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueHumidity3.Measurement.Value * 100;
                hsv.MaxTime = _session.ValueHumidity3.Time.Value;
                FindMin(Measurement.Humidity, 2, ref hsv);
                FindAverage(Measurement.Humidity, 2, ref hsv);
                return hsv;
            }
        }

        HeatStressValue ValueHeatIndex1
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                // The maximum comes from the header, while the minimum and average come from log
                // values that PostProcessLogData has already multiplied by 10.
                hsv.Max = _session.ValueHeatIndex1.Measurement.Value;
                hsv.MaxTime = _session.ValueHeatIndex1.Time.Value;
                FindMin(Measurement.HeatIndex, 0, ref hsv);
                FindAverage(Measurement.HeatIndex, 0, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueHeatIndex2
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueHeatIndex2.Measurement.Value;
                hsv.MaxTime = _session.ValueHeatIndex2.Time.Value;
                FindMin(Measurement.HeatIndex, 1, ref hsv);
                FindAverage(Measurement.HeatIndex, 1, ref hsv);
                return hsv;
            }
        }
        HeatStressValue ValueHeatIndex3
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueHeatIndex3.Measurement.Value;
                hsv.MaxTime = _session.ValueHeatIndex3.Time.Value;
                FindMin(Measurement.HeatIndex, 2, ref hsv);
                FindAverage(Measurement.HeatIndex, 2, ref hsv);
                return hsv;
            }
        }

        HeatStressValue WindSpeed
        {
            get
            {
                HeatStressValue hsv = new HeatStressValue();
                hsv.Max = _session.ValueWindSpeed.Measurement.Value;
                hsv.MaxTime = _session.ValueWindSpeed.Time.Value;
                // Wind speed has no bar. The 0 passed here is ignored, because FindMin and
                // FindAverage read WindSpeed directly for this measurement.
                FindMin(Measurement.WindSpeed, 0, ref hsv);
                FindAverage(Measurement.WindSpeed, 0, ref hsv);
                return hsv;
            }
        }

        // Value determined to be invalid if the value can't be determined or sensor is invalid....
        int InvalidMeasurement
        {
            // The sentinel that the checks in this class compare raw, derived and summary values
            // against; a value equal to it counts as missing wherever such a check applies.
            get { return 64536; }
        }
        bool IsSensorBarValid(int Bar)
        {
            // These delegate to the session header's own checks. SaveSummaryData also calls this
            // one with index 3 for the wind-speed group.
            return this._session.IsSensorBarValid(Bar);
        }

        bool IsHeatIndex()
        {
            return this._session.IsHeatIndex();
        }

        bool IsWindSpeedValid()
        {
            return this._session.IsWindSpeedValid();
        }
        #endregion

        /// <summary>
        /// Decodes the logged-data area of the dump into _logData. Each record holds one HSLog per
        /// valid bar, in bar order 0 to 2, followed by one HSInt when wind speed is logged; invalid
        /// bars take no space. The record count is the area length divided by that record size.
        /// Each record is stamped StartTime plus (i + 1) logging intervals, so with a 60 second
        /// interval record 0 is at start plus 60 s and record 2 at start plus 180 s.
        /// </summary>
        private void ProcessLogData(byte[] buffer, int bufferStart, int memoryStart, int sessionOffset)
        {
            // Only bars 0 to 2 are counted; their number sets how many HSLog structures each
            // record holds.
            int validSensors = 0;
            for (int i = 0; i < 3; i++)
            {
                validSensors += _session.IsSensorBarValid(i) ? 1 : 0;
            }
            // Start and end addresses are inclusive, hence the + 1: addresses 0x200 to 0x2FF give
            // 256 bytes.
            int logDataLength = _session.AddressEndLoggedData.Value - _session.AddressStartLoggedData.Value + 1;
            // With no valid bar and no wind speed the record size is 0, and the division on the
            // next line throws.
            int logPacketSize = Marshal.SizeOf(typeof(HSLog))*validSensors + (_session.IsWindSpeedValid()? Marshal.SizeOf(typeof(HSInt)):0);
            // Integer division drops a partial trailing record; 100 bytes with a 12-byte record
            // give 8 records and leave 4 bytes over.
            int logCount = logDataLength / logPacketSize;

            int extra = 0;
            // A remainder is accepted only when the end address minus sessionOffset lies beyond
            // the buffer length; in every other case the session is rejected with an exception.
            if ((extra = logDataLength % logPacketSize) != 0)
            {
                if (_session.AddressEndLoggedData.Value - sessionOffset > buffer.Length)
                {
                    logDataLength -= extra;
                }
                else
                {
                    throw new Exception("Logged data alignment check failed!");
                }
            }

            // An empty log still gets an empty array, so later loops over _logData run zero times;
            // post-processing is skipped.
            if (logCount == 0)
            {
                _logData = new HeatStressLogValue[0];
                return;
            }
            _logData = new HeatStressLogValue[logCount];

            // Turns the device address of the first record into a buffer index. bufferStart, the
            // header position, stands for device address memoryStart plus sessionOffset, so the
            // record lies AddressStart minus that sum bytes further on.
            int start = bufferStart + _session.AddressStartLoggedData.Value - memoryStart - sessionOffset;
            DateTime dt = _session.StartTime.Value;

            for (int i = 0; i < logCount; i++)
            {
                _logData[i] = new HeatStressLogValue();
                // Records are stamped at the end of each interval, never at StartTime itself.
                _logData[i].TimeStamp = dt + new TimeSpan(0, 0, (i+1) * this.LoggingInterval);
                for (int j = 0; j < 3; j++)
                {
                    if (_session.IsSensorBarValid(j))
                    {
                        // The read position moves only past bars that are valid, which keeps it in
                        // step with the packed record layout.
                        _logData[i].SensorValid[j] = true;
                        HSLog hsl = (HSLog)TaltaTiaHelper.CopyBytesToStructure(
                            buffer, start, typeof(HSLog));
                        _logData[i].WetBulb[j] = hsl.WetBulb.Value;
                        _logData[i].DryBulb[j] = hsl.DryBulb.Value;
                        _logData[i].Globe[j] = hsl.Globe.Value;
                        // Logged humidity is multiplied by 100 here; CalcHeatIndex and CalcHumidex
                        // later divide it by 100 or by 1000 depending on the model.
                        _logData[i].Humidity[j] = hsl.Humidity.Value * 100;
                        start += Marshal.SizeOf(typeof(HSLog));
                    }
                    else
                    {
                        _logData[i].SensorValid[j] = false;
                    }
                }
                // The wind-speed value, when present, always sits after all the valid bars'
                // structures in the record.
                if (_session.IsWindSpeedValid())
                {
                    HSInt hsi = (HSInt)TaltaTiaHelper.CopyBytesToStructure(
                        buffer, start, typeof(HSInt));
                    _logData[i].WindSpeed = hsi.Value;
                    start += Marshal.SizeOf(typeof(HSInt));
                }
            }

            // Derived values are computed only after every raw record has been read.
            PostProcessLogData(_logData);
        }

        private void PostProcessLogData(HeatStressLogValue[] vals)
        {
            // The session's heat-index flag picks heat index or humidex for every record;
            // SaveSummaryData and SaveStudyLoggedData use the same flag to choose the matching
            // measurement IDs.
            bool fBarEnabled = this.IsHeatIndex();

            foreach (HeatStressLogValue val in vals)
            {
                // Determine WBGT_IN, WBGT_OUT
                for (int i = 0; i < 3; i++)
                {

                    if (val.SensorValid[i])
                    {
                        // Indoor WBGT is 0.7 times wet bulb plus 0.3 times globe, computed on the
                        // hundredths scale and rounded. Wet 2500 and globe 3000 give (17.5 + 9.0)
                        // * 100 = 2650. Either input missing makes the result missing.
                        if (val.WetBulb[i] == InvalidMeasurement || val.Globe[i] == InvalidMeasurement)
                        {
                            val.WBGTIn[i] = InvalidMeasurement;
                        }
                        else
                        {
                            val.WBGTIn[i] = Convert.ToInt32(
                                    ((double)(val.WetBulb[i]) / 100 * 0.7 +
                                    (double)(val.Globe[i]) / 100 * 0.3) * 100
                                    );
                        }

                        // Outdoor WBGT also needs the dry bulb and weights the inputs 0.7, 0.2 and
                        // 0.1. Wet 2500, globe 3000 and dry 2800 give (17.5 + 6.0 + 2.8) * 100 =
                        // 2630.
                        if (val.WetBulb[i] == InvalidMeasurement ||
                            val.Globe[i] == InvalidMeasurement ||
                            val.DryBulb[i] == InvalidMeasurement)
                        {
                            val.WBGTOut[i] = InvalidMeasurement;
                        }
                        else
                        {
                            val.WBGTOut[i] = Convert.ToInt32(
                                    ((double)(val.WetBulb[i]) / 100 * 0.7 +
                                    (double)(val.Globe[i]) / 100 * 0.2 +
                                    (double)(val.DryBulb[i]) / 100 * 0.1) * 100
                                    );
                        }
                    }
                }

                // WBGTIn Avg
                if (val.SensorValid[0] && val.SensorValid[1] && val.SensorValid[2])
                {

                    // Slot 3 holds a weighted average that counts bar 0 twice, using integer
                    // division: WBGTIn values of 2650, 2600 and 2700 give (5300 + 2600 + 2700) / 4
                    // = 2650. It is computed only when all three bars are valid.
                    val.WBGTIn[3] = (val.WBGTIn[0] * 2 + val.WBGTIn[1] + val.WBGTIn[2]) / 4;
                    val.WBGTOut[3] = (val.WBGTOut[0] * 2 + val.WBGTOut[1] + val.WBGTOut[2]) / 4;
                    val.WBGTCustom[3] = (val.WBGTCustom[0] * 2 + val.WBGTCustom[1] + val.WBGTCustom[2]) / 4;
                }
                else
                {
                    // If any bar is missing, all three averages in slot 3 are marked missing.
                    val.WBGTIn[3] = InvalidMeasurement;
                    val.WBGTOut[3] = InvalidMeasurement;
                    val.WBGTCustom[3] = InvalidMeasurement;
                }

                // Heat Index / Humidex
                for (int i = 0; i < 3; i++)
                {
                    // The table result is multiplied by 10. A table entry of 1052 becomes 105 in
                    // CalcHeatIndex and 1050 here, and a missing result becomes 645360, one of the
                    // values that FindAverage, FindMin and SaveStudyLoggedData skip.
                    if (val.SensorValid[i])
                    {
                        if (fBarEnabled)
                        {
                            // Use HeatIndex when Bar Temp Sensor is Enabled
                            val.HeatIndex[i] = 10 * CalcHeatIndex(val.DryBulb[i], val.Humidity[i]);
                        }
                        else
                        {
                            // Use Humidex when Bar Temp Sensor is Disabled
                            val.HeatIndex[i] = 10 * CalcHumidex(val.DryBulb[i], val.Humidity[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the heat index for one reading. Humidity arrives at 100 times the logged value
        /// and is divided by 100 for the _30 and _36 models and by 1000 for the others, truncating.
        /// The dry bulb is converted to the F unit, both inputs are range-checked against the table
        /// limits, and their offsets from the table minimums index the grid. The entry is divided
        /// by 10 and rounded. Any missing or out-of-range input returns InvalidMeasurement.
        /// </summary>
        private int CalcHeatIndex(int DryBulbCelsius, int RelativeHumidity)
        {
            if (_deviceType == DeviceModelTypes.AlleNia_30 || _deviceType == DeviceModelTypes.AlleNia_36)
            {
                // A _30 unit's logged 45 arrives here as 4500 and becomes 45; another model's
                // logged 450 arrives as 45000 and also becomes 45.
                RelativeHumidity = RelativeHumidity / 100;
            }
            else
            {
                RelativeHumidity = RelativeHumidity / 1000;
            }

            // Return WBGT values if light is OFF, heat index not calculated
            if ((DryBulbCelsius == InvalidMeasurement) || (RelativeHumidity == InvalidMeasurement))
            {
                return InvalidMeasurement;
            }

            // The logged value goes to Conversion.ConvertMeasurement with 100.0, and the result is
            // rounded to a whole degree before the range test.
            int nTmp = Convert.ToInt32(ConvertLoggedMeasurement(Conversion.HeatUnit.F, DryBulbCelsius));
            if ((nTmp < _heatLookupTables.MinHeatIndexTemp) || (nTmp > _heatLookupTables.MaxHeatIndexTemp))
            {
                return InvalidMeasurement;
            }

            // Humidity above 100 is refused even when the table could hold it.
            if ((RelativeHumidity < _heatLookupTables.MinHeatIndexRelativeHumidity) || (RelativeHumidity > 100))
            {
                return InvalidMeasurement;
            }

            // With a table minimum of 80 degrees and a humidity minimum of 40, a reading of 90
            // degrees and 55 percent reads entry [10, 15].
            int iTemp = nTmp - _heatLookupTables.MinHeatIndexTemp;
            int iRH = RelativeHumidity - _heatLookupTables.MinHeatIndexRelativeHumidity;

            // Dividing by 10 and rounding: an entry of 1052 gives 105.
            return Convert.ToInt32(Convert.ToDouble(_heatLookupTables.HeatIndex[iTemp, iRH]) / 10);
        }

        private static double ConvertLoggedMeasurement(Conversion.HeatUnit unit, int value)
        {
            return Conversion.ConvertMeasurement(unit, value, 100.0);
        }

        /// <summary>
        /// Uses the same humidity scaling and missing-value checks as CalcHeatIndex, but keeps the
        /// dry bulb in Celsius. The hundredths value is truncated to whole degrees, so 2850 becomes
        /// 28, before the range test and the lookup in the humidex grid.
        /// </summary>
        private int CalcHumidex(int DryBulbCelsius, int RelativeHumidity)
        {
            if (_deviceType == DeviceModelTypes.AlleNia_30 || _deviceType == DeviceModelTypes.AlleNia_36)
            {
                RelativeHumidity = RelativeHumidity / 100;
            }
            else
            {
                RelativeHumidity = RelativeHumidity / 1000;
            }

            // Return WBGT values if light is OFF, humidex not calculated
            if ((DryBulbCelsius == InvalidMeasurement) || (RelativeHumidity == InvalidMeasurement))
            {
                return InvalidMeasurement;
            }

            DryBulbCelsius = DryBulbCelsius / 100;

            if ((DryBulbCelsius < _heatLookupTables.MinHumidexTemp) ||
                (DryBulbCelsius > _heatLookupTables.MaxHumidexTemp))
            {
                return InvalidMeasurement;
            }

            if ((RelativeHumidity < _heatLookupTables.MinHumidexRelativeHumidity) || (RelativeHumidity > 100))
            {
                return InvalidMeasurement;
            }

            int iTemp = DryBulbCelsius - _heatLookupTables.MinHumidexTemp;
            int iRH = RelativeHumidity - _heatLookupTables.MinHumidexRelativeHumidity;

            return Convert.ToInt32(Convert.ToDouble(_heatLookupTables.Humidex[iTemp, iRH]) / 10);
        }

        /// <summary>
        /// Selects which per-record field FindMin and FindAverage read; the bar index is ignored
        /// for WindSpeed.
        /// </summary>
        enum Measurement { DryBulb, WetBulb, Globe, WBGTIn, WBGTOut, WBGTCustom, Humidity, HeatIndex, WindSpeed };
        /// <summary>
        /// Averages one field for one bar over _logData with integer division, skipping values
        /// equal to InvalidMeasurement, 645360 or 6453600. For 2500, 64536 and 2600 the sum is 5100
        /// over 2 values, giving 2550. If every value is skipped, the divisor falls back to the
        /// record count, so the average is 0. With no records, hsv.Average is left unchanged.
        /// </summary>
        private void FindAverage(Measurement meas, int SensorBar, ref HeatStressValue hsv)
        {
            int Sum = 0;
            int Common = 0;
            foreach (HeatStressLogValue val in _logData)
            {
                int Value = InvalidMeasurement;
                switch (meas)
                {
                    case Measurement.DryBulb:
                        Value = val.DryBulb[SensorBar];
                        break;
                    case Measurement.WetBulb:
                        Value = val.WetBulb[SensorBar];
                        break;
                    case Measurement.Globe:
                        Value = val.Globe[SensorBar];
                        break;
                    case Measurement.WBGTIn:
                        Value = val.WBGTIn[SensorBar];
                        break;
                    case Measurement.WBGTOut:
                        Value = val.WBGTOut[SensorBar];
                        break;
                    case Measurement.WBGTCustom:
                        Value = val.WBGTCustom[SensorBar];
                        break;
                    case Measurement.Humidity:
                        Value = val.Humidity[SensorBar];
                        break;
                    case Measurement.HeatIndex:
                        Value = val.HeatIndex[SensorBar];
                        break;
                    case Measurement.WindSpeed:
                        Value = val.WindSpeed;
                        break;
                    default:
                        break;
                }
                if (Value == InvalidMeasurement)
                {
                    continue;
                }
                if (Value == 645360)
                {
                    continue;
                }
                if (Value == 6453600)
                {
                    continue;
                }

                Sum += Value;
                Common++;
            }
            if (_logData.Length > 0)
            {
                if (Common == 0)
                {
                    // Here Sum is still 0, so this only avoids dividing by zero and sets the
                    // average to 0.
                    Common = _logData.Length;
                }
                hsv.Average = Sum / Common;
            }
        }
        
        /// <summary>
        /// Tracks the smallest value and the timestamp of its record, skipping only 645360. The
        /// start value 1000000 also marks "nothing found", so hsv keeps its earlier Min and MinTime
        /// when the log is empty or every value is skipped. The strict comparison keeps the
        /// earliest record when values tie.
        /// </summary>
        private void FindMin(Measurement meas, int SensorBar, ref HeatStressValue hsv)
        {
            int Min = 1000000;
            DateTime MinTime = DateTime.Now;
            foreach (HeatStressLogValue val in _logData)
            {
                int Value = InvalidMeasurement;
                switch (meas)
                {
                    case Measurement.DryBulb:
                        Value = val.DryBulb[SensorBar];
                        break;
                    case Measurement.WetBulb:
                        Value = val.WetBulb[SensorBar];
                        break;
                    case Measurement.Globe:
                        Value = val.Globe[SensorBar];
                        break;
                    case Measurement.WBGTIn:
                        Value = val.WBGTIn[SensorBar];
                        break;
                    case Measurement.WBGTOut:
                        Value = val.WBGTOut[SensorBar];
                        break;
                    case Measurement.WBGTCustom:
                        Value = val.WBGTCustom[SensorBar];
                        break;
                    case Measurement.Humidity:
                        Value = val.Humidity[SensorBar];
                        break;
                    case Measurement.HeatIndex:
                        Value = val.HeatIndex[SensorBar];
                        break;
                    case Measurement.WindSpeed:
                        Value = val.WindSpeed;
                        break;
                    default:
                        break;
                }
                if (Value == 645360)
                {
                    continue;
                }
                if (Min > Value)
                {
                    Min = Value;
                    MinTime = val.TimeStamp;
                }
            }
            if (Min != 1000000)
            {
                hsv.Min = Min;
                hsv.MinTime = MinTime;
            }
        }

        private void SaveSessionParameters(Guid sessionID)
        {
            // Three session-wide settings are written with meter number -1 because they belong to
            // no bar: the logging interval, then the heat-index flag and the wind-speed flag as
            // boolean objects.
            this.AddSessionHeatParameter(sessionID,
                (int)HeatStressParameters.LoggingIntervalSec,
                -1, this.LoggingInterval);

            this.AddSessionHeatParameter(sessionID,
                (int)HeatStressParameters.TypeOfHeatMeasure,
                -1, this.IsHeatIndex());

            this.AddSessionHeatParameter(sessionID,
                (int)HeatStressParameters.WindSpeedLogging,
                -1, this.IsWindSpeedValid());
        }

        /// <summary>
        /// The shared signature of the session and study summary inserters, so SaveSummaryData can
        /// write the same values to either table.
        /// </summary>
        delegate void DBCall(Guid QS_SessionID, int meterNumber, int summaryValue, int measurementID);
        /// <summary>
        /// Writes up to five summary rows for one measurement. measids must list, in order, the
        /// maximum, its time, the minimum, its time and the average; any other length throws. Times
        /// go through Conversion.ConvertToUTC and are stored as ints. A minimum or average of 0 or
        /// 645360 is still written, but as InvalidMeasurement, so Min 0 stores 64536 next to the
        /// real MinTime. A part equal to InvalidMeasurement or 6453600 writes nothing.
        /// </summary>
        private void InsertSummaryValue(ref HeatStressValue val, DBCall call, Guid ID, MeasurementIDs[] measids, int sensorBar)
        {
            int tmpVal = InvalidMeasurement;
            if (measids.Length != 5)
            {
                throw new Exception("Invalid measurement id array length!");
            }
            if ((val.Max != InvalidMeasurement) && (val.Max != 6453600))
            {
                call(ID, sensorBar, val.Max, (int)measids[0]);
                call(ID, sensorBar, Conversion.ConvertToUTC(val.MaxTime), (int)measids[1]);
            }
            if ((val.Min != InvalidMeasurement) && (val.Min != 6453600))
            {
                if ((val.Min != 645360) && (val.Min != 0))
                {
                    tmpVal = val.Min;
                }
                call(ID, sensorBar, tmpVal, (int)measids[2]);
                call(ID, sensorBar, Conversion.ConvertToUTC(val.MinTime), (int)measids[3]);
            }
            if ((val.Average != InvalidMeasurement) && (val.Average != 6453600))
            {
                // tmpVal may still hold the minimum, so it is reset before the average is judged
                // on its own.
                tmpVal = InvalidMeasurement;
                if ((val.Average != 645360) && (val.Average != 0))
                {
                    tmpVal = val.Average;
                }
                call(ID, sensorBar, tmpVal, (int)measids[4]);
            }
        }

        /// <summary>
        /// For each valid bar 0 to 2, writes eight measurement groups, using heat-index or humidex
        /// IDs according to the session flag, plus one LogTickCountTime row whose meter number is
        /// the bar. Wind speed is written as meter 3 when IsSensorBarValid(3) is true. isSession
        /// picks the table; ExtractSession calls this once for the session and once for the study,
        /// with the same values.
        /// </summary>
        private void SaveSummaryData(Guid ID, bool isSession)
        {
            // Holder for the sessionSummary/studySummary
            DBCall call;
            if (isSession)
            {
                call = new DBCall(InsertHeatSessionSummaryValue);
            }
            else
            {
                call = new DBCall(InsertHeatStudySummaryValue);
            }

            TimeSpan length = StopTime - StartTime;
            // This rounds to the nearest tenth of a second, so a 90.7 second span gives 907.
            int stopTickCount = Convert.ToInt32(length.TotalSeconds * 10);
            if (IsSensorBarValid(0))
            {
                // Each property read rescans _logData for the minimum and average, so these calls
                // have to come after ProcessLogData.
                HeatStressValue val = ValueWetBulb1;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WetBulbMax,
                    MeasurementIDs.WetBulbMaxTime,

                    MeasurementIDs.WetBulbMin,
                    MeasurementIDs.WetBulbMinTime,

                    MeasurementIDs.WetBulbAvg }, 0);

                val = ValueDryBulb1;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.DryBulbMax,
                    MeasurementIDs.DryBulbMaxTime,

                    MeasurementIDs.DryBulbMin,
                    MeasurementIDs.DryBulbMinTime,

                    MeasurementIDs.DryBulbAvg }, 0);

                val = ValueGlobe1;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.GlobeMax,
                    MeasurementIDs.GlobeMaxTime,

                    MeasurementIDs.GlobeMin,
                    MeasurementIDs.GlobeMinTime,

                    MeasurementIDs.GlobeAvg }, 0);

                val = ValueWBGTIn1;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTInMax,
                    MeasurementIDs.WBGTInMaxTime,

                    MeasurementIDs.WBGTInMin,
                    MeasurementIDs.WBGTInMinTime,

                    MeasurementIDs.WBGTInAvg }, 0);

                val = ValueWBGTOut1;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTOutMax,
                    MeasurementIDs.WBGTOutMaxTime,

                    MeasurementIDs.WBGTOutMin,
                    MeasurementIDs.WBGTOutMinTime,

                    MeasurementIDs.WBGTOutAvg }, 0);

                val = ValueWBGTCustom1;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTCustomMax,
                    MeasurementIDs.WBGTCustomMaxTime,

                    MeasurementIDs.WBGTCustomMin,
                    MeasurementIDs.WBGTCustomMinTime,

                    MeasurementIDs.WBGTCustomAvg }, 0);

                val = ValueHumidity1;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.HumidityMax,
                    MeasurementIDs.HumidityMaxTime,

                    MeasurementIDs.HumidityMin,
                    MeasurementIDs.HumidityMinTime,

                    MeasurementIDs.HumidityAvg }, 0);

                // The same per-record values feed either group; only the measurement IDs differ
                // with the session flag.
                val = ValueHeatIndex1;
                if (IsHeatIndex())
                {
                    InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                        MeasurementIDs.HeatIndexMax,
                        MeasurementIDs.HeatIndexMaxTime,

                        MeasurementIDs.HeatIndexMin,
                        MeasurementIDs.HeatIndexMinTime,

                        MeasurementIDs.HeatIndexAvg }, 0);
                } else
                {
                    InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                        MeasurementIDs.HumidexMax,
                        MeasurementIDs.HumidexMaxTime,

                        MeasurementIDs.HumidexMin,
                        MeasurementIDs.HumidexMinTime,

                        MeasurementIDs.HumidexAvg }, 0);
                }

                // Each valid bar gets its own row with the session length in tenths of a second.
                call(ID, 0, stopTickCount, (int)MeasurementIDs.LogTickCountTime);
            }

            if (IsSensorBarValid(1))
            {
                HeatStressValue val = ValueWetBulb2;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WetBulbMax,
                    MeasurementIDs.WetBulbMaxTime,

                    MeasurementIDs.WetBulbMin,
                    MeasurementIDs.WetBulbMinTime,

                    MeasurementIDs.WetBulbAvg }, 1);

                val = ValueDryBulb2;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.DryBulbMax,
                    MeasurementIDs.DryBulbMaxTime,

                    MeasurementIDs.DryBulbMin,
                    MeasurementIDs.DryBulbMinTime,

                    MeasurementIDs.DryBulbAvg }, 1);

                val = ValueGlobe2;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.GlobeMax,
                    MeasurementIDs.GlobeMaxTime,

                    MeasurementIDs.GlobeMin,
                    MeasurementIDs.GlobeMinTime,

                    MeasurementIDs.GlobeAvg }, 1);

                val = ValueWBGTIn2;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTInMax,
                    MeasurementIDs.WBGTInMaxTime,

                    MeasurementIDs.WBGTInMin,
                    MeasurementIDs.WBGTInMinTime,

                    MeasurementIDs.WBGTInAvg }, 1);

                val = ValueWBGTOut2;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTOutMax,
                    MeasurementIDs.WBGTOutMaxTime,

                    MeasurementIDs.WBGTOutMin,
                    MeasurementIDs.WBGTOutMinTime,

                    MeasurementIDs.WBGTOutAvg }, 1);

                val = ValueWBGTCustom2;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTCustomMax,
                    MeasurementIDs.WBGTCustomMaxTime,

                    MeasurementIDs.WBGTCustomMin,
                    MeasurementIDs.WBGTCustomMinTime,

                    MeasurementIDs.WBGTCustomAvg }, 1);

                val = ValueHumidity2;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.HumidityMax,
                    MeasurementIDs.HumidityMaxTime,

                    MeasurementIDs.HumidityMin,
                    MeasurementIDs.HumidityMinTime,

                    MeasurementIDs.HumidityAvg }, 1);

                val = ValueHeatIndex2;
                if (IsHeatIndex())
                {
                    InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                        MeasurementIDs.HeatIndexMax,
                        MeasurementIDs.HeatIndexMaxTime,

                        MeasurementIDs.HeatIndexMin,
                        MeasurementIDs.HeatIndexMinTime,

                        MeasurementIDs.HeatIndexAvg }, 1);
                }
                else
                {
                    InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                        MeasurementIDs.HumidexMax,
                        MeasurementIDs.HumidexMaxTime,

                        MeasurementIDs.HumidexMin,
                        MeasurementIDs.HumidexMinTime,

                        MeasurementIDs.HumidexAvg }, 1);
                }

                call(ID, 1, stopTickCount, (int)MeasurementIDs.LogTickCountTime);
            }

            if (IsSensorBarValid(2))
            {
                HeatStressValue val = ValueWetBulb3;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WetBulbMax,
                    MeasurementIDs.WetBulbMaxTime,

                    MeasurementIDs.WetBulbMin,
                    MeasurementIDs.WetBulbMinTime,

                    MeasurementIDs.WetBulbAvg }, 2);

                val = ValueDryBulb3;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.DryBulbMax,
                    MeasurementIDs.DryBulbMaxTime,

                    MeasurementIDs.DryBulbMin,
                    MeasurementIDs.DryBulbMinTime,

                    MeasurementIDs.DryBulbAvg }, 2);

                val = ValueGlobe3;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.GlobeMax,
                    MeasurementIDs.GlobeMaxTime,

                    MeasurementIDs.GlobeMin,
                    MeasurementIDs.GlobeMinTime,

                    MeasurementIDs.GlobeAvg }, 2);

                val = ValueWBGTIn3;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTInMax,
                    MeasurementIDs.WBGTInMaxTime,

                    MeasurementIDs.WBGTInMin,
                    MeasurementIDs.WBGTInMinTime,

                    MeasurementIDs.WBGTInAvg }, 2);

                val = ValueWBGTOut3;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTOutMax,
                    MeasurementIDs.WBGTOutMaxTime,

                    MeasurementIDs.WBGTOutMin,
                    MeasurementIDs.WBGTOutMinTime,

                    MeasurementIDs.WBGTOutAvg }, 2);

                val = ValueWBGTCustom3;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WBGTCustomMax,
                    MeasurementIDs.WBGTCustomMaxTime,

                    MeasurementIDs.WBGTCustomMin,
                    MeasurementIDs.WBGTCustomMinTime,

                    MeasurementIDs.WBGTCustomAvg }, 2);

                val = ValueHumidity3;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.HumidityMax,
                    MeasurementIDs.HumidityMaxTime,

                    MeasurementIDs.HumidityMin,
                    MeasurementIDs.HumidityMinTime,

                    MeasurementIDs.HumidityAvg }, 2);

                val = ValueHeatIndex3;
                if (IsHeatIndex())
                {
                    InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                        MeasurementIDs.HeatIndexMax,
                        MeasurementIDs.HeatIndexMaxTime,

                        MeasurementIDs.HeatIndexMin,
                        MeasurementIDs.HeatIndexMinTime,

                        MeasurementIDs.HeatIndexAvg }, 2);
                }
                else
                {
                    InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                        MeasurementIDs.HumidexMax,
                        MeasurementIDs.HumidexMaxTime,

                        MeasurementIDs.HumidexMin,
                        MeasurementIDs.HumidexMinTime,

                        MeasurementIDs.HumidexAvg }, 2);
                }

                call(ID, 2, stopTickCount, (int)MeasurementIDs.LogTickCountTime);
            }
            // Wind speed is stored as meter 3, apart from the three bars.
            if (IsSensorBarValid(3)) // Wind Speed
            {
                HeatStressValue val = this.WindSpeed;
                InsertSummaryValue(ref val, call, ID, new MeasurementIDs[] {
                    MeasurementIDs.WindSpeedMax,
                    MeasurementIDs.WindSpeedMaxTime,

                    MeasurementIDs.WindSpeedMin,
                    MeasurementIDs.WindSpeedMinTime,

                    MeasurementIDs.WindSpeedAvg }, 3);
            }
        }

        /// <summary>
        /// Creates the log measurement rows for the study, then writes every record's values
        /// through InsertHeatLogRecord. The ID list is built in exactly the order the write loop
        /// consumes it: eight entries per valid bar, then wind speed. index restarts at 0 for each
        /// record, so the two loops must keep the same order. With bars 0 and 2 valid and wind
        /// speed on there are 17 entries: bar 0 uses 0 to 7, bar 2 uses 8 to 15 and wind speed uses
        /// 16.
        /// </summary>
        private void SaveStudyLoggedData(Guid studyID)
        {
            HeatStressLogValue[] hslv = _logData;
            // With no records, no measurement rows are created at all.
            if (hslv.Length == 0)
            {
                return;
            }

            List<ManageLogData.IDStorage> idEntries = new List<ManageLogData.IDStorage>();
            for (int id = 0; id < 3; id++)
            {
                if (this.IsSensorBarValid(id))
                {
                    // Nomenclature adjusted for legacy QSTemp version:
                    //  TWB = Wet Bulb Temp, TDB = Dry Bulb Temp, TG = Globe Temp, RH = Relative Humidity
                    idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.WetBulb));
                    idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.DryBulb));
                    idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.Globe));
                    idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.Humidity));
                    idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.WBGTIn));
                    idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.WBGTOut));
                    idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.WBGTCustom));
                    if (this.IsHeatIndex())
                    {
                        idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.HeatIndex));
                    }
                    else
                    {
                        idEntries.Add(MakeIDEntry(studyID, id, MeasurementIDs.Humidex));
                    }
                }
            }

            if (this.IsWindSpeedValid())
            {
                idEntries.Add(MakeIDEntry(studyID, 3, MeasurementIDs.WindSpeed));
            }

            // iterate through time
            int index = 0;
            // Every value is written with this same tick value, the logging interval times 1000; a
            // 60 second interval gives 60000 for each record.
            int tickCount = this.LoggingInterval * 1000;

            foreach (HeatStressLogValue hsl in hslv)
            {
                index = 0;

                for (int id = 0; id < 3; id++)
                {
                    if (this.IsSensorBarValid(id))
                    {
                        this.InsertHeatLogRecord(idEntries[index++],
                            tickCount, HeatLogValueHelper(hsl.WetBulb[id]));
                        this.InsertHeatLogRecord(idEntries[index++],
                            tickCount, HeatLogValueHelper(hsl.DryBulb[id]));
                        this.InsertHeatLogRecord(idEntries[index++],
                            tickCount, HeatLogValueHelper(hsl.Globe[id]));
                        // Humidity skips HeatLogValueHelper, so it is stored without scaling; only
                        // 645360 and 6453600 are replaced by InvalidMeasurement.
                        int Humidity = InvalidMeasurement;
                        if( (hsl.Humidity[id] != 645360)
                            &&
                            (hsl.Humidity[id] != 6453600)
                            )
                        {
                            Humidity = hsl.Humidity[id]; // Humidity is uncontrolled
                        }
                        this.InsertHeatLogRecord(idEntries[index++],
                            tickCount, Humidity);
                        this.InsertHeatLogRecord(idEntries[index++],
                            tickCount, HeatLogValueHelper(hsl.WBGTIn[id]));
                        this.InsertHeatLogRecord(idEntries[index++],
                            tickCount, HeatLogValueHelper(hsl.WBGTOut[id]));
                        this.InsertHeatLogRecord(idEntries[index++],
                            tickCount, HeatLogValueHelper(hsl.WBGTCustom[id]));
                        // A heat index or humidex that PostProcessLogData marked missing (645360)
                        // is stored as InvalidMeasurement; other values pass through already
                        // multiplied by 10.
                        int HeatIndex = InvalidMeasurement;
                        if ((hsl.HeatIndex[id] != 645360) 
                            &&
                            (hsl.HeatIndex[id] != 6453600)
                            )
                        {
                            HeatIndex = hsl.HeatIndex[id]; // HeatIndex is uncontrolled
                        }

                        this.InsertHeatLogRecord(idEntries[index++],
                            tickCount, HeatIndex);
                    }
                }

                if (IsWindSpeedValid())
                {
                    // Wind speed is stored exactly as logged, without the helper's checks.
                    this.InsertHeatLogRecord(idEntries[index++],
                        tickCount, hsl.WindSpeed);
                }
            }
        }

        /// <summary>
        /// Looks up the scale factor and significant digits for the measurement and device type,
        /// then adds a log measurement row. The row number returned becomes MeasurementID, the key
        /// that InsertHeatLogRecord uses for the value, tick and flag lists.
        /// </summary>
        private ManageLogData.IDStorage MakeIDEntry( Guid studyID, int meterID, MeasurementIDs measID )
		{
			int scale = 0;
			int digits = 0;
			HeatStressHelper.FindMeasurementInfo(this._deviceType, measID, ref scale, ref digits);
			ManageLogData.IDStorage idStor = new ManageLogData.IDStorage
			{
				MeasurementID = this.AddLogHeatMeasurement(studyID, (int)measID, meterID),
				ScaleFactor = scale,
				SignificantDigits = digits
			};
			return idStor;
		}

        /// <summary>
        /// Maps InvalidMeasurement to -1 and divides any value above 9999 by 10, truncating, so
        /// 12345 becomes 1234 while 9999 is kept. Zero and negative values pass through unchanged.
        /// </summary>
        private int HeatLogValueHelper(int heatStressLogVal)
        {
            int retValue = -1;

            // Account for invalid/DEMO mode
            if (heatStressLogVal != InvalidMeasurement)
            {
                if (heatStressLogVal > 9999)
                {
                    heatStressLogVal /= 10;
                }
                retValue = heatStressLogVal;
            }
            return retValue;
        }
        #endregion
    }
}
