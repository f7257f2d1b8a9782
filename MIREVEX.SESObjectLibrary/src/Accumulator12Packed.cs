namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A 96-bit sound energy accumulator as twelve bytes, _Acc0 the least significant; Value gives them
    /// in that order, as BaseDAL's Accumulator reads them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class Accumulator12Packed
    {
        #region Public fields
        public byte _Acc0;
        public byte _Acc1;
        public byte _Acc2;
        public byte _Acc3;
        public byte _Acc4;
        public byte _Acc5;
        public byte _Acc6;
        public byte _Acc7;
        public byte _Acc8;
        public byte _Acc9;
        public byte _Acc10;
        public byte _Acc11;
        #endregion

        #region Properties
        /// <summary>
        /// A new array on each read; changing it leaves the accumulator as it is.
        /// </summary>
        public byte[] Value
        {
            get
            {
                return new byte[] { _Acc0, _Acc1, _Acc2, _Acc3, _Acc4, _Acc5, _Acc6, _Acc7, _Acc8, _Acc9, _Acc10, _Acc11 };
            }
        }
        #endregion
    }
}
