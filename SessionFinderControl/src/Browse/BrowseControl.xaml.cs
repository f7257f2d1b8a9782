/*
 * Lets a WPF user control browse configured data folders and list the session and study records
 * found in the folders checked in its tree. A shared ConfiguredFolders instance backs the tree.
 * Checking or unchecking folders saves their paths to settings and reloads the flat record list
 * through MetadataManager callbacks. The list is then regrouped by family, and a routed event
 * tells listeners. Context-menu handlers and static command handlers create, rename, delete,
 * detach, rebuild and refresh folders, using the tree's selected item and popups placed over the
 * node's label. Messages from the shared mediator reload the tree, refresh folders or update
 * download-folder visuals, each handed to FolderTree.Dispatch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Infralution.Localization.Wpf;
using MIREVEX.BagOTricks;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.Config;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.Metadata;
using MIREVEX.Mediator;
using MIREVEX.ModuleManager;

namespace SessionFinderControl.Browse
{
    /// <summary>
    /// Interaction logic for BrowseControl.xaml
    /// </summary>
    public partial class BrowseControl : UserControl, IHandleMessages
    {
        /// <summary>
        /// Empty query array passed to MetadataManager.LoadRecords for each checked folder.
        /// </summary>
        private QueryRecord[] BrowseQueryList = new QueryRecord[] { };
        /// <summary>
        /// Static, so every instance of the control shares one tree model, and constructing or
        /// reloading any instance replaces it. The static command handlers below read it directly.
        /// </summary>
        private static ConfiguredFolders _folderTreeData;
        public ConfiguredFolders FolderTreeData { get { return _folderTreeData; } }

        /// <summary>
        /// Flat list of loaded records in display order: each session is followed by its studies.
        /// The UI thread changes it in AddRecordingSafe, and it is locked when cleared and while
        /// RecordFound attaches studies.
        /// </summary>
        private ObservableCollection<FMColumn> _selections = new ObservableCollection<FMColumn>();
        public ObservableCollection<FMColumn> FolderContentItems { get { return _selections; } }

        /// <summary>
        /// Records grouped by family name. The whole dictionary is replaced on each refresh and
        /// never edited in place, so a reference taken from FolderContentItemsByFamily goes stale
        /// after the next SelectionsByFamilyChanged event.
        /// </summary>
        private Dictionary<string, ObservableCollection<FMColumn>> _selectionsByFamily = new Dictionary<string, ObservableCollection<FMColumn>>();
        public Dictionary<string, ObservableCollection<FMColumn>> FolderContentItemsByFamily { get { return _selectionsByFamily; } }

        /// <summary>
        /// Order matters: InitializeComponent creates FolderTree, which InitializeMenuCommands
        /// binds commands to. The tree model is built and restored before the mediator can deliver
        /// any reload message.
        /// </summary>
        public BrowseControl() : base()
        {
            InitializeComponent();
            InitializeFolderTree();
            InitializeMenuCommands();
            _mediator.Register(this, typeof(ReloadSessionFinderCommand));
            _mediator.Register(this, typeof(UpdateSessionFinderFoldersCommand));
            _mediator.Register(this, typeof(OnDownloadFolderChangedCommand));
            _mediator.Register(this, typeof(OnNewFolderCreatedCommand));
        }

        /// <summary>
        /// A field initializer, so it runs before the constructor body, even though it is declared
        /// after it.
        /// </summary>
        private MessageMediator _mediator = MessageMediator.Instance;
        
        /// <summary>
        /// Persists the checked folders and reloads the content list whenever the tree model
        /// reports a change to SelectedDirectories. Other property names are ignored.
        /// </summary>
        private void _folderTreeData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedDirectories")
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    List<SelectableDirectory> selectedFolders = new List<SelectableDirectory>();
                    // Starts from an empty list so that unchecking everything still clears the
                    // saved folders and empties the content area.
                    if (_folderTreeData.SelectedFolders.Count() > 0)
                    {
                        selectedFolders = _folderTreeData.SelectedFolders.ToList();
                    }
                    // Creates the setting collection when none exists and otherwise clears it, so
                    // the saved list ends up equal to the current selection rather than growing on
                    // each change.
                    if (Settings.Default.MostRecentSFFolders == null)
                    {
                        Settings.Default.MostRecentSFFolders = new StringCollection();
                    }
                    else
                    {
                        Settings.Default.MostRecentSFFolders.Clear();
                    }
                    foreach (var folder in selectedFolders)
                    {
                        Settings.Default.MostRecentSFFolders.Add(folder.Path);
                    }
                    Settings.Default.Save();
                    RefreshFolderContentArea(selectedFolders);
                }
            }
        }

        /// <summary>
        /// Unchecks the clicked node and everything under it. When the menu was opened over no
        /// node, the whole tree is unchecked instead.
        /// </summary>
        private void FolderTreeDeselectRecursive_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    var treeViewItem = TreeViewHelper.GetTreeViewItemFromContextMenuItem(menuItem);
                    {
                        if (treeViewItem != null)
                        {
                            treeViewItem.ExpandAndSelectAll(false);
                        }
                        else
                        {
                            FolderTree.ExpandAndSelectAll(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks for a folder and confirms. If the folder passes isBrowseFolderValid, it is added to
        /// the data folders and a reload is requested through the mediator, with the new folder
        /// listed for rebuilding.
        /// </summary>
        private void FolderTreeAttachFolder_Click(object sender, RoutedEventArgs e)
        {
            // Determine user's folder selection
            System.Windows.Forms.FolderBrowserDialog folderBrowseDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderBrowseDialog.Description = MIREVEXLocalizer.TranslateString("Pick a folder:");
            folderBrowseDialog.ShowNewFolderButton = true;
            folderBrowseDialog.RootFolder = Environment.SpecialFolder.MyComputer;
            System.Windows.Forms.DialogResult result = folderBrowseDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                var attachedFolder = folderBrowseDialog.SelectedPath;
                if (QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Are you sure you want to attach the folder '{0}'?"), attachedFolder), MIREVEXLocalizer.TranslateString("Attach Folder Confirmation"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, QMessageBoxResult.No) == QMessageBoxResult.Yes)
                {
                    if (isBrowseFolderValid(attachedFolder))
                    {
                        // Passed as the rebuild list, so ReloadFolderTree rebuilds this folder
                        // before the tree is recreated. At that point the folder has no node yet,
                        // so RebuildFolderRecursive handles it.
                        StringCollection rebuildFolders = new StringCollection(){attachedFolder};
                        Settings.Default.AddDataFolder(attachedFolder);                        
                        _mediator.SendMessage(new ReloadSessionFinderCommand(rebuildFolders));
                    }
                }
            }
        }

        /// <summary>
        /// Expands the tree down to the node for the current download folder. Nothing happens when
        /// that folder is not under any configured folder.
        /// </summary>
        void FolderTreeLocateDownloadFolder_Click(object sender, RoutedEventArgs e)
        {
            var downloadFolder = new DirectoryInfo(Settings.Default.MostRecentDownloadFolder);
            var downloadDir = _folderTreeData.Folders.Find(downloadFolder.FullName);
            if (downloadDir != null)
            {
                TreeViewItem openedNode;
                FolderTree.ExpandItemAncestors(downloadDir, false, out openedNode);
            }
        }

        /// <summary>
        /// Rebuilds the NDX files of the clicked folder only, without subfolders. It then refreshes
        /// that folder's metadata and session count and reloads the content list.
        /// </summary>
        private void FolderTreeRebuildFolder_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    var treeViewItem = TreeViewHelper.GetTreeViewItemFromContextMenuItem(menuItem);
                    {
                        if (treeViewItem != null)
                        {
                            var sd = treeViewItem.Header as SelectableDirectory;
                            if (sd != null)
                            {
                                ((TextBlock)Application.Current.Properties["MainStatusBar"]).Text = MIREVEXLocalizer.TranslateString("Rebuilding folder '") + sd.Path + "'";
                                Application.Current.DoEvents();
                                QModuleManager.RebuildNDXFilesWithUI(new List<string> { sd.Path }, false);
                                RefreshDirectoryMetadata(sd, false, MIREVEXLocalizer.TranslateString("Refreshing folder '") + sd.Path + "'");
                                RefreshFolderContentArea();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds recursively. For a clicked node, the node and its subfolders are rebuilt, with
        /// errors shown in a message box. With no node under the menu, every top-level folder is
        /// rebuilt in one call and then refreshed recursively.
        /// </summary>
        private void FolderTreeRebuildRecursive_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    var treeViewItem = TreeViewHelper.GetTreeViewItemFromContextMenuItem(menuItem);
                    {
                        if (treeViewItem != null)
                        {
                            var sd = treeViewItem.Header as SelectableDirectory;
                            if (sd != null)
                            {
                                try
                                {
                                    RebuildFolderAndRefreshTreeRecursive(sd);
                                }
                                catch (Exception ex)
                                {
                                    var caption = MIREVEXLocalizer.TranslateString("Rebuild Folder Error");
                                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Failed on folder rebuild because '{0}'."), ex.Message), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                }
                            }
                        }
                        else
                        {
                            var folders = new List<string>();
                            foreach (SelectableDirectory sd in _folderTreeData.Folders)
                            {
                                folders.Add(sd.Path);
                            }
                            ((TextBlock)Application.Current.Properties["MainStatusBar"]).Text = MIREVEXLocalizer.TranslateString("Rebuilding all folders");
                            Application.Current.DoEvents();
                            QModuleManager.RebuildNDXFilesWithUI(folders, true);
                            // The refresh runs after the single combined rebuild, so each folder's
                            // metadata is read from the rebuilt files.
                            foreach (SelectableDirectory sd in _folderTreeData.Folders)
                            {
                                RefreshDirectoryMetadata(sd, true, MIREVEXLocalizer.TranslateString("Refreshing all folders"));
                            }
                        }
                    }
                    // Runs for both branches, and also after a failed rebuild, so the list
                    // reflects whatever state the files were left in.
                    RefreshFolderContentArea();
                }
            }
        }

        /// <summary>
        /// Refreshes the metadata of just the clicked folder. A failure is reported in a message
        /// box, and the content list is reloaded either way.
        /// </summary>
        private void FolderTreeRefreshFolder_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    var treeViewItem = TreeViewHelper.GetTreeViewItemFromContextMenuItem(menuItem);
                    {
                        if (treeViewItem != null)
                        {
                            var sd = treeViewItem.Header as SelectableDirectory;
                            if (sd != null)
                            {
                                try
                                {
                                    RefreshDirectoryMetadata(sd, false, MIREVEXLocalizer.TranslateString("Refreshing folder '") + sd.Path + "'");
                                }
                                catch (Exception ex)
                                {
                                    var caption = MIREVEXLocalizer.TranslateString("Refresh Folder Error");
                                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Failed on folder refresh because '{0}'."), ex.Message), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                }
                            }
                        }
                    }
                    RefreshFolderContentArea();
                }
            }
        }

        /// <summary>
        /// Sets the status bar text, re-reads metadata from disk for the path (recursively when
        /// asked), and raises session-count notifications for the matching nodes. The status bar is
        /// then reset to the configured ready text. It needs a TextBlock stored under
        /// "MainStatusBar" in the application properties.
        /// </summary>
        private static void RefreshDirectoryMetadata(SelectableDirectory sd, bool recursiveRefresh, string statusMessage)
        {
            ((TextBlock)Application.Current.Properties["MainStatusBar"]).Text = statusMessage;
            Application.Current.DoEvents();
            MetadataManager.RefreshDirectoryMetadata(sd.Path, recursiveRefresh);
            if (!recursiveRefresh)
            {
                sd.OnSessionCountChanged();
            }
            else
            {
                OnSessionCountChangedRecursive(sd);
            }
            ((TextBlock)Application.Current.Properties["MainStatusBar"]).Text = MIREVEXLocalizer.TranslateString(Settings.Default.StatusReadyText);
        }

        /// <summary>
        /// Same status-bar handling and notifications as RefreshDirectoryMetadata, but
        /// MetadataManager is never called. It only makes the nodes re-read counts that other code
        /// has already updated.
        /// </summary>
        private static void UpdateDirectoryVisuals(SelectableDirectory sd, bool recursiveUpdate, string statusMessage)
        {
            ((TextBlock)Application.Current.Properties["MainStatusBar"]).Text = statusMessage;
            Application.Current.DoEvents();
            if (!recursiveUpdate)
            {
                sd.OnSessionCountChanged();
            }
            else
            {
                OnSessionCountChangedRecursive(sd);
            }
            ((TextBlock)Application.Current.Properties["MainStatusBar"]).Text = MIREVEXLocalizer.TranslateString(Settings.Default.StatusReadyText);
        }

        /// <summary>
        /// Depth-first, post-order: every descendant raises its notification before its parent
        /// does. For root A with child B and grandchild C, the order is C, B, A.
        /// </summary>
        private static void OnSessionCountChangedRecursive(SelectableDirectory sd)
        {
            foreach (SelectableDirectory item in sd.SubDirectories)
            {
                OnSessionCountChangedRecursive(item);
            }

            sd.OnSessionCountChanged();
        }

        /// <summary>
        /// Refreshes metadata for the clicked folder and all its subfolders, or for every top-level
        /// folder when no node is under the menu. Unlike the single-folder refresh, no error is
        /// caught here.
        /// </summary>
        private void FolderTreeRefreshRecursive_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    var treeViewItem = TreeViewHelper.GetTreeViewItemFromContextMenuItem(menuItem);
                    {
                        if (treeViewItem != null)
                        {
                            var sd = treeViewItem.Header as SelectableDirectory;
                            if (sd != null)
                            {
                                RefreshDirectoryMetadata(sd, true, MIREVEXLocalizer.TranslateString("Refreshing folder and subfolders '") + sd.Path + "'");
                            }
                        }
                        else
                        {
                            foreach (SelectableDirectory sd in _folderTreeData.Folders)
                            {
                                RefreshDirectoryMetadata(sd, true, MIREVEXLocalizer.TranslateString("Refreshing all folders"));
                            }
                        }
                        RefreshFolderContentArea();
                    }
                }
            }
        }

        /// <summary>
        /// Checks the clicked node and its whole subtree, or the whole tree when no node is under
        /// the menu, expanding as it goes.
        /// </summary>
        private void FolderTreeSelectRecursive_Click(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    var treeViewItem = TreeViewHelper.GetTreeViewItemFromContextMenuItem(menuItem);
                    {
                        if (treeViewItem != null)
                        {
                            treeViewItem.ExpandAndSelectAll(true);
                        }
                        else
                        {
                            FolderTree.ExpandAndSelectAll(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Space toggles the check state of the selected folder. The event is marked handled so the
        /// key is not also processed elsewhere.
        /// </summary>
        private void FolderTreeViewItem_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                var tv = e.Source as TreeView;
                if (tv != null)
                {
                    if (tv.SelectedItem != null)
                    {
                        var sd = tv.SelectedItem as SelectableDirectory;
                        if (sd != null)
                        {
                            sd.IsSelected = !sd.IsSelected;
                            e.Handled = true;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Selects and focuses the node under the pointer before the context menu opens. The
        /// command handlers act on TreeView.SelectedItem, so without this they would act on the
        /// previously selected node.
        /// </summary>
        private void FolderTreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = ALLELINTreeHelper.TryFindFromPoint<TreeViewItem>(FolderTree, e.GetPosition(FolderTree));
            if (item != null)
            {
                item.IsSelected = true;
                item.Focus();
            }
        }

        /// <summary>
        /// Return and Escape both only close the popup. The naming work happens in
        /// NewFolderNamePopup_Closed, which runs the same way whichever key closed it.
        /// </summary>
        private static void NewFolderNamePopup_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                var popup = sender as Popup;
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Applies the name typed for a just-created folder. The TextBox Tag holds the new node,
        /// its parent node and the tree, in that order. If any of them is missing, nothing changes
        /// apart from detaching the handlers.
        /// </summary>
        private static void NewFolderNamePopup_Closed(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup != null)
            {
                if (popup.Child != null)
                {
                    var textBox = popup.Child as TextBox;
                    if (textBox != null)
                    {
                        var data = textBox.Tag as object[];
                        if (data != null)
                        {
                            var newFolderSelectableDirectory = data[0] as SelectableDirectory;
                            var parentSelectableDirectory = data[1] as SelectableDirectory;
                            var tree = data[2] as TreeView;
                            if (newFolderSelectableDirectory != null && parentSelectableDirectory != null && tree != null)
                            {
                                var dirInfo = new DirectoryInfo(newFolderSelectableDirectory.Path);
                                if (dirInfo.Parent != null)
                                {
                                    // The target is a sibling of the new folder with the typed
                                    // name. If the name was left unchanged, this path already
                                    // exists, so the rename is skipped and the existing folder is
                                    // simply selected.
                                    var newFolderPath = Path.Combine(dirInfo.Parent.FullName, textBox.Text);
                                    if (!Directory.Exists(newFolderPath))
                                    {
                                        parentSelectableDirectory.RenameSubDirectory(newFolderSelectableDirectory.Path, textBox.Text);
                                    }
                                    // Looks up the node at the target path whether or not a rename
                                    // took place, then expands and selects it.
                                    var item = parentSelectableDirectory.FirstRecursive(newFolderPath);
                                    if (item != null)
                                    {
                                        TreeViewItem openedNode;
                                        tree.ExpandItemAncestors(item, true, out openedNode);
                                        if (openedNode != null)
                                        {
                                            openedNode.IsSelected = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // The handlers are removed on close so that the popup, its Tag data and the tree
                // can be released.
                popup.Closed -= NewFolderNamePopup_Closed;
                popup.KeyUp -= NewFolderNamePopup_KeyUp;
            }
        }

        /// <summary>
        /// Like the new-folder popup: either key closes the popup, and RenameFolderNamePopup_Closed
        /// applies the text.
        /// </summary>
        private static void RenameFolderNamePopup_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Escape)
            {
                var popup = sender as Popup;
                popup.IsOpen = false;
            }
        }

        /// <summary>
        /// Applies a rename typed into the popup. It needs the renamed node, its parent node and
        /// the tree from the TextBox Tag. When the node had no parent TreeViewItem, the parent is
        /// null and nothing is renamed.
        /// </summary>
        private static void RenameFolderNamePopup_Closed(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup != null)
            {
                if (popup.Child != null)
                {
                    var textBox = popup.Child as TextBox;
                    if (textBox != null)
                    {
                        var data = textBox.Tag as object[];
                        if (data != null)
                        {
                            var renamedSelectableDirectory = data[0] as SelectableDirectory;
                            var parentSelectableDirectory = data[1] as SelectableDirectory;
                            var tree = data[2] as TreeView;
                            if (renamedSelectableDirectory != null && parentSelectableDirectory != null && tree != null)
                            {
                                var oldDirInfo = new DirectoryInfo(renamedSelectableDirectory.Path);
                                if (oldDirInfo.Parent != null)
                                {
                                    var newFolderRelativePath = Path.Combine(oldDirInfo.Parent.FullName, textBox.Text);

                                    // Only rename folder if it is different
                                    if (string.Compare(oldDirInfo.FullName, newFolderRelativePath, true, CultureManager.UICulture) != 0)
                                    {
                                        // An existing target is reported as an error. This branch
                                        // is only reached when the new name differs from the old
                                        // one in more than letter case.
                                        if (!Directory.Exists(newFolderRelativePath))
                                        {
                                            // The download folder's node is looked up before the
                                            // rename, because afterwards its old path no longer
                                            // matches.
                                            var dirInfoDLF = new DirectoryInfo(Settings.Default.MostRecentDownloadFolder);
                                            var downloadFolderBeforeSelDir = tree.GetFolderFromTree(dirInfoDLF.FullName);
                                            // True when the renamed folder is the download folder
                                            // itself or contains it. For example, renaming
                                            // C:\Data\A while the download folder is C:\Data\A\In
                                            // means the download setting has to follow the rename.
                                            var isAncestorOfDownloadFolder = String.Compare(oldDirInfo.FullName, dirInfoDLF.FullName, true, CultureManager.UICulture) == 0 ||
                                                oldDirInfo.IsAncestorOf(dirInfoDLF);
                                            parentSelectableDirectory.RenameSubDirectory(renamedSelectableDirectory.Path, textBox.Text);
                                            if (isAncestorOfDownloadFolder && downloadFolderBeforeSelDir != null)
                                            {
                                                // Reads the node's Path after RenameSubDirectory, so
                                                // the setting takes whatever path that node reports
                                                // once the rename is done.
                                                Settings.Default.MostRecentDownloadFolder = downloadFolderBeforeSelDir.Path;
                                                downloadFolderBeforeSelDir.OnNameOrPathChanged();
                                            }
                                        }
                                        else
                                        {
                                            QMessageBox.Show(string.Format(MIREVEXLocalizer.TranslateString("Failed to rename the '{0}' folder: {1}"), oldDirInfo.FullName, MIREVEXLocalizer.TranslateString("The specified folder name already exists.")), MIREVEXLocalizer.TranslateString("Rename Folder Error"), QMessageBoxButton.OK, QMessageBoxImage.Error);
                                        }
                                    }
                                    // Selects the node at the new path. If the rename was skipped
                                    // or failed, that path may match nothing and no node is
                                    // selected.
                                    var item = parentSelectableDirectory.FirstRecursive(newFolderRelativePath);
                                    if (item != null)
                                    {
                                        TreeViewItem openedNode;
                                        tree.ExpandItemAncestors(item, true, out openedNode);
                                        if (openedNode != null)
                                        {
                                            openedNode.IsSelected = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                popup.Closed -= RenameFolderNamePopup_Closed;
                popup.KeyUp -= RenameFolderNamePopup_KeyUp;
            }
        } 

        /// <summary>
        /// When folders exist but none is checked, the first top-level folder is checked, which
        /// fires the selection handler and loads its content. The tree is then expanded to show
        /// every checked folder. It is also called directly from ReloadFolderTree with null
        /// arguments.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_folderTreeData.Folders.Count() > 0 && _folderTreeData.SelectedFolders.Count() == 0)
            {
                _folderTreeData.Folders.ElementAt(0).IsSelected = true;
            }
            FolderTree.ExpandAllSelectedFolderAncestors();
        }

        /// <summary>
        /// Refreshes a folder's metadata and makes sure it is checked. When it was not checked,
        /// checking it is left to drive the content reload. When it already was, no selection
        /// change occurs, so the content area is reloaded directly.
        /// </summary>
        public void RefreshAndSelectFolder(string folder)
        {
            var sd = _folderTreeData.Folders.Find(folder);
            if (sd != null)
            {
                RefreshDirectoryMetadata(sd, false, MIREVEXLocalizer.TranslateString("Refreshing folder '") + sd.Path + "'");
                if (!sd.IsSelected)
                {
                    sd.IsSelected = true;
                }
                else
                {
                    RefreshFolderContentArea();
                }
            }
            
        }

        /// <summary>
        /// Returns a translated "New Folder" name that does not yet exist in the parent. For
        /// example, with "New Folder" and "New Folder[0]" present, the loop tries "New Folder[0]"
        /// and then returns "New Folder[1]".
        /// </summary>
        private static string GetUniqueNewFolderName(string parentPath)
        {
            var defaultName = MIREVEXLocalizer.TranslateString("New Folder");
            var index = 0;
            var result = defaultName;

            while (new System.IO.DirectoryInfo(parentPath + "\\" + result).Exists)
            {
                result = String.Format(defaultName + "[{0}]", index++);
            }
            return result;
        }

        /// <summary>
        /// Builds the shared tree model and re-checks the folders saved from the last session. The
        /// change handler is attached only after that, so restoring the selection neither rewrites
        /// the saved list nor reloads content once per folder. Content is loaded once at the end
        /// instead.
        /// </summary>
        private void InitializeFolderTree()
        {
            _folderTreeData = new ConfiguredFolders();
            if (Settings.Default.MostRecentSFFolders != null && Settings.Default.MostRecentSFFolders.Count > 0)
            {
                foreach (string folderToSelect in Settings.Default.MostRecentSFFolders)
                {
                    var folder = _folderTreeData.Folders.Find(folderToSelect);
                    if (folder != null)
                    {
                        folder.IsSelected = true;
                    }
                }
                RefreshFolderContentArea();
            }
            _folderTreeData.PropertyChanged += _folderTreeData_PropertyChanged;
            DataContext = _folderTreeData;
        }

        /// <summary>
        /// Binds the folder commands to FolderTree, with Delete and F2 as key gestures for delete
        /// and rename. New folder, detach and set-as-download are reachable only through their
        /// commands.
        /// </summary>
        private void InitializeMenuCommands()
        {
            CommandBinding cb;
            InputBinding crtlF2;
            cb = new CommandBinding(Commands.NewFolderCommand, cbFolderTreeItemNewFolder_Executed);
            FolderTree.CommandBindings.Add(cb);

            InputBinding keyDelete = new InputBinding(Commands.DeleteFolderCommand, new KeyGesture(Key.Delete));
            FolderTree.InputBindings.Add(keyDelete);
            cb = new CommandBinding(Commands.DeleteFolderCommand, cbFolderTreeItemDelete_Executed);
            FolderTree.CommandBindings.Add(cb);

            cb = new CommandBinding(Commands.DetachFolderCommand, cbFolderTreeItemDetachFolder_Executed);
            FolderTree.CommandBindings.Add(cb);

            crtlF2 = new InputBinding(Commands.RenameFolderCommand, new KeyGesture(Key.F2));
            FolderTree.InputBindings.Add(crtlF2);
            cb = new CommandBinding(Commands.RenameFolderCommand, cbFolderTreeItemRename_Executed);
            FolderTree.CommandBindings.Add(cb);

            cb = new CommandBinding(Commands.SetAsDownloadFolderCommand, cbFolderTreeItemSetAsDownloadFolder_Executed);
            FolderTree.CommandBindings.Add(cb);
        }
        
        /// <summary>
        /// Checks a folder chosen for attaching and shows an error box for the first problem found.
        /// It rejects a path that does not exist, one that matches a configured data folder
        /// (ignoring case), one inside a configured folder and one containing a configured folder.
        /// An exception from the checks, such as an unusable path string, also yields false.
        /// </summary>
        private bool isBrowseFolderValid(string folder)
        {
            var caption = MIREVEXLocalizer.TranslateString("Attach Folder Error");
            bool valid = true;
            try
            {
                var newAttachedFolder = new DirectoryInfo(folder);
                if (!newAttachedFolder.Exists) //Check to see if the folder exists
                {
                    valid = false;
                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' does not exist."), newAttachedFolder.FullName), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                }

                if (valid) //Check to see if the new folder is already on the attached folder list.
                {
                    // Stops at the first clash, so the user sees at most one message per attempt.
                    foreach (string s in Settings.Default.DataFolders())
                    {
                        var attachedFolder = new DirectoryInfo(s);
                        if (String.Compare(newAttachedFolder.FullName, attachedFolder.FullName, true, CultureManager.UICulture) == 0) //Case insensitive comparison of newFolder with attachedFolder
                        {
                            valid = false;
                            QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' is already in the Browse Folders list."), newAttachedFolder.FullName), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                            break;
                        }
                        if (attachedFolder.IsAncestorOf(newAttachedFolder))
                        {
                            valid = false;
                            QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' is a descendant of the folder '{1}' already in the Browse Folders list. It will not be attached."), newAttachedFolder.FullName, attachedFolder.FullName), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                            break;
                        }
                        if (newAttachedFolder.IsAncestorOf(attachedFolder))
                        {
                            QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' is an ancestor of the folder '{1}' already in the Browse Folders list. Please detach '{1}' before attaching this folder."), newAttachedFolder.FullName, attachedFolder.FullName), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                            valid = false;
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                valid = false;
                QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("The folder '{0}' is not valid."), folder), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
            }
            return valid;
        }

        /// <summary>
        /// Raises name/path notifications on the old and new download-folder nodes so both redraw.
        /// Either may be null when its folder is not in the tree.
        /// </summary>
        private static void OnDownloadFolderChanged(SelectableDirectory oldDownloadFolderSelDir, SelectableDirectory newDownloadFolderSelDir)
        {
            if (oldDownloadFolderSelDir != null)
            {
                oldDownloadFolderSelDir.OnNameOrPathChanged();
            }
            if (newDownloadFolderSelDir != null)
            {
                newDownloadFolderSelDir.OnNameOrPathChanged();
            }
        }

        #region SelectionsByFamilyChangedEvent

        /// <summary>
        /// Bubbling routed event with plain RoutedEventArgs. It carries no data, so handlers read
        /// FolderContentItemsByFamily again when it fires.
        /// </summary>
        public static RoutedEvent SelectionsByFamilyChangedEvent = EventManager.RegisterRoutedEvent("SelectionsByFamilyChanged", RoutingStrategy.Bubble, typeof(SelectionsByFamilyChangedEventHandler), typeof(BrowseControl));

        public event SelectionsByFamilyChangedEventHandler SelectionsByFamilyChanged
        {
            add { AddHandler(SelectionsByFamilyChangedEvent, value); }
            remove { RemoveHandler(SelectionsByFamilyChangedEvent, value); }
        }

        /// <summary>
        /// Raised by RefreshSelectionsByFamily after the grouped dictionary has been swapped in.
        /// </summary>
        void OnSelectionsByFamilyChanged()
        {
            var args = new RoutedEventArgs();
            args.RoutedEvent = BrowseControl.SelectionsByFamilyChangedEvent;
            RaiseEvent(args);
        }

        #endregion

        /// <summary>
        /// Rebuilds a path that has no node in the tree, such as a newly attached folder. Without a
        /// node, no session-count notifications are raised.
        /// </summary>
        private void RebuildFolderRecursive(string filename)
        {
            ((TextBlock)Application.Current.Properties["MainStatusBar"]).Text = MIREVEXLocalizer.TranslateString("Rebuilding folder and subfolders '") + filename + "'";
            Application.Current.DoEvents();
            QModuleManager.RebuildNDXFilesWithUI(new List<string> { filename }, true);
        }

        /// <summary>
        /// Recursive rebuild followed by a recursive metadata refresh of the same node, so the
        /// counts shown match the rebuilt files.
        /// </summary>
        private void RebuildFolderAndRefreshTreeRecursive(SelectableDirectory sd)
        {
            ((TextBlock)Application.Current.Properties["MainStatusBar"]).Text = MIREVEXLocalizer.TranslateString("Rebuilding folder and subfolders '") + sd.Path + "'";
            Application.Current.DoEvents();
            QModuleManager.RebuildNDXFilesWithUI(new List<string> { sd.Path }, true);
            RefreshDirectoryMetadata(sd, true, MIREVEXLocalizer.TranslateString("Refreshing folder and subfolders '") + sd.Path + "'");
        }

        /// <summary>
        /// Reloads the content area for whatever folders are currently checked in the tree model.
        /// </summary>
        private void RefreshFolderContentArea()
        {
            RefreshFolderContentArea(_folderTreeData.SelectedFolders.ToList());
        }

        /// <summary>
        /// Empties the list, then asks MetadataManager for the records under each folder. Each
        /// found location comes back through RecordFound. An exception stops the remaining folders
        /// and shows an error, but regrouping by family still runs. In design mode no records are
        /// loaded, and the empty list is grouped.
        /// </summary>
        private void RefreshFolderContentArea(List<SelectableDirectory> selectedFolders)
        {
            lock (_selections)
            {
                _selections.Clear();
            }
            // Reads the default value of the design-mode property, so the designer gets an empty
            // list instead of disk access.
            if (!(bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue) //In runtime mode
            {
                var newRecordFound = new MetadataManager.RecordFoundCallback(RecordFound);
                try
                {
                    foreach (var SD in selectedFolders)
                    {
                        MetadataManager.LoadRecords(SD.Path, BrowseQueryList, null, newRecordFound);
                    }
                }
                catch (Exception ex)
                {
                    var caption = MIREVEXLocalizer.TranslateString("Refresh Folder Error");
                    QMessageBox.Show(MIREVEXLocalizer.TranslateString("Refresh error: " + ex.Message), caption, QMessageBoxButton.OK, QMessageBoxImage.Error, QMessageBoxResult.OK);
                }
            }
            RefreshSelectionsByFamily();
        }

        /// <summary>
        /// Builds a new dictionary keyed by FamilyTypes names, skipping None. Families with no
        /// records get no key. Records whose FamilyName matches no enum name appear in no group.
        /// For example, two records of one family and one of another give two keys holding 2 and 1
        /// items.
        /// </summary>
        private void RefreshSelectionsByFamily()
        {
            var tempItemsByFamily = new Dictionary<string, ObservableCollection<FMColumn>>();
            foreach (FamilyTypes ft in Enum.GetValues(typeof(FamilyTypes)))
            {
                if (ft != FamilyTypes.None)
                {
                    var familyName = ft.ToString();
                    ObservableCollection<FMColumn> familyItems = null;
                    foreach (FMColumn col in _selections)
                    {
                        if (col.FamilyName == familyName)
                        {
                            if (familyItems == null)
                            {
                                familyItems = new ObservableCollection<FMColumn>();
                            }
                            familyItems.Add(col);
                        }
                    }
                    if (familyItems != null)
                    {
                        tempItemsByFamily.Add(familyName, familyItems);
                    }
                }
            }
            _selectionsByFamily = tempItemsByFamily;
            OnSelectionsByFamilyChanged();
        }

        /// <summary>
        /// Refreshes session counts for the named folders that exist in the tree, skipping null or
        /// empty names. The content list is reloaded only if at least one folder was found.
        /// </summary>
        private void UpdateFoldersAndRefreshContentArea(StringCollection foldersToUpdate)
        {
            using (new OverrideCursor(Cursors.Wait))
            {
                bool needRefresh = false;
                foreach (string foldername in foldersToUpdate)
                {
                    if (!string.IsNullOrEmpty(foldername))
                    {
                        var sd = _folderTreeData.Folders.Find(foldername);
                        if (sd != null)
                        {
                            needRefresh = true;
                            UpdateDirectoryVisuals(sd, false, MIREVEXLocalizer.TranslateString("Refreshing folder '") + foldername + "'");
                        }
                    }
                }
                if (needRefresh)
                {
                    RefreshFolderContentArea();
                }
            }
        }

        /// <summary>
        /// Optionally rebuilds the listed folders, then recreates the tree model from settings. The
        /// old model's handler is detached first, so the discarded model can no longer trigger
        /// saves or reloads. Saved selections are restored before the new handler is attached, as
        /// in InitializeFolderTree, and the Loaded logic is re-run to select a default folder and
        /// expand the tree.
        /// </summary>
        private void ReloadFolderTree(StringCollection rebuildFolders = null)
        {
            using (new OverrideCursor(Cursors.Wait))
            {
                if (rebuildFolders != null)
                {
                    foreach (string foldername in rebuildFolders)
                    {
                        // Folders already in the tree are rebuilt and refreshed through their
                        // node. A path with no node yet is only rebuilt.
                        var sd = _folderTreeData.Folders.Find(foldername);
                        if (sd != null)
                        {
                            RebuildFolderAndRefreshTreeRecursive(sd);
                        }
                        else
                        {
                            RebuildFolderRecursive(foldername);
                        }
                    }
                }
            }
            _folderTreeData.PropertyChanged -= _folderTreeData_PropertyChanged;    
            // DataContext is cleared before the new model is assigned, so the bindings let go of
            // the old model.
            DataContext = null;
            _folderTreeData = new ConfiguredFolders();
            if (Settings.Default.MostRecentSFFolders != null && Settings.Default.MostRecentSFFolders.Count > 0)
            {
                foreach (string folderToSelect in Settings.Default.MostRecentSFFolders)
                {
                    var folder = _folderTreeData.Folders.Find(folderToSelect);
                    if (folder != null)
                    {
                        folder.IsSelected = true;
                    }
                }
                RefreshFolderContentArea();
            }
            _folderTreeData.PropertyChanged += _folderTreeData_PropertyChanged;
            DataContext = _folderTreeData;
            UserControl_Loaded(null, null);
        }

        /// <summary>
        /// Called after another part of the program creates a folder. It refreshes the children of
        /// the parent node, then checks, expands to and selects the new node. Nothing happens when
        /// the parent is not in the tree, and any exception is swallowed.
        /// </summary>
        private void UpdateBrowseTreeWithNewFolder(string newFolder)
        {
            try 
            {
                DirectoryInfo newDirInfo = new DirectoryInfo(newFolder);
                if (newDirInfo.Parent != null && newDirInfo.Parent.Exists)
                {
                    var sd = _folderTreeData.Folders.Find(newDirInfo.Parent.FullName);
                    if (sd != null)
                    {
                        sd.RefreshSubDirectories();
                        var newSD = _folderTreeData.Folders.Find(newFolder);
                        if (newSD != null)
                        {
                            newSD.IsSelected = true;
                            TreeViewItem openedNode;
                            FolderTree.ExpandItemAncestors(newSD, false, out openedNode);
                            if (openedNode != null)
                            {
                                openedNode.IsSelected = true;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Callback for MetadataManager.LoadRecords, with all records found at one location. It
        /// turns each record into an FMColumn whose file path is combined with the location.
        /// Studies are numbered 1, 2, … in arrival order, and the session gets order 0. It always
        /// returns true.
        /// </summary>
        private bool RecordFound(Dictionary<Guid, QueryResultsRecord> fieldDataList, string foundDir)
        {
            var studiesAtThisLocation = new List<FMColumn>();
            FMColumn session = null;
            foreach (var record in fieldDataList.Values)
            {
                var fmColumn = new FMColumn
                {
                    Name = record.Name,
                    FileLocation = Path.Combine(foundDir, record.FileLocation),
                    FamilyName = record.FamilyName,
                    DeviceName = record.DeviceName,
                    FileType = record.FileType,
                    RosterVersion = record.RosterVersion,
                    Parent = null,
                    IsExpanded = false
                };
                fmColumn.AddRange(record.Data);

                var order = 0;
                if (record.IsSession)
                {
                    //For each record of type session there is only one
                    session = fmColumn;
                }
                else
                {
                    order = studiesAtThisLocation.Count + 1;
                    studiesAtThisLocation.Add(fmColumn);
                }

                fmColumn.Selection = new Selection(order, record.ID, fmColumn.Name, record.IsSession ? Selection.StoredNodeType.Session : Selection.StoredNodeType.Study, fmColumn.FileLocation);
            }

            lock (_selections)
            {
                //Unless the user wants to see all of the studies, a session
                //with only one study doesn't get its study put into the dataset
                var AlwaysShowStudies = Settings.Default.AlwaysShowStudies;
                // With AlwaysShowStudies off, a location with exactly one study shows only its
                // session. For example, 1 session and 1 study give one row, while 1 session and 2
                // studies give three rows: the session, then studies 1 and 2.
                if (!AlwaysShowStudies && studiesAtThisLocation.Count == 1)
                {
                    studiesAtThisLocation.Clear();
                }

                foreach (FMColumn study in studiesAtThisLocation)
                {
                    study.Parent = session;
                }

                // The session's Selection gets the remaining studies as children, or an empty list
                // when the single study was dropped.
                if (session != null)
                {
                    var temp = new List<Selection>();
                    foreach (FMColumn study in studiesAtThisLocation)
                    {
                        temp.Add((Selection)study.Selection);
                    }

                    session.Selection.SetChildren(temp);
                }

                // A location without a session record adds nothing to the list, even if it has
                // studies.
                if (session != null)
                {
                    AddRecordingSafe(session, studiesAtThisLocation);
                }
            }
            return true;
        }

        /// <summary>
        /// Inserts the session and its studies into the list on the UI thread. When called from
        /// another thread, it re-invokes itself through the Dispatcher and blocks until that
        /// finishes.
        /// </summary>
        private void AddRecordingSafe(FMColumn session, List<FMColumn> studies)
        {
            if (!Dispatcher.CheckAccess())
            {
                //This is being done on a non-UI thread
                Dispatcher.Invoke(DispatcherPriority.Normal, new System.Action(() => AddRecordingSafe(session, studies)));
            }
            else
            {
                // The session goes before the first existing session whose name compares as 1
                // against it, ignoring case, or at the end if there is none. For example, with
                // sessions Alpha and Charlie listed, Bravo is inserted at Charlie's index.
                int index = _selections.Count;
                for (int ii = 0; ii < _selections.Count; ii++)
                {
                    //Only do the check for sessions
                    var item = _selections[ii];
                    if (item.Selection.IsSession)
                    {
                        int comparison = string.Compare(item.Name, session.Name, true);
                        if (comparison == 1)
                        {
                            index = ii;
                            break;
                        }
                    }
                }

                _selections.Insert(index, session);
                // Studies go directly after their session, in their original order, so each
                // session is followed by its own studies.
                for (int ii = 0; ii < studies.Count; ii++)
                {
                    _selections.Insert(index + 1 + ii, studies[ii]);
                }
            }
        }

////Browse Folder Tree Item Commands
        public static void cbFolderTreeItemDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var caption = MIREVEXLocalizer.TranslateString("Delete Folder Error");
            if (e != null)
            {
                var treeView = e.Source as TreeView;
                if (treeView != null)
                {
                    if (treeView.SelectedItem != null)
                    {
                        var sd = treeView.SelectedItem as SelectableDirectory;
                        if (sd != null)
                        {
                            var oldDirInfo = new DirectoryInfo(sd.Path);
                            // Looked up before the guards. When no SessionFinder encloses the
                            // tree, the in-use check is skipped.
                            var sessionFinder = treeView.TryFindParent<SessionFinder>();
                            var dirInfoDLF = new DirectoryInfo(Settings.Default.MostRecentDownloadFolder);
                            if (String.Compare(oldDirInfo.FullName, dirInfoDLF.FullName, true, CultureManager.UICulture) == 0)
                            {
                                QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be deleted because it is the current Download Folder. Please change the Download Folder setting before deleting this folder."), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                return;
                            }
                            if (oldDirInfo.IsAncestorOf(dirInfoDLF))
                            {
                                QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be deleted because the current Download Folder is set to one of its descendants. Please change the Download Folder setting before deleting this folder."), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                return;
                            }
                            if (sd.Level <= 1) // then it is the root folder - don't delete
                            {
                                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Deleting a folder in the Browse Folders list is not allowed."), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                return;
                            }
                            if (sessionFinder != null)
                            {
                                if (sessionFinder.OnIsFolderInUseRequested(oldDirInfo.FullName))
                                {
                                    QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be deleted because it or one of its descendent folders contains a file that is currently in use. Please close the file first."), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                    return;
                                }
                            }
                            if (QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Are you sure you want to delete the folder '{0}' and all its files and subfolders?"), oldDirInfo.FullName), MIREVEXLocalizer.TranslateString("Confirm Folder Delete"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, QMessageBoxResult.No) == QMessageBoxResult.Yes)
                            {
                                try
                                {
                                    // Perform the delete
                                    oldDirInfo.Delete(true);
                                    // Now refresh the tree
                                    if (oldDirInfo.Parent != null)
                                    {
                                        SelectableDirectory parentsd = treeView.GetFolderFromTree(oldDirInfo.Parent.FullName);
                                        if (parentsd != null)
                                        {
                                            parentsd.RefreshSubDirectories();
                                            treeView.SelectItem(parentsd);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Failed to delete the '{0}' folder and all its files and subfolders: {1}"), oldDirInfo.FullName, ex.Message), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the selected folder from the configured data folders after the in-use,
        /// download-folder and confirmation checks, then asks for a tree reload through the owning
        /// BrowseControl's mediator. The handler is static, so it reaches the control by walking up
        /// from the tree.
        /// </summary>
        public static void cbFolderTreeItemDetachFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var caption = MIREVEXLocalizer.TranslateString("Detach Folder Error");
            if (e != null)
            {
                var treeView = e.Source as TreeView;
                if (treeView != null)
                {
                    if (treeView.SelectedItem != null)
                    {
                        var sd = treeView.SelectedItem as SelectableDirectory;
                        if (sd != null)
                        {
                            var oldDirInfo = new DirectoryInfo(sd.Path);
                            var dirInfoDLF = new DirectoryInfo(Settings.Default.MostRecentDownloadFolder);
                            var sessionFinder = treeView.TryFindParent<SessionFinder>();
                            if (sessionFinder != null)
                            {
                                if (sessionFinder.OnIsFolderInUseRequested(oldDirInfo.FullName))
                                {
                                    QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be detached because it or one of its descendent folders contains a file that is currently in use. Please close the file first."), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                    return;
                                }
                            }
                            if (String.Compare(oldDirInfo.FullName, dirInfoDLF.FullName, true, CultureManager.UICulture) == 0)
                            {
                                QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be detached because it is the current Download Folder. Please change the Download Folder setting before detaching this folder."), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                return;
                            }
                            if (oldDirInfo.IsAncestorOf(dirInfoDLF))
                            {
                                QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be detached because the current Download Folder is set to one of its descendants. Please change the Download Folder setting before detaching this folder."), caption, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                return;
                            }
                            if (QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Are you sure you want to detach the '{0}' folder from the Browse Folders list?"), oldDirInfo.FullName), MIREVEXLocalizer.TranslateString("Confirm Folder Detach"), QMessageBoxButton.YesNo, QMessageBoxImage.Question, QMessageBoxResult.No) == QMessageBoxResult.Yes)
                            {
                                // Only a top-level entry whose Path equals the full name, compared
                                // case-sensitively, is detached. For a subfolder, the loop finds
                                // no match and nothing changes.
                                foreach (SelectableDirectory topLvlFolder in _folderTreeData.Folders)
                                {
                                    if (topLvlFolder.Path == oldDirInfo.FullName)
                                    {
                                        Settings.Default.RemoveDataFolder(topLvlFolder.Path);
                                        var sessionFinderCtrl = treeView.TryFindParent<BrowseControl>();
                                        if (sessionFinderCtrl != null)
                                        {
                                            sessionFinderCtrl._mediator.SendMessage(new ReloadSessionFinderCommand());
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a uniquely named subfolder under the selected folder and shows the node for it.
        /// It then opens an edit popup over the node's label, so the user can type the name that
        /// NewFolderNamePopup_Closed applies.
        /// </summary>
        public static void cbFolderTreeItemNewFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e != null)
            {
                var treeView = e.Source as TreeView;
                if (treeView != null)
                {
                    if (treeView.SelectedItem != null)
                    {
                        var sd = treeView.SelectedItem as SelectableDirectory;
                        if (sd != null)
                        {
                            var parentDirInfo = new DirectoryInfo(sd.Path);
                            var newFolderName = GetUniqueNewFolderName(parentDirInfo.FullName);
                            try
                            {
                                parentDirInfo.CreateSubdirectory(newFolderName);
                                sd.RefreshSubDirectories();
                                var newSelectableDirectory = sd.FirstRecursive(parentDirInfo.FullName + "\\" + newFolderName);
                                if (newSelectableDirectory != null)
                                {
                                    TreeViewItem openedNode;
                                    treeView.ExpandItemAncestors(newSelectableDirectory, true, out openedNode);
                                    if (openedNode != null)
                                    {
                                        // Pumps the UI so the expanded node's template is built
                                        // and laid out. The FolderName TextBlock and its actual
                                        // size are needed to place the popup.
                                        Application.Current.DoEvents();
                                        var label = openedNode.GetDescendantByName("FolderName") as TextBlock;
                                        if (label != null)
                                        {

                                            // Read back by NewFolderNamePopup_Closed in this
                                            // order: new node, parent node, tree.
                                            var data = new object[] { newSelectableDirectory, sd, treeView };
                                            var textBox = new TextBox
                                            {
                                                Text = newFolderName,
                                                Foreground = Brushes.Black,
                                                Padding = new Thickness(-1, 0, 0, 0),
                                                Tag = data,
                                                VerticalContentAlignment = VerticalAlignment.Top
                                            };
                                            // Placed over the label and a little wider than it.
                                            // StaysOpen false closes the popup on an outside
                                            // click, which also commits the name through the
                                            // Closed handler.
                                            var popup = new Popup
                                            {
                                                Child = textBox,
                                                Height = label.ActualHeight + 4,
                                                HorizontalOffset = -3,
                                                Placement = PlacementMode.Relative,
                                                PlacementTarget = label,
                                                StaysOpen = false,
                                                VerticalOffset = -2,
                                                Width = label.ActualWidth + 20
                                            };
                                            popup.Closed += NewFolderNamePopup_Closed;
                                            popup.KeyUp += NewFolderNamePopup_KeyUp;
                                            popup.IsOpen = true;
                                            textBox.Focus();
                                            textBox.SelectAll();
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                QMessageBox.Show(String.Format(MIREVEXLocalizer.TranslateString("Failed to create the '{0}' subfolder: {1}"), newFolderName, ex.Message), MIREVEXLocalizer.TranslateString("New Folder Error"), QMessageBoxButton.OK, QMessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the same kind of edit popup over the selected folder's label, filled with its
        /// current name. Top-level folders (Level 1 or less) cannot be renamed, and the in-use
        /// check runs before the popup is shown.
        /// </summary>
        public static void cbFolderTreeItemRename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e != null)
            {
                var treeView = e.Source as TreeView;
                if (treeView != null)
                {
                    if (treeView.SelectedItem != null)
                    {
                        var oldSelectableDirectory = treeView.SelectedItem as SelectableDirectory;
                        if (oldSelectableDirectory != null)
                        {
                            var captionRFE = MIREVEXLocalizer.TranslateString("Rename Folder Error");
                            if (oldSelectableDirectory.Level > 1)
                            {
                                var oldDirInfo = new DirectoryInfo(oldSelectableDirectory.Path);
                                var sessionFinder = treeView.TryFindParent<SessionFinder>();
                                if (sessionFinder != null)
                                {
                                    if (sessionFinder.OnIsFolderInUseRequested(oldDirInfo.FullName))
                                    {
                                        QMessageBox.Show(MIREVEXLocalizer.TranslateString("This folder cannot be renamed because it or one of its descendent folders contains a file that is currently in use. Please close the file first."), captionRFE, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                        return;
                                    }
                                }
                                TreeViewItem openedNode = null;
                                treeView.ExpandItemAncestors(oldSelectableDirectory, true, out openedNode);
                                if (openedNode != null)
                                {
                                    // The parent node is taken from the enclosing TreeViewItem's
                                    // header. RenameFolderNamePopup_Closed needs it to call
                                    // RenameSubDirectory.
                                    TreeViewItem tvi = openedNode.TryFindParent<TreeViewItem>();
                                    SelectableDirectory parentSelectableDirectory = null;
                                    if (tvi != null)
                                    {
                                        parentSelectableDirectory = tvi.Header as SelectableDirectory;
                                    }
                                    var label = openedNode.GetDescendantByName("FolderName") as TextBlock;
                                    if (label != null)
                                    {
                                        var data = new object[] { oldSelectableDirectory, parentSelectableDirectory, treeView };
                                        var textBox = new TextBox
                                        {
                                            Text = oldSelectableDirectory.Name,
                                            Foreground = Brushes.Black,
                                            Padding = new Thickness(-1, 0, 0, 0),
                                            Tag = data,
                                            VerticalContentAlignment = VerticalAlignment.Top
                                        };
                                        var popup = new Popup
                                        {
                                            Child = textBox,
                                            Height = label.ActualHeight + 4,
                                            HorizontalOffset = -3,
                                            Placement = PlacementMode.Relative,
                                            PlacementTarget = label,
                                            StaysOpen = false,
                                            VerticalOffset = -2,
                                            Width = label.ActualWidth + 20
                                        };
                                        popup.Closed += RenameFolderNamePopup_Closed;
                                        popup.KeyUp += RenameFolderNamePopup_KeyUp;
                                        popup.IsOpen = true;
                                        textBox.Focus();
                                        textBox.SelectAll();
                                    }
                                }
                            }
                            else
                            {
                                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Renaming a folder in the Browse Folders list is not allowed."), captionRFE, QMessageBoxButton.OK, QMessageBoxImage.Error);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Makes the selected folder the download folder. The old folder's node is found before the
        /// setting changes, and then both nodes are notified so their appearance updates.
        /// </summary>
        static void cbFolderTreeItemSetAsDownloadFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e != null)
            {
                var treeView = e.Source as TreeView;
                if (treeView != null)
                {
                    if (treeView.SelectedItem != null)
                    {
                        var newDownloadSelDir = treeView.SelectedItem as SelectableDirectory;
                        if (newDownloadSelDir != null)
                        {
                            var oldDownloadDirInfo = new DirectoryInfo(Settings.Default.MostRecentDownloadFolder);
                            var oldDownloadSelDir = treeView.GetFolderFromTree(oldDownloadDirInfo.FullName);
                            Settings.Default.MostRecentDownloadFolder = newDownloadSelDir.Path;
                            OnDownloadFolderChanged(oldDownloadSelDir, newDownloadSelDir);
                        }
                    }
                }
            }
        }
        
        #region IHandleMessages Members

        /// <summary>
        /// Handles the four message types registered in the constructor by passing work to
        /// FolderTree.Dispatch. A ReloadSessionFinderCommand with no rebuild list just reloads the
        /// tree.
        /// </summary>
        public void ProcessMessage(CommandObject command)
        {
            if (command is UpdateSessionFinderFoldersCommand)
            {
                var cmd = (UpdateSessionFinderFoldersCommand)command;
                FolderTree.Dispatch(() => UpdateFoldersAndRefreshContentArea(cmd.FoldersToUpdate));
            }
            else if (command is ReloadSessionFinderCommand)
            {
                FolderTree.Dispatch(() => ReloadFolderTree(((ReloadSessionFinderCommand)command).RebuildFolders));
            }
            else if (command is OnDownloadFolderChangedCommand)
            {
                // These lookups run on the calling thread before the work is dispatched. Only the
                // notifications run inside Dispatch.
                var oldDownloadSelDir = _folderTreeData.Folders.Find(((OnDownloadFolderChangedCommand)command).OldDownloadFolder);
                var newDownloadSelDir = _folderTreeData.Folders.Find(((OnDownloadFolderChangedCommand)command).NewDownloadFolder);
                FolderTree.Dispatch(() => OnDownloadFolderChanged(oldDownloadSelDir, newDownloadSelDir));
            }
            else if (command is OnNewFolderCreatedCommand)
            {
                var NewFolderCommand = (OnNewFolderCreatedCommand)command;
                FolderTree.Dispatch(() => UpdateBrowseTreeWithNewFolder(NewFolderCommand.NewFolder));
            }
        }

        /// <summary>
        /// Accepts every registration unconditionally.
        /// </summary>
        public bool OnRegistered(Type clientType)
        {
            return true;
        }

        /// <summary>
        /// Accepts every unregistration unconditionally.
        /// </summary>
        public bool OnUnregistered(Type clientType)
        {
            return true;
        }

        #endregion
    }
}
