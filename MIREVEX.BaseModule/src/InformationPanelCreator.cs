namespace MIREVEX.BaseModule
{
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;

using MIREVEX.BaseModule.Common;
using MIREVEX.BaseModule.Properties;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Controls;
using MIREVEX.ExportManager;
using MIREVEX.Localizer;
using MIREVEX.Mediator;
using MIREVEX.ReportDefinition;

#region "InformationPanelCreator"

public class InformationPanelCreator : BasePanelCreator
{
    #region "Constant/Static Declarations"

    private const string _text = "Information Panel";
    private const string _icon = "InformationPanel.png";
    private const string _description = "Adds a information panel to the current layout.";

    // mediator global instance
    static private MessageMediator _mediator = MessageMediator.Instance;

    static private InformationPanelHeader[] _headings =
        new InformationPanelHeader[]
        {
            #region "New information panel fields have to be added in this order."

            new InformationPanelHeader(true, true, true, "Name", null, SystemLimits.FILENAME_REGEX),
            new InformationPanelHeader(true, true, true, "Comments"),
            new InformationPanelHeader(true, true, false, "Start Time"),
            new InformationPanelHeader(true, true, false, "Stop Time"),
            new InformationPanelHeader(true, true, false, "Run Time"),
            new InformationPanelHeader(true, false, false, "Device Name"),
            new InformationPanelHeader(true, false, false, "Serial Number"),
            new InformationPanelHeader(true, false, false, "Model Type"),
            new InformationPanelHeader(true, false, false,  "Device Firmware Rev"),
            new InformationPanelHeader(true, true, true,   "UserName",
                    new HistoryMapping(UserHistoryManager.GetManager(), "UserName")),
            new InformationPanelHeader(true, true, true,   "Location",
                    new HistoryMapping(LocationHistoryManager.GetManager(), "Location")),
            new InformationPanelHeader(true, false, true,  "CompanyName"),
            new InformationPanelHeader(true, false, true,  "Description"),
            new InformationPanelHeader(false, true, false, "ParentSession"),
            #endregion
        };
    #endregion

    #region "Class Declarations"
    /// <summary>
    /// Class representing an item entry in the information panel.
    /// </summary>
    public class InfoPanelEntry : CheckedPanelEntry
    {
        /// <summary>
        /// Panel Header associatd with the entry.
        /// </summary>
        public InformationPanelHeader PanelHeader;

        /// <summary>
        /// Field key associated with the entry.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Raw value associated with the panel.
        /// </summary>
        public object RawValue { get; set; }
        /// <summary>
        /// data that is displayed in the UI.
        /// </summary>
        public string DisplayedValue { get; set; }

        /// <summary>
        /// Location in the list to display the item at.
        /// </summary>
        public int DisplayOrder { get; set; }

        /// <summary>
        /// Constructor for this class
        /// </summary>
        public InfoPanelEntry(string categoryName)
        {
            CategoryLevels = new string[] { categoryName };
            DisplayOrder = -1;
        }
    }

    #endregion
    /// <summary>
    /// Class for performing sorting of entries in a list.
    /// </summary>
    private class InfoPanelSorter : IComparer<BasePanelEntry>
    {
        public int Compare(BasePanelEntry x, BasePanelEntry y)
        {
            InfoPanelEntry ex = (InfoPanelEntry)x;
            InfoPanelEntry ey = (InfoPanelEntry)y;

            int diff = ex.DisplayOrder - ey.DisplayOrder;
            if (diff > 0)
            {
                return 1;
            }
            else if (diff < 0)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }
    }

    public InfoPanelEntry ipe { get; set; }

    #region "Required Overridden Methods"

    /// <summary>
    /// Name of the assembly where the class is defined.
    /// </summary>
    override protected string IconModuleName
    {
        get { return typeof(InformationPanelCreator).Namespace; }
    }

    /// <summary>
    /// Name of the icon name for the creator.
    /// </summary>
    override protected string IconName
    {
        get { return _icon; }
    }

    /// <summary>
    /// Text of the panel for the context menu (displayed in the selection).
    /// </summary>
    /// <param name="dal"></param>
    /// <param name="sel"></param>
    /// <returns></returns>
    public override string GetText(BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
    {
        return _text;
    }

    /// <summary>
    /// Description of the panel (displayed in the layout).
    /// </summary>
    /// <param name="dal"></param>
    /// <param name="sel"></param>
    /// <returns></returns>
    public override string GetPanelDescription(BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
    {
        return _description;
    }

    /// <summary>
    /// Determines if the panel can be added at the current time ( left
    /// available for when need to restreict whether can be placed).
    /// </summary>
    /// <param name="dal"></param>
    /// <param name="sel"></param>
    /// <returns></returns>
    public override bool CanAddPanel(BaseModuleDAL dal, MIREVEX.BaseDAL.Selection sel)
    {
        return true;
    }

    /// <summary>
    /// Add the panel.
    /// </summary>
    /// <param name="panelInfo"></param>
    public override void AddPanel(PanelInformation panelInfo)
    {
        BaseModuleDAL dal = panelInfo.ModuleDAL;
        BaseDAL.Selection sel = panelInfo.Selection;

        InfoDataPanel infoPanel = new InfoDataPanel(dal.IsReadonly);
        panelInfo.WorkingPanel = infoPanel;
        infoPanel.OnDataChanged += infoPanel_OnDataChanged;
        infoPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, String.Empty);
        infoPanel.FamilyType = dal.FamilyType;

        // create the storage
        List<BasePanelEntry> storageList = LoadStorage(dal, sel);
        PanelStorageCollection storage = new PanelStorageCollection(panelInfo);
        storage.SetStorage(storageList, panelInfo.Title);
        panelInfo.Storage = storage;
    }

    /// <summary>
    /// Clean up panel - do not need to unregister since only ref counted.
    /// </summary>
    /// <param name="panelInfo"></param>
    public override void CleanupPanel(PanelInformation panelInfo)
    {
        BaseCleanup(panelInfo);
    }
    #endregion

    #region "Base Class Refresh Requirement Methods"

    /// <summary>
    /// Refresh the panel based on available storage list.  The refresh mode
    /// determines whether the information needs to be reloaded.  
    /// </summary>
    /// <param name="panelInfo"></param>
    /// <param name="refreshMode"></param>
    /// <returns> returns true if some information was added that should not be stored in history (ex. study entry deletion) </returns>
    public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
    {
        BaseModuleDAL dal = panelInfo.ModuleDAL;
        BaseDAL.Selection sel = panelInfo.Selection;
        InfoDataPanel infoPanel = (InfoDataPanel)panelInfo.WorkingPanel;
        PanelStorageCollection storage = panelInfo.Storage;

        Dictionary<String, int> originalSelections = new Dictionary<String, int>();
        switch (refreshMode)
        {
            default:
            case RefreshPanelMode.DoNothing:
                break;

            case RefreshPanelMode.ForceReload:
                // save off the current data in case there are any editted fields
                foreach (BasePanelEntry item in storage.PanelEntries)
                {
                    InfoPanelEntry entry = item as InfoPanelEntry;
                    if (entry != null)
                    {
                        // the below implementation will break should -1 ever be a valid display order
                        int displayOrder = entry.IsEnabled ? entry.DisplayOrder : -1;
                        originalSelections[entry.Key] = displayOrder;
                    }
                }

                // reload the list - discarding focus and any edits
                List<BasePanelEntry> storageList = LoadStorage(dal, sel);
                storage.ClearPanelEntries();
                storage.SetStorage(storageList, panelInfo.Title);
                break;

            // update the values in the list, but do not reload the panel
            case RefreshPanelMode.ForceRefresh:
                storageList = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(InfoPanelEntry));
                UpdateStorageData(dal, sel, storageList);
                break;
        }

        List<BasePanelEntry> enabledList = LoadEnabledData(dal, sel, storage, originalSelections);
        infoPanel.ClearItems();
        foreach (InfoPanelEntry entry in enabledList)
        {
            InformationPanelHeader header = entry.PanelHeader;
            header.PanelInfo = panelInfo;
            infoPanel.AddItem(header, entry.Name, entry.DisplayedValue);
        }
        String addedText = String.Empty;
        // add read only text of enabled
        if (infoPanel.IsReadOnly)
        {
            addedText = addedText + " - " + MIREVEXLocalizer.TranslateString("Read Only");
        }
        infoPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, storage.Title, addedText);

        return false;
    }
    #endregion

    #region "Helper Methods"

    /// <summary>
    /// Loads all enabled data and sorts it according to the display order.
    /// </summary>
    /// <param name="dal"></param>
    /// <param name="sel"></param>
    /// <param name="stor"></param>
    /// <param name="originalSelections">.</param>
    /// <returns></returns>
    private static List<BasePanelEntry> LoadEnabledData(BaseModuleDAL dal,
                                                       BaseDAL.Selection sel,
                                                       PanelStorageCollection stor,
                                                       Dictionary<String, int> originalSelections)
    {
        List<BasePanelEntry> enabledList = new List<BasePanelEntry>();

        // force a reload of any fields to be invalid fields are removed.

        // create a list of all possible enties
        // this will remove invalid entries that could have slipped in
        List<BasePanelEntry> fullList = BasePanelEntry.LoadAllFromType(stor.PanelEntries, typeof(InfoPanelEntry));

        // do not allow skips so just send through - so going to add the remainder
        // to end of the list.

        int maxDisp = -1;
        foreach (InfoPanelEntry entry in fullList)
        {
            // if the display order was enabled, then use it
            int curOrder = entry.DisplayOrder;
            bool curEnabled = entry.IsEnabled;

            if (originalSelections.ContainsKey(entry.Key))
            {
                curOrder = originalSelections[entry.Key];
                curEnabled = (curOrder != -1);

            }
            // if the current display order was -1, then set to false
            entry.DisplayOrder = curOrder;
            entry.IsEnabled = curEnabled;

            if (entry.IsEnabled)
            {
                enabledList.Add(entry);
                maxDisp = Math.Max(maxDisp, entry.DisplayOrder);
            }
            else
            {
                entry.DisplayOrder = -1;
            }
        }
        foreach (InfoPanelEntry entry in fullList)
        {
            // stick on the end
            if (entry.DisplayOrder == -1)
            {
                entry.DisplayOrder = ++maxDisp;
            }
        }
        enabledList.Sort(new InfoPanelSorter());

        return enabledList;
    }
    #endregion

    #region "Template Related Methods"

    /// <summary>
    /// Extracts an information panel template to a "plug-in" package for distribution.
    /// </summary>
    /// <param name="writer">xml writer.</param>
    /// <param name="panelInfo">PanelInformation.</param>
    public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
    {
        PanelStorageCollection storage = panelInfo.Storage;
        if (storage == null || writer == null)
        {
            return;
        }
        BaseExtractTemplate(writer, storage.Title);

        List<BasePanelEntry> enabledList = FetchSortedEnabledData(panelInfo);
        foreach (InfoPanelEntry entry in enabledList)
        {
            writer.WriteStartElement(IDP_EnabledElementName);
            writer.WriteAttributeString(IDP_FieldAttributeName, entry.Key);
            writer.WriteEndElement();
        }
    }

    private const string IDP_EnabledElementName = "Enabled";
    private const string IDP_FieldAttributeName = "Field";

    /// <summary>
    /// Applies a panel down from the storage area to the panel.
    /// </summary>
    /// <param name="node">XmlElement.</param>
    /// <param name="panelInfo">PanelInformation.</param>
    /// <returns></returns>
    public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
    {
        if (node == null || panelInfo == null)
        {
            return false;
        }
        PanelStorageCollection storage = panelInfo.Storage;

        List<BasePanelEntry> fullList = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(InfoPanelEntry));
        Dictionary<string, InfoPanelEntry> dict = new Dictionary<string, InfoPanelEntry>();

        foreach (InfoPanelEntry ipe in fullList)
        {
            // turn off all entries in the panel
            ipe.IsEnabled = false;
            dict.Add(ipe.Key, ipe);
        }
        BaseApplyTemplate(node, storage);

        XmlNodeList enabledFields = node.SelectNodes(IDP_EnabledElementName);
        int currentOrder = 0;
        foreach (XmlElement field in enabledFields)
        {
            // if not existing, then the original was wrong, discard the entry.
            String fieldname = field.Attributes[IDP_FieldAttributeName].Value;
            InfoPanelEntry ipe = null;
            dict.TryGetValue(fieldname, out ipe);
            if (ipe != null)
            {
                ipe.DisplayOrder = currentOrder++;
                ipe.IsEnabled = true;
            }
            else
            {
                Console.WriteLine("invalid field name in template");
            }
        }
        RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
        return true;
    }

    #endregion

    #region "Report related methods"

    /// <summary>
    /// Create a report section that can be printed.
    /// </summary>
    /// <param name="panelInfo">PanelInformation.</param>
    /// <returns></returns>
    public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
    {
        List<BasePanelEntry> enabledList = FetchSortedEnabledData(panelInfo);

        InformationPanelReportSection section = new InformationPanelReportSection();
        foreach (InfoPanelEntry entry in enabledList)
        {
            section.AddRecord(entry.Key, entry.Name, entry.RawValue, entry.DisplayedValue);
        }
        return section;
    }

    /// <summary>
    /// Create a export entry that can be exported out.
    /// </summary> 
    /// <param name="panelInfo">PanelInformation.</param>
    /// <returns></returns>
    public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
    {
        DataMatrix dm = ExtractData(panelInfo);
        string title = ((InfoDataPanel)panelInfo.WorkingPanel).HeaderText;
        ExportEntry entry = new ExportEntry(title, string.Empty, dm); //title doesn't make sense to save seperately
        return entry;
    }

    /// <summary>
    /// Populate a report section.
    /// </summary>
    /// <param name="brs">BaseReportSection.</param>
    /// <param name="dal">BaseModuleDAL.</param>
    /// <param name="sel">Selection.</param>
    public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, BaseDAL.Selection sel)
    {
        InformationPanelReportSection section = (InformationPanelReportSection)brs;
        List<BasePanelEntry> fullList = LoadStorage(dal, sel);
        Dictionary<string, InfoPanelEntry> dict = new Dictionary<string, InfoPanelEntry>();
        foreach (InfoPanelEntry ipe in fullList)
        {
            dict.Add(ipe.Key, ipe);
        }

        foreach (InformationPanelReportSection.ReportEntry ipe in section.Storage)
        {
            InfoPanelEntry curInfoEntry = null;
            dict.TryGetValue(ipe.Name, out curInfoEntry);
            if (curInfoEntry != null)
            {
                ipe.Label = curInfoEntry.Name;
                ipe.RawValue = curInfoEntry.RawValue;
                ipe.DisplayedValue = curInfoEntry.DisplayedValue;
            }
        }
    }
    #endregion

    #region "Private Helper/Utility functions"

    private static List<BasePanelEntry> FetchSortedEnabledData(PanelInformation panelInfo)
    {
        PanelStorageCollection storage = panelInfo.Storage;
        List<BasePanelEntry> fullList = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(InfoPanelEntry));

        // form a new list of items
        List<BasePanelEntry> enabledList = new List<BasePanelEntry>();
        foreach (InfoPanelEntry entry in fullList)
        {
            if (entry.IsEnabled)
            {
                enabledList.Add(entry);
            }
        }
        // sort
        enabledList.Sort(new InfoPanelSorter());

        return enabledList;
    }

    /// <summary>
    /// Loads the panel storage area.
    /// </summary>
    /// <param name="dal">BaseModuleDAL.</param>
    /// <param name="sel">selection.</param>
    /// <returns></returns>
    private static List<BasePanelEntry> LoadStorage(BaseModuleDAL dal, BaseDAL.Selection sel)
    {
        // form a list of stuff not enabled.
        List<BasePanelEntry> storageList = new List<BasePanelEntry>();

        if (sel.IsSession)
        {
            UpdateListFromSessionInfo(dal, sel.ID, storageList);
        }
        else
        {
            UpdateListFromStudyInfo(dal, sel.ID, storageList);
        }

        return storageList;
    }

    /// <summary>
    /// Updates the storage area containing only the data values.
    /// </summary>
    /// <param name="dal">BaseModuleDAL.</param>
    /// <param name="sel">Selection.</param>
    /// <param name="storageList">storageList.</param>
    private static void UpdateStorageData(BaseModuleDAL dal,
                                          BaseDAL.Selection sel,
                                          List<BasePanelEntry> storageList)
    {
        if (sel.IsSession)
        {
            UpdateListFromSessionInfo(dal, sel.ID, storageList);
        }
        else
        {
            UpdateListFromStudyInfo(dal, sel.ID, storageList);
        }
    }

    /// <summary>
    /// Load in values for session from database.
    /// </summary>
    /// <param name="dal">BaseModuleDAL.</param>
    /// <param name="sessionID">'sessionID.</param>
    /// <param name="storageList">storageList.</param>
    private static void UpdateListFromSessionInfo(BaseModuleDAL dal, Guid sessionID, List<BasePanelEntry> storageList)
    {
        String familyName = dal.FamilyCategoryName;
        Dictionary<string, object> dbValues = dal.LoadSessionSummaryInfo(sessionID);

        InfoPanelEntry ipe;
        object curVal;
        foreach (InformationPanelHeader header in _headings)
        {
            if (!header.InSession)
            {
                // not in session, so nothing to do.
                continue;
            }

            ipe = (InfoPanelEntry)storageList.Find(p => ((InfoPanelEntry)p).Key == header.FieldName);

            // see if any remaining values to use, when these run out, then assume
            // that values are loaded.
            if (ipe == null)
            {
                ipe = new InfoPanelEntry(familyName)
                {
                    Key = header.FieldName,
                    PanelHeader = new InformationPanelHeader(header),
                    IsEnabled = false,
                    Name = MIREVEXLocalizer.TranslateString(header.FieldName)
                };
                storageList.Add(ipe);
            }
            curVal = null;

            // check for choice of map values if this is used, to map the db values
            // otherwise load into the UI.
            if (header.FieldMapping != null)
            {
                curVal = SetMappingValue(dbValues, header);
            }
            else
            {
                dbValues.TryGetValue(header.FieldName, out curVal);
            }
            if (curVal == null)
            {
                curVal = String.Empty;
            }

            ipe.RawValue = curVal;
            ipe.DisplayedValue = ipe.RawValue.ToString();
        }
    }

    /// <summary>
    /// Load in values for study from database.
    /// </summary>
    /// <param name="dal">BaseModuleDAL.</param>
    /// <param name="studyID">studyID.</param>
    /// <param name="storageList">storageList.</param>
    private static void UpdateListFromStudyInfo(BaseModuleDAL dal, Guid studyID, List<BasePanelEntry> storageList)
    {
        Dictionary<string, object> dbValues = dal.LoadStudySummaryInfo(studyID);

        InfoPanelEntry ipe;
        object curVal;

        foreach (InformationPanelHeader header in _headings)
        {
            if (!header.InStudy)
            {
                continue;
            }

            ipe = (InfoPanelEntry)storageList.Find(p => ((InfoPanelEntry)p).Key == header.FieldName);

            // see if any remaining values to use, when these run out, then assume
            // that values are loaded.
            if (ipe == null)
            {
                ipe = new InfoPanelEntry(dal.FamilyCategoryName)
                {
                    Key = header.FieldName,
                    PanelHeader = new InformationPanelHeader(header),
                    IsEnabled = false,
                    Name = MIREVEXLocalizer.TranslateString(header.FieldName)
                };
                storageList.Add(ipe);
            }
            curVal = null;
            // check for choice of map values if this is used, to map the db values
            // otherwise load into the UI.
            if (header.FieldMapping != null)
            {
                curVal = SetMappingValue(dbValues, header);
            }
            else
            {
                dbValues.TryGetValue(header.FieldName, out curVal);
            }
            if (curVal == null)
            {
                curVal = String.Empty;
            }
            ipe.RawValue = curVal;
            ipe.DisplayedValue = ipe.RawValue.ToString();
        }
    }

    /// <summary>
    /// Set the mapping value for a db values back into those stored in the ui.
    /// </summary>
    /// <param name="dbValues">Dictionary of string, object.</param>
    /// <param name="header">InformationPanelHeader.</param>
    /// <returns></returns>
    private static string SetMappingValue(Dictionary<string, object> dbValues, InformationPanelHeader header)
    {
        object curVal = null;

        BaseHistoryManager manager = header.FieldMapping.Manager;
        BaseHistoryRecord record = (BaseHistoryRecord)Activator.CreateInstance(manager.RecordType);

        foreach (string column in manager.DalColumnNames)
        {
            dbValues.TryGetValue(column, out curVal);

            record.SetField(column, curVal == null ? String.Empty : curVal.ToString());
        }
        return record.GetField(header.FieldName);
    }

    /// <summary>
    /// Extract data from EditItemsPanel.
    /// </summary>
    /// <param name="panelInfo">PanelInformation.</param>
    /// <returns></returns>
    private DataMatrix ExtractData(PanelInformation panelInfo)
    {
        List<BasePanelEntry> enabledList = FetchSortedEnabledData(panelInfo);

        DataMatrix dt = new DataMatrix();
        dt.Columns.Add(new MatrixColumn
        {
            Name = MIREVEXLocalizer.TranslateString("Description"),
            DisplayWidth = 150,
            Alignment = MatrixColumn.ColumnAlignment.Left
        }
        );
        dt.Columns.Add(new MatrixColumn
        {
            Name = MIREVEXLocalizer.TranslateString("Value"),
            DisplayWidth = 200,
            Alignment = MatrixColumn.ColumnAlignment.Right
        }
        );

        foreach (InfoPanelEntry item in enabledList)
        {
            dt.Rows.Add(new List<object> { item.Name, item.RawValue });
        }
        return dt;
    }

    /// <summary>
    /// Update database from information panel.
    /// </summary>
    /// <param name="obj">object (InformationPanelHeader).</param>
    /// <param name="updatedValue">Updated value that should be saved to disk.</param>
    /// <returns></returns>
    static private bool infoPanel_OnDataChanged(InformationPanelHeader header, object updatedValue)
    {
        bool ret = false;

        PanelInformation panelInfo = header.PanelInfo;
        BaseModuleDAL dal = panelInfo.ModuleDAL;
        BaseDAL.Selection sel = panelInfo.Selection;

        HistoryMapping mapping = header.FieldMapping;
        Dictionary<String, String> columns = new Dictionary<string, string>();

        if (mapping != null)
        {
            BaseHistoryRecord hr = (BaseHistoryRecord)updatedValue;

            // add to the history
            mapping.Manager.AddRecord(hr);
            foreach (String columnName in mapping.Manager.DalColumnNames)
            {
                columns.Add(columnName, hr.GetField(columnName).ToString());
            }
        }
        else
        {
            columns.Add(header.FieldName, updatedValue.ToString());
        }

        // send to database
        try
        {
            foreach (KeyValuePair<string, string> item in columns)
            {
                String columnName = item.Key;
                string data = item.Value;

                if (sel.IsSession)
                {
                    dal.UpdateSessionValue(sel.ID, columnName, data);
                }
                else
                {
                    dal.UpdateStudyValue(sel.ID, columnName, data);
                }
            }

            // notify UI
            foreach (KeyValuePair<string, string> item in columns)
            {
                String columnName = item.Key;
                panelInfo.NotifyDataChanged(columnName);

            }
            ret = true;

            // tell visualization that the session data has changed.
            QBaseModule.NotifyOfDataUpdated(dal);

            // update the information on the mediator that data has changed.
            if (columns.Count > 0)
            {
                Guid sessionID = dal.LoadSessionID();
                _mediator.SendMessage(new OnUserDataChangedCommand(sessionID, sel.IsSession, columns, sel.StudyIndex));
            }
        }
        catch (Exception)
        {
            // failed update to database (some field likely outside the range
            // required by the database.)
        }
        return ret;

    }
    #endregion
}

