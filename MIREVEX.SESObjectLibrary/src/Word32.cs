namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A 32-bit word of a setup image, stored big-endian; LittleEndian reads and writes it as a number
    /// of this machine.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct Word32
    {
        #region Private fields
        private Word16 _highWord;
        private Word16 _lowWord;
        #endregion

        #region Properties
        public int LittleEndian
        {
            get { return (_highWord.LittleEndian << 16) | _lowWord.LittleEndian; }
            set
            {
                _highWord.LittleEndian = value >> 16;
                _lowWord.LittleEndian = value;
            }
        }
        #endregion
    }
}
