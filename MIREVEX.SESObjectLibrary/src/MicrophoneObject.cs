namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The microphone in use: its noise floor in tenths of a dB.
    /// </summary>
    public class MicrophoneObject : SESObject
    {
        #region Public fields
        public ushort Floor;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.Microphone; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref Floor);
        }
        #endregion
    }
}