#endregion

/// <summary>
/// data corresponding to a study
/// </summary>
public class RawStudyInfo
{
    public int Index { get; set; }
    public string Name { get; set; }
    public DateTime StartTime { get; set; }
    public string OrigName { get; set; }
}

/// <summary>
/// Class representing a new study
/// </summary>
public class StudyConversionInfo
{
    public int StudyIndex;
    public String NewStudyName = String.Empty;
}

/// <summary>
/// Class representing a new session
/// </summary>
public class SessionConversionInfo
{
    public String NewSessionName = String.Empty;
    public List<StudyConversionInfo> StudyConversion = new List<StudyConversionInfo>();

}

/// <summary>
/// mapping table from old study data to new.
/// </summary>
public class StudyMapping : List<SessionConversionInfo>
{
    public static StudyMapping CreateBlankEntry(List<MIREVEX.SESObjectLibrary.StudyInfoObject> allStudies)
    {
        StudyMapping mapping = new StudyMapping();
        SessionConversionInfo sess = new SessionConversionInfo
        {
            NewSessionName = String.Empty,
            StudyConversion = new List<StudyConversionInfo>()
        };
        foreach (var item in allStudies)
        {
            StudyConversionInfo sInfo = new StudyConversionInfo
            {
                NewStudyName = String.Empty,
                StudyIndex = item.StudyTag - 1
            };
            sess.StudyConversion.Add(sInfo);
        }
        mapping.Add(sess);

        return mapping;
    }
}
}
