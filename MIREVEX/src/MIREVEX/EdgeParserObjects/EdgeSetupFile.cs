/*
 * The binary image of an Edge setup file, as the instrument sends and takes it (getcfg/setcfg, one
 * 128-byte XModem block at most): file type and version, the three meters and the two alarms.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.EdgeParserObjects
{
    [StructLayout(LayoutKind.Sequential, Pack = 2, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class EdgeSetupFile
    {
        public byte FileType;
        public byte FileVersion;
        public EdgeMeter Meter1;
        public EdgeMeter Meter2;
        public EdgeMeter Meter3;
        public EdgeAlarm Alarm1;
        public EdgeAlarm Alarm2;
    }
}
