namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// A calibration: its time and the calibrator level, in tenths of a dB.
    /// </summary>
    public class CalibrationObject : SESObject
    {
        #region Public fields
        public SPDate Date;
        public ushort Level;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.Calibration; }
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
