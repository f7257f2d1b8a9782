/*
 * Holds the speech intelligibility setup record. Transfer moves its five fields through a
 * SESFieldStream in one fixed order, and that one method serves both reading and writing, so the
 * order of its calls is the record's layout.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The speech intelligibility setup: method, scale (CIS or not), speaker gender, post-processing
    /// and the background noise curve chosen (from 0).
    /// </summary>
    public class SIConfigurationObject : SESObject
    {
        #region Enumerations
        /// <summary>
        /// Because the enum is byte-backed, the field can hold any byte value, including values
        /// with no named member.
        /// </summary>
        public enum Method : byte
        {
            STIPA = 0,
            STIcis = 1,
            Both = 2
        }
        #endregion

        #region Public fields
        public Method SIMethod;
        public bool ScaleCIS;
        public bool GenderMale;
        public bool PostProcessingEnabled;
        public byte BackgroundNoiseCurve;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.SIConfiguration; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            // Reordering a call here, or inserting one, shifts every later field in the record.
            stream.Enum(ref SIMethod);
            stream.Bool(ref ScaleCIS);
            stream.Bool(ref GenderMale);
            stream.Bool(ref PostProcessingEnabled);
            stream.Byte(ref BackgroundNoiseCurve);
        }
        #endregion
    }
}
