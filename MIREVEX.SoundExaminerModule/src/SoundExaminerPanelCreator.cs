/*
 * Decides which analysis panels are offered for a SoundExaminer selection: each creator of the table
 * that can add a panel for the data layer and selection is wrapped in a new PanelInformation that
 * carries them. The logged data chart is the SoundExaminer's own, whose log ticks are milliseconds.
 */
using System.Collections.Generic;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;

namespace MIREVEX.SoundExaminerModule
{
    public class SoundExaminerPanelCreator : IPanelCreator
    {
        /// <summary>
        /// Built on the first request, so that the module can be made where the panels can't (no WPF).
        /// </summary>
        private static BasePanelCreator[] panels;

        public List<PanelInformation> RetrievePanelList(BaseModuleDAL dal, Selection sel)
        {
            if (panels == null)
            {
                panels = new BasePanelCreator[]
                    {new InformationPanelCreator(),
                     new AcousticExceedancePanelCreator(),
                     new AcousticExceedanceTableCreator(),
                     new AcousticStatisticsPanelCreator(),
                     new AcousticStatisticsTableCreator(),
                     new SELogDataChartPanelCreator(),
                    };
            }

            List<PanelInformation> retVal = new List<PanelInformation>();

            foreach (BasePanelCreator creator in panels)
                if (creator.CanAddPanel(dal, sel))
                {
                    PanelInformation pi = new PanelInformation(creator);
                    pi.ModuleDAL = dal;
                    pi.Selection = sel;
                    retVal.Add(pi);
                }

            return retVal;
        }
    }
}
