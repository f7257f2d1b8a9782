/*
 * Value type joining a measurement filter study from the parsed data file with its FilterIDs
 * value.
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
    }
}
