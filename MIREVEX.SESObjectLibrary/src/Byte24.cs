namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A 24-bit number of a setup image, three bytes, most significant first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class Byte24
    {
        #region Public fields
        public byte _Byte2;
        public byte _Byte1;
        public byte _Byte0;
        #endregion
    }
}
