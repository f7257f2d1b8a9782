/*
 * A logged 16-bit value of a log record of the monitor's memory (the wind speed, in hundredths of a
 * metre a second).
 */
using System.Runtime.InteropServices;

namespace MIREVEX.GalviRen
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class HSInt
    {
        private ushort _value;

        public int Value
        {
            get { return _value; }
        }
    }
}
