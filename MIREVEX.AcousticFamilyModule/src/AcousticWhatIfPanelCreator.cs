/*
 * Builds and drives the "what if" panel of the acoustic family: it shows a meter's summary values with the
 * parameters they were measured with (criterion level, threshold, exchange rate, response, projected time), lets
 * the user change those and hands the panel to the module, which recomputes the values (ProcessApply). Levels are
 * kept in tenths of a dB, the projected time in minutes.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;

namespace MIREVEX.AcousticFamilyModule
{
    public abstract class AcousticWhatIfPanelCreator : BasePanelCreator
    {
        private const double Divisor = 10.0;

        /// <summary>
        /// True when the user may change only the projected time.
        /// </summary>
        protected abstract bool UseRestrictedControls { get; }

        protected abstract List<WhatIfResponseEntry> BuildResponseList(AcousticModuleDAL dal, Selection sel);

        /// <summary>
        /// Recomputes the panel's summary values with the values the user chose (panel.Snapshot).
        /// </summary>
        protected abstract void ProcessApply(WhatIfPanel panel);

        public override void AddPanel(PanelInformation panelInfo)
        {
            AcousticModuleDAL dal = (AcousticModuleDAL)panelInfo.ModuleDAL;

            WhatIfPanel panel = new WhatIfPanel();
            panel.Tag = panelInfo;
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            panel.FamilyType = dal.FamilyType;
            panel.RestrictControls(UseRestrictedControls);
            panel.ResponseList = BuildResponseList(dal, panelInfo.Selection);
            panel.OnApplyPressed += panel_OnApplyPressed;
            panel.OnResetPressed += panel_OnResetPressed;
            panel.OnDosimiterChanged += panel_OnDosimiterChanged;

            PanelStorageCollection psc = new PanelStorageCollection(panelInfo);
            psc.SetStorage(new List<BasePanelEntry>(), panelInfo.Title);
            panelInfo.Storage = psc;
            panelInfo.WorkingPanel = panel;

            panel.DosimeterList = dal.LoadDosimeterList(SessionID(dal, panelInfo.Selection));
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            BaseCleanup(panelInfo);
        }

        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            WhatIfPanel panel = (WhatIfPanel)panelInfo.WorkingPanel;
            LoadMeter(panel, Math.Max(panel.SelectedDosimeter, 0));
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Storage.Title, string.Empty);
            return true;
        }

        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if (panelInfo.Storage != null && writer != null)
            {
                BaseExtractTemplate(writer, panelInfo.Storage.Title);
            }
        }

        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if (node == null || panelInfo == null)
                return false;

            if (panelInfo.Storage != null)
            {
                BaseApplyTemplate(node, panelInfo.Storage);
                RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
            }
            return true;
        }

        /// <summary>
        /// The values a meter was measured with, as the panel starts from (and resets to) them.
        /// </summary>
        private static WhatIfSnapshot LoadSnapshot(AcousticModuleDAL dal, Guid sessionID, int meter)
        {
            object criterionLevel = dal.GetParameterValue(true, meter, sessionID, (int)ParameterIDs.CriterionLevel);
            object thresholdLevel = dal.GetParameterValue(true, meter, sessionID, (int)ParameterIDs.IntegratingThreshold);
            object exchangeRate = dal.GetParameterValue(true, meter, sessionID, (int)ParameterIDs.Exchange_Rate);
            object response = dal.GetParameterValue(true, meter, sessionID, (int)ParameterIDs.ResponseID);
            object projectedTime = dal.GetParameterValue(true, -1, sessionID, (int)ParameterIDs.ProjectionTime);

            WhatIfSnapshot snapshot = new WhatIfSnapshot()
            {
                OriginalCriterionLevel = DAL.IsNull(criterionLevel) ? 0 : Convert.ToDouble(criterionLevel) / Divisor,
                OriginalThresholdLevel = DAL.IsNull(thresholdLevel) ? 0 : Convert.ToDouble(thresholdLevel) / Divisor,
                OriginalExchangeRate = DAL.IsNull(exchangeRate) ? 0 : Convert.ToInt32(exchangeRate),
                OriginalResponse = DAL.IsNull(response) ? 0 : Convert.ToInt32(response),
                OriginalProjectedTime = DAL.IsNull(projectedTime) ? 0 : Convert.ToDouble(projectedTime),
                DosimeterList = dal.LoadDosimeterList(sessionID),
                ParametersAreValid = !(DAL.IsNull(criterionLevel) || DAL.IsNull(thresholdLevel) || DAL.IsNull(exchangeRate) ||
                                       DAL.IsNull(response) || DAL.IsNull(projectedTime))
            };
            snapshot.Reset();
            return snapshot;
        }

        private static Guid SessionID(AcousticModuleDAL dal, Selection sel)
        {
            return sel.IsSession ? sel.ID : dal.LoadSessionIDFromStudyID(sel.ID);
        }

        /// <summary>
        /// Shows the meter's (0-based) values and summary.
        /// </summary>
        private void LoadMeter(WhatIfPanel panel, int meter)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            AcousticModuleDAL dal = (AcousticModuleDAL)panelInfo.ModuleDAL;

            panel.Snapshot = LoadSnapshot(dal, SessionID(dal, panelInfo.Selection), meter);
            panel.BindSummaryData(dal.GetWhatIfSnapshotData(panelInfo.Selection, meter, Divisor).Summary);
        }

        private void panel_OnApplyPressed(WhatIfPanel panel)
        {
            ProcessApply(panel);
        }

        private void panel_OnResetPressed(WhatIfPanel panel)
        {
            LoadMeter(panel, Math.Max(panel.SelectedDosimeter, 0));
        }

        /// <summary>
        /// The panel names the dosimeter as shown (1-based).
        /// </summary>
        private void panel_OnDosimiterChanged(WhatIfPanel panel, int selectedDosimeter)
        {
            LoadMeter(panel, selectedDosimeter - 1);
        }
    }
}
