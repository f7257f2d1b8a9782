namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    using MIREVEX.BaseDAL;
    #endregion

    /// <summary>
    /// One logged quantity (measurement, meter, band) of a study, gathered sample by sample while a
    /// parser splits the logged data blocks, then read back in order or by position. The samples are
    /// 16-bit words in the measurement's temporary storage.
    /// </summary>
    public class LoggedMeasurement : BaseLoggedMeasurement
    {
        #region Properties
        protected override int StorageSize
        {
            get { return sizeof(short); }
        }
        #endregion

        #region Public methods
        public override void AddLoggedData(object val)
        {
            Storage.Write(Convert.ToInt16(val));
            Storage.RecordCount++;
        }
        #endregion

        #region Protected methods
        protected override object GetRecordAtCurrentPos()
        {
            return Storage.ReadInt16();
        }
        #endregion
    }
}
