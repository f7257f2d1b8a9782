using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace MIREVEX.BagOTricks
{
    /// <summary>
    /// A folder in a folder tree: its path, its depth (1 for a configured top folder) and its
    /// sub-folders, which are read from the disk the first time they are asked for.
    /// </summary>
    public class SelectableDirectory
    {
        private ObservableCollection<SelectableDirectory> _subDirectories;

        public SelectableDirectory(string path, int level)
        {
            Path = path;
            Level = level;
        }

        #region Public Properties

        public string Path { get; private set; }

        public int Level { get; private set; }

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
                    _subDirectories.Insert(i, new SelectableDirectory(paths[i], Level + 1));
            }
        }

        #endregion
    }
}
