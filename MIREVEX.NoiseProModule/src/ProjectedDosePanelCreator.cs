/*
 * Fills the projected dose table for one dosimeter. It reads that meter's trimmed threshold level
 * and exchange rate, derives a time-adjusted count rate, and asks an Accumulator for the projected
 * dose at every increment from zero through the duration. The results are laid out five per row,
 * with a time label in the first column.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Localizer;

namespace MIREVEX.NoiseProModule
{
    /// <summary>
    /// class is used to create a new instance of a projected dose panel.
    /// </summary>
    public class ProjectedDosePanelCreator : ProjectedDataPanelCreator
    {
        private const string _text = "Projected Dose";
        private const string _icon = "ProjectedDosePanel.png";
        private const string _description = "Adds a projected dose panel to the current layout.";
        
        /// <summary>
        /// request a dosimeter panel with sound level data
        /// </summary>
        public ProjectedDosePanelCreator()
        {
            // none
        }

        protected override string IconModuleName
        {
            get { return typeof(ProjectedDosePanelCreator).Namespace; }
        }

        protected override string IconName
        {
            get { return _icon; }
        }

        protected override string DisplayName
        {
            // Only DisplayName is translated; GetText returns the untranslated text.
            get { return MIREVEXLocalizer.TranslateString(_text); }
        }

        /// <summary>
        /// name of a dosimeter panel with sound level data
        /// </summary>
        /// <param name="dal">aDal object (can be null if called in constructor)</param>
        /// <param name="sel">the current user selection</param>
        /// <returns></returns>
        public override string GetText(BaseModuleDAL dal, Selection sel)
        {
            return _text;
        }

        /// <summary>
        /// description of a dosimeter panel with sound level data
        /// </summary>
        /// <param name="dal">a Dal object (can be null if called in constructor)</param>
        /// <param name="sel">the current user selection</param>
        /// <returns></returns>
        public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
        {
            return _description;
        }

        protected override void FillTableData(AcousticModuleDAL dal, Selection sel, int meterID, DataMatrix table)
        {
            // _accum, _duration and _increment are base-class fields, and a fresh Accumulator is
            // created on every fill.
            this._accum = new Accumulator();
            double th = Convert.ToDouble(dal.GetSummaryValueByMeter(sel.IsSession, sel.ID, MeasurementIDs.TrimmedThresholdLevel, meterID));
            int exc = Convert.ToInt32(dal.GetSummaryValueByMeter(sel.IsSession, sel.ID, MeasurementIDs.ExchangeRate, meterID));

            // convert count rate to a time specific count rate
            double cntRateAhr = th / 10 * exc; // convert Leq to count rate then time adjust
            cntRateAhr = cntRateAhr / _duration.TotalSeconds; // time adjusted count rate

            // build the building block timespans
            TimeSpan ts = new TimeSpan(0);
            // Each row covers five increments, so its label advances by five increments; for
            // example, a 3600-second increment labels rows 00:00:00, 05:00:00 and 10:00:00.
            // Convert.ToInt32 rounds a fractional increment to whole seconds.
            TimeSpan incAdjust = new TimeSpan(0, 0, (Convert.ToInt32(_increment.TotalSeconds) * 5));

            double pos = 0;
            double max = _duration.TotalSeconds;
            double inc = _increment.TotalSeconds;

            // Positions run from 0 through the duration inclusive, and pos grows only by inc, so
            // the increment must be positive. With an 8-hour duration and a 1-hour increment there
            // are 9 positions: one full row, then a row of four whose last cell stays empty.
            while (pos <= max)
            {
                // the first entry of the grid is the time, which must have an increment adjusted
                // by 5 seconds because some dosimeters (dosicalc) adds a 5 second adjustment to 
                // the timespan values displayed on their LCDs -- hey what can you do right???
                object[] output = new object[6]; // we want 6 values per row -> the first of which is time
                output[1] = String.Empty;
                output[2] = String.Empty;
                output[3] = String.Empty;
                output[4] = String.Empty;
                output[5] = String.Empty;

                // The inner condition stops partway through a row once pos passes max, leaving the
                // remaining cells as empty strings.
                for (int i = 1; i < 6 && pos <= max; i++) // we want 5 increments per row
                {  
                    double val = this._accum.CalcProjectedDose(pos, exc, cntRateAhr);
                    if (double.IsPositiveInfinity(val) || double.IsNegativeInfinity(val))
                    {
                        output[i] = null; // put up a blank instead of the infinity symbol
                    }
                    else
                    {
                        // Shows one decimal and a percent sign, so 37.26 appears as "37.3 %".
                        output[i] = String.Format("{0:#0.0} %", val);
                    }

                    pos += inc; // bump to the next manipulation time
                }

                // The label is the time of the row's first cell, because ts advances by the five
                // increments the row used.
                output[0] = ts.ToString(); // time is printed on the left side of the table ->                 
                ts = ts.Add(incAdjust); // this value must not be added to pos -> it is for the intervals only (presentation)

                table.Rows.Add(new List<object>(output));
            }
        }        
    }
}
