/*
 * Decides which analysis panels are offered for a selection. A shared table of panel creators is
 * asked in turn whether it can add a panel for the given data layer and selection. Each creator
 * that agrees is wrapped in a new PanelInformation that carries that same data layer and
 * selection, so the panel can later load its own data.
 */
using System.Collections.Generic;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Localizer;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// SLMPanelCreator
    /// </summary>
    public class SLMPanelCreator : IPanelCreator
    {
        /// <summary>
        /// The list of panel creators defined in the IModule
        /// </summary>
        private static BasePanelCreator[] panels =
                    {new SProCalibrationHistoryPanelCreator(),
                     new SProGeneralDataPanelCreator(),
                     new InformationPanelCreator(),
                     new AcousticExceedancePanelCreator(),
                     new AcousticExceedanceTableCreator(),
                     new AcousticStatisticsPanelCreator(),
                     new AcousticStatisticsTableCreator(),
                     new AcousticLogDataChartPanelCreator(),
                     new AcousticLogDataTablePanelCreator(),
                     new CriteriaCurvesPanelCreator(),
                     new FilterSummaryChartCreator(),
                     new FilterSummaryTableCreator(),
                     new SpectralFilterChartCreator(),
                     new SpectralChartCreator(),
                     new ReverbCurveChartCreator(),
                     new ReverbTimePanelCreator(),
                     new ReverbRT60SummaryChartPanelCreator(),
                    };

        /// <summary>
        /// RetrievePanelList
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="sel"></param>
        /// <returns></returns>
        public List<PanelInformation> RetrievePanelList(BaseModuleDAL dal, Selection sel)
        {
            // The result keeps the order of the panels table, so reordering the table reorders the
            // panels offered. An empty list means no creator accepted the selection.
            List<PanelInformation> retVal = new List<PanelInformation>();

            foreach (BasePanelCreator creator in SLMPanelCreator.panels)
                if (creator.CanAddPanel(dal, sel))
                {
                    // Every call shares the same creator instance, but each PanelInformation is
                    // new, so the data layer and selection set here belong to this request alone.
                    PanelInformation pi = new PanelInformation(creator);
                    pi.ModuleDAL = dal;
                    pi.Selection = sel;
                    retVal.Add(pi);
                }

            return retVal;
        }
    }
}
