namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The firmware revision of the meter that wrote the file.
    /// </summary>
    public class RevisionObject : SESObject
    {
        #region Public fields
        public string FirmwareRevision;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.Revision; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Text(ref FirmwareRevision);
        }
        #endregion
    }
}
