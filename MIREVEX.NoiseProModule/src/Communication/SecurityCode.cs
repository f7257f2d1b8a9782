/*
 * A four-digit security code (0-9999) as the dosimeter's setup carries it: the number itself,
 * big-endian.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct SecurityCode
    {
        public Word16 code;
        public Word16 unused;

        public int DecryptedCode
        {
            get { return code.LittleEndian; }
            set { code.SetValue((ushort)value); }
        }
    }
}
