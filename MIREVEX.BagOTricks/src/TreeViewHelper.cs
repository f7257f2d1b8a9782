using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.CommonClasses;

namespace MIREVEX.BagOTricks
{
    /// <summary>
    /// Finding, opening and selecting folders in a TreeView whose items are SelectableDirectory
    /// trees. Folders are matched by path, so a SelectableDirectory made from a path finds the
    /// tree's own item for that path.
    /// </summary>
    public static class TreeViewHelper
    {
        #region Public Methods

        /// <summary>
        /// The tree's item for the folder <paramref name="path"/>, or null when no top folder holds it.
        /// </summary>
        public static SelectableDirectory GetFolderFromTree(this TreeView tree, string path)
        {
            IEnumerable<SelectableDirectory> level = tree.Items.OfType<SelectableDirectory>();
            while (level != null)
            {
                SelectableDirectory holder = level.FirstOrDefault(sd => Holds(sd, path));
                if (holder == null)
                    return null;
                if (IsSame(holder, path))
                    return holder;
                level = holder.SubDirectories;
            }
            return null;
        }

        /// <summary>
        /// Opens the folders above <paramref name="folder"/> and gives its TreeViewItem (null when the
        /// folder isn't in the tree or its item can't be made yet, e.g. while the tree is hidden).
        /// </summary>
        public static void ExpandItemAncestors(this TreeView tree, SelectableDirectory folder, bool bringIntoView, out TreeViewItem item)
        {
            item = null;
            ItemsControl parent = tree;
            while (parent != null)
            {
                SelectableDirectory holder = parent.Items.OfType<SelectableDirectory>().FirstOrDefault(sd => Holds(sd, folder.Path));
                if (holder == null)
                    return;

                var container = parent.ItemContainerGenerator.ContainerFromItem(holder) as TreeViewItem;
                if (container == null)
                {
                    parent.UpdateLayout();
                    container = parent.ItemContainerGenerator.ContainerFromItem(holder) as TreeViewItem;
                    if (container == null)
                        return;
                }

                if (IsSame(holder, folder.Path))
                {
                    item = container;
                    if (bringIntoView)
                        container.BringIntoView();
                    return;
                }

                container.IsExpanded = true;
                parent = container;
            }
        }

        /// <summary>
        /// Opens the folders above <paramref name="folder"/> and selects it.
        /// </summary>
        public static void SelectItem(this TreeView tree, SelectableDirectory folder)
        {
            TreeViewItem item;
            tree.ExpandItemAncestors(folder, true, out item);
            if (item != null)
                item.IsSelected = true;
        }

        /// <summary>
        /// The folder <paramref name="path"/> among <paramref name="folders"/> or below them, or null.
        /// </summary>
        public static SelectableDirectory Find(this IEnumerable<SelectableDirectory> folders, string path)
        {
            return folders.Select(sd => sd.FirstRecursive(path)).FirstOrDefault(sd => sd != null);
        }

        /// <summary>
        /// The TreeViewItem on which the context menu of <paramref name="menuItem"/> was opened, or null
        /// when it was opened on the tree itself.
        /// </summary>
        public static TreeViewItem GetTreeViewItemFromContextMenuItem(MenuItem menuItem)
        {
            var menu = menuItem.Parent as ContextMenu;
            if (menu == null || menu.PlacementTarget == null)
                return null;
            return menu.PlacementTarget.TryFindParent<TreeViewItem>();
        }

        /// <summary>
        /// Selects (or deselects) the item's folder and all folders below it, and opens them all.
        /// </summary>
        public static void ExpandAndSelectAll(this TreeViewItem item, bool select)
        {
            var folder = item.Header as SelectableDirectory;
            if (folder != null)
                folder.SelectAll(select);
            item.ExpandSubtree();
        }

        /// <summary>
        /// Selects (or deselects) every folder of the tree, and opens them all.
        /// </summary>
        public static void ExpandAndSelectAll(this TreeView tree, bool select)
        {
            foreach (SelectableDirectory folder in tree.Items.OfType<SelectableDirectory>().ToList())
            {
                folder.SelectAll(select);
                var item = tree.ItemContainerGenerator.ContainerFromItem(folder) as TreeViewItem;
                if (item != null)
                    item.ExpandSubtree();
            }
        }

        /// <summary>
        /// Opens the folders above each selected folder, so that all selected folders show.
        /// </summary>
        public static void ExpandAllSelectedFolderAncestors(this TreeView tree)
        {
            foreach (SelectableDirectory folder in SelectableDirectory.SelectedIn(tree.Items.OfType<SelectableDirectory>()).ToList())
            {
                TreeViewItem item;
                tree.ExpandItemAncestors(folder, false, out item);
            }
        }

        #endregion

        #region Internal Methods

        internal static bool IsSame(SelectableDirectory folder, string path)
        {
            return String.Compare(folder.Path.TrimEnd('\\', '/'), path.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// True when <paramref name="path"/> is <paramref name="folder"/> or lies below it.
        /// </summary>
        internal static bool Holds(SelectableDirectory folder, string path)
        {
            return IsSame(folder, path) || new DirectoryInfo(folder.Path).IsAncestorOf(new DirectoryInfo(path));
        }

        #endregion
    }
}
