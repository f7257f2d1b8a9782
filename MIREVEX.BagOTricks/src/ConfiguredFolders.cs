using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using MIREVEX.Config.Properties;

namespace MIREVEX.BagOTricks
{
    /// <summary>
    /// The folder tree of the configured data folders (the default data folder and the attached
    /// ones, from the settings): one top folder each, which enumerates as the tree's roots. When a
    /// folder anywhere in the tree is selected or deselected, it tells so as "SelectedDirectories".
    /// </summary>
    public class ConfiguredFolders : IEnumerable<SelectableDirectory>, INotifyPropertyChanged
    {
        public ConfiguredFolders()
        {
            Folders = new ObservableCollection<SelectableDirectory>();
            foreach (string folder in Settings.Default.DataFolders())
                Folders.Add(new SelectableDirectory(folder, 1, OnSelectionChanged));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #region Public Properties

        public ObservableCollection<SelectableDirectory> Folders { get; private set; }

        /// <summary>
        /// The selected folders of the tree, each top folder's before those below it.
        /// </summary>
        public IEnumerable<SelectableDirectory> SelectedFolders
        {
            get { return SelectableDirectory.SelectedIn(Folders); }
        }

        #endregion

        #region Private Methods

        private void OnSelectionChanged(SelectableDirectory folder)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("SelectedDirectories"));
        }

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
