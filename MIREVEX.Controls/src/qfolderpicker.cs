/*
 * Keeps a folder path in the SelectedFolder property and shows the tree of folders from
 * ConfiguredFolders inside the TreeView's templated popup. The constructor loads the tree and
 * holds the template's toggle button. On the first Loaded event, a one-time StatusChanged handler
 * waits for item containers and then restores the saved path in the tree. Choosing an item writes
 * the path back to the property and the button, and closes the popup.
 * UpdateFolderTreeWithNewFolder refreshes a parent folder after a folder is created and then
 * selects the new child.
 */
namespace MIREVEX.Controls {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Threading;
    using CommonClasses;
    using BagOTricks;
    
    
    /// <summary>
    /// QFolderPicker
    /// </summary>
    public partial class QFolderPicker : System.Windows.Controls.UserControl {
        
        private System.Windows.Controls.Primitives.ToggleButton _titleButton;        
        
        /// <summary>
        /// Set once and never reset, so the StatusChanged handler is subscribed at most once
        /// however often Loaded fires.
        /// </summary>
        private bool _itemContainerGenerator_StatusChanged_Subscribed = false;
        
        /// <summary>
        /// There is no change callback, so setting this from outside does not move the tree
        /// selection; the value is read only when the containers are first generated.
        /// </summary>
        public static readonly DependencyProperty SelectedFolderProperty = DependencyProperty.Register("SelectedFolder", typeof(string), typeof(QFolderPicker));
        
        public string SelectedFolder {
            get {
                return (string)GetValue(SelectedFolderProperty);
            }
            set {
                // Only a changed value is written, so assigning the same path again does nothing.
                if ((string)GetValue(QFolderPicker.SelectedFolderProperty) != value) {
                    SetValue(QFolderPicker.SelectedFolderProperty, value);
                }
            }
        }
        
        public QFolderPicker() {
            this.InitializeComponent();

            // This button is held for the life of the control, and each selection change writes
            // its Content.
            _titleButton = (ToggleButton) tvFolderPicker.GetDescendantByName("titleButton");

            // The TreeView's ItemsSource binds to {Binding}, so the ConfiguredFolders set as
            // DataContext here becomes the list of root items.
            InitializeFolderTree();
        }
        
        /// <summary>
        /// Every folder row's StackPanel uses this handler, so a click on any row unchecks the
        /// button, and the popup closes through its IsOpen binding.
        /// </summary>
        private void tvFolderPicker_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            ToggleButton tgl = tvFolderPicker.FindVisualChild<ToggleButton>();
            if (tgl != null)
                tgl.IsChecked = false;
        }
        
        private void tvFolderPicker_Loaded(object sender, RoutedEventArgs e) {
            // NOTE: this method is only called one-time, even if we don't subscribe
            // to the event. The reason? ControlTemplate, when swapped, makes the root 
            // element reconstructed thus causing TreeView's Loaded event to fire again.
            // Therefore we're just preventing such.
            if (!_itemContainerGenerator_StatusChanged_Subscribed) {
                _itemContainerGenerator_StatusChanged_Subscribed = true;

                tvFolderPicker.ItemContainerGenerator.StatusChanged += 
                    ItemContainerGenerator_StatusChanged;
            }
        }
        
        private void tvFolderPicker_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
            SelectableDirectory tvi = e.NewValue as SelectableDirectory;
            if (tvi != null) {
                SelectedFolder = tvi.Path;
                // For example, choosing an item whose Path is "D:\Docs" sets both SelectedFolder
                // and the button text to "D:\Docs".
                _titleButton.Content = tvi.Path;
            }

            // This runs even when the new value is null or not a SelectableDirectory, so the popup
            // closes on every selection change.
            ToggleButton tgl = tvFolderPicker.FindVisualChild<ToggleButton>();
            if (tgl != null)
                tgl.IsChecked = false;
        }


        /// <summary>
        /// The ItemContainerGenerators Status property indicates the generators 
        /// content generation state. Each time that particular state (ContainersGenerated)
        /// is set, the generator raises a StatusChanged event. 
        /// This event can safely be used to determine when containers have been generated.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e) {
            if (tvFolderPicker.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated) {
                // The handler detaches on the first ContainersGenerated status, so the saved path
                // is restored only once.
                tvFolderPicker.ItemContainerGenerator.StatusChanged -= 
                    ItemContainerGenerator_StatusChanged;

                tvFolderPicker.Dispatch(() => {
                    // Does nothing when no path is saved or the tree has no roots.
                    if (!String.IsNullOrEmpty(SelectedFolder) && tvFolderPicker.Items.Count > 0) {
                        // The lookup gets a new object built from the saved path, not an item
                        // taken from the tree.
                        SelectableDirectory dirToSelect = new SelectableDirectory(SelectedFolder, 0);
                        tvFolderPicker.SelectItem(dirToSelect);
                        TreeViewItem tvi;
                        tvFolderPicker.ExpandItemAncestors(dirToSelect, false, out tvi);
                    }

                    return;
                });
            }
        }
        
        /// <summary>
        /// Initializes the folder tree.
        /// </summary>
        private void InitializeFolderTree() {
            ConfiguredFolders content = new ConfiguredFolders();
            tvFolderPicker.DataContext = content;
        }

        /// <summary>
        /// Updates the folder tree with new folder.
        /// </summary>
        /// <param name="newFolder">The new folder.</param>
        public void UpdateFolderTreeWithNewFolder(string newFolder) {
            try {
                System.IO.DirectoryInfo newFolderInfo = new System.IO.DirectoryInfo(newFolder);
                // A root path such as "C:\" has no parent, and a parent that does not exist also
                // leaves the tree unchanged.
                if (newFolderInfo.Parent != null && newFolderInfo.Parent.Exists) {
                    SelectableDirectory parentDir = tvFolderPicker.GetFolderFromTree(newFolderInfo.Parent.FullName);
                    if (parentDir != null) {
                        // The refresh must come before the lookup below, or the new folder would
                        // not yet be among the parent's children.
                        parentDir.RefreshSubDirectories();

                        SelectableDirectory newFolderDir = tvFolderPicker.GetFolderFromTree(newFolder);
                        if (newFolderDir != null) {
                            TreeViewItem tvi;
                            tvFolderPicker.ExpandItemAncestors(newFolderDir, true, out tvi);
                            // Selecting the container raises SelectedItemChanged, which updates
                            // SelectedFolder and the button text.
                            if (tvi != null)
                                tvi.IsSelected = true;
                        }
                    }
                }
            } catch (Exception) {
                // Squelch!
            }
        }
    }
}
