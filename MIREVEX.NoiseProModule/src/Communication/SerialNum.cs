/*
 * The dosimeter's serial number as it stores it in its setup: ASCII, padded with zeros.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct SerialNum
    {
        public fixed byte text[16];
    }
}
