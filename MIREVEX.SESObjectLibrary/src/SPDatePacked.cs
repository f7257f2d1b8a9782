namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A date of a setup image: the seconds since 2006-01-01 00:00 as a big-endian 32-bit word, zero
    /// meaning no date.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SPDatePacked
    {
        #region Constants
        internal static readonly DateTime Epoch = new DateTime(2006, 1, 1, 0, 0, 0);
        #endregion

        #region Private fields
        private Word32 _seconds;
        #endregion

        #region Properties
        public DateTime ValueLittleEndian
        {
            get { return Epoch.AddSeconds((uint)_seconds.LittleEndian); }
            set { _seconds.LittleEndian = (int)(uint)(value - Epoch).TotalSeconds; }
        }
        #endregion
    }
}
