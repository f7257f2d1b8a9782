namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// A block of logged samples of the Edge and SoundPro meters: study tag, quantities per record,
    /// sequence number, then the sample words to the end of the body. The words are handed over as
    /// stored, the first byte as the low byte; the parsers swap them.
    /// </summary>
    public class LoggingDataObject : SESObject, ILoggedDataObject
    {
        #region Public fields
        public ushort StudyTag;
        public ushort PacketSize;
        public byte StreamOffset;
        public ushort[] Data = new ushort[0];
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.LoggingData; }
        }

        int ILoggedDataObject.StudyTag
        {
            get { return StudyTag; }
        }

        int ILoggedDataObject.ObjectType
        {
            get { return (int)RecordType; }
        }

        ushort[] ILoggedDataObject.Data
        {
            get { return Data; }
        }

        int ILoggedDataObject.PacketSize
        {
            get { return PacketSize; }
        }

        byte ILoggedDataObject.StreamOffset
        {
            get { return StreamOffset; }
        }
        #endregion

        #region Public methods
        public bool ValidateStreamPosition(ref uint position)
        {
            bool inSequence = StreamOffset == (byte)position;
            position++;
            return inSequence;
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.UInt16(ref PacketSize);
            stream.Byte(ref StreamOffset);
            stream.Words(ref Data, false);
        }
        #endregion
    }
}
