/*
 * A 16-bit number as the dosimeter stores it: big-endian, high byte first. LittleEndian gives the
 * value in the PC's order and SetValue stores one.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct Word16
    {
        public byte high;
        public byte low;

        public ushort LittleEndian
        {
            get { return (ushort)((high << 8) | low); }
        }

        public void SetValue(ushort value)
        {
            high = (byte)(value >> 8);
            low = (byte)value;
        }
    }
}
