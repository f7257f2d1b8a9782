/*
 * Builds and drives a table panel that spreads statistics entries over whole-dB rows and
 * tenth-of-a-dB columns, each row ending with its share of the total. AddPanel creates the panel
 * and stores the selection's response list. RefreshPanel, CreateReportSection and
 * PopulateReportSection each pick the current response if there is one, fetch rows from the
 * acoustic DAL and pass them through FormatStatisticsTable. Export and clipboard output read back
 * the rows bound to the panel. Templates keep the chosen response by name, and applying one
 * reselects it and refreshes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.ExportManager;
using MIREVEX.Localizer;
using MIREVEX.ReportDefinition;

using DataMatrix = MIREVEX.CommonClasses.DynamicListView.DataMatrix;

namespace MIREVEX.AcousticFamilyModule
{
    public class AcousticStatisticsTableCreator : BasePanelCreator
    {
        /// <summary>
        /// The two buttons match the two cases handled in panel_OnToolbarButtonPressed, so a button
        /// added here also needs a case there.
        /// </summary>
        public ToolbarButton[] MyButtons = new ToolbarButton[]
                                                  {
                                                      ToolbarButton.ExportData,
                                                      ToolbarButton.CopyToClipboard
                                                  };

        protected override string IconModuleName
        {
            get { return typeof(AcousticStatisticsTableCreator).Namespace; }
        }

        protected override string IconName
        { 
            get { return _icon; }
        }

        public override string GetText(BaseModuleDAL dal, Selection sel)
        {
            return _text;
        }

        public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
        {
            return _description;
        }

        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            bool bnResult;

            if (sel.IsSession)
                bnResult = (dal as AcousticModuleDAL).GetSessionStatisticsCount() > 0;
            else
                bnResult = (dal as AcousticModuleDAL).GetStudyStatisticsCount() > 0;

            return bnResult;
        }

        /// <summary>
        /// Sets up the panel and its response storage but binds no rows. The grid is filled by
        /// RefreshPanel from the response list stored here.
        /// </summary>
        public override void AddPanel(PanelInformation panelInfo)
        {
            AcousticModuleDAL myDAL = panelInfo.ModuleDAL as AcousticModuleDAL;

            Selection sel = panelInfo.Selection;
            TablePanel pan = new TablePanel();

            ToolbarButtonManager.AddButtonList(pan, MyButtons);

            // The handler reads PanelInformation back from the panel's Tag, so the Tag must hold
            // it when a button is pressed.
            pan.OnToolbarButtonPressed += panel_OnToolbarButtonPressed;
            pan.SetColumns(_statColumns);

            pan.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            pan.FamilyType = myDAL.FamilyType;

            panelInfo.WorkingPanel = pan;

            List<BasePanelEntry> temp = sel.IsSession ? 
                            myDAL.BuildStatisticsSessionResponseList(sel.ID) : 
                            myDAL.BuildStatisticsStudyResponseList(sel.ID);
            PanelStorageCollection psc = new PanelStorageCollection(panelInfo);
            psc.SetStorage(temp, panelInfo.Title);
            
            panelInfo.Storage = psc;
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            TablePanel pan = (TablePanel)panelInfo.WorkingPanel;

            pan.ClearColumns();

            BaseCleanup(panelInfo);
        }

        /// <summary>
        /// Always returns true. When response entries exist, the index that ManageList leaves in
        /// bnCurCount picks the response named in the header. Without responses, the overall table
        /// for the selection is used.
        /// </summary>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            AcousticModuleDAL myDAL = panelInfo.ModuleDAL as AcousticModuleDAL;

            Selection sel = panelInfo.Selection;
            TablePanel pan = (TablePanel)panelInfo.WorkingPanel;
            PanelStorageCollection psc = panelInfo.Storage;

            int bnCurCount = 0;
            string voTitle = string.Empty;

            List<StatsTableInfo> data;

            List<BasePanelEntry> respList = BasePanelEntry.LoadAllFromType(psc.PanelEntries, typeof(ResponseStorageData));
            if (respList.Count > 0)
            {
                psc.ManageList(ref bnCurCount);
                voTitle = respList[bnCurCount].Name;
                // The DAL receives the selected entry's response ID.
                bnCurCount = ((ResponseStorageData)respList[bnCurCount]).ID;

                data = myDAL.MakeStatisticsTableByResponse(sel.IsSession, sel.ID, bnCurCount);
            }
            else
                data = myDAL.MakeStatisticsTable(sel.IsSession, sel.ID);

            List<StatisticsStorage> vaFormatted = FormatStatisticsTable(data);
            pan.BindData(vaFormatted);

            #region Insert response information
            string tempTitle = string.Empty;
            if (!string.IsNullOrEmpty(voTitle))
            {
                tempTitle += " - " + MIREVEXLocalizer.TranslateString(voTitle);
            }
            #endregion

            pan.HeaderText = MakeHeaderText(panelInfo.SessionName, psc.Title, tempTitle);
            panelInfo.WorkingPanel = pan;

            return true;
        }

        /// <summary>
        /// When responses exist, the selected response's name is written as an attribute so
        /// ApplyTemplate can find it again by name.
        /// </summary>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            PanelStorageCollection psc = panelInfo.Storage;
            if ((psc == null) || (writer == null))
                return;

            // This is used as an index into respList, so it must fall inside that list whenever
            // the list is non-empty.
            int respCurCount = psc.FindSelectedIndex();

            BaseExtractTemplate(writer, psc.Title);

            List<BasePanelEntry> respList = BasePanelEntry.LoadAllFromType(psc.PanelEntries, typeof(ResponseStorageData));
            if (respList != null && respList.Count > 0)
            {
                writer.WriteStartElement(SP_SettingsElementName);
                writer.WriteAttributeString(SP_ResponseName, respList[respCurCount].Name);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Returns false only for a missing node or panel info; a panel without storage counts as
        /// applied. The closing refresh rebuilds the grid for the response chosen from the
        /// template.
        /// </summary>
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            if (node == null || panelInfo == null)
                return false;

            PanelStorageCollection psc = panelInfo.Storage;
            if (psc == null)
                return true;

            BaseApplyTemplate(node, psc);

            XmlNode tnode = node.SelectSingleNode(SP_SettingsElementName);
            if (tnode != null)
            {
                XmlAttribute respAttr = tnode.Attributes[SP_ResponseName];
                if (respAttr != null)
                {
                    string pstrNode = tnode.Attributes[SP_ResponseName].Value;
                    psc.SetNameAsSelected(pstrNode);
                }

            }

            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
            return true;
        }

        /// <summary>
        /// Rebuilds the table from the DAL rather than from the on-screen panel. The record gets
        /// the one-based response number, or 0 when the overall table is used, plus the response
        /// title and each row as text.
        /// </summary>
        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            PanelStorageCollection psc = panelInfo.Storage;

            List<BasePanelEntry> respList = BasePanelEntry.LoadAllFromType(psc.PanelEntries, typeof(ResponseStorageData));
            // Each response entry is cast to CheckedPanelEntry, so every ResponseStorageData entry
            // must be one. Only the first enabled entry is flagged, and this happens before
            // ManageList runs.
            foreach (CheckedPanelEntry entry in respList)
            {
                if (entry.IsEnabled)
                {
                    entry.Changed = true;
                    break;
                }
            }

            AcousticModuleDAL myDAL = panelInfo.ModuleDAL as AcousticModuleDAL;

            Selection sel = panelInfo.Selection;

            int bnCurCount = 0;
            string voTitle = string.Empty;

            List<StatsTableInfo> data;
            if (respList.Count > 0)
            {
                psc.ManageList(ref bnCurCount);
                voTitle = respList[bnCurCount].Name;
                bnCurCount = ((ResponseStorageData)respList[bnCurCount]).ID;

                data = myDAL.MakeStatisticsTableByResponse(sel.IsSession, sel.ID, bnCurCount);
            }
            else
                data = myDAL.MakeStatisticsTable(sel.IsSession, sel.ID);

            List<StatisticsStorage> vaFormatted = FormatStatisticsTable(data);

            List<string> statData = new List<string>();
            StatisticsTablePanelReportSection brs = new StatisticsTablePanelReportSection();
            // Rows are passed on as their ToString text, not in the grid's column formats.
            foreach (StatisticsStorage entry in vaFormatted)
                statData.Add(entry.ToString());

            brs.Display = MIREVEXLocalizer.TranslateString(SP_SettingsElementName);
            brs.AddRecord(bnCurCount, voTitle, statData);

            return brs;
        }

        /// <summary>
        /// Export uses the panel's current rows and visible header, so it reflects the last
        /// refresh.
        /// </summary>
        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            DataMatrix exportStorage = ExtractData(panelInfo);

            string strHeader = (panelInfo.WorkingPanel as TablePanel).HeaderText;

            ExportEntry myEntry = new ExportEntry(strHeader, string.Empty, exportStorage);
            return myEntry;
        }

        /// <summary>
        /// Fills an existing report section without a displayed panel. A new TablePanel and storage
        /// exist only to run the same response selection as RefreshPanel.
        /// </summary>
        public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
        {
            TablePanel pan = new TablePanel();
            PanelInformation panelInfo = new PanelInformation(this)
                                             {
                                                 ModuleDAL = dal as AcousticModuleDAL,
                                                 Selection = sel,
                                                 WorkingPanel = pan
                                             };

            panelInfo.Storage = new PanelStorageCollection(panelInfo);
            List<BasePanelEntry> temp = null;
            panelInfo.Storage.SetStorage(temp, _text);

            int bnCurCount = 0;
            string voTitle = string.Empty;

            List<StatsTableInfo> data;
            List<BasePanelEntry> respList = BasePanelEntry.LoadAllFromType(panelInfo.Storage.PanelEntries, typeof(ResponseStorageData));
            if (respList.Count > 0)
            {
                panelInfo.Storage.ManageList(ref bnCurCount);
                voTitle = respList[bnCurCount].Name;
                bnCurCount = ((ResponseStorageData)respList[bnCurCount]).ID;

                data = (dal as AcousticModuleDAL).MakeStatisticsTableByResponse(sel.IsSession, sel.ID, bnCurCount);
            }
            else
                data = (dal as AcousticModuleDAL).MakeStatisticsTable(sel.IsSession, sel.ID);

            List<StatisticsStorage> vaFormatted = FormatStatisticsTable(data);
            // Rows always go into the first storage entry, so brs must be a
            // StatisticsTablePanelReportSection with at least one entry. Afterwards only that entry
            // stays.
            StatisticsTablePanelReportSection.ReportEntry setEntry = ((StatisticsTablePanelReportSection)brs).Storage[0];
            foreach (StatisticsStorage entry in vaFormatted)
            {
                setEntry.StatisticsList.Add(entry.ToString());
            }

            ((StatisticsTablePanelReportSection)brs).Storage.RemoveAll(item => item != setEntry);
        }

        /// <summary>
        /// DBValue / 10 picks the row and DBValue % 10 picks cell index 1 to 10, headed 0.0 to 0.9.
        /// Index 11 sums the row's shares. The row range comes from the first and last entries, so
        /// the list must be sorted by ascending DBValue for every entry to land in a row.
        /// </summary>
        private static List<StatisticsStorage> FormatStatisticsTable(List<StatsTableInfo> list)
        {
            List<StatisticsStorage> tempList = new List<StatisticsStorage>();
            int low=0, high=0;

            int totalCount = list.Count;
            if( totalCount >0 ) 
            {
                // Example: a first DBValue of 653 and a last of 718 give low = (int)6.53 * 10 = 60
                // and high = ceil(7.18) * 10 = 80, so 21 rows labelled 60 to 80 are built. An
                // empty list leaves both at 0 and returns one all-zero row labelled 0.
                low = (int) (Convert.ToDouble(list[0].DBValue)/100)*10;
                high = (int)Math.Ceiling((Convert.ToDouble(list[totalCount-1].DBValue)/100))*10;
            }

            int total = 0;
            int i;
            for (i = 0; i < totalCount; i++)
            {
                total += (int)list[i].Percent; 
            }

            // Keeps the divisor non-zero when the percents sum to 0 or the list is empty.
            if (total == 0) { total = 1; }

            // Each share is its Percent over the total, times 100: percents 2, 3 and 5 total 10,
            // the divisor is 0.1, and the shares come out as 20, 30 and 50.
            double divisor = Convert.ToDouble(total)/100.0;

            StatisticsStorage storage;
            for (int dbLabel = low; dbLabel <= high; dbLabel++)
            {
                // Index 0 holds the label, 1 to 10 the tenth-dB cells and 11 the row total. This
                // order must match _statColumns because ExtractData copies values by position.
                storage = new StatisticsStorage { Data = new double[] 
                                            { dbLabel, // 0
                                               0,       // 1
                                               0,       // 2
                                               0,       // 3
                                               0,       // 4
                                               0,       // 5
                                               0,       // 6
                                               0,       // 7
                                               0,       // 8
                                               0,       // 9  
                                              0,      // 10
                                              0       // % 
                                          } 
                };
                tempList.Add(storage);
            }
    
            for (i = 0; i < list.Count; i++)
            {
                StatsTableInfo sti = list[i];

                //add into bins
                double percent = Convert.ToDouble(sti.Percent) / divisor;
                int rank = sti.DBValue;

                // Continuing the example, 653 gives first 65 and second 3, so it lands in row 65 -
                // 60 = 5 (label 65), at cell index 4 under the 0.3 header. Math.Abs keeps the cell
                // index within 1 to 10 for negative values.
                int first  = rank / 10;
                int second = Math.Abs(rank) % 10; 
                
                double[] res = tempList[first-low].Data;
                res[second+1] = percent;
                res[11] += percent;
            }

            return tempList;
        }

        /// <summary>
        /// Each column takes its header and a format chosen by index. Each row copies every double
        /// of Data in order, so values line up with columns only while Data and the columns share
        /// order and length.
        /// </summary>
        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            TablePanel pan = panelInfo.WorkingPanel as TablePanel;

            TableColumnDefinition[] colList = pan.GetColumns();
            // The cast throws unless the panel holds the List<StatisticsStorage> bound by
            // RefreshPanel.
            List<StatisticsStorage> tempStorage = (List<StatisticsStorage>)pan.GetStorage();
     
            DataMatrix exportStorage = new DataMatrix();

            for (int i = 0; i < colList.Length; i++)
            {
                TableColumnDefinition col = colList[i];

                string strFormat = StatisticsStorage.GetLineStringFormat(i);

                MatrixColumn vbValue = new MatrixColumn { Name = col.HeaderName, StringFormat = strFormat, DisplayWidth = 40, Alignment = MatrixColumn.ColumnAlignment.Center };
                exportStorage.Columns.Add(vbValue);
            }

            foreach (StatisticsStorage s in tempStorage)
            {
                List<object> row = new List<object>();

                foreach (double val in s.Data)
                {
                    object value = val;
                    row.Add(value);
                }

                exportStorage.Rows.Add(row);         
            }

            return exportStorage;
        }

        /// <summary>
        /// One matrix serves both buttons. Export titles it with the translated panel text, and
        /// CopyToClipboard places the matrix's text form on the clipboard.
        /// </summary>
        private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            PanelInformation panelInfo = (PanelInformation)panel.Tag;

            DataMatrix exportStorage = ExtractData(panelInfo);

            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    ExportData(exportStorage, MIREVEXLocalizer.TranslateString(_text));
                    break;

                case ToolbarButton.CopyToClipboard:
                    Clipboard.SetText(exportStorage.ToString());
                    break;
            }
        }

        /// <summary>
        /// ExtractTemplate writes these names and ApplyTemplate looks them up, so changing them
        /// stops older templates from restoring their response. The element name is also the report
        /// display key.
        /// </summary>
        private const string SP_ResponseName = "Response";
        private const string SP_SettingsElementName = "Statistics";

        /// <summary>
        /// This static array is shared by every panel this creator builds. The 0.0 to 0.9 headers
        /// label the tenth-of-a-dB cells in Data order.
        /// </summary>
        static TableColumnDefinition[] _statColumns = new[] {
            new TableColumnDefinition(MIREVEXLocalizer.TranslateString("dB"), 50, new Binding("DB")), 
            new TableColumnDefinition("0.0", 50, new Binding("Zero")),
            new TableColumnDefinition("0.1", 50, new Binding("One")), 
            new TableColumnDefinition("0.2", 50, new Binding("Two")), 
            new TableColumnDefinition("0.3", 50, new Binding("Three")), 
            new TableColumnDefinition("0.4", 50, new Binding("Four")), 
            new TableColumnDefinition("0.5", 50, new Binding("Five")), 
            new TableColumnDefinition("0.6", 50, new Binding("Six")), 
            new TableColumnDefinition("0.7", 50, new Binding("Seven")), 
            new TableColumnDefinition("0.8", 50, new Binding("Eight")), 
            new TableColumnDefinition("0.9", 50, new Binding("Nine")),
            new TableColumnDefinition("%", 50, new Binding("Percent"))
        };

        #region Description information
        /// <summary>
        /// Serves as the panel text, the export title key and the storage title in
        /// PopulateReportSection.
        /// </summary>
        private const string _text = "Statistics Table";
        private const string _icon = "StatisticsTable.png";
        private const string _description = "Adds a statistics table to the current layout.";
        #endregion
    }
}
