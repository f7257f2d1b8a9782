/*
 * Classes with a sequential, 2-byte-packed layout so they can be marshalled to and from binary
 * images; EdgeMeter is the meter block held three times in an Edge setup file. The session summary keeps
 * its times as ticks, so that it can be filled by marshalling (GetEmptyStructure).
 */
using System.Runtime.InteropServices;
using MIREVEX.SESObjectLibrary;
using System;
namespace MIREVEX.EdgeParserObjects
{

    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class EdgeSessionMeterSummaryObject
    {
        /// <summary>
        /// With Pack = 2, one padding byte follows this single byte before MaxLevel.
        /// </summary>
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


    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class EdgeMeter
    {
        /// <summary>
        /// Four single-byte fields, so the block is four bytes with no padding.
        /// </summary>
        public byte IntegrationThreshold;
        public byte ExchangeRate;
        public byte CriterionLevel;
        public byte UpperLimitLevel;
    }
}
