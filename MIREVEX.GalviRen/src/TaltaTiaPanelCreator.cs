/*
 * Builds the list of analysis views offered for a data source and selection. Each creator in a
 * fixed, shared set is asked whether it applies, and each one that does is wrapped with that same
 * data source and selection.
 */
using System.Collections.Generic;

using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.HeatStressFamilyModule;

namespace MIREVEX.GalviRen
{
    public class TaltaTiaPanelCreator : IPanelCreator
    {
        /// <summary>
        /// Array order is the order of the returned panels. The array is static, so every instance
        /// shares these creator objects.
        /// </summary>
        private static BasePanelCreator[] panels = new BasePanelCreator[] { 
            new HeatStressGeneralDataPanelCreator(),
            new InformationPanelCreator(),
            new HeatStressLogDataTablePanelCreator(),
            new HeatStressLogDataChartPanelCreator(),
            new StayTimeCalculatorPanelCreator(),
            new ThermalComfortCalculatorPanelCreator(),
        };

        public List<PanelInformation> RetrievePanelList(BaseModuleDAL dal, Selection sel)
        {
            // If no creator accepts the selection, the result is an empty list, never null.
            List<PanelInformation> panelList = new List<PanelInformation>();
            foreach (BasePanelCreator pc in panels)
            {
                if (pc.CanAddPanel(dal, sel))
                {
                    PanelInformation pi = new PanelInformation(pc);
                    pi.ModuleDAL = dal;
                    pi.Selection = sel;
                    panelList.Add(pi);
                }
            }

            return panelList;
        }
    }
}
