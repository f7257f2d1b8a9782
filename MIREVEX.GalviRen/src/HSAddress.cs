/*
 * A 32-bit little-endian address of the monitor's memory.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.GalviRen
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HSAddress
    {
        private int _value;

        public int Value
        {
            get { return _value; }
        }
    }
}
