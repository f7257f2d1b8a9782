namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// A block of logged samples of the SoundExaminer: like a LoggingDataObject with the block's status
    /// word after the sequence number, and its samples decoded as big-endian words.
    /// </summary>
    public class EnhancedLoggedDataObject : LoggingDataObject
    {
        #region Public fields
        public ushort Status;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.EnhancedLoggedData; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.UInt16(ref PacketSize);
            stream.Byte(ref StreamOffset);
            stream.UInt16(ref Status);
            stream.Words(ref Data, true);
        }
        #endregion
    }
}
