/*
 * The broadband part of a summary record: each meter's maximum, minimum and peak levels with the
 * times they occurred, its energy accumulator and its upper-limit count. Laid out like the other
 * record classes of this folder, so the summary can be filled by marshalling.
 */
using System.Runtime.InteropServices;
using MIREVEX.SESObjectLibrary;

namespace MIREVEX.SoundProModule.ParseSESFile
{
    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = CharSet.Auto)]
    public class DataFileMeasurementBroadbandStudy
    {
        public short Meter1MaxLevel;
        public SPDate Meter1MaxTime;
        public short Meter1MinLevel;
        public SPDate Meter1MinTime;
        public short Meter1PeakLevel;
        public SPDate Meter1PeakTime;
        public Accumulator6 Meter1Accumulator;
        public uint Meter1ULCount;
        public short Meter2MaxLevel;
        public SPDate Meter2MaxTime;
        public short Meter2MinLevel;
        public SPDate Meter2MinTime;
        public short Meter2PeakLevel;
        public SPDate Meter2PeakTime;
        public Accumulator6 Meter2Accumulator;
        public uint Meter2ULCount;
    }
}
