/*
 * Provides the NoisePro version of the "what if" panel, which recomputes exposure results for a
 * session or study using a criterion level, exchange rate, threshold and projected time chosen by
 * the user. ProcessApply reads the panel's snapshot of those settings and loads the stored
 * statistics for the chosen response and dosimeter. It then rebuilds an Accumulator from them and
 * writes each recalculated summary value back into the panel. The DAL passed to these methods is
 * cast to AcousticModuleDAL.
 */
using System;
using System.Collections.Generic;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.NoiseProModule
{
    public class NoiseProWhatIfPanelCreator : AcousticWhatIfPanelCreator
    {
        private const string _text = "\"What If\" Data Panel";
        private const string _icon = "WhatIfPanel.png";
        private const string _description = "Adds a \"what if\" panel to the current layout.";

        protected override string IconModuleName
        {
            get { return typeof(AcousticWhatIfPanelCreator).Namespace; }
        }

        protected override string IconName
        {
            get { return _icon; }
        }

        protected override bool UseRestrictedControls
        {
            get { return false; }
        }

        public override string GetText(BaseModuleDAL dal, Selection sel)
        {
            return _text;
        }

        public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
        {
            return _description;
        }

        /// <summary>
        /// Only a session with at least one statistics record qualifies. A study selection always
        /// gives false.
        /// </summary>
        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            bool result = false;
            if (sel.IsSession)
            {
                result = (((AcousticModuleDAL)dal).GetSessionStatisticsCount() > 0);
            }

            return result;
        }

        protected override List<WhatIfResponseEntry> BuildResponseList(AcousticModuleDAL dal, Selection sel)
        {
            List<BasePanelEntry> list;
            if (sel.IsSession)
            {
                list = dal.BuildStatisticsSessionResponseList(sel.ID);
            }
            else
            {
                list = dal.BuildStatisticsStudyResponseList(sel.ID);
            }            

            List<WhatIfResponseEntry> result = new List<WhatIfResponseEntry>();
            // A null list gives an empty result. The foreach casts each entry to
            // ResponseStorageData, so any entry of another type throws InvalidCastException.
            if (list != null)
            {
                foreach (ResponseStorageData item in list)
                {
                    result.Add(new WhatIfResponseEntry(item.ID, item.Name));
                }
            }

            return result;
        }

        protected override void ProcessApply(WhatIfPanel panel)
        {
            WhatIfSnapshot snap = panel.Snapshot;
            // The panel's Tag must hold a PanelInformation whose ModuleDAL is an
            // AcousticModuleDAL. Otherwise the cast throws, or dal is null and the next call
            // fails.
            PanelInformation info = (PanelInformation)panel.Tag;
            AcousticModuleDAL dal = info.ModuleDAL as AcousticModuleDAL;
            Selection sel = info.Selection;
           
            double secs = dal.ProjectedTimeSeconds(sel.ID, panel.SelectedDosimeter);
            double cntRate = dal.GetCountRate(sel.ID);
            double tm = Convert.ToDouble(dal.GetSessionSeconds(sel.ID));

            // Don't use the settings data because the user may have selected a different
            // dosimeter than what is built into the panel ... the user/settings data may
            // be referring to a different dosimeter ...
            WhatIfDataStorage data = dal.GetWhatIfSnapshotData(sel, panel.SelectedDosimeter, 10.0);
            int resp = snap.Response;

            // determine SEL parameters
            int rng = 0;
            // BuildStatisticsList fills rng through the ref argument, and that same value is then
            // passed to BuildAccumulatorFromStatistics.
            uint[] selStats = dal.BuildStatisticsList(sel, resp, ref rng);
           
            // build an accumulator object using "what if" control settings
            Accumulator accum = new Accumulator();
            accum.CriterionLevel = snap.CriterionLevel;
            accum.ExchangeRate = snap.ExchangeRate;
            accum.ThresholdEnabled = true; // include dosimeter data within statistics
            accum.ThresholdLevel = snap.ThresholdLevel;
            accum.ProjectedTimeSeconds = secs; // keep this here; its needed to calculate projected TWA, used below
            // The snapshot's projected time is treated as minutes, so a value of 480 becomes 28800
            // seconds.
            accum.ProjectedTimeSeconds = (double)snap.ProjectedTime * 60; // override with control value
            accum.CountRate = cntRate;
            // The run count is session length times count rate; for example, 3600 seconds at a
            // rate of 4 gives 14400.
            accum.RunCount = (tm * accum.CountRate);            
            accum.BuildAccumulatorFromStatistics(selStats, rng);

            foreach (WhatIfSnapshotSummary summary in data.Summary)
            {                
                double val = 0;
                // Measurement IDs not listed below keep val at 0 and are still shown as "0.0" with
                // their units.
                switch (summary.MeasurementID)
                {
                    case MeasurementIDs.Dose: { val = accum.Dose; break; } // yes this is dependant on the projected time
                    case MeasurementIDs.Pdose: { val = accum.ProjectedDose; break; }
                    case MeasurementIDs.Lavg: { val = accum.Average; break; }
                    case MeasurementIDs.TWA: { val = accum.TWA; break; }
                    case MeasurementIDs.SEL: { val = accum.SEL; break; }
                    case MeasurementIDs.ProjectedTWA: { val = (accum.ProjectedTWA); break; }
                    case MeasurementIDs.Dose8: { val = (accum.Dose8); break; }
                }

                // format results
                summary.NewValue = String.Concat(String.Format("{0:0.0}", val), " ", dal.GetMeasurementUnitsText(summary.MeasurementID));
            }

            panel.BindSummaryData(data.Summary);
        }
    }
}
