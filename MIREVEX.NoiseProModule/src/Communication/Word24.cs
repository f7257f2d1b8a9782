/*
 * A 24-bit number as the dosimeter stores it: big-endian, high byte first (durations in seconds).
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct Word24
    {
        public byte high;
        public byte middle;
        public byte low;

        public uint LittleEndian
        {
            get { return (uint)((high << 16) | (middle << 8) | low); }
        }

        /// <summary>
        /// Stores the low 24 bits of value.
        /// </summary>
        public void SetValue(uint value)
        {
            high = (byte)(value >> 16);
            middle = (byte)(value >> 8);
            low = (byte)value;
        }
    }
}
