namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// A calibration that also records how far the meter was off before it, in tenths of a dB; stored
    /// like a CalibrationObject with LevelDelta after its fields.
    /// </summary>
    public class CalibrationObjectV2 : CalibrationObject
    {
        #region Public fields
        public short LevelDelta;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.CalibrationV2; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            base.Transfer(stream);
            stream.Int16(ref LevelDelta);
        }
        #endregion
    }
}
