/*
 * Buffers logged data per measurement ID, each ID in its own LogDataStorage, created and opened
 * for writing on first use. Data goes in either as length-prefixed byte blocks tagged with a log
 * type, which ReadBytesFromStream reads back in the same order, or as pairs of logged and edited
 * integers. FinishUp is passed on to every storage. CleanUpFiles deletes their temp files and
 * empties the map. Start ticks, flags and ticks sit in public dictionaries that callers must
 * assign and fill.
 */
using System.Collections.Generic;
using System.IO;

namespace MIREVEX.BaseDAL
{
    public class ManageLogData
    {
        public LoggingDataType LogDataType;
        public Dictionary<int, int> StartTicks;
        public Dictionary<int, RLEList> Flags;
        public Dictionary<int, RLEList> Ticks;
        public Dictionary<int, LogDataStorage> Storage
        {
            get { return _storage; }
        }

        /// <summary>
        /// Each record is written as an Int32 length, the bytes, then an Int32 log type.
        /// RecordCount counts blocks, not bytes.
        /// </summary>
        public LogDataStorage AddLogDataBuffer(int measurementID, int logType, byte[] buffer)
        {
            LogDataStorage ldStorage = this.FindRecord(measurementID);
            ldStorage.RecordCount++;
            ldStorage.Write(buffer.Length);
            ldStorage.Write(buffer);
            ldStorage.Write(logType);
            return ldStorage;
        }

        /// <summary>
        /// Reads one block in the layout AddLogDataBuffer wrote and returns the log type through
        /// logType.
        /// </summary>
        public byte[] ReadBytesFromStream(int measurementID, ref int logType)
        {
            LogDataStorage ldStorage = this.FindRecord(measurementID);
            int count   = ldStorage.ReadInt32();
            byte[] buf = ldStorage.ReadBytes(count);
            logType    = ldStorage.ReadInt32();
            return     buf;
        }

        /// <summary>
        /// Each call sets LogDataType, so for a measurement the type set by the latest call is the
        /// one that stays.
        /// </summary>
        public LogDataStorage AddLoggedData(int measurementID, short logValue, short editedLogValue)
        {
            LogDataStorage ldStorage = this.FindRecord(measurementID);
            ldStorage.LogDataType = LoggingDataType.INT16;
            ldStorage.Write(logValue);
            ldStorage.Write(editedLogValue);
            ldStorage.RecordCount++;
            return ldStorage;
        }

        public LogDataStorage AddLoggedData(int measurementID, int logValue, int editedLogValue)
        {
            LogDataStorage ldStorage = this.FindRecord(measurementID);
            ldStorage.LogDataType = LoggingDataType.INT32;
            ldStorage.Write(logValue);
            ldStorage.Write(editedLogValue);
            ldStorage.RecordCount++;
            return ldStorage;
        }

        public void FinishUp()
        {
            LogDataStorage ldStorage;

            foreach (KeyValuePair<int, LogDataStorage> kvp in _storage)
            {
                ldStorage = kvp.Value;
                ldStorage.FinishUp();
            }
        }

        /// <summary>
        /// Delete errors are swallowed so one failed delete does not stop the rest. The map is
        /// cleared afterwards, so later calls create fresh storages.
        /// </summary>
        public void CleanUpFiles()
        {
            LogDataStorage ldStorage;

            foreach (KeyValuePair<int, LogDataStorage> kvp in _storage)
            {
                ldStorage = kvp.Value;
                try
                {
                    System.IO.File.Delete(ldStorage.TempFileName);
                }
                catch
                {
                    // eat the exception
                }
                ldStorage.TempFileName = string.Empty;
            }
            _storage.Clear();
        }

        /// <summary>
        /// These lookups throw KeyNotFoundException for an ID that is not in the dictionary, and
        /// NullReferenceException if the dictionary was never assigned.
        /// </summary>
        public int GetStart(int measurementID)
        {
            return StartTicks[measurementID];
        }

        public RLEList GetTicks(int measurementID)
        {
            return Ticks[measurementID];
        }

        public RLEList GetFlags(int measurementID)
        {
            return Flags[measurementID];
        }

        /// <summary>
        /// Any call with an unknown ID, a read included, creates a new empty storage for it.
        /// </summary>
        private LogDataStorage FindRecord(int measurementID)
        {
            // Find the storage entry for the measurement, creating it when missing
            LogDataStorage ldStorage = null;
            _storage.TryGetValue(measurementID, out ldStorage);

            if (ldStorage == null)
            {
                ldStorage = new LogDataStorage();
                ldStorage.MakeFreshAndOpenForWrite();
                _storage[measurementID] = ldStorage;
            }
            return ldStorage;
        }

        public class IDStorage
        {
            public int MeasurementID;
            public int ScaleFactor;
            public int SignificantDigits;
        }

        private Dictionary<int, LogDataStorage> _storage = new Dictionary<int, LogDataStorage>();
    }
}
