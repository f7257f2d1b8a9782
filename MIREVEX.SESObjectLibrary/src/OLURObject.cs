/*
 * Holds the overload and under-range sample counts of two meters for one study, read from or
 * written to an object body by Transfer in the stored field order.
 */
namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// Overload and under-range sample counts of both meters in one study.
    /// </summary>
    public class OLURObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public uint Meter1Overload;
        public uint Meter1UnderRange;
        public uint Meter2Overload;
        public uint Meter2UnderRange;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.OLUR; }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// The body is 18 bytes: a two-byte study tag, then four four-byte counts, meter 1 first;
        /// reading a shorter body raises SESException.
        /// </summary>
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.UInt32(ref Meter1Overload);
            stream.UInt32(ref Meter1UnderRange);
            stream.UInt32(ref Meter2Overload);
            stream.UInt32(ref Meter2UnderRange);
        }
        #endregion
    }
}
