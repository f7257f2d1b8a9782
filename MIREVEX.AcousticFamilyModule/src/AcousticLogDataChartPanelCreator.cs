/*
 * The logged data chart of the acoustic family: the logged measurements, their streams and the parameters come
 * from the acoustic DAL. One log tick is a tenth of a second (1e-4 chart time units, DateTime ticks / 1e10); the
 * logged values are drawn as the streams hold them.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;

namespace MIREVEX.AcousticFamilyModule
{
    public class AcousticLogDataChartPanelCreator : LogDataChartPanelCreator
    {
        /// <summary>
        /// Chart time units (DateTime ticks / 1e10) of one log tick of 0.1 s.
        /// </summary>
        public const double TenthOfASecondScaleFactor = 1e-4;

        private static readonly ToolbarButton[] _panelButtons = new ToolbarButton[]
        {
            ToolbarButton.ExportData,
            ToolbarButton.CopyChartImage,
            ToolbarButton.Separator,
            ToolbarButton.NormalCursor,
            ToolbarButton.SelectCursor,
            ToolbarButton.PanCursor,
            ToolbarButton.ZoomInCursor,
            ToolbarButton.ZoomOutCursor,
            ToolbarButton.ResetView,
            ToolbarButton.Separator,
            ToolbarButton.AddLabel,
            ToolbarButton.ChartProperties,
            ToolbarButton.HideGridLines,
            ToolbarButton.Separator,
            ToolbarButton.XSetRange,
            ToolbarButton.XAxisTitle,
            ToolbarButton.XAxisTitleFont,
            ToolbarButton.XAxisFont,
            ToolbarButton.Separator,
            ToolbarButton.YSetRange,
            ToolbarButton.YAxisTitle,
            ToolbarButton.YAxisTitleFont,
            ToolbarButton.YAxisFont
        };

        protected override double LogDataPointScaleFactor
        {
            get { return TenthOfASecondScaleFactor; }
        }

        /// <summary>
        /// None: the streams' scale factors already give the values in their units.
        /// </summary>
        protected override LogDataHelper.ConvertLogValueDelegate LogDataConverter
        {
            get { return null; }
        }

        protected override ToolbarButton[] PanelButtons
        {
            get { return _panelButtons; }
        }

        public override string GetLogMeasurementText(BaseModuleDAL dal, bool isSession, Guid id, MeasurementIDs measID, FilterIDs filterID)
        {
            return ((AcousticModuleDAL)dal).GetLogMeasurementText(isSession, id, measID, filterID);
        }

        public override List<BasePanelEntry> LoadLogMeasurements(BaseModuleDAL dal, Selection sel)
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

        protected override object GetParameterValue(BaseModuleDAL dal, Guid sessionID, int meterID, ParameterIDs parameter)
        {
            return ((AcousticModuleDAL)dal).GetParameterValue(true, meterID, sessionID, (int)parameter);
        }
    }
}
