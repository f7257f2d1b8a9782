/*
 * The logged readings of one sensor bar in a log record of the monitor's memory, in hundredths of a
 * degree Centigrade, the humidity in percent (tenths on the newer models).
 */
using System.Runtime.InteropServices;

namespace MIREVEX.GalviRen
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class HSLog
    {
        public HSWord WetBulb;
        public HSWord DryBulb;
        public HSWord Globe;
        public HSWord Humidity;
    }
}
