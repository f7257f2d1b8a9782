/*
 * The session summary of one SoundExaminer meter, put together by the session parser from the
 * meter's study summaries (it is not stored in the file). A class with a sequential, 2-byte-packed
 * layout, so that the parser can make an empty one by marshalling (GetEmptyStructure); the times are
 * kept as ticks for that reason.
 */
using System;
using System.Runtime.InteropServices;
using MIREVEX.SESObjectLibrary;

namespace MIREVEX.SoundExaminerParserObjects
{
    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class SoundExaminerSessionMeterSummaryObject
    {
        public byte MeterNumber;
        public int MaxLevel;
        private long _maxTime;
        public DateTime MaxTime { get { return new DateTime(_maxTime); } set { _maxTime = value.Ticks; } }
        public int MinLevel;
        private long _minTime;
        public DateTime MinTime { get { return new DateTime(_minTime); } set { _minTime = value.Ticks; } }
        public int PeakLevel;
        private long _peakTime;
        public DateTime PeakTime { get { return new DateTime(_peakTime); } set { _peakTime = value.Ticks; } }
        public Accumulator12Packed Accumulator;
        public int Overload;
        public int UnderRange;
        public int UpperLimitLevel;
    }
}
