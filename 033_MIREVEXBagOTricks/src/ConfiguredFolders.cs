using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MIREVEX.Config.Properties;

namespace MIREVEX.BagOTricks
{
    /// <summary>
    /// The folder tree of the configured data folders (the default data folder and the attached
    /// ones, from the settings): one top folder each, which enumerates as the tree's roots.
    /// </summary>
    public class ConfiguredFolders : IEnumerable<SelectableDirectory>
    {
        public ConfiguredFolders()
        {
            Folders = new ObservableCollection<SelectableDirectory>();
            foreach (string folder in Settings.Default.DataFolders())
                Folders.Add(new SelectableDirectory(folder, 1));
        }

        #region Public Properties

        public ObservableCollection<SelectableDirectory> Folders { get; private set; }

        #endregion

        #region IEnumerable

        public IEnumerator<SelectableDirectory> GetEnumerator()
        {
            return Folders.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
