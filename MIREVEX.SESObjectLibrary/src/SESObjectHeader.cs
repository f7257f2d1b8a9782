namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// The header in front of each object of a session file: its type code and the length of its body.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SESObjectHeader
    {
        #region Public fields
        public SESObjectType Type;
        public ushort Length;
        #endregion

        #region Constructors
        public SESObjectHeader()
        {
        }

        public SESObjectHeader(SESObjectType type, ushort length)
        {
            Type = type;
            Length = length;
        }
        #endregion
    }
}
