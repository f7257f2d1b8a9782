namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.IO;
    #endregion

    /// <summary>
    /// The header at the start of a session file: file type, file version and an identifier ended by a
    /// NUL byte (see SESObject for the layout).
    /// </summary>
    public class SESHeader
    {
        #region Constants
        private const int SessionFileType = 0x0002;
        private const int SoundFileType = 0x0004;
        /// <summary>
        /// Longest identifier accepted, its NUL included.
        /// </summary>
        private const int MaxIdentifierLength = 32;
        #endregion

        #region Properties
        public int DataFileVersion { get; private set; }
        #endregion

        #region Public methods
        /// <summary>
        /// Reads the header from the reader's position and leaves it on the first object. False when the
        /// file type is neither a session nor a sound file, or when no NUL-ended printable identifier
        /// follows the version.
        /// </summary>
        public bool LoadHeader(BinaryReader reader)
        {
            byte[] words = reader.ReadBytes(4);
            if (words.Length < 4)
            {
                return false;
            }
            int fileType = (words[0] << 8) | words[1];
            DataFileVersion = (words[2] << 8) | words[3];
            if (fileType != SessionFileType && fileType != SoundFileType)
            {
                return false;
            }

            for (int length = 0; length < MaxIdentifierLength; ++length)
            {
                int c = reader.BaseStream.ReadByte();
                if (c == 0)
                {
                    return length > 0;
                }
                if (c < 0x20 || c > 0x7e)
                {
                    return false;
                }
            }
            return false;
        }
        #endregion
    }
}
