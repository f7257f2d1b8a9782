namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The statistics table of one study: how many samples fell in each level class, the classes
    /// counting up from the microphone floor.
    /// </summary>
    public class StatisticsTableObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public int[] Statistics = new int[0];
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.StatisticsTable; }
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// The table is a list of UInt32 counts.
        /// </summary>
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            int count = stream.Count(Statistics.Length);
            if (stream.IsReading)
            {
                Statistics = new int[count];
            }
            for (int i = 0; i < count; ++i)
            {
                uint value = (uint)Statistics[i];
                stream.UInt32(ref value);
                Statistics[i] = (int)value;
            }
        }
        #endregion
    }
}
