/*
 * A 16-bit little-endian word of the monitor's memory: a reading in hundredths (64536 when invalid)
 * or a count.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.GalviRen
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HSWord
    {
        private ushort _value;

        public int Value
        {
            get { return _value; }
        }
    }
}
