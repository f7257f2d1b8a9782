/*
 * A 32-bit count as the dosimeter stores it: big-endian, high byte first.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct Word32
    {
        public byte byte3;
        public byte byte2;
        public byte byte1;
        public byte byte0;

        public uint LittleEndian
        {
            get { return ((uint)byte3 << 24) | ((uint)byte2 << 16) | ((uint)byte1 << 8) | byte0; }
        }
    }
}
