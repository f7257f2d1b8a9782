/*
 * Builds and maintains a table panel that lists a selection's parameters and measurements, with
 * one GDPStorageData entry per row and columns for description, an optional meter and the value.
 * Subclasses supply data access and text conversion through the abstract members. LoadStorage
 * gathers the entries, and PopulateMeasurement and PopulateParameter fill raw and displayed values
 * only where they are still null. Visibility and row order live on each entry as IsEnabled and
 * DisplayOrder; templates, drag-and-drop moves and column sorts rewrite them and then call
 * RefreshPanel to rebind the enabled rows. AddPanel must run first, since it puts the
 * PanelInformation on the panel's Tag and creates the storage that every handler reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIREVEX.CommonClasses;
using MIREVEX.BaseDAL;
using MIREVEX.Config;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Data;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.ReportDefinition;
using MIREVEX.ExportManager;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.CommonClasses.DynamicListView;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Besides the abstract members, the shared logic calls the DAL directly only for parameter
    /// text, extended filter names, the study-to-session lookup and the family type.
    /// </summary>
    public abstract class GeneralDataPanelCreator : BasePanelCreator
    {
        #region Constants

        /// <summary>
        /// Returned unchanged as the panel text, and translated when it is used as the export
        /// title.
        /// </summary>
        private const string _text = "General Data Panel";
        #region XML Tags

        /// <summary>
        /// ExtractTemplate writes one such element per enabled row and ApplyTemplate reads them
        /// back; Category holds M or P, and ID holds the enum member name.
        /// </summary>
        private const string GD_EnabledElementName = "Enabled";

        private const string GD_IDAttributeName = "ID";
        private const string GD_CategoryAttributeName = "Category";
        private const string GD_FilterAttributeName = "Filter";
        /// <summary>
        /// Also translated and used as the label prefix for meter sub-categories in
        /// UpdateCategoryName.
        /// </summary>
        private const string GD_MeterAttributeName = "Meter";
        #endregion
        private const string _icon = "GeneralDataPanel.png";
        private const string _description = "Adds a general data panel to the current layout.";

        /// <summary>
        /// Passed through the localizer whenever headers are built, both in AddPanel and on a
        /// ForceReload refresh, so the two places must stay in step.
        /// </summary>
        private const string DescriptionColumnName = "Description";
        private const string ValueColumnName = "Value";

        #endregion

        #region Derived Implementations

        protected override string IconModuleName
        {
            get { return typeof(GeneralDataPanelCreator).Namespace; }
        }

        protected override string IconName
        {
            get { return _icon; }
        }

        // For DMS this should be "Meter"
        protected abstract string MeterColumnText { get; }
        #region Data access

        /// <summary>
        /// Called with the selection's session flag and ID; each returned item becomes one
        /// measurement row.
        /// </summary>
        protected abstract List<MeasurementInfo> GetMeasurements(BaseModuleDAL dal, bool isSession, Guid ID);
        /// <summary>
        /// Always receives a session ID, because LocateParameters turns a study selection into its
        /// session ID before calling.
        /// </summary>
        protected abstract List<ParameterInfo> GetSessionParameters(BaseModuleDAL dal, Guid sessionID);
        #endregion

        #region Conversion methods

        /// <summary>
        /// The returned text is translated and becomes the row's Name, both for loaded rows and for
        /// template placeholders.
        /// </summary>
        protected abstract string GetMeasurementText(BaseModuleDAL dal, bool isSession, Guid ID, MeasurementIDs measID, FilterIDs filterID);
        /// <summary>
        /// Also called with QBaseModule.INVALID_METER_ID for system-level rows, so implementations
        /// receive that value as well.
        /// </summary>
        protected abstract string GetMeterName(BaseModuleDAL dal, int meterID);
        /// <summary>
        /// Called only for session selections, and only while an entry's RawValue is still null.
        /// </summary>
        protected abstract object GetSessionMeasurementValue(BaseModuleDAL dal, Guid ID, MeasurementIDs measID, int meterID, FilterIDs filterID);
        /// <summary>
        /// Called for any selection that is not a session, and only while an entry's RawValue is
        /// still null.
        /// </summary>
        protected abstract object GetStudyMeasurementValue(BaseModuleDAL dal, Guid ID, MeasurementIDs measID, int meterID, FilterIDs filterID);
        /// <summary>
        /// PopulateMeasurement discards the ref dataValue output; only the returned string is
        /// shown.
        /// </summary>
        protected abstract string BuildMeasurementValue(BaseModuleDAL dal, bool isStudy, Guid ID, MeasurementIDs measID, object rawValue, ref object dataValue);
        /// <summary>
        /// PopulateParameter shows a null result as --.
        /// </summary>
        protected abstract string BuildParameterValue(BaseModuleDAL dal, bool isStudy, Guid ID, ParameterIDs parmID, int meterID, object parmValue);
        #endregion

        #endregion

        #region Toolbar definition

        /// <summary>
        /// Added to every panel in AddPanel; panel_OnToolbarButtonPressed handles only ExportData.
        /// </summary>
        public ToolbarButton[] MyButtons = {
			ToolbarButton.ExportData 
		};

        #endregion

        #region Display-specific methods

        /// <summary>
        /// Returns the text to be displayed (localized) for this panel creator.
        /// </summary>
        /// <param name="dal">The API object for the module being used.</param>
        /// <param name="sel">The currently active selection.</param>
        /// <returns>The localized text to display for this panel.</returns>
        public override string GetText(BaseModuleDAL dal, Selection sel)
        {
            return _text;
        }

        /// <summary>
        /// Returns a description for this panel.
        /// </summary>
        /// <param name="dal">The API object for the module being used.</param>
        /// <param name="sel">The currently active selection.</param>
        /// <returns>The panel description.</returns>
        public override string GetPanelDescription(BaseModuleDAL dal, Selection sel)
        {
            return _description;
        }

        /// <summary>
        /// Returns whether this panel can be opened given the active module and active selection.
        /// </summary>
        /// <param name="dal">The API object for the module being used.</param>
        /// <param name="sel">The currently active selection.</param>
        /// <returns>True if this panel can be opened, False if not.</returns>
        public override bool CanAddPanel(BaseModuleDAL dal, Selection sel)
        {
            return true;
        }

        /// <summary>
        /// Adds this panel to the current creator, returning the panel infromation
        /// gathered.
        /// </summary>
        /// <param name="panelInfo">An empty panel information object to use for storing
        /// the results of this method.</param>
        public override void AddPanel(PanelInformation panelInfo)
        {
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;

            #region Create a panel and assign default storage.

            // Tag carries panelInfo so the event handlers, which receive only the panel, can reach
            // the DAL, selection and storage.
            TablePanel panel = new TablePanel();
            panel.Tag = panelInfo;

            panel.AllowColumnSorting = true;
            // Sorting does not reorder the view directly: panel_OnColumnSorted renumbers
            // DisplayOrder and then refreshes.
            panel.OnColumnSorted += new TablePanel.ColumnSortedDelegate(panel_OnColumnSorted);

            // Add in the toolbar to the panel
            ToolbarButtonManager.AddButtonList(panel, MyButtons);

            // Add in the toolbar functionality to this panel.
            panel.OnToolbarButtonPressed += new OnToolbarButtonPressedDelegate(panel_OnToolbarButtonPressed);

            // From here on every method reads entries through panelInfo.Storage, so this
            // assignment must come before any handler fires.
            PanelStorageCollection storage = new PanelStorageCollection(panelInfo);
            panelInfo.Storage = storage;
            // Loaded entries all start disabled, so AddPanel itself binds no visible rows; a
            // template or refresh decides which rows appear.
            List<BasePanelEntry> entry = LoadStorage(dal, sel);

            #endregion

            panel.HeaderText = MakeHeaderText(panelInfo.SessionName, panelInfo.Title, string.Empty);
            panel.FamilyType = dal.FamilyType;

            #region Add column headers

            // Bindings name GDPStorageData properties. The meter column is optional and sits
            // between description and value, which is why column indexes are adjusted in
            // panel_OnColumnSorted and ExtractData.
            panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString(DescriptionColumnName), 150, TableColumnAlignment.Left, new Binding("Name")));
            if (!string.IsNullOrEmpty(MeterColumnText))
            {
                panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString(MeterColumnText), 150, TableColumnAlignment.Center, new Binding("MeterName")));
            }
            panel.AddColumn(new TableColumnDefinition(MIREVEXLocalizer.TranslateString(ValueColumnName), 150, TableColumnAlignment.Right, new Binding("DisplayedValue")));
            storage.SetStorage(entry, panelInfo.Title);
            // CleanupPanel, RefreshPanel, export and reporting all cast this back to TablePanel.
            panelInfo.WorkingPanel = panel;

            #endregion

            #region Add event handling

            // Row drags are handled by panel_OnItemsMoved, which rewrites DisplayOrder values
            // rather than moving items in the view.
            panel.OnItemsMoved += new TablePanel.MoveItemsDelegate(panel_OnItemsMoved);
            panel.CanReorderRows = true;

            #endregion
        }

        /// <summary>
        /// Cleans up the given creator panel, if needed, or at the very least informs the creator
        /// that it is being cleaned up/closed.
        /// </summary>
        /// <param name="panelInfo">The panel information for this creator.</param>
        public override void CleanupPanel(PanelInformation panelInfo)
        {
            // The cast assumes the working panel is the TablePanel set up by AddPanel.
            TablePanel tPanel = (TablePanel)panelInfo.WorkingPanel;
            tPanel.ClearColumns();
            BaseCleanup(panelInfo);
        }

        /// <summary>
        /// Rebinds the enabled entries in display order. ForceReload also relabels the columns and
        /// rebuilds storage from the DAL, carrying each entry's enabled flag over by key; other
        /// modes reuse the stored entries and rebuild only displayed text. Always returns false.
        /// </summary>
        public override bool RefreshPanel(PanelInformation panelInfo, RefreshPanelMode refreshMode)
        {
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            TablePanel tPanel = (TablePanel)panelInfo.WorkingPanel;
            PanelStorageCollection storage = panelInfo.Storage;

            List<GDPStorageData> trueEntries = new List<GDPStorageData>();
            // Filled only on ForceReload; in other modes it stays empty, so the lookup in the loop
            // below changes nothing.
            Dictionary<string, bool> keyTable = new Dictionary<string, bool>();
            if (refreshMode == RefreshPanelMode.ForceReload)
            {
                List<string> columnNames = new List<string>();
                columnNames.Add(MIREVEXLocalizer.TranslateString(DescriptionColumnName));
                if (!string.IsNullOrEmpty(MeterColumnText))
                {
                    columnNames.Add(MIREVEXLocalizer.TranslateString(MeterColumnText));
                }
                columnNames.Add(MIREVEXLocalizer.TranslateString(ValueColumnName));
                tPanel.UpdateColumnNames(columnNames.ToArray());

                //Recompute the entire storage, forcing all data to be recomputed.
                foreach (BasePanelEntry bpeEntry in storage.PanelEntries)
                {
                    GDPStorageData gdp = bpeEntry as GDPStorageData;
                    if (gdp != null)
                    {
                        // The snapshot is taken before storage is replaced, because the fresh
                        // entries from LoadStorage all start disabled.
                        keyTable[gdp.GetKeyName()] = gdp.IsEnabled;
                    }
                }

                List<BasePanelEntry> newEntries = LoadStorage(dal, sel);
                storage.ClearPanelEntries();
                storage.SetStorage(newEntries, panelInfo.Title);
            }

            int lastCatIndex = -1;
            List<BasePanelEntry> be = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(GDPStorageData));
            foreach (GDPStorageData gdp in be)
            {
                // Clearing DisplayedValue on valid entries makes the populate step rebuild the
                // text from the cached RawValue without fetching again. Entries with IsValid
                // false, such as template placeholders showing --, keep their text.
                if (refreshMode != RefreshPanelMode.ForceReload && gdp.IsValid == true)
                {
                    gdp.DisplayedValue = null;
                }

                bool isEnabled = gdp.IsEnabled;
                // When the key is missing, TryGetValue writes false into isEnabled, but that value
                // is applied only on a hit.
                if (keyTable.TryGetValue(gdp.GetKeyName(), out isEnabled))
                {
                    gdp.IsEnabled = isEnabled;
                }

                if (gdp.IsEnabled)
                {
                    trueEntries.Add(gdp);
                    lastCatIndex = Math.Max(lastCatIndex, gdp.DisplayOrder);
                }
                else
                {
                    // Disabled entries lose their position, so an entry enabled later is appended
                    // after the current last row.
                    gdp.DisplayOrder = -1;
                }
            }

            // Now every entry has a display order;  Fix any that are -1
            foreach (GDPStorageData gdp in trueEntries)
            {
                // Example: enabled orders 0, 1, -1, -1 leave lastCatIndex at 1, so the two
                // unordered entries become 2 and 3, in list order.
                if (gdp.DisplayOrder == -1)
                {
                    gdp.DisplayOrder = ++lastCatIndex;
                }
            }

            // Uses GDPStorageData's default comparison, and the list is bound to the table in the
            // order that comparison produces.
            trueEntries.Sort();

            // Data has already been populated at this point, so perform post-processing directly.
            foreach (GDPStorageData gdp in trueEntries)
            {
                if (gdp.IsMeasurement)
                {
                    PopulateMeasurement(dal, sel, gdp);
                }
                else
                {
                    PopulateParameter(dal, sel, gdp);
                }
            }

            tPanel.HeaderText = MakeHeaderText(panelInfo.SessionName, storage.Title, string.Empty);
            tPanel.BindData(trueEntries);
            return false;
        }

        #endregion

        #region Track data methods

        /// <summary>
        /// Extracts the template dealing specifically with this creator, placing it in the
        /// given parent node.
        /// </summary>
        /// <param name="node">The Template node to place this creator's specialized block into.</param>
        /// <param name="panelInfo">The panel information for this creator.</param>
        public override void ExtractTemplate(XmlWriter writer, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // A null storage or writer writes nothing at all, not even the base block.
            PanelStorageCollection storage = panelInfo.Storage;
            if (storage == null || writer == null)
            {
                return;
            }
            // Only enabled rows are written, in sorted order, so element order records the display
            // order that ApplyTemplate restores.
            List<GDPStorageData> trueEntries = FetchSortedEnabledData(panelInfo);
            BaseExtractTemplate(writer, storage.Title);

            foreach (GDPStorageData gdp in trueEntries)
            {
                writer.WriteStartElement(GD_EnabledElementName);
                writer.WriteAttributeString(GD_CategoryAttributeName, gdp.IsMeasurement ? "M" : "P");
                // IDs are written as enum member names rather than numbers; ApplyTemplate parses
                // them back with Enum.Parse.
                writer.WriteAttributeString(GD_IDAttributeName, gdp.IsMeasurement ? ((MeasurementIDs)gdp.ID).ToString() : ((ParameterIDs)gdp.ID).ToString());
                // INVALID_METER_ID is written as an empty attribute, and ApplyTemplate reads an
                // empty value back as INVALID_METER_ID.
                writer.WriteAttributeString(GD_MeterAttributeName, gdp.Meter == QBaseModule.INVALID_METER_ID ? string.Empty : gdp.Meter.ToString());
                writer.WriteAttributeString(GD_FilterAttributeName, gdp.Filter.ToString());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Applies the given template to this creator, using the given parent node.
        /// </summary>
        /// <param name="node">The template block that has this creator's information.</param>
        /// <param name="panelInfo">The panel information for this creator.</param>
        public override bool ApplyTemplate(XmlElement node, PanelInformation panelInfo, bool isLocalTemplate)
        {
            // Returns false only for a null node or panelInfo; otherwise it returns true after the
            // refresh.
            if (node == null || panelInfo == null)
            {
                return false;
            }

            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            PanelStorageCollection storage = panelInfo.Storage;
            List<BasePanelEntry> bpeEntries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(GDPStorageData));
            Dictionary<string, GDPStorageData> keyTable = new Dictionary<string, GDPStorageData>();

            // Load up each parameter/measurement and verify that it's in the panel after we apply this,
            // initializing the display order to -1 for now.
            foreach (GDPStorageData gdp in bpeEntries)
            {
                // Every existing entry is switched off and its text cleared first, so only rows
                // named in the template end up enabled.
                gdp.IsEnabled = false;
                gdp.DisplayedValue = null;
                // Dictionary.Add throws if two entries share a key name. Matching below only works
                // if GetKeyName produces the same Category:Meter:Filter:ID layout that is built
                // for keyName.
                keyTable.Add(gdp.GetKeyName(), gdp);
            }

            BaseApplyTemplate(node, storage);

            // Start parsing the tracks we have.
            XmlNodeList gdpList = node.SelectNodes(GD_EnabledElementName);

            int curDisplayOrder = 0;
            foreach (XmlElement itrNode in gdpList)
            {
                string meterNumStr = string.Empty;

                XmlAttribute meterAttribute = itrNode.Attributes[GD_MeterAttributeName];
                if (meterAttribute != null && !string.IsNullOrEmpty(meterAttribute.Value))
                {
                    meterNumStr = meterAttribute.Value;
                }

                // A missing or empty Filter falls back to the name of INVALID_FILTER_ID, while a
                // missing Meter stays empty, so the key keeps the form that ExtractTemplate wrote.
                string filterIDStr = QBaseModule.INVALID_FILTER_ID.ToString();
                XmlAttribute filterIDAttribute = itrNode.Attributes[GD_FilterAttributeName];
                if (filterIDAttribute != null && !string.IsNullOrEmpty(filterIDAttribute.Value))
                {
                    filterIDStr = filterIDAttribute.Value;
                }

                // ID and Category are required: if either is missing, Attributes returns null and
                // reading Value throws.
                string parmID = itrNode.Attributes[GD_IDAttributeName].Value;
                string typeStr = itrNode.Attributes[GD_CategoryAttributeName].Value;
                // Example: a measurement with no meter gives M, an empty meter part, the filter
                // name and the measurement name, joined by colons.
                string keyName = string.Format("{0}:{1}:{2}:{3}", typeStr, meterNumStr, filterIDStr, parmID);

                GDPStorageData gdp = null;
                keyTable.TryGetValue(keyName, out gdp);

                // No stored entry matches, so a placeholder row is built from the template alone.
                if (gdp == null)
                {
                    // Map the on/off state based on the results last time, initializing the display order to reflect the position
                    // in the linear list given by the template.
                    int meterNum = string.IsNullOrEmpty(meterNumStr) ? QBaseModule.INVALID_METER_ID : Convert.ToInt32(meterNumStr);
                    // Enum.Parse throws ArgumentException for a filter name that FilterIDs does
                    // not define. The ID parses below behave the same way, and Convert.ToInt32
                    // above throws on a non-numeric meter.
                    FilterIDs filterID = (FilterIDs)Enum.Parse(typeof(FilterIDs), filterIDStr);
                    int parmIDInt = 0;
                    string parmName = string.Empty;
                    if (typeStr == "M")
                    {
                        parmIDInt = (int)Enum.Parse(typeof(MeasurementIDs), parmID);
                        parmName = MIREVEXLocalizer.TranslateString(GetMeasurementText(dal, sel.IsSession, sel.ID, (MeasurementIDs)parmIDInt, filterID));
                    }
                    else
                    {
                        parmIDInt = (int)Enum.Parse(typeof(ParameterIDs), parmID);
                        parmName = MIREVEXLocalizer.TranslateString(dal.GetParameterText((ParameterIDs)parmIDInt));
                    }

                    // The placeholder is marked invalid and holds -- as both raw and displayed
                    // value, so later refreshes keep showing -- without fetching. It stays
                    // enabled, so ExtractTemplate writes it again, until a ForceReload replaces
                    // storage.
                    gdp = new GDPStorageData()
                    {
                        IsValid = false,
                        IsEnabled = true,
                        IsMeasurement = (typeStr == "M"),
                        ID = parmIDInt,
                        Meter = meterNum,
                        MeterName = GetMeterName(dal, meterNum),
                        Filter = filterID,
                        FilterName = (int)filterID >= 0 ? dal.GetExtendedFilterName(filterID) : string.Empty,
                        Name = parmName,
                        RawValue = "--",
                        DisplayedValue = "--",
                        DisplayOrder = -1
                    };
                    // Registers the new entry with the storage collection's property-changed
                    // handling before it is added to the entries.
                    storage.SetPropertyChangedEvent(gdp, true);
                    UpdateCategoryName(gdp, typeStr == "M" ? MIREVEXLocalizer.TranslateString("Measurements") : MIREVEXLocalizer.TranslateString("Parameters"));

                    storage.PanelEntries.Add(gdp);
                    // Recorded so that a repeated element later in the template reuses this entry
                    // instead of adding another.
                    keyTable.Add(keyName, gdp);
                }

                // Template position becomes display order: the first element gets 0, the next 1,
                // and so on; a repeated element takes its later position.
                gdp.DisplayOrder = curDisplayOrder++;
                gdp.IsEnabled = true;
            }

            // ForceRefresh keeps the current storage and the enabled flags just set, and rebuilds
            // text only for valid entries.
            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
            return true;
        }
        #endregion

        #region Report definition methods

        /// <summary>
        /// Copies rows in the order the table currently shows them, including the raw values, meter
        /// and filter details that the table does not display.
        /// </summary>
        public override BaseReportSection CreateReportSection(PanelInformation panelInfo, double maxWidth, double maxHeight)
        {
            GeneralDataPanelReportSection section = new GeneralDataPanelReportSection();
            TablePanel tPanel = (TablePanel)panelInfo.WorkingPanel;
            IEnumerable itrItems = tPanel.GetItemsAsDisplayed();
            foreach (GDPStorageData gdp in itrItems)
            {
                section.AddRecord(gdp.IsMeasurement, gdp.ID, gdp.Name, gdp.Meter, gdp.MeterName,
                                  gdp.Filter, gdp.FilterName, gdp.RawValue, gdp.DisplayedValue);
            }
            return section;
        }
        #endregion

        #region Export-specific methods

        /// <summary>
        /// The sheet name is the panel's header text, and the contents come from ExtractData, the
        /// same data the toolbar export uses.
        /// </summary>
        public override ExportEntry CreateExportEntry(PanelInformation panelInfo)
        {
            DataMatrix data = ExtractData(panelInfo);
            String sheetName = ((TablePanel)(panelInfo.WorkingPanel)).HeaderText;
            ExportEntry ee = new ExportEntry(sheetName, string.Empty, data);

            return ee;
        }
        #endregion

        /// <summary>
        /// Fills a saved report section from freshly loaded storage rather than from an open panel,
        /// matching each report entry to a stored entry by a key built in the same
        /// Category:Meter:Filter:ID form.
        /// </summary>
        public override void PopulateReportSection(BaseReportSection brs, BaseModuleDAL dal, Selection sel)
        {
            GeneralDataPanelReportSection gdprs = (GeneralDataPanelReportSection)brs;

            // LoadStorage returns only GDPStorageData entries, with their values already
            // populated, so the cast in the loop holds and no populate step is needed here.
            List<BasePanelEntry> storedData = LoadStorage(dal, sel);
            Dictionary<string, GDPStorageData> idTable = new Dictionary<string, GDPStorageData>();
            foreach (GDPStorageData gdps in storedData)
            {
                gdps.IsEnabled = false;
                idTable.Add(gdps.GetKeyName(), gdps);
            }

            foreach (GeneralDataPanelReportSection.ReportEntry gdpre in gdprs.Storage)
            {
                // A null or -1 meter becomes an empty part, and a null or NotSpecified filter
                // becomes NotSpecified, so these keys line up with keys of entries loaded from the
                // DAL.
                string parmKey = string.Format("{0}:{1}:{2}:{3}", gdpre.IsMeasurement ? "M" : "P",
                    (gdpre.Meter == null || Convert.ToInt32(gdpre.Meter) == -1) ? string.Empty : gdpre.Meter.ToString(),
                    (gdpre.Filter == null || Convert.ToInt32(gdpre.Filter) == (int)FilterIDs.NotSpecified) ? FilterIDs.NotSpecified.ToString() : gdpre.Filter.ToString(),
                    gdpre.IsMeasurement ? ((MeasurementIDs)gdpre.ID).ToString() : ((ParameterIDs)gdpre.ID).ToString());

                GDPStorageData gdps = null;
                idTable.TryGetValue(parmKey, out gdps);

                if (gdps != null)
                {
                    gdpre.Name = gdps.Name;
                    gdpre.RawValue = gdps.RawValue;
                    gdpre.DisplayedValue = gdps.DisplayedValue;
                }
                else
                {
                    // Entries that no longer exist in the data keep their stored name and raw
                    // value but show --.
                    gdpre.DisplayedValue = "--";
                }
            }
        }

        #region Event methods

        /// <summary>
        /// Rewrites DisplayOrder values for a drag-and-drop move and then refreshes. A null
        /// staticObject means the row was dropped after the last row; equal orders change nothing
        /// but still trigger the refresh.
        /// </summary>
        private void panel_OnItemsMoved(TablePanel panel, object movedObject, object staticObject)
        {
            PanelInformation panelInfo = panel.Tag as PanelInformation;
            BaseModuleDAL dal = panelInfo.ModuleDAL;
            Selection sel = panelInfo.Selection;
            PanelStorageCollection storage = panelInfo.Storage;

            GDPStorageData movedEntry = (GDPStorageData)movedObject;
            GDPStorageData staticEntry = (GDPStorageData)staticObject;

            List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(GDPStorageData));
            int maxDisplayOrder = -1;
            if (staticEntry == null)
            {
                // Shift everything below it up, and push it to the end
                foreach (GDPStorageData gdp in entries)
                {
                    // Example: with orders 0 to 3, moving the row at 1 to the end shifts 2 and 3
                    // to 1 and 2, maxDisplayOrder becomes 2, and the moved row gets 3.
                    if (gdp.IsEnabled && gdp.DisplayOrder > movedEntry.DisplayOrder)
                    {
                        gdp.DisplayOrder -= 1;
                        maxDisplayOrder = Math.Max(maxDisplayOrder, gdp.DisplayOrder);
                    }
                }
                // Math.Max keeps the moved row's own order when no enabled row came after it, so
                // dropping the last row at the end leaves it unchanged.
                movedEntry.DisplayOrder = Math.Max(maxDisplayOrder + 1, movedEntry.DisplayOrder);
            }
            else if (movedEntry.DisplayOrder != staticEntry.DisplayOrder)
            {
                // Shift everything below the static entry down by one, move the other one between.
                int staticDisplayOrder = staticEntry.DisplayOrder;
                foreach (GDPStorageData gdp in entries)
                {
                    // The moved row is shifted too when its order is at or above the target's, and
                    // is overwritten right after. Example: moving the row at 3 before the row at 1
                    // turns 1, 2, 3 into 2, 3, 4, then the moved row takes 1.
                    if (gdp.IsEnabled && gdp.DisplayOrder >= staticEntry.DisplayOrder)
                    {
                        gdp.DisplayOrder = gdp.DisplayOrder + 1;
                    }
                }
                movedEntry.DisplayOrder = staticDisplayOrder;
            }

            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
        }

        /// <summary>
        /// Called when a column is sorted in the panel.  This method uses various UI/display-related
        /// properties on the column that was sorted to determine how to sort the rows using the data
        /// to sort on.  The original data to sort is in the row class being bound to.
        /// </summary>
        /// <param name="panel">The panel the sorted column is on.</param>
        /// <param name="columnIndex">The 0-based index of the column being sorted on.</param>
        /// <param name="isAscending">True if sorting should move the smallest value to the beginning,
        /// False if it should move it to the end (so that the largest value is at the beginning).</param>
        private void panel_OnColumnSorted(TablePanel panel, int columnIndex, bool isAscending)
        {
            PanelInformation panelInfo = panel.Tag as PanelInformation;
            
            PanelStorageCollection storage = panelInfo.Storage;
            List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(GDPStorageData));

            // Only enabled rows are renumbered; disabled rows keep whatever order they had.
            List<GDPStorageData> enabledData = new List<GDPStorageData>();
            foreach (GDPStorageData gdp in entries)
            {
                if (gdp.IsEnabled)
                {
                    enabledData.Add(gdp);
                }
            }
            // Maps the visible column to the sorter's field. Without a meter column, visible
            // column 1 is the value, so index 2 is passed to reach DisplayedValue; with a meter
            // column the indexes already match.
            int dataColumnIndex = (string.IsNullOrEmpty(MeterColumnText) && columnIndex >= 1) ? columnIndex + 1 : columnIndex;
            enabledData.Sort(new EnabledDataSorter(dataColumnIndex, isAscending));

            // Once the data is sorted, fix the display order for each entry, bringing them all up to the beginning
            // of the display order in the new, sorted state.
            int displayOrder = 0;
            foreach (GDPStorageData gdp in enabledData)
            {
                gdp.DisplayOrder = displayOrder++;
            }

            RefreshPanel(panelInfo, RefreshPanelMode.ForceRefresh);
        }

        /// <summary>
        /// Takes and extracts all of the raw data from this panel into a new DataMatrix object.
        /// </summary>
        /// <param name="panelInfo">The panel to extract the data from.</param>
        /// <returns>The newly recreated data matrix.</returns>
        private DataMatrix ExtractData(PanelInformation panelInfo)
        {
            DataMatrix dm = new DataMatrix();
            TablePanel tp = (TablePanel)panelInfo.WorkingPanel;
            TableColumnDefinition[] parentCols = tp.GetColumns();
            for (int i = 0; i < parentCols.Length; i++)
            {
                TableColumnDefinition tcd = parentCols[i];
                // Alignment follows position, matching the layout AddPanel builds: the first
                // column is left-aligned, the last right-aligned, and anything between is
                // centered.
                MatrixColumn.ColumnAlignment align = MatrixColumn.ColumnAlignment.Center;
                if (i == 0)
                {
                    align = MatrixColumn.ColumnAlignment.Left;
                }
                else if (i == parentCols.Length - 1)
                {
                    align = MatrixColumn.ColumnAlignment.Right;
                }

                MatrixColumn mc = new MatrixColumn()
                {
                    Name = tcd.HeaderName,
                    DisplayWidth = 150,
                    Alignment = align
                };
                dm.Columns.Add(mc);
            }

            // Rows follow the table's displayed order, and the meter cell is added under the same
            // condition as the meter column, so cells stay aligned with the headers.
            IEnumerable itrItems = tp.GetItemsAsDisplayed();
            foreach (GDPStorageData gdp in itrItems)
            {
                List<object> row = new List<object>() { gdp.Name };
                if (!string.IsNullOrEmpty(MeterColumnText))
                {
                    row.Add(gdp.MeterName);
                }
                row.Add(gdp.DisplayedValue);
                dm.Rows.Add(row);
            }
            return dm;
        }

        /// <summary>
        /// Takes a PanelInformation object and extracts all of the data for the panel that has
        /// been enabled, sorted by display order, ready for usage.
        /// </summary>
        /// <param name="panelInfo">The panel to fetch the entries for.</param>
        /// <returns>A sorted list of enabled entries.</returns>
        private static List<GDPStorageData> FetchSortedEnabledData(PanelInformation panelInfo)
        {
            PanelStorageCollection storage = panelInfo.Storage;
            List<BasePanelEntry> entries = BasePanelEntry.LoadAllFromType(storage.PanelEntries, typeof(GDPStorageData));
            List<GDPStorageData> trueEntries = new List<GDPStorageData>();
            foreach (GDPStorageData gdp in entries)
            {
                if (gdp.IsEnabled)
                {
                    trueEntries.Add(gdp);
                }
            }

            trueEntries.Sort();
            return trueEntries;
        }

        /// <summary>
        /// Builds fresh entries from the DAL, parameters first and then measurements, all disabled
        /// and with their values already populated.
        /// </summary>
        private List<BasePanelEntry> LoadStorage(BaseModuleDAL dal, Selection sel)
        {
            List<BasePanelEntry> newEntries = new List<BasePanelEntry>();

            newEntries.AddRange(LocateParameters(dal, sel));
            newEntries.AddRange(LocateMeasurements(dal, sel));

            return newEntries;
        }

        /// <summary>
        /// Creates one row per item from GetMeasurements. RawValue and DisplayedValue start null,
        /// so PopulateMeasurement both fetches and formats them.
        /// </summary>
        private List<BasePanelEntry> LocateMeasurements(BaseModuleDAL dal, Selection sel)
        {
            Guid ID = sel.ID;
            List<BasePanelEntry> newEntries = new List<BasePanelEntry>();

            List<MeasurementInfo> infos = GetMeasurements(dal, sel.IsSession, sel.ID);
            foreach (MeasurementInfo mi in infos)
            {
                var gdps = new GDPStorageData()
                {
                    IsEnabled = false,
                    IsMeasurement = true,
                    ID = (int)mi.ID,
                    Meter = mi.Meter,
                    MeterName = GetMeterName(dal, mi.Meter),
                    Filter = mi.Filter,
                    FilterName = (int)mi.Filter >= 0 ? dal.GetExtendedFilterName(mi.Filter) : string.Empty,
                    Name = MIREVEXLocalizer.TranslateString(GetMeasurementText(dal, sel.IsSession, sel.ID, mi.ID, mi.Filter)),
                    RawValue = null, DisplayedValue = null,
                    DisplayOrder = -1
                };

                UpdateCategoryName(gdps, MIREVEXLocalizer.TranslateString("Measurements"));

                PopulateMeasurement(dal, sel, gdps);

                newEntries.Add(gdps);
            }
            return newEntries;
        }

        /// <summary>
        /// Fills only what is missing: RawValue is fetched when null and DisplayedValue is built
        /// when null. Callers force a rebuild of the text by nulling DisplayedValue, and a refetch
        /// by nulling RawValue.
        /// </summary>
        private void PopulateMeasurement(BaseModuleDAL dal, Selection sel, GDPStorageData gdps)
        {
            MeasurementIDs measID = (MeasurementIDs)gdps.ID;
            int meterID = gdps.Meter;
            FilterIDs filterID = gdps.Filter;

            if (gdps.RawValue == null)
            {
                // Session selections use the session fetch; any other selection uses the study
                // fetch.
                gdps.RawValue = sel.IsSession ?
                    GetSessionMeasurementValue(dal, sel.ID, (MeasurementIDs)gdps.ID, gdps.Meter, gdps.Filter) :
                    GetStudyMeasurementValue(dal, sel.ID, (MeasurementIDs)gdps.ID, gdps.Meter, gdps.Filter);
            }

            if (gdps.DisplayedValue == null)
            {
                // The ref output is not read after the call.
                object actualDisplayedValue = null;
                gdps.DisplayedValue = BuildMeasurementValue(dal, sel.IsStudy, sel.ID, measID, gdps.RawValue, ref actualDisplayedValue);
            }
        }

        /// <summary>
        /// Parameters are read per session, so a study selection is first turned into its session
        /// ID. Each raw value comes straight from ParameterInfo, and the filter is always
        /// NotSpecified with no filter name, which gives a two-level category.
        /// </summary>
        private List<BasePanelEntry> LocateParameters(BaseModuleDAL dal, Selection sel)
        {
            Guid ID = sel.ID;
            if (sel.IsStudy)
            {
                ID = dal.LoadSessionIDFromStudyID(sel.ID);
            }

            List<BasePanelEntry> newEntries = new List<BasePanelEntry>();

            List<ParameterInfo> infos = GetSessionParameters(dal, ID);
            foreach (ParameterInfo pi in infos)
            {
                GDPStorageData gdps = new GDPStorageData()
                {
                    IsEnabled = false,
                    IsMeasurement = false,
                    ID = (int)pi.ID,
                    Meter = pi.Meter,
                    MeterName = GetMeterName(dal, pi.Meter),
                    Filter = FilterIDs.NotSpecified,
                    FilterName = string.Empty,
                    Name = MIREVEXLocalizer.TranslateString(dal.GetParameterText(pi.ID)),
                    RawValue = pi.Value,
                    DisplayedValue = null
                };
                UpdateCategoryName(gdps, MIREVEXLocalizer.TranslateString("Parameters"));

                PopulateParameter(dal, sel, gdps);
                newEntries.Add(gdps);
            }
            return newEntries;
        }

        /// <summary>
        /// Formats only when DisplayedValue is null; a null result from BuildParameterValue is
        /// shown as --.
        /// </summary>
        private void PopulateParameter(BaseModuleDAL dal, Selection sel, GDPStorageData gdps)
        {
            if (gdps.DisplayedValue == null)
            {
                ParameterIDs iParmID = (ParameterIDs)gdps.ID;
                int meterID = gdps.Meter;
                object rawParm = gdps.RawValue;

                gdps.DisplayedValue = BuildParameterValue(dal, sel.IsStudy, sel.ID, iParmID, meterID, rawParm) ?? "--";
            }
        }

        /// <summary>
        /// Sets the category path: trailingTitle at the top, then System for INVALID_METER_ID or
        /// the translated Meter label plus the meter name, and a third filter level only when
        /// FilterName is not empty. Example: a metered measurement with no filter name gets two
        /// levels, Measurements and then Meter followed by the meter name.
        /// </summary>
        private void UpdateCategoryName(GDPStorageData gdp, string trailingTitle)
        {
            string topLvlCategory = trailingTitle;
            string subLvlCategory = gdp.Meter == QBaseModule.INVALID_METER_ID ? MIREVEXLocalizer.TranslateString("System") : MIREVEXLocalizer.TranslateString(GD_MeterAttributeName) + " " + gdp.MeterName;

            gdp.CategoryLevels = !string.IsNullOrEmpty(gdp.FilterName) ?
                new string[] { topLvlCategory, subLvlCategory, gdp.GenerateForcedSortingCategoryName((int)gdp.Filter, gdp.FilterName) } :
                new string[] { topLvlCategory, subLvlCategory };
        }

        /// <summary>
        /// Called when a button on the toolbar for a given panel is pressed.
        /// </summary>
        /// <param name="panel">The panel whose button was pressed.</param>
        /// <param name="eventArgs">Any event parameters associated with the event.</param>
        private void panel_OnToolbarButtonPressed(IToolbarSupported panel, ToolbarButtonPressedEventArgs eventArgs)
        {
            // The cast relies on AddPanel having set Tag. Buttons other than ExportData fall
            // through the switch without effect.
            PanelInformation panelInfo = (PanelInformation)panel.Tag;

            switch (eventArgs.Button)
            {
                case ToolbarButton.ExportData:
                    {
                        DataMatrix data = ExtractData(panelInfo);

                        // Unlike GetText, which returns the raw text, the export title is
                        // translated.
                        ExportData(data, MIREVEXLocalizer.TranslateString(_text));
                        break;
                    }
            }
        }
        #endregion
    }

    /// <summary>
    /// Orders GDPStorageData rows by one text field, ignoring case, for column sorting.
    /// </summary>
    public class EnabledDataSorter : IComparer<GDPStorageData>
    {
        private bool _isAscending;
        private int _columnIndex;

        public EnabledDataSorter(int columnIndex, bool isAscending)
        {
            _isAscending = isAscending;
            _columnIndex = columnIndex;
        }

        #region IComparer<GDPStorageData> Members

        /// <summary>
        /// Null or empty values sort before any text when ascending and after it when descending.
        /// Values are compared as strings, so 10 sorts before 9.
        /// </summary>
        int IComparer<GDPStorageData>.Compare(GDPStorageData x, GDPStorageData y)
        {
            string xData = FindData(x);
            string yData = FindData(y);
            int result = 0;
            if (String.IsNullOrEmpty(xData) && String.IsNullOrEmpty(yData))
            {
                result = 0;
            }
            else if (String.IsNullOrEmpty(xData))
            {
                result = -1;
            }
            else if (String.IsNullOrEmpty(yData))
            {
                result = 1;
            }
            else
            {
                result = string.Compare(xData, yData, true);
            }

            if (!_isAscending)
            {
                result = -result;
            }
            return result;
        }

        /// <summary>
        /// Index 0 selects Name, 1 selects MeterName, and any other index selects DisplayedValue.
        /// Callers pass an index already adjusted for a missing meter column.
        /// </summary>
        private string FindData(GDPStorageData gds)
        {
            switch (_columnIndex)
            {
                case 0:
                    return gds.Name;

                case 1:
                    return gds.MeterName;

                default:
                    return gds.DisplayedValue;
            }
        }
        #endregion
    }
}
