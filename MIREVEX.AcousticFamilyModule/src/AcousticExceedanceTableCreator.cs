/*
 * Builds and drives the exceedance table panel: the session's exceedance levels for the selected response, one
 * row per ten percent and one column per percent within it (row "20%", column 3 holds L23). The response is kept
 * by name in templates and by ID in reports. Export and clipboard output read back the rows bound to the panel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.ExportManager;
using MIREVEX.Localizer;
using MIREVEX.ReportDefinition;

namespace MIREVEX.AcousticFamilyModule
{
    public class AcousticExceedanceTableCreator : BasePanelCreator
    {
        /// <summary>
        /// These two buttons are added to every panel this creator builds, and they are the only
        /// two cases that panel_OnToolbarButtonPressed handles.
        /// </summary>
        public ToolbarButton[] MyButtons = new ToolbarButton[]
                                                  {
                                                      ToolbarButton.ExportData,
                                                      ToolbarButton.CopyToClipboard
                                                  };

        protected override string IconModuleName
        {
            get { return typeof(AcousticExceedanceTableCreator).Namespace; }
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

        /// <summary>
        /// Exceedance levels are kept per session only.
        /// </summary>
        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            // Because && short-circuits, the exceedance count is only asked for when the selection
            // is a session, so other selections are never offered this panel.
            return sel.IsSession && (dal as AcousticModuleDAL).GetExceedanceCount() > 0;
        }

        /// <summary>
        /// The panel starts with no rows. The header gets an empty response part here, and
        /// RefreshPanel later binds the rows and adds the response title.
        /// </summary>
        public override void AddPanel(PanelInformation panelInfo)
        {
            AcousticModuleDAL myDAL = panelInfo.ModuleDAL as AcousticModuleDAL;

            TablePanel pan = new TablePanel();
            pan.Tag = panelInfo;

            ToolbarButtonManager.AddButtonList(pan, MyButtons);
            pan.OnToolbarButtonPressed += panel_OnToolbarButtonPressed;
            // Eleven columns: the row title, then one column for each unit digit 0-9 of the
            // percent.
            pan.SetColumns(_exceedanceColumns);

            pan.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            pan.FamilyType = myDAL.FamilyType;

            panelInfo.WorkingPanel = pan;

            PanelStorageCollection psc = new PanelStorageCollection(panelInfo);
            // The storage holds the session's responses under the panel's title, and
            // SelectResponse reads it back on every refresh and report.
            psc.SetStorage(myDAL.BuildExceedanceResponseList(panelInfo.Selection.ID), panelInfo.Title);
            panelInfo.Storage = psc;
        }

        public override void CleanupPanel(PanelInformation panelInfo)
        {
            TablePanel pan = (TablePanel)panelInfo.WorkingPanel;

            // The columns are cleared before BaseCleanup releases the rest of the panel
            // information.
            pan.ClearColumns();

            BaseCleanup(panelInfo);
        }

        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            TablePanel pan = (TablePanel)panelInfo.WorkingPanel;
            PanelStorageCollection psc = panelInfo.Storage;

            // With no responses, response is null, so the levels are fetched for ID 0 and the
            // header gets no response title.
            ResponseStorageData response = SelectResponse(psc);
            pan.BindData(FormatExceedanceTable(((AcousticModuleDAL)panelInfo.ModuleDAL).GetExceedanceStorage(panelInfo.Selection.ID, ResponseID(response))));
            pan.HeaderText = MakeHeaderText(panelInfo.SessionName, psc.Title, ResponseTitle(response));

            return true;
        }

        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            PanelStorageCollection psc = panelInfo.Storage;
            // Without storage or a writer nothing is written, not even the base template part.
            if ((psc == null) || (writer == null))
                return;

            BaseExtractTemplate(writer, psc.Title);

            List<BasePanelEntry> respList = BasePanelEntry.LoadAllFromType(psc.PanelEntries, typeof(ResponseStorageData));
            // The settings element is written only when the session has at least one response;
            // ApplyTemplate then leaves the selection as it is.
            if (respList.Count > 0)
            {
                writer.WriteStartElement(SP_SettingsElementName);
                writer.WriteAttributeString(SP_ResponseName, respList[psc.FindSelectedIndex()].Name);
                writer.WriteEndElement();
            }
        }

        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Returns false only for a missing node or panel. A panel with no storage counts as
            // applied but is not refreshed.
            if (node == null || panelInfo == null)
                return false;

            PanelStorageCollection psc = panelInfo.Storage;
            if (psc == null)
                return true;

            BaseApplyTemplate(node, psc);

            XmlElement settings = node.SelectSingleNode(SP_SettingsElementName) as XmlElement;
            if (settings != null && settings.HasAttribute(SP_ResponseName))
            {
                // The response is matched by name, so a template can be applied to another session
                // whose responses have different IDs.
                psc.SetNameAsSelected(settings.GetAttribute(SP_ResponseName));
            }

            // The refresh is forced so the rows and header show the response the template
            // selected.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
            return true;
        }

        /// <summary>
        /// The report keeps the shown response's ID (0: all responses) with the rows as text.
        /// </summary>
        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            ResponseStorageData response = SelectResponse(panelInfo.Storage);
            int responseID = ResponseID(response);

            ExceedanceTablePanelReportSection brs = new ExceedanceTablePanelReportSection();
            // When there is no response, the entry gets ID 0 and an empty name.
            brs.AddRecord(responseID, response == null ? string.Empty : response.Name,
                FormatReportRows((AcousticModuleDAL)panelInfo.ModuleDAL, panelInfo.Selection, responseID));
            return brs;
        }

        /// <summary>
        /// Fills each entry of a report section made from a template with the rows of its response.
        /// </summary>
        public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
        {
            foreach (ExceedanceTablePanelReportSection.ReportEntry entry in ((ExceedanceTablePanelReportSection)brs).Storage)
            {
                // Each entry's rows are rebuilt from the stored ID for the selection passed in, so
                // a template section follows the current session.
                entry.ExceedanceList = FormatReportRows((AcousticModuleDAL)dal, sel, entry.ID);
            }
        }

        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            // The panel's header text is the export title, and the data is the same matrix the
            // toolbar buttons build.
            return new ExportEntry((panelInfo.WorkingPanel as TablePanel).HeaderText, string.Empty, ExtractData(panelInfo));
        }

        /// <summary>
        /// Rows from the tens of the lowest percent to those of the highest; each level goes to its percent's cell.
        /// </summary>
        public static List<ExceedanceStorage> FormatExceedanceTable(List<ExceedanceTableInfo> list)
        {
            // Example: levels at 5, 23 and 47 percent give low 0 and high 4, so there are five
            // rows for 0% to 40%. The rows for 10% and 30% stay empty but are still listed.
            List<ExceedanceStorage> rows = new List<ExceedanceStorage>();
            if (list.Count == 0)
                return rows;

            int low = int.MaxValue, high = int.MinValue;
            foreach (ExceedanceTableInfo info in list)
            {
                // Integer division takes the tens: 47 / 10 = 4.
                low = System.Math.Min(low, info.Percent / 10);
                high = System.Math.Max(high, info.Percent / 10);
            }
            for (int tens = low; tens <= high; tens++)
            {
                rows.Add(new ExceedanceStorage(string.Format(ExceedanceStorage.CategoryFormat, tens * 10)));
            }
            foreach (ExceedanceTableInfo info in list)
            {
                // Data[0] is the row's title cell, shown in the "%" column, hence the + 1. The
                // level for 23 percent goes to row 2 - 0 = 2, cell 3 + 1 = 4. If two levels share
                // a percent, the later one overwrites the earlier.
                rows[info.Percent / 10 - low].Data[info.Percent % 10 + 1] = info.DBValue;
            }
            return rows;
        }

        private static List<string> FormatReportRows(AcousticModuleDAL dal, Selection sel, int responseID)
        {
            List<string> rows = new List<string>();
            // Each report row is the text form of one table row, in the same order as on screen.
            foreach (ExceedanceStorage row in FormatExceedanceTable(dal.GetExceedanceStorage(sel.ID, responseID)))
            {
                rows.Add(row.ToString());
            }
            return rows;
        }

        /// <summary>
        /// The response that the panel shows (one only is switched on), or null when the session has none.
        /// </summary>
        private static ResponseStorageData SelectResponse(PanelStorageCollection psc)
        {
            List<BasePanelEntry> respList = BasePanelEntry.LoadAllFromType(psc.PanelEntries, typeof(ResponseStorageData));
            if (respList.Count == 0)
                return null;

            // ManageList runs over the list before the selected index is read.
            int index = 0;
            psc.ManageList(ref index);
            return (ResponseStorageData)respList[psc.FindSelectedIndex()];
        }

        private static int ResponseID(ResponseStorageData response)
        {
            return response == null ? 0 : response.ID;
        }

        private static string ResponseTitle(ResponseStorageData response)
        {
            // The leading " - " lets the result be appended straight to the header. It is empty
            // when there is no response, which leaves the header unchanged.
            return response == null ? string.Empty : " - " + MIREVEXLocalizer.TranslateString(response.Name);
        }

        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            TablePanel pan = panelInfo.WorkingPanel as TablePanel;

            DataMatrix exportStorage = new DataMatrix();
            // Every panel column becomes a matrix column, 40 wide and centred. Its string format
            // is chosen by its position, so the title column and the level columns can be
            // formatted differently.
            TableColumnDefinition[] colList = pan.GetColumns();
            for (int i = 0; i < colList.Length; i++)
            {
                exportStorage.Columns.Add(new MatrixColumn { Name = colList[i].HeaderName, StringFormat = ExceedanceStorage.GetLineStringFormat(i), DisplayWidth = 40, Alignment = MatrixColumn.ColumnAlignment.Center });
            }
            // The cast relies on RefreshPanel having bound a List<ExceedanceStorage>.
            foreach (ExceedanceStorage s in (List<ExceedanceStorage>)pan.GetStorage())
            {
                // The new list copies the row's values, so the matrix does not share the row's
                // array.
                exportStorage.Rows.Add(new List<object>(s.Data));
            }
            return exportStorage;
        }

        private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            // The matrix is built from the rows currently bound, before the button is known.
            DataMatrix exportStorage = ExtractData((PanelInformation)panel.Tag);

            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    // The translated panel text is used as the title of the export.
                    ExportData(exportStorage, MIREVEXLocalizer.TranslateString(_text));
                    break;

                case ToolbarButton.CopyToClipboard:
                    Clipboard.SetText(exportStorage.ToString());
                    break;
            }
        }

        /// <summary>
        /// ExtractTemplate writes these names and ApplyTemplate reads them. Changing them would
        /// leave saved templates without a readable response.
        /// </summary>
        private const string SP_ResponseName = "Response";
        private const string SP_SettingsElementName = "Exceedance";

        /// <summary>
        /// This array is static and shared by all panels of this creator. Each binding names a
        /// property of the bound row objects, and the headers "0" to "9" are the unit digit of the
        /// percent.
        /// </summary>
        static TableColumnDefinition[] _exceedanceColumns = new[] {
            new TableColumnDefinition("%", 50, new Binding("Title")),
            new TableColumnDefinition("0", 50, new Binding("Zero")),
            new TableColumnDefinition("1", 50, new Binding("One")),
            new TableColumnDefinition("2", 50, new Binding("Two")),
            new TableColumnDefinition("3", 50, new Binding("Three")),
            new TableColumnDefinition("4", 50, new Binding("Four")),
            new TableColumnDefinition("5", 50, new Binding("Five")),
            new TableColumnDefinition("6", 50, new Binding("Six")),
            new TableColumnDefinition("7", 50, new Binding("Seven")),
            new TableColumnDefinition("8", 50, new Binding("Eight")),
            new TableColumnDefinition("9", 50, new Binding("Nine"))
        };

        #region Description information
        /// <summary>
        /// The same text names the panel and, once translated, titles its exports.
        /// </summary>
        private const string _text = "Exceedance Table";
        private const string _icon = "ExceedanceTable.png";
        private const string _description = "Adds an exceedance table to the current layout.";
        #endregion
    }
}
