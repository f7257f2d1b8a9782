/*
 * Decides which analysis panels are offered for an Edge selection: each creator of the table that can add a
 * panel for the data layer and selection is wrapped in a new PanelInformation that carries them.
 */
using System.Collections.Generic;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.NoiseFamilyModule;

namespace MIREVEX.EdgeModule
{
    public class EdgePanelCreator : IPanelCreator
    {
        private static BasePanelCreator[] panels =
                    {new InformationPanelCreator(),
                     new NoiseGeneralDataPanelCreator(),
                     new AcousticExceedancePanelCreator(),
                     new AcousticExceedanceTableCreator(),
                     new AcousticStatisticsPanelCreator(),
                     new AcousticStatisticsTableCreator(),
                     new AcousticLogDataChartPanelCreator(),
                     new AcousticLogDataTablePanelCreator(),
                    };

        public List<PanelInformation> RetrievePanelList(BaseModuleDAL dal, Selection sel)
        {
            List<PanelInformation> retVal = new List<PanelInformation>();

            foreach (BasePanelCreator creator in EdgePanelCreator.panels)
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
