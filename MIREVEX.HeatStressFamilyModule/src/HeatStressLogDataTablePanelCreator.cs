/*
 * The logged data table of the heat-stress instruments. Their log ticks are milliseconds, and
 * temperatures show in the unit the settings select.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.HeatStressFamilyModule
{
    public class HeatStressLogDataTablePanelCreator : LogDataTablePanelCreator
    {
        /// <summary>
        /// One log tick (a millisecond) in the panel's time units (DateTime ticks / 1e10).
        /// </summary>
        protected override double LogDataPointScaleFactor
        {
            get { return 1e-6; }
        }

        public override List<BasePanelEntry> LoadLogMeasurents(BaseModuleDAL dal, Selection sel)
        {
            return ((HeatStressModuleDAL)dal).LoadLogMeasurents(sel);
        }

        public override HashSet<int> LoadLogMeasurementIdList(BaseModuleDAL dal, Selection sel)
        {
            return ((HeatStressModuleDAL)dal).LoadLogMeasurentIdList(sel);
        }

        public override List<LoggedDataStorage> LoadLoggedData(BaseModuleDAL dal, Selection sel, LDStorageEntry ldStor)
        {
            return ((HeatStressModuleDAL)dal).LoadLoggedData(sel, ldStor);
        }

        public override object PostProcessLogValue(BaseModuleDAL dal, Guid sessionID, MeasurementIDs measID, double val)
        {
            return HeatStressHelper.ConvertLogValue(measID, val);
        }
    }
}
