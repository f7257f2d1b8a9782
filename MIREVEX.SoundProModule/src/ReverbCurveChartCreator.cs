/*
 * Builds and maintains a chart panel that plots reverb decay curves for the selected session or
 * study. AddPanel creates a TimeChartPanel and a storage holding three kinds of panel entries: one
 * filter selection list, an "only show in use" switch, and one in-use check entry per study.
 * RefreshPanel reads the chosen filter and the switch back from that storage, asks ReverbUtilities
 * for the curves, plots them, and keeps their combined bounds plus any T60 line in a
 * ReverbLocalDataStorage held in the panel's ClientLocalData. Resize events reuse that object to
 * recompute the X range. Templates store the filter, the switch and the chart labels. Static
 * handlers find their panel through each entry's Tag, because one static delegate serves every
 * panel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Xml;

using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses.Converters;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.ReportDefinition;


using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Creates a reverb decay curve chart panel linked to an SLM_DAL data object.
    /// </summary>
    public class ReverbCurveChartCreator : BasePanelCreator
    {
        #region Protected overriden properties

        /// <summary>
        /// This property returns the name of the assembly as a string that contains the Icon to be displayed in the toolbox.
        /// Users of this class should override this to return the assembly name that contains the icon.
        /// </summary>
        protected override string IconModuleName
        {
            get
            {
                // The namespace of this class is given as the module name used to look up the
                // embedded toolbox icon.
                return typeof(ReverbCurveChartCreator).Namespace;
            }
        }

        /// <summary>
        /// This property returns the name of the icon embedded in the assembly as a string.
        /// Users of this class should override this to return the name of the icon.
        /// </summary>
        protected override string IconName
        {
            get
            {
                return _icon;
            }
        }

        #endregion

        #region IPanelCreator Members

        /// <summary>
        /// Gets the text that will appear in the toolbox.
        /// </summary>
        /// <param name="dal">The SLM_DAL object linked to this panel.</param>
        /// <param name="sel">The selection that the user has highlighted.</param>
        /// <returns>Returns the recommended text in the toolbox that describes the panel.</returns>
        public override string GetText(BaseModuleDAL dal, Selection sel)
        {
            return _text;
        }

        /// <summary>
        /// Gets the description that will appear in the toolbox.
        /// </summary>
        /// <param name="dal">The SLM_DAL object linked to this panel.</param>
        /// <param name="sel">The selection that the user has highlighted.</param>
        /// <returns>Returns the recommended tooltip text in the toolbox that describes the panel.</returns>
        public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
        {
            return _description;
        }

        /// <summary>
        /// This method is used to determine if this panel creator is avilable for the current selection.
        /// </summary>
        /// <param name="dal">The SLM_DAL object linked to this panel.</param>
        /// <param name="sel">The selection that the user has highlighted.</param>
        /// <returns>Returns true if the panel can be created for the selection.</returns>
        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            SLM_DAL mySLMDal = dal as SLM_DAL;
            // The dal is expected to be an SLM_DAL. The panel is offered only when it holds at
            // least one reverb decay curve.
            return (mySLMDal.ReverbDecayCurveCount() > 0);
        }

        /// <summary>
        /// This method will be called by the framework  to add a panel to a layout. 
        /// Users of this class should implement this method and all the logic necessary
        /// to add an entry for this particular panel.
        /// </summary>
        /// <param name="panelInfo">A PanelInformation object containing all the necessary information for this panel.</param>
        public override void AddPanel(PanelInformation panelInfo)
        {
            SLM_DAL myDal = panelInfo.ModuleDAL as SLM_DAL;
            Selection mySel = panelInfo.Selection;

            // MakeReverbPanelEntries reads panelInfo.Storage, so the storage must be attached
            // before entries are built. Its PanelEntries being null is what tells that method to
            // create a new filter list.
            PanelStorageCollection myStorage = new PanelStorageCollection(panelInfo);
            panelInfo.Storage = myStorage;

            TimeChartPanel tempPanel = new TimeChartPanel();
            // The calculation region is filled with the light brush of the device family, so the
            // chart matches the colours of other panels for the same family.
            tempPanel.CalculationRegionFillColor = DeviceFamilyIDToLightBrushConverter.ConvertFamilyNameToLightBrush(myDal.FamilyType.ToString());

            tempPanel.SetTooltipVisibility(false);
            ToolbarButtonManager.AddButtonList(tempPanel, MyButtons);
            // The toolbar handler casts panel.Tag to PanelInformation, so the panel's Tag must
            // hold it whenever a button is pressed.
            tempPanel.OnToolbarButtonPressed += new OnToolbarButtonPressedDelegate(panel_OnToolbarButtonPressed);
            // The resize handler recomputes the X range, because the T60 scaling in
            // ConfigureForZoom depends on the panel's pixel size.
            tempPanel.OnSizeChanged += new TimeChartPanel.OnSizeChangedDelegate(panel_OnSizeChanged);

            /* Setup X Axis and Title */
            var xAxis = new Microsoft.Research.DynamicDataDisplay.Charts.HorizontalAxis();
            xAxis.Placement = AxisPlacement.Bottom;
            HorizontalAxisTitle xTitle = new HorizontalAxisTitle();
            xTitle.Content = MIREVEXLocalizer.TranslateString("sec");
            tempPanel.MainHorizontalAxis = xAxis;
            tempPanel.AddChildren(xTitle);

            /* Setup Y Axis and Title */
            var yAxis = new Microsoft.Research.DynamicDataDisplay.Charts.VerticalAxis();
            yAxis.Placement = AxisPlacement.Left;
            VerticalAxisTitle yTitle = new VerticalAxisTitle();
            yTitle.Content = MIREVEXLocalizer.TranslateString("dB");
            tempPanel.AddChildren(yTitle);

            // The header starts with an empty suffix. RefreshPanel adds the filter name once
            // curves for a filter have been plotted.
            tempPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            tempPanel.FamilyType = myDal.FamilyType;

            /* Setup and Save Storage */
            List<BasePanelEntry> baseList = MakeReverbPanelEntries(panelInfo);
            // Only the entries are stored here; no curves are drawn until RefreshPanel runs.
            myStorage.SetStorage(baseList, panelInfo.Title);

            panelInfo.WorkingPanel = tempPanel;
        }

        /// <summary>
        /// This method is called whenever you need to clean up the panelInfo. At a minimum here you must release the working panel
        /// so that all events that your panel may have had attached will be untangled and let go.
        /// </summary>
        /// <param name="panelInfo">A PanelInformation object containing all the necessary information for this panel.</param>
        public override void CleanupPanel(PanelInformation panelInfo)
        {
            TimeChartPanel panel = panelInfo.WorkingPanel as TimeChartPanel;
            // Series are cleared before the base cleanup releases the panel, so the plotted data
            // does not stay attached to it.
            panel.ClearSeries();

            // You need to call the base class method to clean up the rest
            this.BaseCleanup(panelInfo);
        }

        // Other Panel Overrides

        /// <summary>
        /// This method is called when the user clicks the "Refresh" and "Refresh Current"
        /// menu options. The user of this class should implement this method to refresh whatever
        /// component the panel contains.
        /// </summary>
        /// <param name="panelInfo">A PanelInformation object containing all the necessary information for this panel.</param>
        /// <param name="refreshMode">This parameter details how the panel is being refreshed.</param>
        /// <returns>A boolean that is false if the panel can not be refreshed.</returns>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            SLM_DAL myDal = panelInfo.ModuleDAL as SLM_DAL;
            Selection mySel = panelInfo.Selection;

            TimeChartPanel myPanel = panelInfo.WorkingPanel as TimeChartPanel;
            PanelStorageCollection myStorage = panelInfo.Storage;
            // Every refresh rebuilds all series from scratch; without this clear, curves would
            // pile up on each refresh.
            myPanel.ClearSeries();

            FilterIDs myFilterID = FindFilterID(myStorage);
            // The in-use switch only exists for session selections, so a study selection always
            // plots every curve.
            bool onlyShowInUse = (mySel.IsSession ? FindOnlyShowInUse(myStorage) : false);

            List<ReverbCurveStorage> curvesToShow = ReverbUtilities.CalculateCurves(myDal, mySel.IsSession, mySel.ID, myFilterID, onlyShowInUse);

            // A new bounds object replaces any earlier one, so the resize handler always works
            // from the latest refresh. The bounds start at 0, so the range always includes the
            // origin. For example, curves spanning -60 to -5 dB give MinY -60 and MaxY 0.
            ReverbLocalDataStorage reverbStor = new ReverbLocalDataStorage();
            myPanel.ClientLocalData = reverbStor;
            reverbStor.MinX = 0;
            reverbStor.MaxX = 0;
            reverbStor.MinY = 0;
            reverbStor.MaxY = 0;

            string filterNameForHeader = string.Empty;
            string studyNameForHeader = string.Empty;

            foreach (ReverbCurveStorage rcs in curvesToShow)
            {
                string legendName = string.Empty;
                Color curveColor = Colors.Gray;

                reverbStor.MinX = Math.Min(rcs.MinX, reverbStor.MinX);
                reverbStor.MaxX = Math.Max(rcs.MaxX, reverbStor.MaxX);
                reverbStor.MinY = Math.Min(rcs.MinY, reverbStor.MinY);
                reverbStor.MaxY = Math.Max(rcs.MaxY, reverbStor.MaxY);

                // Curves whose filter name starts with "T60" are the fitted decay line. The last
                // one seen is kept for ConfigureForZoom and is never used for the header filter
                // name.
                if (rcs.FilterName.StartsWith("T60"))
                {
                    string filterName = rcs.FilterName;

                    reverbStor.T60rcs = rcs;
                    legendName = rcs.FilterName;
                }
                else
                {
                    filterNameForHeader = rcs.FilterName;
                    // In a session the legend tells studies apart; in a single study it tells
                    // filter bands apart, with the Hz unit appended.
                    legendName = (mySel.IsSession ? rcs.StudyName : rcs.FilterName + " " + MIREVEXLocalizer.TranslateString("Hz"));
                }

                // The ensemble curve is blue and the RT60 curve is red. Ordinary study curves are
                // chocolate when in use or when viewing a single study, and gray otherwise.
                if (rcs.StudyID == ReverbUtilities.EnsembleStudyID)
                {
                    curveColor = Colors.Blue;
                }
                else if (rcs.StudyID == ReverbUtilities.RT60StudyID)
                {
                    curveColor = Colors.Red;
                }
                else
                {
                    curveColor = (rcs.InUse || mySel.IsStudy) ? Colors.Chocolate : Colors.Gray;
                }

                double thickness = 2;
                // All series go on the main vertical axis with no selected series attached.
                myPanel.AddSeries(legendName, legendName, MIREVEXLocalizer.TranslateString("dB"), (VerticalAxis)myPanel.MainVerticalAxis, curveColor, thickness, (SelectedSeries)null, rcs.Data);
            }

            // The zoom adjustment needs the final bounds, so it runs only after every curve has
            // widened them. Its result sets the view only; MaxX keeps the curves' bound, so a
            // later resize starts from the data again.
            double newMaxX = ConfigureForZoom(reverbStor, myPanel);

            // Set Constraints
            myPanel.SetConstraints(new FixedXYConstraint() { ConstraintsRect = DataRect.Create(reverbStor.MinX, reverbStor.MinY, newMaxX, reverbStor.MaxY) });
            myPanel.SetVisible(reverbStor.MinX, reverbStor.MinY, newMaxX - reverbStor.MinX, reverbStor.MaxY - reverbStor.MinY);

            myPanel.ShowLegend(true);

            string filterSuffix = string.Empty;
            // filterNameForHeader is set only by non-T60 curves. A chart showing only T60 lines,
            // or nothing at all, keeps a header without a filter name.
            if (!string.IsNullOrEmpty(filterNameForHeader)) // if there is a filter, we should show something about it in the header
            {
                filterSuffix += " - " + myDal.GetExtendedFilterName(myFilterID);
            }

            // The storage title is used rather than panelInfo.Title, so a title restored from a
            // template appears in the header.
            myPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, myStorage.Title, filterSuffix);

            return true;
        }

        /// <summary>
        /// This method gets called when the framework needs to build a template.
        /// The user of this class should implement this method to extract what information needed for this particular
        /// panel type.
        /// </summary>
        /// <param name="writer">An XmlWriter object that should be used when the framework needs to store the template.</param>
        /// <param name="panelInfo">A PanelInformation object containing all the necessary information for this panel.</param>
        /// <param name="isLocalTemplate">True when the template is for local storage on this computer.</param>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            PanelStorageCollection stor = panelInfo.Storage;
            if (stor == null || writer == null)
                return;

            // The base title data is written first, then this panel's settings element, then one
            // element per label. ApplyTemplate reads them back by the same names.
            this.BaseExtractTemplate(writer, stor.Title);

            writer.WriteStartElement(RCC_RCCElementName);
            writer.WriteAttributeString(RCC_FilterIDName, FindFilterID(panelInfo.Storage).ToString());
            // bool.ToString writes "True" or "False", which bool.TryParse accepts when the
            // template is applied.
            writer.WriteAttributeString(RCC_OnlyShowInUseName, FindOnlyShowInUse(panelInfo.Storage).ToString());
            writer.WriteEndElement();

            TimeChartPanel panel = panelInfo.WorkingPanel as TimeChartPanel;
            // Each label is wrapped in its own Label element, so ApplyTemplate can select and
            // deserialize them one by one.
            foreach (MessageWindow w in panel.Labels)
            {
                writer.WriteStartElement(LabelElementName);
                w.Serialize(writer);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// This method is called when a framework component needs to apply a template.
        /// The user of this class should implement this method take a node from a template and apply the
        /// appropriate information to the panel.
        /// Users of this class should also implement this method to create all the appropriate panel controls.
        /// </summary>
        /// <param name="node">An XmlNode that contains the data extracted from the template by this panel's extract method.</param>
        /// <param name="panelInfo">A PanelInformation object containing all the necessary information for this panel.</param>
        /// <param name="isLocalTemplate">True when the template is for local storage on this computer.</param>
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Missing input means the template cannot be applied. A panel with no storage has
            // nothing to restore, which counts as success.
            if (node == null || panelInfo == null)
                return false;

            PanelStorageCollection stor = panelInfo.Storage;
            if (stor == null)
                return true;

            this.BaseApplyTemplate(node, stor);

            XmlNode rc = node.SelectSingleNode(RCC_RCCElementName);

            XmlAttribute att;
            if (rc != null)
            {
                // SetFilterID selects the first list item whose FilterID matches the parsed value.
                // If no item matches, the current selection stays as it was.
                att = rc.Attributes[RCC_FilterIDName];
                if (att != null)
                {
                    FilterIDs temp = FilterIDs.NotSpecified;
                    Enum.TryParse(att.Value, out temp);
                    SetFilterID(panelInfo.Storage, temp);
                }

                att = rc.Attributes[RCC_OnlyShowInUseName];
                if (att != null)
                {
                    // bool.TryParse leaves temp false when the attribute text is not a boolean,
                    // which turns the switch off.
                    bool temp = false;
                    bool.TryParse(att.Value, out temp);
                    SetOnlyShowInUse(panelInfo.Storage, temp);
                }
            }

            TimeChartPanel panel = panelInfo.WorkingPanel as TimeChartPanel;
            XmlNodeList labelNodes = node.SelectNodes(LabelElementName);
            // Labels are added on top of any already on the panel.
            foreach (XmlElement e in labelNodes)
            {
                MessageWindow w = MessageWindow.Deserialize(e);
                panel.AddLabel(w);
            }

            // The refresh redraws the curves and the header with the filter and switch just
            // restored.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh); // Refreshes the UI Properties             

            return true;
        }

        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            TimeChartPanel panel = panelInfo.WorkingPanel as TimeChartPanel;
            ChartPanelReportSection rptSection = new ChartPanelReportSection();
            // The panel is rendered to an image no larger than the given size, and that image
            // becomes the report section.
            BasePanelCreator.CreateImageFileForReporting(panel, rptSection, maxWidth, maxHeight);
 
            return rptSection;
        }
        #endregion

        #region Private helper functions

        /// <summary>
        /// This method makes the panel entries that need to get built for this creator.
        /// </summary>
        /// <param name="panelInfo"></param>
        /// <returns>The List of BasePanelEntry needed for this panel creator.</returns>
        private static List<BasePanelEntry> MakeReverbPanelEntries(PanelInformation panelInfo)
        {
            SLM_DAL myDal = panelInfo.ModuleDAL as SLM_DAL;
            Selection mySel = panelInfo.Selection;
            PanelStorageCollection myStorage = panelInfo.Storage;

            // A study selection is mapped to its session, because the study list is looked up by
            // session.
            Guid mySessionID = mySel.ID;
            if (!mySel.IsSession)
            {
                mySessionID = myDal.LoadSessionIDFromStudyID(mySel.ID);
            }

            List<ReverbFilterEntry> reverbFilterList = myDal.GetReverbFilters(mySel.IsSession, mySel.ID);

            int selectedIndex = 0;
            bool onlyShowInUse = false;

            // Try to restore prior selections
            SelectionPanelEntry filterEntry = null;
            // A null PanelEntries means a new panel: a fresh filter list is created at index 0
            // with its change handler. Otherwise the existing first selection entry is reused with
            // its current index. Its handler is already attached, so it is not added again.
            if (myStorage.PanelEntries == null)
            {
                string category = MIREVEXLocalizer.TranslateString("Filter");

                filterEntry = new SelectionPanelEntry(MIREVEXLocalizer.TranslateString("Filter List"))
                    {
                        Category = category,
                        Entries = reverbFilterList,
                        SelectedIndex = selectedIndex,
                        Tag = panelInfo
                    };

                filterEntry.PropertyChanged += cpeFilterChanged;
            }
            else
            {
                List<BasePanelEntry> selectEntries = BasePanelEntry.LoadAllFromType(myStorage.PanelEntries, typeof(SelectionPanelEntry));
                if (selectEntries != null && selectEntries.Count > 0)
                {
                    filterEntry = selectEntries[0] as SelectionPanelEntry;
                    selectedIndex = filterEntry.SelectedIndex;
                }

                // The switch is read from the old entries before they are replaced, so a rebuild
                // keeps its value.
                onlyShowInUse = (mySel.IsSession ? FindOnlyShowInUse(myStorage) : false);
            }

            List<BasePanelEntry> panelEntries = new List<BasePanelEntry>();
            if (mySel.IsSession)
            {
                // This entry is added first, before any study entries, so FindOnlyShowInUse and
                // SetOnlyShowInUse, which take the first ReverbStudyEntry, act on it. Its empty
                // StudyID and lack of a change handler keep it out of the DAL updates. It is also
                // left out of select-all.
                var studyEntryAll = new ReverbStudyEntry()
                    {
                         Category = filterEntry.Category,
                         IsEnabled = onlyShowInUse,
                         Name= MIREVEXLocalizer.TranslateString("Only show in use studies"),
                         Tag = panelInfo,
                         StudyID=Guid.Empty,
                         ParticipatesInSelectAll=false,
                    };

                panelEntries.Add(studyEntryAll);
            }
                
            if (mySel.IsSession)
            {
                // Study entries show the in-use state for the filter at selectedIndex. Changing
                // the filter therefore needs a rebuild.
                FilterIDs defaultFilterID = reverbFilterList[selectedIndex].FilterID;

                List<ReverbStudy> rsl = myDal.GetReverbStudyList(mySessionID, defaultFilterID);

                foreach (ReverbStudy rs in rsl)
                {
                    ReverbStudyEntry cbEntry = new ReverbStudyEntry()
                    {
                        Category = filterEntry.Category,
                        IsEnabled = rs.EditedInUse,
                        Name = rs.StudyName,
                        Tag = panelInfo,
                        StudyID = rs.StudyID
                    };
                    if (mySel.IsSession)
                    {
                        // Each study entry writes its in-use state back to the DAL through the
                        // shared static handler.
                        cbEntry.PropertyChanged += cpePropertyChanged;
                    }
                    panelEntries.Add(cbEntry);
                }
            }

            // The filter list is added last, after the switch and the study entries.
            panelEntries.Add(filterEntry);

            return panelEntries;
        }

        private void UpdateReverbPanelEntries(PanelInformation panelInfo)
        {
            SLM_DAL myDal = panelInfo.ModuleDAL as SLM_DAL;
            Selection mySel = panelInfo.Selection;
            PanelStorageCollection myStorage = panelInfo.Storage;

            List<BasePanelEntry> selectEntries = BasePanelEntry.LoadAllFromType(myStorage.PanelEntries, typeof(SelectionPanelEntry));

            // This takes the first selection entry as the filter list and uses its currently
            // selected filter to fetch the study list.
            SelectionPanelEntry filterEntry = selectEntries[0] as SelectionPanelEntry;

            FilterIDs filterID = (filterEntry.SelectedItem as ReverbFilterEntry).FilterID;

            Guid mySessionID = mySel.ID;
            if (!mySel.IsSession)
            {
                mySessionID = myDal.LoadSessionIDFromStudyID(mySel.ID);
            }

            List<ReverbStudyEntry> remove = new List<ReverbStudyEntry>();
            List<BasePanelEntry> studies = BasePanelEntry.LoadAllFromType(myStorage.PanelEntries, typeof(ReverbStudyEntry));
            // Handlers are detached before the old study entries are dropped, so discarded entries
            // can no longer write to the DAL.
            foreach (ReverbStudyEntry rse in studies)
            {
                if (rse!=null)
                {
                  rse.PropertyChanged-=cpePropertyChanged;
                  remove.Add(rse);
                }
            }

            foreach (ReverbStudyEntry rse in remove)
            {
                myStorage.PanelEntries.Remove(rse);
            }

            // New study entries are appended with in-use states for the current filter and the
            // same handler as in MakeReverbPanelEntries.
            List<ReverbStudy> rsl = myDal.GetReverbStudyList(mySessionID, filterID);

            foreach (ReverbStudy rs in rsl)
            {
                ReverbStudyEntry cbEntry = new ReverbStudyEntry()
                {
                    Category = filterEntry.Category,
                    IsEnabled = rs.EditedInUse,
                    Name = rs.StudyName,
                    Tag=panelInfo,
                    StudyID=rs.StudyID
                };
                cbEntry.PropertyChanged+=cpePropertyChanged;
                myStorage.PanelEntries.Add(cbEntry);
 
            }
        }


        private static FilterIDs FindFilterID(PanelStorageCollection stor)
        {
            // AWeight is returned when the storage has no selection entry. Otherwise the selected
            // item of the first selection entry gives the result.
            FilterIDs result = FilterIDs.A_Weighting;
            List<BasePanelEntry> list = BasePanelEntry.LoadAllFromType(stor.PanelEntries, typeof(SelectionPanelEntry));
            foreach (SelectionPanelEntry sl in list)
            {
                if (sl != null)
                {
                    ReverbFilterEntry rfe = (ReverbFilterEntry)(sl.Entries[sl.SelectedIndex]);
                    result = rfe.FilterID;
                    break;
                }
            }
            return result;
        }

        private static void SetFilterID(PanelStorageCollection stor, FilterIDs filterID)
        {
            List<BasePanelEntry> list = BasePanelEntry.LoadAllFromType(stor.PanelEntries, typeof(SelectionPanelEntry));
            foreach (SelectionPanelEntry sl in list)
            {
                if (sl != null)
                {
                    // The outer loop has no break, so every selection entry in the storage is set
                    // to the matching index.
                    for (int i = 0; i < sl.Entries.Count; ++i)
                    {
                        ReverbFilterEntry rfe = (ReverbFilterEntry)(sl.Entries[i]);
                        if (rfe.FilterID == filterID)
                        {
                            sl.SelectedIndex = i;
                            break;
                        }
                    }
                }
            }
        }

        private static bool FindOnlyShowInUse(PanelStorageCollection stor)
        {
            // The first ReverbStudyEntry is the "only show in use" switch built in
            // MakeReverbPanelEntries. Study selections have no study entries, so the result is
            // false.
            bool result = false;
            List<BasePanelEntry> list = BasePanelEntry.LoadAllFromType(stor.PanelEntries, typeof(ReverbStudyEntry));
            foreach (ReverbStudyEntry rse in list)
            {
                if (rse != null)
                {
                    result = rse.IsEnabled;
                    break;
                }
            }
            return result;
        }


        private static void SetOnlyShowInUse(PanelStorageCollection stor, bool onlyShowInUse)
        {
            List<BasePanelEntry> list = BasePanelEntry.LoadAllFromType(stor.PanelEntries, typeof(ReverbStudyEntry));
            foreach (ReverbStudyEntry rse in list)
            {
                if (rse != null)
                {
                    // Only the first study entry, the switch, is changed; per-study in-use flags
                    // stay untouched.
                    rse.IsEnabled = onlyShowInUse;
                    break;
                }
            }
        }

        /// <summary>
        /// The X range is scaled so the T60 line is drawn with a matching pixel slope. Example: a
        /// 300 px tall panel with Y from -60 to 0 gives 5 px per dB, and a 400 px wide panel with X
        /// from 0 to 2 gives 200 px per second. A first T60 value of 0 dB sits 300 px up. A line
        /// with intercept 15 and slope -30 reaches 0 dB at 0.5 s, which is 100 px. MaxX then
        /// becomes 2 × 100/300 ≈ 0.667.
        /// </summary>
        private static double ConfigureForZoom(ReverbLocalDataStorage reverbStor, TimeChartPanel panel)
        {
            double preferedMaxX = reverbStor.MaxX;
            // With no T60 line, MaxX is returned unchanged.
            if (reverbStor.T60rcs != null)
            {
                // Set the X range based on the zoomed slope of the T60 line.
                // This is to ensure that the T60 in the data matches the Y slope of the T60 line.

                double actualWidth = panel.ActualWidth;
                double actualHeight = panel.ActualHeight;

                double heightRange = reverbStor.MaxY - reverbStor.MinY;
                // A zero range falls back to a scale of 1, which avoids dividing by zero.
                double ppSecondsHeight = (heightRange > 0 ? actualHeight / heightRange : 1.0);

                double widthRange = reverbStor.MaxX - reverbStor.MinX;
                double ppSecondsWidth = widthRange > 0 ? actualWidth / widthRange : 1.0;

                double lowDbPointInPx = (reverbStor.T60rcs.Data[0].Value - reverbStor.MinY) * ppSecondsHeight;

                // Calculate the pixel start based on the Y = Slope * X + yIntercept
                double valZeroPxInSeconds = (0 - reverbStor.T60rcs.Yintercept) / reverbStor.T60rcs.Slope;

                double valZeroPxInPx = valZeroPxInSeconds * ppSecondsWidth;

                // Callers use the result for the view only and leave MaxX at the curves' bound,
                // so each call starts from the data.
                preferedMaxX = reverbStor.MaxX * (valZeroPxInPx / lowDbPointInPx);
            }

            return preferedMaxX;
        }

        #region Private event handlers

        private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;
            TimeChartPanel myPanel = (TimeChartPanel)panelInfo.WorkingPanel;

            // Copy places a JPEG screenshot on the clipboard. TextAnnotation adds a label with the
            // default text. Any other button is ignored.
            switch (eventArgs.Button)
            {
                case ToolbarButton.CopyChartImage:
                    var screenshot = myPanel.CreateJpegScreenshot();
                    Clipboard.SetImage(screenshot);
                    break;
                case ToolbarButton.AddLabel:
                    myPanel.AddLabel(BasePanelCreator.DefaultLabelText);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This runs on any property change of a study entry. It writes that entry's IsEnabled as
        /// the study's in-use state for the currently selected filter, then tells the framework the
        /// data changed.
        /// </summary>
        private static void studyEnabled_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            ReverbStudyEntry rse=(ReverbStudyEntry) sender;
            Guid rsStudyID = rse.StudyID;
            PanelInformation pi = (PanelInformation)rse.Tag;
            FilterIDs filterID = FindFilterID(pi.Storage);

            SLM_DAL myDal = pi.ModuleDAL as SLM_DAL;
            myDal.SetReverbStudyInUse(rsStudyID, filterID, rse.IsEnabled);
            pi.NotifyDataChanged(rse.Name);
        }

        /// <summary>
        /// The storage already has entries, so MakeReverbPanelEntries reuses the filter list with
        /// its new index, rebuilds the study entries for the new filter, and keeps the switch
        /// value.
        /// </summary>
        private static void selectedFilter_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            SelectionPanelEntry spe = (SelectionPanelEntry)sender;
            PanelInformation pi = (PanelInformation)spe.Tag;
            PanelStorageCollection myStorage=pi.Storage;
 
            List<BasePanelEntry> reverbEntries=MakeReverbPanelEntries(pi);
            myStorage.SetStorage(reverbEntries);
        }

        private static void panel_OnSizeChanged(TimeChartPanel panel)
        {
            // ClientLocalData is null until the first refresh, so resizes before that do nothing.
            ReverbLocalDataStorage reverbStor = (ReverbLocalDataStorage)panel.ClientLocalData;
            if (reverbStor != null)
            {
                double newMaxX = ConfigureForZoom(reverbStor, panel);

                // These steps mirror the end of RefreshPanel, so a resize gives the same view a
                // refresh would at the new size.
                // Set Constraints
                panel.SetConstraints(new FixedXYConstraint() { ConstraintsRect = DataRect.Create(reverbStor.MinX, reverbStor.MinY, newMaxX, reverbStor.MaxY) });
                panel.SetVisible(reverbStor.MinX, reverbStor.MinY, newMaxX - reverbStor.MinX, reverbStor.MaxY - reverbStor.MinY);
            }
        }

        #endregion

        #endregion

        #region Private member data

        /// <summary>
        /// These buttons match the two cases handled in panel_OnToolbarButtonPressed.
        /// </summary>
        private ToolbarButton[] MyButtons = new ToolbarButton[] { ToolbarButton.CopyChartImage, 
                                                                  ToolbarButton.AddLabel};

        // XML templates for saving this panel's verbage
        private const int ThirdsBandWidthID = 3;
        /// <summary>
        /// The element and attribute names are both written and read by the template methods.
        /// Renaming any of them stops templates saved with the old name from restoring.
        /// </summary>
        private const string RCC_RCCElementName = "ReverbCurveChart";
        private const string RCC_OnlyShowInUseName = "OnlyShowInUse";
        private const string RCC_FilterIDName = "FilterID";
        private const string LabelElementName = "Label";

        // Toolbox description
        private const string _text = "Reverb Decay Curve Chart";
        private const string _icon = "ReverbCurvesChart.png";
        private const string _description = "Adds a reverb decay curve chart to the current layout.";

        /// <summary>
        /// Holding one static delegate per handler gives every panel and every entry the same
        /// instance to add and remove.
        /// </summary>
        private static PropertyChangedEventHandler cpePropertyChanged = new PropertyChangedEventHandler(studyEnabled_PropertyChanged);
        private static PropertyChangedEventHandler cpeFilterChanged = new PropertyChangedEventHandler(selectedFilter_PropertyChanged);

        /// <summary>
        /// This is per-panel state kept in ClientLocalData between a refresh and later resizes. It
        /// holds the combined curve bounds and the last T60 curve used for zoom scaling.
        /// </summary>
        private class ReverbLocalDataStorage
        {
            public ReverbCurveStorage T60rcs;
            public double MinX;
            public double MaxX;
            public double MinY;
            public double MaxY;
        }

        #endregion
    }
}
