/*
 * Which security codes the dosimeter asks for: bit 0 to run, bit 1 to change its setup.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct SecurityStatus
    {
        public byte flags;
        public fixed byte unused[3];

        public bool SecureRunModeEnabled
        {
            get { return (flags & 0x01) != 0; }
            set { flags = value ? (byte)(flags | 0x01) : (byte)(flags & ~0x01); }
        }

        public bool SecureSetupModeEnabled
        {
            get { return (flags & 0x02) != 0; }
            set { flags = value ? (byte)(flags | 0x02) : (byte)(flags & ~0x02); }
        }
    }
}
