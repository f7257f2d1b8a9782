/*
 * Lists panel layout templates for the device model reported by an IManageTemplates worker, and
 * lets the user save the current layout as a template, apply, delete, import or export one, and
 * choose the default. The list is an ObservableCollection bound to lvTemplates. RefreshTemplates
 * fills it on Loaded: the system template entry goes first, then each *.xml file in the templates
 * folder whose header model type matches the selected device. Entries are added and removed by
 * case-insensitive template name. The single-argument add and remove helpers move onto the UI
 * thread through the Dispatcher before they touch the collection. Button handlers check for a
 * selection, do the file work and show any exception in a message box instead of rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;   // For OpenFileDialog.

using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.QPanelManager
{
    //-----------------------------------------------------------------
    // Handles switching panels.
    public delegate void PanelSelectedEventHandler(object sender, PanelSelectedEventArgs e);

    //-----------------------------------------------------------------
    internal interface IManageTemplates
    {
        /// <summary>
        /// Device model used both to build the window caption and to filter templates by the
        /// ModelType in each file header.
        /// </summary>
        DeviceModelTypes SelectedDevice { get; }

        /// <summary>
        /// Compared case-sensitively against each entry name when the list is filled. Reset sets it
        /// to SystemTemplateName, and deleting the default template's file sets it to an empty
        /// string.
        /// </summary>
        string DefaultTemplateName { get; set; }
        /// <summary>
        /// XML text applied when the system entry is chosen, because that entry has no file of its
        /// own to read.
        /// </summary>
        string SystemTemplate { get; }
        /// <summary>
        /// Compared without regard to letter case by IsTemplateNameSystemTemplate.
        /// </summary>
        string SystemTemplateName { get; }

        /// <summary>
        /// btnSave_Click calls this with a header whose LastSavedTime has just been set to the
        /// current UTC time.
        /// </summary>
        void SaveCurrentLayoutAsTemplateFile(string fileName, TemplateHeaderInfo thi);
        /// <summary>
        /// Receives the template's XML content, not a path; every call in this window passes false
        /// for isLocalTemplate.
        /// </summary>
        void ApplyTemplateToPanels(string template, bool isLocalTemplate);

    }

    //-----------------------------------------------------------------
    public partial class TemplateManagerWindow : Window
    {
        private static string _caption;
        private static string _pleaseSelectATemplateMessage;
        /// <summary>
        /// A static constructor runs once per type, so this message is translated once, in whatever
        /// language is active at that moment.
        /// </summary>
        static TemplateManagerWindow()
        {
            _pleaseSelectATemplateMessage = MIREVEXLocalizer.TranslateString("Please select a template.");
        }
        private IManageTemplates _templateWorker;
        /// <summary>
        /// Bound to lvTemplates in the constructor, so adding, removing or updating items here is
        /// what the list view shows.
        /// </summary>
        private ObservableCollection<TemplateInfoStorage> _templateData = new ObservableCollection<TemplateInfoStorage>();

        //----------------------------------
        internal TemplateManagerWindow(IManageTemplates templateManager)
        {
            _templateWorker = templateManager;
            InitializeComponent();

            // Bind list to collection.
            lvTemplates.ItemsSource = _templateData;

            // Translate caption.
            var modality = _templateWorker.SelectedDevice;
            // The device enum name has underscores replaced by spaces and is inserted before
            // translation. For example, a value Foo_Bar gives the lookup text "Manage Foo Bar
            // Templates".
            _caption = MIREVEXLocalizer.TranslateString(string.Format("Manage {0} Templates", modality.ToString().Replace("_", " ")));
            Title = _caption;

            // Translate tooltips.
            btnSave.TooltipText = MIREVEXLocalizer.TranslateString("Save current layout as template");
            btnApply.TooltipText = MIREVEXLocalizer.TranslateString("Apply template");
            btnSetDefault.TooltipText = MIREVEXLocalizer.TranslateString("Set as default template");
            btnResetDefault.TooltipText = MIREVEXLocalizer.TranslateString("Reset the default template to system template.");
            btnDelete.TooltipText = MIREVEXLocalizer.TranslateString("Delete template");
            btnImport.TooltipText = MIREVEXLocalizer.TranslateString("Copy template from directory");
            btnExport.TooltipText = MIREVEXLocalizer.TranslateString("Copy template to directory");
            btnClose.TooltipText = MIREVEXLocalizer.TranslateString("Close");

            // Update UI.
            ckbAppliesToAllStudies.IsChecked = Settings.Default.TemplateAppliesToAllStudies;
        }

        //---------------------------
        private bool IsTemplateNameSystemTemplate(string templateName)
        {
            // The final true argument ignores letter case, so a name that differs from the system
            // name only in case still counts as the system template.
            return 0 == String.Compare(templateName, _templateWorker.SystemTemplateName, true);
        }

        //---------------------------
        private void RefreshTemplates()
        {
            // Directory.GetFiles without a SearchOption searches only the top level of this
            // folder, not its subfolders.
            string folder = Settings.Default.GetPanelTemplatesFolder();
            var modality = _templateWorker.SelectedDevice;

            // Grab data from current templates.
            _templateData.Clear();

            // Add System template first.
            AddTemplateToList(_templateWorker.SystemTemplateName, new TemplateHeaderInfo());

            // Find templates in directory.
            foreach (string fileName in Directory.GetFiles(folder, "*.xml"))
            {
                // Each file's header is read so that templates saved for another device model can
                // be skipped.
                var header = TemplateHelper.FindTemplateHeaderInfo(fileName);
                if (modality == header.ModelType)
                    AddTemplateToList(fileName, header);
            }

            // Select first entry.
            if (_templateData.Count > 0)
            {
                // Setting the index raises SelectionChanged, which fills the name box and enables
                // or disables Delete and Export.
                lvTemplates.SelectedIndex = 0;
            }
        }

        //---------------------------
        private void AddTemplateToList(string fileName, TemplateHeaderInfo thi)
        {
            string templateName = TemplateHelper.MakeTemplateNameFromFileName(fileName);
            // String.Compare without an ignoreCase argument is case-sensitive, unlike the
            // system-name check on the next line.
            bool isDefaultTemplate = 0 == String.Compare(templateName, _templateWorker.DefaultTemplateName);
            bool isSystemTemplate = IsTemplateNameSystemTemplate(templateName);
            AddTemplateInfoToList(fileName, thi, isDefaultTemplate, isSystemTemplate);
        }

        //---------------------------
        /// <summary>
        /// Adds a template to the list as result of file monitor events.
        /// No other info is available, so query for it.
        /// </summary>
        private void AddTemplateInfoToList(string fileName)
        {
            // When called off the UI thread, the method re-invokes itself synchronously on the
            // dispatcher and returns. This is needed because the collection is bound to the
            // ListView, and WPF requires bound collection changes on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)(() =>
                    {
                        AddTemplateInfoToList(fileName);
                    }));
                return;
            }

            // Check if the template is in the filter modality.
            var modality = _templateWorker.SelectedDevice;
            // Entries added this way are always marked neither default nor system. A header for
            // another device model leaves the list unchanged.
            var header = TemplateHelper.FindTemplateHeaderInfo(fileName);
            if (modality == header.ModelType)
                AddTemplateInfoToList(fileName, header, false, false);
        }

        //---------------------------
        private void AddTemplateInfoToList(string fileName, TemplateHeaderInfo thi, bool isDefaultTemplate, bool isSystemTemplate)
        {
            string templateName = TemplateHelper.MakeTemplateNameFromFileName(fileName);
            TemplateInfoStorage ti = null;

            // First, check if template is already in the list.
            // If so, update it, otherwise, add it.
            foreach (var item in _templateData)
            {
                // The match ignores letter case, so a file whose name differs from an existing row
                // only in case updates that row instead of adding a second one.
                if (0 == String.Compare(templateName, item.TemplateName, true))
                {
                    ti = item;
                    break;
                }
            }

            if (ti == null)
            {
                ti = new TemplateInfoStorage();
                _templateData.Add(ti);
            }

            // On an update every field is overwritten, including both flags, with the values
            // passed in by the caller.
            ti.IsDefaultTemplate = isDefaultTemplate;
            ti.IsSystemTemplate = isSystemTemplate;
            ti.FileName = fileName;
            ti.TemplateName = templateName;
            // Save stores UTC time in the header; it is converted to local time here for display.
            ti.LastSavedTime = thi.LastSavedTime.ToLocalTime();
        }

        //---------------------------
        private void RemoveTemplateInfoFromList(string fileName)
        {
            // Uses the same dispatcher hand-off as the single-argument AddTemplateInfoToList so
            // the bound collection changes only on the UI thread.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                    (Action)(() =>
                    {
                        RemoveTemplateInfoFromList(fileName);
                    }));
                return;
            }

            string templateName = TemplateHelper.MakeTemplateNameFromFileName(fileName);
            TemplateInfoStorage ti = null;

            // First, check if template is in the list.
            // If so, remove it.
            foreach (var item in _templateData)
            {
                if (0 == String.Compare(templateName, item.TemplateName, true))
                {
                    ti = item;
                    break;
                }
            }

            // Removal is by template name, not by exact path. A name with no matching row is a
            // no-op.
            if (ti != null) _templateData.Remove(ti);
        }

        //--------------------------
        private System.ComponentModel.ListSortDirection
            GetSortDirection(System.ComponentModel.SortDescriptionCollection sorts,
                             GridViewColumn column)
        {
            // Clicking the same column while it is sorted ascending flips it to descending; any
            // other click gives ascending. sorts[0] is read only when the column equals
            // _lastColumnSorted, which RenderSort sets right after adding a description.
            if (column == _lastColumnSorted && sorts[0].Direction == System.ComponentModel.ListSortDirection.Ascending)
                return System.ComponentModel.ListSortDirection.Descending;
            return System.ComponentModel.ListSortDirection.Ascending;
        }

        //--------------------------
        private GridViewColumn _lastColumnSorted;
        /// <summary>
        /// The comparison in GetSortDirection uses the value this method last stored.
        /// </summary>
        private void RenderSort(System.ComponentModel.SortDescriptionCollection sorts, GridViewColumn column,
                                System.ComponentModel.ListSortDirection direction)
        {
            // The resource key is built from the enum name, giving "HeaderTemplateAscending" or
            // "HeaderTemplateDescending".
            column.HeaderTemplate = lvTemplates.FindResource("HeaderTemplate" + direction) as DataTemplate;
            var b = column.DisplayMemberBinding as System.Windows.Data.Binding;
            // Only columns that use a DisplayMemberBinding are sorted, by that binding's property
            // path. Any other column gets the header template, but the existing sort and
            // _lastColumnSorted are kept.
            if (b != null)
            {
                // Clearing first keeps one sort key at a time, which GetSortDirection relies on
                // when it reads sorts[0].
                sorts.Clear();
                sorts.Add(new System.ComponentModel.SortDescription(b.Path.Path, direction));
                _lastColumnSorted = column;
            }
        }

        //---------------------------
        private void TemplateManagerWindow_SourceInitialized(object sender, EventArgs e)
        {
        }

        //---------------------------
        private void TemplateManagerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is filled on Loaded rather than in the constructor.
            RefreshTemplates();
        }

        //---------------------------
        private void TemplateManagerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        //---------------------------
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // Error check.
            string templateName = txtTemplateName.Text;
            // Only an exact empty string is rejected here. Characters that are invalid in a file
            // name are blocked as they are typed by txtTemplateName_PreviewTextInput.
            if (templateName == String.Empty)
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Please enter a template name."), _caption, this);
                return;
            }

            // The Save button is also disabled for this name by txtTemplateName_TextChanged; this
            // check still runs when the handler is reached.
            if (IsTemplateNameSystemTemplate(templateName))
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Template name is the same as the system template.  Please choose another name."), _caption, this);
                return;
            }

            // Check for overwrite.
            string fileName = TemplateHelper.MakeFileNameFromTemplate(templateName);
            if (File.Exists(fileName))
            {
                string msg = string.Format(MIREVEXLocalizer.TranslateString("The template '{0}' already exists.\nOverwrite?"),
                                           templateName);
                // The question defaults to No, so the existing file is kept unless the user picks
                // Yes.
                if (QMessageBoxResult.No == QMessageBox.Show(msg, _caption, QMessageBoxButton.YesNo, QMessageBoxImage.Question,
                                                             QMessageBoxResult.No, this))
                {
                    return;
                }
            }

            // Try to save template.
            try
            {
                var thi = new TemplateHeaderInfo();
                thi.LastSavedTime = DateTime.UtcNow;
                _templateWorker.SaveCurrentLayoutAsTemplateFile(fileName, thi);
                // Both flags are passed as false, so when a template is overwritten its existing
                // row is updated by name and shown as non-default.
                AddTemplateInfoToList(fileName, thi, false, false);
            }
            catch (Exception ex)
            {
                string msg = MIREVEXLocalizer.TranslateString("Unable to save template") + ": " + templateName +
                    MIREVEXLocalizer.TranslateString(" because ") + ": " + ex.Message;
                QMessageBox.Show(msg, this);
            }
        }

        //---------------------------
        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // Check if item selected.
            var ti = lvTemplates.SelectedItem as TemplateInfoStorage;
            if (ti == null)
            {
                QMessageBox.Show(_pleaseSelectATemplateMessage, _caption, this);
                return;
            }

            // Try to load template.
            try
            {
                string xmlTemplate;
                // The system entry uses the worker's in-memory XML; every other entry is read from
                // its file on each apply.
                if (ti.IsSystemTemplate)
                    xmlTemplate = _templateWorker.SystemTemplate;
                else
                    xmlTemplate = File.ReadAllText(ti.FileName);

                _templateWorker.ApplyTemplateToPanels(xmlTemplate, false);
            }
            catch (Exception ex)
            {
                string msg = MIREVEXLocalizer.TranslateString("Unable to load template") + ": " + ti.TemplateName +
                    MIREVEXLocalizer.TranslateString(" because ") + ": " + ex.Message;
                QMessageBox.Show(msg, this);
            }
        }

        //---------------------------
        private void btnSetDefault_Click(object sender, RoutedEventArgs e)
        {
            // Check if item selected.
            var ti = lvTemplates.SelectedItem as TemplateInfoStorage;
            if (ti == null)
            {
                QMessageBox.Show(_pleaseSelectATemplateMessage, _caption, this);
                return;
            }
            // Choosing the entry that is already the default changes nothing.
            if (ti.IsDefaultTemplate)
                return;

            // Remove default from old selection.
            _templateWorker.DefaultTemplateName = ti.TemplateName;
            // Clears the flag on every row so that only the newly chosen row is marked default
            // afterwards.
            foreach (var item in _templateData)
            {
                if (item.IsDefaultTemplate)
                    item.IsDefaultTemplate = false;
            }

            // Add default to new selection.
            ti.IsDefaultTemplate = true;
        }

        //---------------------------
        private void btnResetDefault_Click(object sender, RoutedEventArgs e)
        {
            // Marks the system entry as default both in the worker and in the list flags below.
            _templateWorker.DefaultTemplateName = _templateWorker.SystemTemplateName;

            // Remove default from old selection.
            foreach (var item in _templateData)
            {
                if (item.IsDefaultTemplate)
                    item.IsDefaultTemplate = false;
                if (item.IsSystemTemplate)
                    item.IsDefaultTemplate = true;
            }
        }

        //---------------------------
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Check if item selected.
            var ti = lvTemplates.SelectedItem as TemplateInfoStorage;
            if (ti == null)
            {
                QMessageBox.Show(_pleaseSelectATemplateMessage, _caption, this);
                return;
            }

            string templateName = ti.TemplateName;
            string msg = string.Format(MIREVEXLocalizer.TranslateString("Do you wish to delete the template '{0}'?"),
                                       templateName);
            if (QMessageBoxResult.Yes == QMessageBox.Show(msg, _caption, QMessageBoxButton.YesNo, QMessageBoxImage.Question,
                                                          QMessageBoxResult.No, this))
            {
                try
                {
                    // The file is deleted first, so if deletion throws, the default name and the
                    // list stay as they were.
                    File.Delete(ti.FileName);
                    if (ti.IsDefaultTemplate)
                        _templateWorker.DefaultTemplateName = String.Empty;
                    RemoveTemplateInfoFromList(ti.FileName);
                }
                catch (Exception ex)
                {
                    msg = MIREVEXLocalizer.TranslateString("Unable to delete template") + ": " + ti.TemplateName +
                        MIREVEXLocalizer.TranslateString(" because ") + ": " + ex.Message;
                    QMessageBox.Show(msg, this);
                }
            }
        }

        //---------------------------
        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Filter = MIREVEXLocalizer.TranslateString("Panel Templates|*.xml");
            if (dlg.ShowDialog() != true)
                return;

            string fileName = dlg.FileName;
            // The imported file keeps its template name but is copied into the templates folder
            // under the path MakeFileNameFromTemplate builds.
            string templateName = TemplateHelper.MakeTemplateNameFromFileName(fileName);
            string newFileName = TemplateHelper.MakeFileNameFromTemplate(templateName);
            try
            {
                // File.Copy without the overwrite flag throws if the target already exists; the
                // catch below reports that.
                File.Copy(fileName, newFileName);
                // The single-argument overload reads the copied file's header. A template for
                // another device model is copied but not listed.
                AddTemplateInfoToList(newFileName);
            }
            catch (Exception ex)
            {
                string msg = MIREVEXLocalizer.TranslateString("Unable to copy template") + ": " + templateName +
                    MIREVEXLocalizer.TranslateString(" because ") + ": " + ex.Message;
                QMessageBox.Show(msg, this);
            }
        }

        //---------------------------
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            // Check if item selected.
            var ti = lvTemplates.SelectedItem as TemplateInfoStorage;
            if (ti == null)
            {
                QMessageBox.Show(_pleaseSelectATemplateMessage, _caption, this);
                return;
            }

            string fileName = ti.FileName;

            var dlg = new SaveFileDialog();
            dlg.Filter = MIREVEXLocalizer.TranslateString("Panel Templates|*.xml");
            // The suggested export name is the template file's own name, without its folder.
            dlg.FileName = Path.GetFileName(ti.FileName);
            if (dlg.ShowDialog() != true)
                return;

            try
            {
                // Copies with overwrite allowed, so an existing file at the chosen target is
                // replaced.
                File.Copy(fileName, dlg.FileName, true);
            }
            catch (Exception ex)
            {
                string msg = MIREVEXLocalizer.TranslateString("Unable to copy template") + ": " + ti.TemplateName +
                    MIREVEXLocalizer.TranslateString(" because ") + ": " + ex.Message;
                QMessageBox.Show(msg, this);
            }
        }

        //---------------------------
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is true whichever actions were taken in the window.
            DialogResult = true;
            Close();
        }

        //---------------------------
        private void lvTemplates_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var ti = lvTemplates.SelectedItem as TemplateInfoStorage;

            string templateName = string.Empty;
            bool isEditable = false;

            if (ti != null)
            {
                templateName = ti.TemplateName;
                // The system template cannot be deleted or exported. When it or nothing is
                // selected, the name box gets a translated placeholder instead.
                isEditable = !ti.IsSystemTemplate;
            }

            txtTemplateName.Text = (isEditable) ? templateName : MIREVEXLocalizer.TranslateString("My Template");
            btnDelete.IsEnabled = isEditable;
            btnExport.IsEnabled = isEditable;
        }

        //---------------------------
        void lv_HeaderClick(object sender, RoutedEventArgs e)
        {
            var headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null && headerClicked.Column != null)
            {
                GridViewColumn column = headerClicked.Column;
                if (_lastColumnSorted != null)
                    _lastColumnSorted.HeaderTemplate = null;
                System.ComponentModel.SortDescriptionCollection sorts = lvTemplates.Items.SortDescriptions;
                // The direction is computed before RenderSort replaces _lastColumnSorted, so the
                // comparison sees the previous column.
                RenderSort(sorts, column, GetSortDirection(sorts, column));
            }
        }

        //---------------------------
        private void txtTemplateName_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            // Marking the event handled drops typed text containing a character that cannot appear
            // in a file name, because the template name becomes a file name on save.
            e.Handled = (e.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0);
        }

        //---------------------------
        private void txtTemplateName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            string templateName = txtTemplateName.Text;
            // Keeps Save disabled while the typed name matches the system template name in any
            // letter case.
            btnSave.IsEnabled = !IsTemplateNameSystemTemplate(templateName);
        }

        //---------------------------
        private void ckbAppliesToAllStudies_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.TemplateAppliesToAllStudies = ckbAppliesToAllStudies.IsChecked.Value;
            // Saved at once, so the choice persists even if the window is closed without any other
            // action.
            Settings.Default.Save();
        }

    }
}
