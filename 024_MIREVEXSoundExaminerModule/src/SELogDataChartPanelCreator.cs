/*
 * Provides the SoundExaminer's scale factor for logged points to the shared acoustic log-data
 * chart code.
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
                //the original value sent by the SoundExaminer in the SnapShot has to be 
                //multiplied by 1E-6 (which is equivalent to divide by 1000000)
                double microPascals = 0.000001;
                // A raw logged value of 2,500,000 becomes 2.5 after scaling by 1E-6.
                return microPascals;
            }
        }

    }
}
