namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A run that a setup starts on a date: when, and for how many seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetupDateAlarm
    {
        #region Public fields
        public SPDatePacked Date;
        public Word32 RunTimeSeconds;
        #endregion
    }
}
