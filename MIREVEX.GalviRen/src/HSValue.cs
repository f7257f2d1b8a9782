/*
 * A reading of the monitor's session header and the time it was reached (a session's maxima).
 */
using System.Runtime.InteropServices;

namespace MIREVEX.GalviRen
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HSValue
    {
        public HSWord Measurement;
        public HSTime Time;
    }
}
