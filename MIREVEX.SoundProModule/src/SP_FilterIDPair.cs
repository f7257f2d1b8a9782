/*
 * Value type joining a measurement filter study from the parsed data file (a session summary's
 * band, or a study's band from its filter data record) with its FilterIDs value.
 */
using MIREVEX.SoundProModule.ParseSESFile;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.SoundProModule
{
    internal struct SP_FilterIDPair
    {
        public SP_DataFileMeasurementFilterStudy Filter;
        public FilterIDs FilterID;

        public SP_FilterIDPair (SP_DataFileMeasurementFilterStudy flt, FilterIDs id )
        {
            Filter = flt;
            FilterID = id;
        }

        /// <summary>
        /// A study's band, as its filter data record holds it.
        /// </summary>
        public SP_FilterIDPair (MIREVEX.SESObjectLibrary.DataFileSLMFilterDataStudy flt, FilterIDs id )
        {
            Filter = new SP_DataFileMeasurementFilterStudy { MaxLevel = flt.MaxLevel, MinLevel = flt.MinLevel, PeakLevel = flt.PeakLevel, Accumulator = flt.Accumulator };
            FilterID = id;
        }
    }
}
