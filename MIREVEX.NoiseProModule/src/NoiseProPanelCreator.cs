/*
 * Decides which analysis panels are offered for a NoisePro selection: each creator of the table
 * that can add a panel for the data layer and selection is wrapped in a new PanelInformation that
 * carries them.
 */
using System.Collections.Generic;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.NoiseFamilyModule;

namespace MIREVEX.NoiseProModule
{
    public class NoiseProPanelCreator : IPanelCreator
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
                    {new NoiseProCalibrationHistoryPanelCreator(),
                     new InformationPanelCreator(),
                     new NoiseGeneralDataPanelCreator(),
                     new AcousticExceedancePanelCreator(),
                     new AcousticExceedanceTableCreator(),
                     new AcousticStatisticsPanelCreator(),
                     new AcousticStatisticsTableCreator(),
                     new AcousticLogDataChartPanelCreator(),
                     new AcousticLogDataTablePanelCreator(),
                     new ProjectedDosePanelCreator(),
                     new ProjectedTWAPanelCreator(),
                     new NoiseProWhatIfPanelCreator(),
                    };
            }

            List<PanelInformation> retVal = new List<PanelInformation>();

            foreach (BasePanelCreator creator in NoiseProPanelCreator.panels)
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
