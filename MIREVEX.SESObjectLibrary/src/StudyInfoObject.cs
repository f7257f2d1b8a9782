namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// One study (run) of a session: its tag, counted from 1, its start and its run time in samples.
    /// </summary>
    public class StudyInfoObject : SESObject
    {
        #region Public fields
        public ushort StudyTag;
        public SPDate StartTime;
        public uint RunTime;
        #endregion

        #region Properties
        public override SESObjectType RecordType
        {
            get { return SESObjectType.StudyInfo; }
        }
        #endregion

        #region Internal methods
        internal override void Transfer(SESFieldStream stream)
        {
            stream.UInt16(ref StudyTag);
            stream.Date(ref StartTime);
            stream.UInt32(ref RunTime);
        }
        #endregion
    }
}
