namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// A calibration check: its time and the level read, in tenths of a dB.
    /// </summary>
    public class CalibrationVerificationObject : SESObject
    {
        #region Public fields
        public SPDate Date;
        public ushort Level;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.CalibrationVerification; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.Date(ref Date);
            stream.UInt16(ref Level);
        }
        #endregion
    }
}
