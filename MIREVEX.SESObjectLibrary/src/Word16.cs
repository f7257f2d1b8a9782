namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A 16-bit word of a setup image, stored big-endian; LittleEndian reads and writes it as a number
    /// of this machine.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Word16
    {
        #region Constants
        /// <summary>
        /// The word a meter stores for a level it could not measure.
        /// </summary>
        public const ushort SP_NAN = 0x8000;
        private const int HighBit = 0x8000;
        #endregion

        #region Private fields
        private byte _highByte;
        private byte _lowByte;
        #endregion

        #region Properties
        /// <summary>
        /// The word as 0 to 65535; only the low 16 bits of a value set are kept.
        /// </summary>
        public int LittleEndian
        {
            get { return (_highByte << 8) | _lowByte; }
            set
            {
                _highByte = (byte)(value >> 8);
                _lowByte = (byte)value;
            }
        }

        /// <summary>
        /// The most significant bit of the word, used as a flag beside a 15-bit value.
        /// </summary>
        public bool HighWordMSBit
        {
            get { return (LittleEndian & HighBit) != 0; }
            set { LittleEndian = value ? (LittleEndian | HighBit) : (LittleEndian & ~HighBit); }
        }

        /// <summary>
        /// The word without its most significant bit.
        /// </summary>
        public int LittleEndianNoHighBit
        {
            get { return LittleEndian & ~HighBit; }
        }
        #endregion
    }
}
