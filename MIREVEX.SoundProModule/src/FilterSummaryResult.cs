/*
 * One band's level of a filter summary: the band, its name, the level in dB and its place on the
 * chart's axis.
 */
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.SoundProModule
{
    public class FilterSummaryResult
    {
        public FilterIDs FilterID { get; set; }

        public string Label { get; set; }

        public double Value { get; set; }

        public double Coordinate { get; set; }
    }
}
