/*
 * Declares a sample combiner: Accumlate takes each double value with its timestamp and
 * DataLoggingFlags, GetValue returns a SampledLogData, and SamplesPerPoint is read-only.
 */
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseDAL.DataCombiners
{
    public interface IDataCombiner
    {
        #region Properties

        int SignificantDigits { get; set; }

        int SamplesPerPoint { get; }

        #endregion

        #region Methods

        void Clear();

        bool Accumlate(double value, double timeStamp, DataLoggingFlags flag);

        SampledLogData GetValue();

        #endregion
    }
}
