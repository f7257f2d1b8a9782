using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace MIREVEX.BagOTricks
{
    /// <summary>
    /// A folder in a folder tree: its path, its depth (1 for a configured top folder) and its
    /// sub-folders, which are read from the disk the first time they are asked for. A folder can be
    /// selected (checked); the tree it belongs to is told when it is.
    /// </summary>
    public class SelectableDirectory : INotifyPropertyChanged
    {
        private ObservableCollection<SelectableDirectory> _subDirectories;
        private bool _isSelected;
        private readonly Action<SelectableDirectory> _selectionChanged;

        public SelectableDirectory(string path, int level)
            : this(path, level, null)
        {
        }

        internal SelectableDirectory(string path, int level, Action<SelectableDirectory> selectionChanged)
        {
            Path = path;
            Level = level;
            _selectionChanged = selectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        public string Path { get; private set; }

        public int Level { get; private set; }

        /// <summary>
        /// The folder's own name (the whole path for a drive).
        /// </summary>
        public string Name
        {
            get { return new DirectoryInfo(Path).Name; }
        }

        /// <summary>
        /// The number of session files in the folder (its visible .ndx files; the folder's metadata file is hidden).
        /// </summary>
        public int SessionCount
        {
            get
            {
                try
                {
                    return new DirectoryInfo(Path).GetFiles("*.ndx").Count(f => (f.Attributes & FileAttributes.Hidden) == 0);
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
                if (_selectionChanged != null)
                    _selectionChanged(this);
            }
        }

        /// <summary>
        /// The sub-folders, sorted by name; empty when the folder can't be read.
        /// </summary>
        public ObservableCollection<SelectableDirectory> SubDirectories
        {
            get
            {
                if (_subDirectories == null)
                {
                    _subDirectories = new ObservableCollection<SelectableDirectory>();
                    RefreshSubDirectories();
                }
                return _subDirectories;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the sub-folders from the disk again: folders that are gone are taken out, new ones
        /// are put in at their place; the others stay as they are (with their own sub-folders).
        /// </summary>
        public void RefreshSubDirectories()
        {
            if (_subDirectories == null)
                return;

            string[] paths;
            try
            {
                paths = Directory.GetDirectories(Path).OrderBy(p => p, StringComparer.OrdinalIgnoreCase).ToArray();
            }
            catch (Exception)
            {
                paths = new string[0];
            }

            foreach (SelectableDirectory gone in _subDirectories.Where(d => !paths.Contains(d.Path, StringComparer.OrdinalIgnoreCase)).ToList())
                _subDirectories.Remove(gone);

            for (int i = 0; i < paths.Length; i++)
            {
                if (i >= _subDirectories.Count || String.Compare(_subDirectories[i].Path, paths[i], StringComparison.OrdinalIgnoreCase) != 0)
                    _subDirectories.Insert(i, new SelectableDirectory(paths[i], Level + 1, _selectionChanged));
            }
        }

        /// <summary>
        /// The folder <paramref name="path"/> if it is this one or lies below it (its sub-folders are read on the
        /// way down), or null.
        /// </summary>
        public SelectableDirectory FirstRecursive(string path)
        {
            if (!TreeViewHelper.Holds(this, path))
                return null;
            if (TreeViewHelper.IsSame(this, path))
                return this;
            return SubDirectories.Select(sd => sd.FirstRecursive(path)).FirstOrDefault(sd => sd != null);
        }

        /// <summary>
        /// Renames the sub-folder <paramref name="oldPath"/> on the disk to <paramref name="newName"/>; the tree
        /// keeps its item (and what is selected below it), which moves to its new place. False when the folder
        /// can't be renamed.
        /// </summary>
        public bool RenameSubDirectory(string oldPath, string newName)
        {
            SelectableDirectory renamed = SubDirectories.FirstOrDefault(sd => TreeViewHelper.IsSame(sd, oldPath));
            if (renamed == null)
                return false;

            string newPath = System.IO.Path.Combine(Path, newName);
            try
            {
                Directory.Move(renamed.Path, newPath);
            }
            catch (Exception)
            {
                return false;
            }

            _subDirectories.Remove(renamed);
            renamed.SetPath(newPath);
            int index = 0;
            while (index < _subDirectories.Count && String.Compare(_subDirectories[index].Path, newPath, StringComparison.OrdinalIgnoreCase) < 0)
                index++;
            _subDirectories.Insert(index, renamed);
            if (SelectedIn(new[] { renamed }).Any() && _selectionChanged != null)
                _selectionChanged(renamed);
            return true;
        }

        /// <summary>
        /// Tells the tree that the number of sessions in the folder may have changed.
        /// </summary>
        public void OnSessionCountChanged()
        {
            OnPropertyChanged("SessionCount");
        }

        /// <summary>
        /// Tells the tree that the folder's name or path (or what it is, e.g. the download folder) has changed.
        /// </summary>
        public void OnNameOrPathChanged()
        {
            OnPropertyChanged("Path");
            OnPropertyChanged("Name");
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Selects or deselects the folder and every folder below it (read from the disk), telling the tree once.
        /// </summary>
        internal void SelectAll(bool select)
        {
            if (SetSelectedRecursive(select) && _selectionChanged != null)
                _selectionChanged(this);
        }

        /// <summary>
        /// The selected folders among <paramref name="folders"/> and the sub-folders read so far below them.
        /// </summary>
        internal static IEnumerable<SelectableDirectory> SelectedIn(IEnumerable<SelectableDirectory> folders)
        {
            foreach (SelectableDirectory folder in folders)
            {
                if (folder.IsSelected)
                    yield return folder;
                if (folder._subDirectories != null)
                {
                    foreach (SelectableDirectory selected in SelectedIn(folder._subDirectories))
                        yield return selected;
                }
            }
        }

        #endregion

        #region Private Methods

        private bool SetSelectedRecursive(bool select)
        {
            bool changed = _isSelected != select;
            if (changed)
            {
                _isSelected = select;
                OnPropertyChanged("IsSelected");
            }
            foreach (SelectableDirectory sd in SubDirectories)
                changed |= sd.SetSelectedRecursive(select);
            return changed;
        }

        private void SetPath(string newPath)
        {
            if (_subDirectories != null)
            {
                foreach (SelectableDirectory sd in _subDirectories)
                    sd.SetPath(System.IO.Path.Combine(newPath, sd.Name));
            }
            Path = newPath;
            OnNameOrPathChanged();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
