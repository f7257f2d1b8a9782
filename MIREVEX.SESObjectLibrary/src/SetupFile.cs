namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// The binary setup image of a SoundPro meter, marshalled byte for byte to and from the file: file
    /// type, file version, a 16-byte file name, the settings (SetupFileData), and last the checksum word,
    /// the sum of all bytes before it. All words are big-endian.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class SetupFile
    {
        #region Constants
        private const int FileNameLength = 16;
        #endregion

        #region Public fields
        public Word16 FileType;
        public Word16 FileVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = FileNameLength)]
        public byte[] FileName = new byte[FileNameLength];
        public SetupFileData Data = new SetupFileData();
        public Word16 Checksum;
        #endregion
    }
}
