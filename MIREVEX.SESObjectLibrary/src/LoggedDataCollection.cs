namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    #endregion

    /// <summary>
    /// The logged data blocks of one study, read back from the temporary file that BaseDAL's
    /// ManageLogData filled with AddLogDataBuffer: per block its length (Int32), its raw bytes as
    /// SESObject.LoadObject read them, and its type code (Int32).
    /// </summary>
    public class LoggedDataCollection : IEnumerable<ILoggedDataObject>
    {
        #region Private fields
        private readonly string _fileName;
        private readonly int _count;
        #endregion

        #region Constructors
        /// <param name="studyTag">The study whose blocks the file holds; each block carries its tag too.</param>
        /// <param name="fileName">The temporary file; nothing is read when it is empty.</param>
        /// <param name="count">The number of blocks in the file.</param>
        public LoggedDataCollection(int studyTag, string fileName, int count)
        {
            _fileName = fileName;
            _count = count;
        }
        #endregion

        #region Properties
        /// <summary>
        /// A collection without blocks.
        /// </summary>
        public static LoggedDataCollection Empty
        {
            get { return new LoggedDataCollection(0, string.Empty, 0); }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Rebuilds the blocks one at a time, in the order they were stored.
        /// </summary>
        public IEnumerator<ILoggedDataObject> GetEnumerator()
        {
            if (_count == 0 || string.IsNullOrEmpty(_fileName))
            {
                yield break;
            }

            using (FileStream fs = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                BinaryReader reader = new BinaryReader(fs);
                for (int i = 0; i < _count; ++i)
                {
                    byte[] raw = reader.ReadBytes(reader.ReadInt32());
                    reader.ReadInt32();     // the type code, which raw holds too

                    byte[] copy = null;
                    ILoggedDataObject block = SESObject.LoadObject(new BinaryReader(new MemoryStream(raw)), ref copy) as ILoggedDataObject;
                    if (block != null)
                    {
                        yield return block;
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
    }
}
