/*
 * The logged data table of the acoustic family: the logged measurements and their streams come from the acoustic
 * DAL; one log tick is a tenth of a second and the values are shown as the streams hold them.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;

namespace MIREVEX.AcousticFamilyModule
{
    public class AcousticLogDataTablePanelCreator : LogDataTablePanelCreator
    {
        protected override double LogDataPointScaleFactor
        {
            get { return AcousticLogDataChartPanelCreator.TenthOfASecondScaleFactor; }
        }

        public override List<BasePanelEntry> LoadLogMeasurents(BaseModuleDAL dal, Selection sel)
        {
            return ((AcousticModuleDAL)dal).LoadLogMeasurents(sel);
        }

        public override HashSet<int> LoadLogMeasurementIdList(BaseModuleDAL dal, Selection sel)
        {
            return ((AcousticModuleDAL)dal).LoadLogMeasurentIdList(sel);
        }

        public override List<LoggedDataStorage> LoadLoggedData(BaseModuleDAL dal, Selection sel, LDStorageEntry ldStor)
        {
            return ((AcousticModuleDAL)dal).LoadLoggedData(sel, ldStor);
        }

        public override object PostProcessLogValue(BaseModuleDAL dal, Guid sessionID, MeasurementIDs measID, double val)
        {
            return val;
        }
    }
}
