/*
 * Builds the panel list for a selection by asking each creator in a fixed static array whether it
 * can add a panel; every creator that accepts is wrapped in a PanelInformation that carries the
 * same DAL and selection. The array order is the order of the returned list, and the same creator
 * instances serve every call.
 */
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.HeatStressFamilyModule;

namespace MIREVEX.TaltaTiaIIModule
{
    /// <summary>
    /// The panel creator for the TaltaTia II area.
    /// </summary>
    public class TaltaTiaIIPanelCreator : IPanelCreator
    {
        /// <summary>
        /// The lis of panel creators assocaited with this module.
        /// </summary>
        static private BasePanelCreator[] panels = new BasePanelCreator[]
                                                   {
                                                       new QTIICalibrationHistoryPanelCreator(),
                                                       new HeatStressGeneralDataPanelCreator(),
                                                       new InformationPanelCreator(),
                                                       new HeatStressLogDataTablePanelCreator(),
                                                       new HeatStressLogDataChartPanelCreator()
                                                   };
        /// <summary>
        /// Retrieve the panel list
        /// </summary>
        /// <param name="dal">The DAL method to use for the module.</param>
        /// <param name="sel">The selection to examine.</param>
        /// <returns></returns>
        public List<PanelInformation> RetrievePanelList(BaseModuleDAL dal, Selection sel)
        {
            // An empty list is returned when no creator accepts the selection.
            List<PanelInformation> infoList = new List<PanelInformation>();
            foreach (BasePanelCreator creator in panels)
            {
                // Each creator decides from the DAL and the selection alone; a false answer leaves
                // no entry for that panel.
                if (creator.CanAddPanel(dal, sel))
                {
                    PanelInformation pi = new PanelInformation(creator)
                    {
                        ModuleDAL = dal,
                        Selection = sel
                    };
                    infoList.Add(pi);
                }
            }
            return infoList;
        }
    }
}
