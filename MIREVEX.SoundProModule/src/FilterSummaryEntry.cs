/*
 * A measurement offered by the filter summary panels (chart, table, criteria curves), one of which
 * is selected at a time. MeasurementFilter lists the band levels those panels show.
 */
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.Localizer;

namespace MIREVEX.SoundProModule
{
    public class FilterSummaryEntry : MutExclusiveStorageData
    {
        public static readonly MeasurementIDs[] MeasurementFilter =
        {
            MeasurementIDs.Leq, MeasurementIDs.Lavg, MeasurementIDs.Lmax, MeasurementIDs.Lmin, MeasurementIDs.Lpk
        };

        public FilterSummaryEntry(MeasurementIDs measurementID, string name)
            : base((int)measurementID, name, false, MIREVEXLocalizer.TranslateString("Measurements"))
        {
            MeasurementID = measurementID;
        }

        public MeasurementIDs MeasurementID { get; private set; }
    }
}
