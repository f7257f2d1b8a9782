/*
 * What the dosimeter prints, as it stores it: a byte of flags, bits 0-3 the four dosimeters and
 * bit 4 the logged data.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct PrintSetup
    {
        public byte flags;
        public fixed byte unused[7];

        public bool PrintDosimeter1 { get { return GetBit(0); } set { SetBit(0, value); } }
        public bool PrintDosimeter2 { get { return GetBit(1); } set { SetBit(1, value); } }
        public bool PrintDosimeter3 { get { return GetBit(2); } set { SetBit(2, value); } }
        public bool PrintDosimeter4 { get { return GetBit(3); } set { SetBit(3, value); } }
        public bool PrintLogging { get { return GetBit(4); } set { SetBit(4, value); } }

        private bool GetBit(int bit)
        {
            return (flags & (1 << bit)) != 0;
        }

        private void SetBit(int bit, bool value)
        {
            flags = value ? (byte)(flags | (1 << bit)) : (byte)(flags & ~(1 << bit));
        }
    }
}
