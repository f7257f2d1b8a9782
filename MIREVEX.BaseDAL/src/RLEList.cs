/*
 * Stores integer sequences in run-length form as a list of RLEEntry records, each with a value, a
 * repeat count and a DeltaTick offset. RLEList builds runs with AddValue for plain values or
 * AddDelta for tick sequences encoded as steps, or takes ready entries through AddRecord. It reads
 * them back by walking with ResetSum and NextSum or with ResetValue and NextValue, each walk with
 * its own cursor. FindSum and FindValue give random access instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MIREVEX.BaseDAL;

namespace MIREVEX.BaseDAL
{
    public class RLEEntry
    {
        public int DeltaTick;
        public int Count;
        public int Value;

        public RLEEntry Copy()
        {
            RLEEntry retVal = new RLEEntry
            {
                DeltaTick = DeltaTick,
                Count = Count,
                Value = Value
            };
            return retVal;
        }

        /// <summary>
        /// The order on disk is DeltaTick, Value, Count, and LoadFromReader reads them in that same
        /// order.
        /// </summary>
        public void WriteEntry(BinaryWriter writer)
        {
            writer.Write(DeltaTick);
            writer.Write(Value);
            writer.Write(Count);
        }

        public static RLEEntry LoadFromReader(BinaryReader reader)
        {
            RLEEntry entry = new RLEEntry
            {
                DeltaTick = reader.ReadInt32(),
                Value = reader.ReadInt32(),
                Count = reader.ReadInt32()
            };
            return entry;
        }

        public override string ToString()
        {
            return string.Format("Offset = {0} Value: {1} with ({2} item{3})", DeltaTick, Value, Count, (Count != 1) ? "s" : string.Empty);
        }
    }

    public class RLEList
    {
        public int Count
        {
            get { return _rleList.Count; }
        }

        public RLEEntry this[int index]
        {
            get { return _rleList[index]; }
        }

        public RLEList Copy()
        {
            RLEList retVal = new RLEList();
            foreach (RLEEntry entry in _rleList)
            {
                retVal._rleList.Add(entry.Copy());
            }
            return retVal;
        }

        /// <summary>
        /// Starts a new run when the value changes. DeltaTick stores the first value itself, or
        /// else the difference from the previous run's value. The input 5, 5, 7 gives (DeltaTick 5,
        /// Value 5, Count 2) then (DeltaTick 2, Value 7, Count 1).
        /// </summary>
        public void AddValue(int val)
        {
            // First check that the current entry which is the "Last Entry" is same value as incoming
            if (null == _current || val != _current.Value)
            {
                // Need to save the delta by default so if there is no "current" then ticks timecode is the delta value itself
                int deltaVal = val;
                if (null != _current)
                {
                    // otherwise it is the arithmetic difference of the last timecode and the current
                    deltaVal = val - _current.Value;
                }

                _current = new RLEEntry { DeltaTick = deltaVal, Count = 0, Value = val };
                _rleList.Add(_current);
            }

            // Then increment the counter for the entry
            _current.Count++;
        }

        /// <summary>
        /// Encodes ticks by their step from the previous tick. Only valid ticks are counted, and a
        /// gap left by invalid ticks goes into the next entry's DeltaTick. Valid 100, 110, 120
        /// gives (DeltaTick 100, Value 100, Count 1) then (DeltaTick 0, Value 10, Count 2). Valid
        /// 100, 110, invalid 120, valid 130 ends instead with (0, 10, 1) and a new (DeltaTick 10,
        /// Value 10, Count 1).
        /// </summary>
        public void AddDelta(int val, bool isValid)
        {
            // record the last value and deltaval
            int deltaVal = val;
            if (null != _current)
            {
                deltaVal = val - _lastValue; // difference between last tick and this one
            }
            _lastValue = val;

            // First check that the current entry which is the "Last Entry" is same value as incoming
            if (null == _current ||
               ((0 != _current.Value && deltaVal != _current.Value) ||
                 (_lastState != isValid && isValid != false)))
            {
                // val - lastSavedValue is the distance from the last counted tick. Subtracting the
                // current step leaves only the span skipped while ticks were invalid.
                int deltaTick = (null == _current) ? deltaVal : val - lastSavedValue - deltaVal;
                _current = new RLEEntry { DeltaTick = deltaTick, Count = 0, Value = deltaVal };
                _rleList.Add(_current);
            }

            // just a bit of a cheat to help ensure all data is as it expects
            if (0 == _current.Value)
            {
                // An entry whose Value is 0 never forces a new run in the test above; it takes the
                // current step as its value instead.
                _current.Value = deltaVal;
            }

            if (isValid)
            {
                lastSavedValue = val;
                _current.Count++;
            }

            _lastState      = isValid;
        }

        /// <summary>
        /// Appends the entry unchanged and makes it the run that the Add methods extend. _lastValue
        /// becomes its DeltaTick.
        /// </summary>
        public void AddRecord(RLEEntry entry)
        {
            _current = entry;
            _lastValue = entry.DeltaTick;
            _rleList.Add(_current);
        }

        /// <summary>
        /// Resets the builder state but not the Sum and Value walk cursors, which need ResetSum or
        /// ResetValue again.
        /// </summary>
        public void Clear()
        {
            _rleList.Clear();
            _current = null;
            _lastValue = 0;
            _lastState = false;
            lastSavedValue = 0;
        }

        /// <summary>
        /// Must be called before NextSum, and NextSum needs a non-empty list, because here
        /// _sumRecord is set only when an entry exists.
        /// </summary>
        public void ResetSum()
        {
            _sumValue = 0;
            _sumRecord = null;
            _sumEntryIndex = 0;
            if (_rleList.Count > 0)
            {
                _sumRecord = _rleList[_sumEntryIndex];
                _sumValue = _sumRecord.DeltaTick;
            }
            _sumRecordPos = 0;
        }

        /// <summary>
        /// Returns the running total, then advances it by the current run's Value, adding an
        /// entry's DeltaTick when the walk enters that entry. For (100, 100, 1), (0, 10, 2),
        /// successive calls return 100, 110, 120.
        /// </summary>
        public int NextSum()
        {
            int retVal = _sumValue;

            _sumRecordPos++;
            if (_sumRecordPos > (_sumRecord.Count - 1))
            {
                _sumRecordPos = 0;
                _sumEntryIndex++;
                if (_sumEntryIndex < _rleList.Count)
                {
                    _sumRecord = _rleList[_sumEntryIndex];
                    _sumValue += Convert.ToInt32(_sumRecord.DeltaTick);
                }
            }
            _sumValue += Convert.ToInt32(_sumRecord.Value);
            return retVal;
        }

        /// <summary>
        /// Sums Value over the first recordPos records and ignores DeltaTick. For runs (Value 100,
        /// Count 1), (Value 10, Count 2), position 2 gives 100 + 10 = 110. Position 0 gives 0, and
        /// a position past the end gives the sum over all records.
        /// </summary>
        public int FindSum(int recordPos)
        {
            if (_rleList.Count == 0)
                return 0;

            int sum = 0;
            int index = 0;
            do
            {
                RLEEntry entry = _rleList[index];
                if (recordPos < entry.Count)
                {
                    sum += recordPos * Convert.ToInt32(entry.Value);
                    break;
                }
                index++;
                sum += entry.Count * Convert.ToInt32(entry.Value);
                recordPos -= entry.Count;
            }
            while ((index < _rleList.Count) && (recordPos > 0));
            return sum;
        }

        public void ResetValue()
        {
            _valueEntryIndex = 0;
            _valueRecordPos = 0;
            if (_rleList.Count > 0)
            {
                _valueDelta = _rleList[_valueEntryIndex];
            }
        }

        /// <summary>
        /// Returns each expanded record's value in turn, moving to the next entry once the current
        /// run's Count is used up. ResetValue must run first.
        /// </summary>
        public int NextValue()
        {
            int retVal;
            if (_valueRecordPos < _valueDelta.Count)
            {
                retVal = _valueDelta.Value;
            }
            else
            {
                _valueRecordPos -= _valueDelta.Count;
                _valueEntryIndex++;
                _valueDelta = _rleList[_valueEntryIndex];
                retVal = _valueDelta.Value;
            }

            _valueRecordPos++;
            return retVal;
        }

        /// <summary>
        /// Random-access form of NextValue. For runs (5, Count 2), (7, Count 1), position 2 returns
        /// 7; a position past the end or an empty list returns 0.
        /// </summary>
        public int FindValue(int recordPos)
        {
            if (_rleList.Count == 0)
                return 0;

            int retVal = 0;
            int index = 0;
            do
            {
                RLEEntry entry = _rleList[index];
                if (recordPos < entry.Count)
                {
                    retVal = entry.Value;
                    break;
                }
                recordPos -= entry.Count;
                index++;
            }
            while (index < _rleList.Count);
            return retVal;
        }

        public override string ToString()
        {
            StringBuilder tmp = new StringBuilder();
            for (int index = 0; index < _rleList.Count; index++)
            {
                if (index > 0)
                {
                    tmp.Append(",");
                }
                tmp.Append("(");
                RLEEntry entry = _rleList[index];
                tmp.Append(entry.ToString());
                tmp.Append(")");
            }
            return tmp.ToString();
        }

        private List<RLEEntry> _rleList = new List<RLEEntry>();

        /// <summary>
        /// _current is the run that AddValue and AddDelta extend. _lastValue is the raw tick of the
        /// last AddDelta call, _lastState is that call's validity, and lastSavedValue is the last
        /// tick that was counted.
        /// </summary>
        private RLEEntry _current;
        private int _lastValue;
        private bool _lastState = false;
        private int lastSavedValue;

        /// <summary>
        /// These fields are the NextSum cursor: the running total, the entry index and the position
        /// inside that entry.
        /// </summary>
        private int _sumValue;
        private int _sumEntryIndex;
        private int _sumRecordPos;
        private RLEEntry _sumRecord;

        private int _valueEntryIndex;
        private RLEEntry _valueDelta;
        private int _valueRecordPos;
    }
}
