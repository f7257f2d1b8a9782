namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A 96-bit sound energy accumulator kept by the SoundPro meters as six 16-bit words. Value gives
    /// it as the twelve bytes that BaseDAL's Accumulator reads, least significant first; the words
    /// hold those bytes in pairs, high byte first, in the order _Acc2, _Acc1, _Acc4, _Acc3, _Acc6,
    /// _Acc5.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public class Accumulator6
    {
        #region Public fields
        public ushort _Acc1;
        public ushort _Acc2;
        public ushort _Acc3;
        public ushort _Acc4;
        public ushort _Acc5;
        public ushort _Acc6;
        #endregion

        #region Constructors
        public Accumulator6()
        {
        }

        public Accumulator6(ushort acc1, ushort acc2, ushort acc3, ushort acc4, ushort acc5, ushort acc6)
        {
            _Acc1 = acc1;
            _Acc2 = acc2;
            _Acc3 = acc3;
            _Acc4 = acc4;
            _Acc5 = acc5;
            _Acc6 = acc6;
        }
        #endregion

        #region Properties
        /// <summary>
        /// A new array on each read; changing it leaves the accumulator as it is.
        /// </summary>
        public byte[] Value
        {
            get
            {
                ushort[] words = { _Acc2, _Acc1, _Acc4, _Acc3, _Acc6, _Acc5 };
                byte[] value = new byte[12];
                for (int i = 0; i < words.Length; ++i)
                {
                    value[2 * i] = (byte)(words[i] >> 8);
                    value[2 * i + 1] = (byte)words[i];
                }
                return value;
            }
        }
        #endregion
    }
}
