namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System.Collections.Generic;
    using MIREVEX.BaseDAL.Enumerations;
    #endregion

    /// <summary>
    /// One logged quantity (measurement, meter, band) of a study, gathered sample by sample while a
    /// parser splits the logged data blocks, then read back in order or by position.
    /// </summary>
    public class LoggedMeasurement
    {
        #region Private fields
        private readonly List<short> _records = new List<short>();
        private int _readPosition;
        #endregion

        #region Properties
        public MeasurementIDs MeasurementID { get; set; }
        public int Meter { get; set; }
        public FilterIDs FilterID { get; set; }
        public int SignificantDigits { get; set; }

        public int RecordCount
        {
            get { return _records.Count; }
        }
        #endregion

        #region Public methods
        public void AddLoggedData(short value)
        {
            _records.Add(value);
        }

        /// <summary>
        /// Ends the gathering; the samples are complete from here on.
        /// </summary>
        public void FinishUp()
        {
            _records.TrimExcess();
        }

        /// <summary>
        /// Starts reading at the first sample.
        /// </summary>
        public void SetupForRead()
        {
            _readPosition = 0;
        }

        public int GetNextRecord()
        {
            return _records[_readPosition++];
        }

        public int GetRecordAt(int index)
        {
            return _records[index];
        }

        /// <summary>
        /// Drops the samples once they are written.
        /// </summary>
        public void CleanUp()
        {
            _records.Clear();
            _readPosition = 0;
        }
        #endregion
    }
}
