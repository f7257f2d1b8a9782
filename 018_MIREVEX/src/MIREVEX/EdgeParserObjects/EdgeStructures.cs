/*
 * Classes with a sequential, 2-byte-packed layout so they can be marshalled to and from binary
 * images; EdgeMeter is the meter block held three times in an Edge setup file.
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
        public DateTime MaxTime;
        public int MinLevel;
        public DateTime MinTime;
        public int PeakLevel;
        public DateTime PeakTime;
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
