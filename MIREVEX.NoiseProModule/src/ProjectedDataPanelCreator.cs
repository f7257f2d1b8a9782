/*
 * Shows, for one chosen dosimeter of a session at a time, a table of projected exposure
 * percentages; subclasses compute the numbers in FillTableData. AddPanel builds a storage list of
 * the session's meters as mutually exclusive choices, plus increment and duration entries.
 * RefreshPanel reads the selected meter back through ManageList, CreateReportSection and
 * CreateExportEntry through FindSelectedIndex; each builds the same six-column table and passes it
 * to FillTableData. The _duration and _increment fields are
 * shared by all these calls, and ResetValues restores their defaults. Templates save the chosen
 * meter, duration and increment as attributes of one Projected element and restore them before a
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Data;

using MIREVEX.BaseDAL;    // Selection
using MIREVEX.CommonClasses;   // Region
using MIREVEX.CommonClasses.DynamicListView;    // DataMatrix
using MIREVEX.Localizer;    // MIREVEXLocalizer
using MIREVEX.AcousticFamilyModule;   // AcousticModuleDAL
using MIREVEX.ExportManager;   // ExportEntry
using MIREVEX.ReportDefinition;    // ProjectedDataPanelReportSection

using MIREVEX.BaseModule;   // BasePanelCreator
using INFO = MIREVEX.BaseModule.PanelInformation;

namespace MIREVEX.NoiseProModule
{
    /// <summary>
    /// This panel displays a consolidated view of projected "time weighted data
    /// from all the dosimeters in a session.  The resulting projected data
    /// represents the percent of an allowable exposure for a given, user-selected,
    /// duration and a given user-selected increment at which the projection is
    /// calculated
    /// </summary>
    public abstract class ProjectedDataPanelCreator : BasePanelCreator
    {
        // The following constants are used in storing and retrieving values stored in the
        // templates.
        private const string ProjectedElementName = "Projected";
        /// <summary>
        /// Attribute names under the Projected element. MeterAttributeName also names the storage
        /// group: MakeList translates it, while PopulateReportSection uses it untranslated.
        /// </summary>
        private const string MeterAttributeName = "Meter";
        private const string DurationAttributeName = "Duration";
        private const string IncrementAttributeName = "Increment";
        
        /// <summary>
        /// Protected so that FillTableData implementations can read them. ResetValues clears _accum
        /// and restores _duration and _increment.
        /// </summary>
        protected Accumulator _accum;
        protected ALLELINTimeSpan _duration;
        protected ALLELINTimeSpan _increment;

        protected abstract string DisplayName { get; }

        /// <summary>
        /// This method is used to populate the supplied DataMatrix with projected data from
        /// the supplied dosimeter, which should be one of the dosimeters in the dosimeter list.
        /// </summary>        
        protected abstract void FillTableData(AcousticModuleDAL dal, Selection sel, int meterID, DataMatrix table);

        /// <summary>
        /// Starts from the default duration and increment, so MakeList has values to show before
        /// any template is applied.
        /// </summary>
        public ProjectedDataPanelCreator()
        {
            ResetValues();
        }

        #region Overrides

        /// <summary>
        /// Only sessions can host this panel, because MakeList loads its meter list from the
        /// selection's ID as a session ID.
        /// </summary>
        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            return sel.IsSession;
        }

        /// <summary>
        /// Sets up an empty table panel and its storage. No data is loaded here; that happens in
        /// RefreshPanel, which also replaces this first header (built from the translated GetText
        /// result) with the storage title.
        /// </summary>
        public override void AddPanel(PanelInformation panelInfo)
        {
            AcousticModuleDAL dal = panelInfo.ModuleDAL as AcousticModuleDAL;
            Selection sel = panelInfo.Selection;

            TablePanel panel = new TablePanel();
            panel.HeaderText = MakeHeaderText(
                panelInfo.SessionName, MIREVEXLocalizer.TranslateString(GetText(dal, sel)), String.Empty);
            panel.FamilyType = dal.FamilyType;                
            
            panelInfo.WorkingPanel = panel;
            
            // sel.ID is a session ID here, because CanAddPanel admits only sessions.
            List<BasePanelEntry> entryList = MakeList(dal, sel.ID);
            PanelStorageCollection pStor = new PanelStorageCollection(panelInfo);
            pStor.SetStorage(entryList, panelInfo.Title);
            panelInfo.Storage = pStor;
        }

        /// <summary>
        /// Clears the columns that RefreshPanel added, then lets the base cleanup handle the rest
        /// of the panel information.
        /// </summary>
        public override void CleanupPanel(PanelInformation panelInfo)
        {
            TablePanel panel = (TablePanel)panelInfo.WorkingPanel;
            panel.ClearColumns();
            base.BaseCleanup(panelInfo);
        }

        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            AcousticModuleDAL dal = panelInfo.ModuleDAL as AcousticModuleDAL;
            Selection sel = panelInfo.Selection;
            TablePanel panel = (TablePanel)panelInfo.WorkingPanel;
            PanelStorageCollection pStor = panelInfo.Storage;

            // Columns are rebuilt on every refresh, so they are cleared first; without this, each
            // refresh would add another six columns.
            panel.ClearColumns();

            // ManageList writes the meter ID chosen in storage into meterID; the 0 is only its
            // starting value.
            int meterID = 0;
            pStor.ManageList(ref meterID);

            // The increment and duration the user set, in the order MakeList added them.
            List<BasePanelEntry> timeEntries = BasePanelEntry.LoadAllFromType(pStor.PanelEntries, typeof(TimeSpanPanelEntry));
            if (timeEntries.Count == 2)
            {
                _increment = ((TimeSpanPanelEntry)timeEntries[0]).SelectedTime;
                _duration = ((TimeSpanPanelEntry)timeEntries[1]).SelectedTime;
            }

            // NOTE: In this case, each row is the result of projected data from
            //       different dosimeters.  This is a little different than most other
            //       cases where each row contains data from a given dosimeter and each
            //       column is the logged, measured parameter.
            DataMatrix table = new DataMatrix();
            // The table has six columns: Time, then "+0" to "+4 Increments". Each increment column
            // also gets a longer description of how many increments before check-in time it
            // projects.
            table.AddColumn(MIREVEXLocalizer.TranslateString("Time"));
            table.AddColumn(String.Format("+0 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 0 hrs before check-in time"));
            table.AddColumn(String.Format("+1 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                MIREVEXLocalizer.TranslateString("Projected (%) 1 increment before check-in time"));
            table.AddColumn(String.Format("+2 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                MIREVEXLocalizer.TranslateString("Projected (%) 2 increments before check-in time"));
            table.AddColumn(String.Format("+3 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                MIREVEXLocalizer.TranslateString("Projected (%) 3 increments before check-in time"));
            table.AddColumn(String.Format("+4 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                MIREVEXLocalizer.TranslateString("Projected (%) 4 increments before check-in time"));            

            // FillTableData must supply values for these six columns, in this order.
            FillTableData(dal, sel, meterID, table);

            // Each column binds to its position in the row through an indexer path. For example,
            // index 2 gives the path "[2]", which shows the "+1 Increments" value. Every column is
            // 75 units wide.
            for (int index = 0; index < table.Columns.Count; index++)
            {
                MatrixColumn mcol = table.Columns[index];
                Binding binding = new System.Windows.Data.Binding(String.Format("[{0}]", index));
                panel.AddColumn(new TableColumnDefinition(mcol.Name, 75.0, binding));
            }

            panel.BindData(table.Rows);
            // Replaces the header that AddPanel set, now using the storage title.
            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, pStor.Title, String.Empty);

            return true;
        }

        /// <summary>
        /// Writes the base template data, then one Projected element with the meter ID and the
        /// current duration and increment. Returns without writing if the storage or the writer is
        /// null.
        /// </summary>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Obtain the PanelStorageCollection - we need that for everything.
            PanelStorageCollection pStor = panelInfo.Storage;
            if (pStor == null || writer == null)
                return;

            // Written as the meter ID when no meter entry is enabled.
            int meterID = 1;

            // If not yet initialized, use the first one
            List<BasePanelEntry> entryList = BasePanelEntry.LoadAllFromType(pStor.PanelEntries, typeof(MutExclusiveStorageData));
            // Meter entries are mutually exclusive, so the first enabled entry is taken as the
            // selection, and the loop stops there.
            foreach (MutExclusiveStorageData item in entryList)
            {
                if (item != null)
                {
                    if (item.IsEnabled)
                    {
                        meterID = item.ID;
                        break;
                    }
                }
            }

            base.BaseExtractTemplate(writer, pStor.Title);

            writer.WriteStartElement(ProjectedElementName);
            writer.WriteAttributeString(MeterAttributeName, meterID.ToString());
            // Written with ALLELINTimeSpan.ToString; ApplyTemplate reads the value back with
            // ALLELINTimeSpan.TryParse.
            writer.WriteAttributeString(DurationAttributeName, _duration.ToString());
            writer.WriteAttributeString(IncrementAttributeName, _increment.ToString());
            writer.WriteEndElement();
        }
        
        /// <summary>
        /// Applies the base template data, resets the duration and increment to their defaults,
        /// overrides them with any attributes the Projected element carries, then refreshes.
        /// Returns false only for a null node or null panel information.
        /// </summary>
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if (node == null || panelInfo == null)
                return false;
            
            PanelStorageCollection pStor = panelInfo.Storage;
            
            base.BaseApplyTemplate(node, pStor);
            
            // Resets first, so duration or increment attributes missing from this template fall
            // back to the defaults instead of keeping values from an earlier template.
            ResetValues();

            int meterID = 1;
            XmlNode configNode = node.SelectSingleNode(ProjectedElementName);
            if (configNode != null)
            {
                XmlAttribute chkAttribute = configNode.Attributes[MeterAttributeName];
                if (chkAttribute != null)
                {
                    // A missing Meter attribute keeps 1. An unparsable one leaves 0, because
                    // Int32.TryParse sets its out value to zero on failure.
                    Int32.TryParse(chkAttribute.Value, out meterID);
                }
                // Enables only the entry whose ID matches. If no entry matches, every meter entry
                // ends up disabled. This step is skipped when the template has no Projected
                // element.
                SetSelectedMeter(pStor, meterID);
                
                chkAttribute = configNode.Attributes[DurationAttributeName];
                if (chkAttribute != null)
                    ALLELINTimeSpan.TryParse(chkAttribute.Value, out _duration);
                chkAttribute = configNode.Attributes[IncrementAttributeName];
                if (chkAttribute != null)
                    ALLELINTimeSpan.TryParse(chkAttribute.Value, out _increment);
            }
            
            // Refreshes so the table shows the restored meter, duration and increment.
            RefreshPanel(panelInfo, MIREVEX.BaseModule.RefreshPanelMode.ForceRefresh);
            return true;
        }
        
        /// <summary>
        /// Builds the same table as RefreshPanel without changing the panel. It wraps the table in
        /// a report section titled with the panel header, with a xaml file name made from that
        /// header.
        /// </summary>
        public override BaseReportSection CreateReportSection(
            PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            AcousticModuleDAL dal = panelInfo.ModuleDAL as AcousticModuleDAL;
            Selection sel = panelInfo.Selection;
            PanelStorageCollection pStor = panelInfo.Storage;

            int meterID = pStor.FindSelectedIndex();

            // NOTE: In this case, each row is the result of projected data from
            //       different dosimeters.  This is a little different than most other
            //       cases where each row contains data from a given dosimeter and each
            //       column is the logged, measured parameter.
            DataMatrix table = new DataMatrix();
            table.AddColumn(MIREVEXLocalizer.TranslateString("Time"));
            table.AddColumn(String.Format("+0 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 0 hrs before check-in time"));
            table.AddColumn(String.Format("+1 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 1 increment before check-in time"));
            table.AddColumn(String.Format("+2 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 2 increments before check-in time"));
            table.AddColumn(String.Format("+3 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 3 increments before check-in time"));
            table.AddColumn(String.Format("+4 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 4 increments before check-in time"));            

            FillTableData(dal, sel, meterID, table);
            
            ProjectedDataPanelReportSection section = new ProjectedDataPanelReportSection();
            section.Data = table;
            section.Title = panelInfo.HeaderText;
            section.TablePath = MakeExternalFileName(panelInfo.HeaderText, "xaml");
            return section;
        }

        /// <summary>
        /// Fills a report section when no panel is open. It builds a temporary PanelInformation
        /// with a new TablePanel and a storage of four fixed meter choices (IDs 0 to 3, labelled
        /// "1" to "4", none enabled), reads meterID back through ManageList, then fills the same
        /// six-column table.
        /// </summary>
        public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
        {
            ProjectedDataPanelReportSection section = (ProjectedDataPanelReportSection)brs;

            int meterID = 0;
            PanelInformation pInfo = new PanelInformation(this);
            pInfo.ModuleDAL = dal;
            pInfo.Selection = sel;
            pInfo.WorkingPanel = new TablePanel();
            pInfo.Storage = new PanelStorageCollection(pInfo);

            List<BasePanelEntry> list = new List<BasePanelEntry>();
            list.Add(new MutExclusiveStorageData(0, "1", false, MeterAttributeName));
            list.Add(new MutExclusiveStorageData(1, "2", false, MeterAttributeName));
            list.Add(new MutExclusiveStorageData(2, "3", false, MeterAttributeName));
            list.Add(new MutExclusiveStorageData(3, "4", false, MeterAttributeName));

            pInfo.Storage.SetStorage(list, "Title");
            pInfo.Storage.ManageList(ref meterID);

            // NOTE: In this case, each row is the result of projected data from
            //       different dosimeters.  This is a little different than most other
            //       cases where each row contains data from a given dosimeter and each
            //       column is the logged, measured parameter.
            DataMatrix table = new DataMatrix();
            table.AddColumn(MIREVEXLocalizer.TranslateString("Time"));
            table.AddColumn(String.Format("+0 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 0 hrs before check-in time"));
            table.AddColumn(String.Format("+1 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 1 increment before check-in time"));
            table.AddColumn(String.Format("+2 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 2 increments before check-in time"));
            table.AddColumn(String.Format("+3 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 3 increments before check-in time"));
            table.AddColumn(String.Format("+4 {0}", MIREVEXLocalizer.TranslateString("Increments")),
                  MIREVEXLocalizer.TranslateString("Projected (%) 4 increments before check-in time"));            

            // dal arrives as a BaseModuleDAL; the as-cast gives null when it is not an
            // AcousticModuleDAL, and FillTableData then receives that null.
            FillTableData(dal as AcousticModuleDAL, sel, meterID, table);

            section.Data = table;
            // Title and file name come from the section's own Display text, because no panel
            // header exists here.
            section.Title = section.Display;
            section.TablePath = MakeExternalFileName(section.Display, "xaml");
        }

        /// <summary>
        /// Builds the table for the meter chosen in storage, and gives the columns short names
        /// only. The export entry uses the panel's current header, without header styling.
        /// </summary>
        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            AcousticModuleDAL dal = panelInfo.ModuleDAL as AcousticModuleDAL;
            Selection sel = panelInfo.Selection;
            TablePanel panel = (TablePanel)panelInfo.WorkingPanel;

            int meterID = panelInfo.Storage.FindSelectedIndex();
            DataMatrix dataTable = new DataMatrix();
            dataTable.AddColumn(MIREVEXLocalizer.TranslateString("Time"));
            dataTable.AddColumn(String.Format("+0 {0}", MIREVEXLocalizer.TranslateString("Increments")));
            dataTable.AddColumn(String.Format("+1 {0}", MIREVEXLocalizer.TranslateString("Increments")));
            dataTable.AddColumn(String.Format("+2 {0}", MIREVEXLocalizer.TranslateString("Increments")));
            dataTable.AddColumn(String.Format("+3 {0}", MIREVEXLocalizer.TranslateString("Increments")));
            dataTable.AddColumn(String.Format("+4 {0}", MIREVEXLocalizer.TranslateString("Increments")));

            FillTableData(dal, sel, meterID, dataTable);

            string header = panel.HeaderText;
            ExportEntry ee = new ExportEntry(header, String.Empty, dataTable);
            ee.HasHeaderStyle = false;
            return ee;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called from the constructor and from ApplyTemplate, so both start from the same duration
        /// ALLELINTimeSpan(8, 0, 0) and increment ALLELINTimeSpan(0, 1, 0).
        /// </summary>
        private void ResetValues()
        {
            _accum = null;
            _duration = new ALLELINTimeSpan(8, 0, 0);
            _increment = new ALLELINTimeSpan(0, 1, 0);
        }

        /// <summary>
        /// Sets IsEnabled on every meter entry, true only for the one with the matching ID, which
        /// keeps the choices mutually exclusive. Null items are skipped.
        /// </summary>
        private void SetSelectedMeter(PanelStorageCollection stor, int meterID)
        {
            List<BasePanelEntry> entryList = BasePanelEntry.LoadAllFromType(stor.PanelEntries, typeof(MutExclusiveStorageData));
            foreach (MutExclusiveStorageData item in entryList)
            {
                if (item != null)
                    item.IsEnabled = (item.ID == meterID);
            }
        }

        /// <summary>
        /// Lists the session's dosimeters, labelled with their IDs, and enables only the first; for
        /// example, meters [3, 7] give entry "3" enabled and entry "7" disabled. An empty meter
        /// list gives no meter entries. The increment and duration entries come next, carrying the
        /// current field values, all in the group named by the translated Meter string.
        /// </summary>
        private List<BasePanelEntry> MakeList(AcousticModuleDAL dal, Guid sessionID)
        {
            string groupName = MIREVEXLocalizer.TranslateString(MeterAttributeName);
            List<BasePanelEntry> panelEntries = new List<BasePanelEntry>();
            List<int> meters = dal.LoadDosimeterList(sessionID);
            bool enabledVal = true;
            for (int index = 0; index < meters.Count; index++)
            {
                int meterID = meters[index];
                panelEntries.Add(
                    new MutExclusiveStorageData(meterID, meterID.ToString(), enabledVal, groupName));
                enabledVal = false;
            }

            // Set up Increment, Duration
            panelEntries.Add(new TimeSpanPanelEntry(
                MIREVEXLocalizer.TranslateString("Increment: (hh:mm:ss)"), _increment, groupName));
            panelEntries.Add(new TimeSpanPanelEntry(
                MIREVEXLocalizer.TranslateString("Duration: (hh:mm:ss)"), _duration, groupName));

            return panelEntries;
        }

        #endregion
    }
}
