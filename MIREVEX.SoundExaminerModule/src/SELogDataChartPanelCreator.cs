/*
 * Provides the SoundExaminer's time per log tick (one millisecond) to the shared acoustic
 * log-data chart code.
 */
using MIREVEX.AcousticFamilyModule;

namespace MIREVEX.SoundExaminerModule
{
    public class SELogDataChartPanelCreator : AcousticLogDataChartPanelCreator
    {
        protected override double LogDataPointScaleFactor
        {
            get
            {
                //the SoundExaminer counts its log ticks in milliseconds (its logging interval is
                //given in ms), so one tick is 1E-6 chart time units (DateTime ticks / 1E10)
                return 0.000001;
            }
        }

    }
}
