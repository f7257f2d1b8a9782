/*
 * Builds the rows of a projected TWA table for one meter and supplies the panel's icon, name and
 * description to the layout. FillTableData reads the exchange rate and the ExceptUse setting for
 * the meter and picks one summary level to match. It then steps through the recorded duration in
 * fixed increments and asks an Accumulator for a projected value at each step. Five steps fill one
 * row, whose first cell is the time offset at which that row starts.
 */
using System;
using System.Collections.Generic;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseModule;
using MIREVEX.Localizer;
using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.CommonClasses.DynamicListView;

namespace MIREVEX.NoiseProModule
{
    public class ProjectedTWAPanelCreator : ProjectedDataPanelCreator
    {
        private const string EnabledElementName = "Enabled";
        private const string LogMeasAttributeName = "LogMeasID";
        private const string MeterAttributeName = "MeterName";
        private const string FilterAttributeName = "Filter";

        // Text types...
        private const string _text = "Projected TWA";
        private const string _icon = "ProjectedTWAPanel.png";
        private const string _description = "Adds a projected TWA panel to the current layout.";

        public ProjectedTWAPanelCreator() {}

        protected override string IconModuleName
        {
            get
            {
                // Icons are looked up by this class's namespace together with IconName.
                return typeof(ProjectedTWAPanelCreator).Namespace;
            }
        }
        protected override string IconName
        {
            get
            {
                return _icon;
            }
        }
        protected override string DisplayName
        {
            // Only DisplayName passes the text through the localizer; GetText and
            // GetPanelDescription return the English constants unchanged.
            get { return MIREVEXLocalizer.TranslateString(_text); }
        }

        public override string GetText(BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
        {
            return _text;
        }
        public override string GetPanelDescription(BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
        {
            return _description;
        }
        protected override void FillTableData(MIREVEX.AcousticFamilyModule.AcousticModuleDAL dal, MIREVEX.BaseDAL.Selection sel, int meterID, MIREVEX.CommonClasses.DynamicListView.DataMatrix table)
        {
            // A fresh Accumulator on every call, so nothing carries over between meters or
            // selections; it is given the exchange rate before any projection is calculated.
            _accum = new Accumulator();
            int exRate = Convert.ToInt32(dal.GetParameterValue(sel.IsSession, meterID, sel.ID, (int)MIREVEX.BaseDAL.Enumerations.ParameterIDs.Exchange_Rate));
            _accum.ExchangeRate = exRate;
            bool useLAEQ = Convert.ToBoolean(dal.GetParameterValue(sel.IsSession, meterID, sel.ID, (int)MIREVEX.BaseDAL.Enumerations.ParameterIDs.ExceptUse));
            double matchTWA = 0.0;
            // Leq is matched only when ExceptUse is false and the exchange rate equals
            // Exchange5; every other combination matches Lavg.
            if (!useLAEQ && exRate == (int)MIREVEX.CommonClasses.Enumerations.ExchangeRate.Exchange5)
                matchTWA = Convert.ToDouble(dal.GetSummaryValueByMeter(sel.IsSession, sel.ID, (MIREVEX.BaseDAL.Enumerations.MeasurementIDs.Leq), meterID));
            else
                matchTWA = Convert.ToDouble(dal.GetSummaryValueByMeter(sel.IsSession, sel.ID, (MIREVEX.BaseDAL.Enumerations.MeasurementIDs.Lavg), meterID));
            // The summary value is divided by ten before it reaches CalcProjectedTWA, so 853
            // becomes 85.3.
            matchTWA /= 10.0;
            TimeSpan timeOffset = new TimeSpan(0);
            // Each row holds five increments, so row labels are five increments apart; with a 60
            // second increment rows start at 00:00:00, 00:05:00, 00:10:00.
            TimeSpan nTimeNext = new TimeSpan(0, 0, Convert.ToInt32(_increment.TotalSeconds) * 5);
            double dataSecs = _duration.TotalSeconds;
            double currTime = 0;
            double nIncrement = _increment.TotalSeconds;
            // _duration and _increment are inherited fields; a zero duration gives an empty table.
            while (currTime < dataSecs)
            {
                object[] rowValues = new object[6];

                // Cells 1 to 5 start blank so that a last row cut short by the duration shows
                // empty cells for the steps it never reached.
                rowValues[1] = string.Empty;
                rowValues[2] = string.Empty;
                rowValues[3] = string.Empty;
                rowValues[4] = string.Empty;
                rowValues[5] = string.Empty;
                // The inner loop also checks the duration, so the last row may hold fewer than
                // five values.
                for (int i = 1; i < 6 && currTime < dataSecs; i++)
                {
                    double value = _accum.CalcProjectedTWA(currTime, matchTWA);
                    // Infinite projections become null cells; finite ones are formatted with one
                    // decimal, so 87.26 gives "87.3" and 0.4 gives ".4", since the format has no
                    // leading digit.
                    if (double.IsPositiveInfinity(value) ||  double.IsNegativeInfinity(value))
                        rowValues[i] = null;
                    else
                        rowValues[i] = value.ToString(".0");
                    currTime += nIncrement;
                }

                // The label is the offset at the start of this row, read before it is advanced for
                // the next row.
                rowValues[0] = timeOffset.ToString();
                timeOffset = timeOffset.Add(nTimeNext);
                table.Rows.Add(new List<object>(rowValues));
            }
        }
    }
}
