namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The serial number of the meter that wrote the file.
    /// </summary>
    public class SerialNumberObject : SESObject
    {
        #region Public fields
        public string SerialNumber;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SerialNumber; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Text(ref SerialNumber);
        }
        #endregion
    }
}
