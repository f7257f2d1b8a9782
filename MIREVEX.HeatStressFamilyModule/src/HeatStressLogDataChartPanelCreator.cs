/*
 * The logged data chart of the heat-stress instruments. Their log ticks are milliseconds, and
 * temperatures are drawn in the unit the settings select.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.HeatStressFamilyModule
{
    /// <summary>
    /// Supplies the heat-stress specifics of the shared log-data chart: the time scale, the value
    /// converter, a fixed toolbar and the data loaders. Each loader except GetLogMeasurementText
    /// casts the BaseModuleDAL it receives to HeatStressModuleDAL before forwarding the selection,
    /// so the panel must be given that DAL. Logged values are converted by
    /// HeatStressHelper.ConvertLogValue using only the measurement ID, both in the converter
    /// delegate and in PostProcessLogValue.
    /// </summary>
    public class HeatStressLogDataChartPanelCreator : LogDataChartPanelCreator
    {
        /// <summary>
        /// One log tick (a millisecond) in the chart's time units (DateTime ticks / 1e10).
        /// </summary>
        protected override double LogDataPointScaleFactor
        {
            // A millisecond is 10,000 DateTime ticks, and 10,000 / 1e10 = 1e-6, so a log tick of
            // 250 becomes 0.00025 chart units.
            get { return 1e-6; }
        }

        protected override LogDataHelper.ConvertLogValueDelegate LogDataConverter
        {
            // The delegate ignores the DAL and the session ID, so the conversion depends only on
            // the measurement ID and the raw value.
            get { return (dal, sessionID, measID, logValue) => HeatStressHelper.ConvertLogValue(measID, logValue); }
        }

        protected override ToolbarButton[] PanelButtons
        {
            get
            {
                return new ToolbarButton[] { ToolbarButton.NormalCursor, ToolbarButton.ZoomInCursor, ToolbarButton.ZoomOutCursor,
                                             ToolbarButton.PanCursor, ToolbarButton.ResetView, ToolbarButton.Separator,
                                             ToolbarButton.ExportData, ToolbarButton.CopyChartImage };
            }
        }

        public override string GetLogMeasurementText(BaseModuleDAL dal, bool isSession, Guid id, MeasurementIDs measID, FilterIDs filterID)
        {
            return dal.GetMeasurementText(isSession, id, measID, filterID);
        }

        public override List<BasePanelEntry> LoadLogMeasurements(BaseModuleDAL dal, Selection sel)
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

        protected override object GetParameterValue(BaseModuleDAL dal, Guid sessionID, int meterID, ParameterIDs parameter)
        {
            // The DAL takes the meter before the session, and it takes the parameter as its int
            // value; the leading true is passed on every call.
            return ((HeatStressModuleDAL)dal).GetParameterValue(true, meterID, sessionID, (int)parameter);
        }
    }
}
