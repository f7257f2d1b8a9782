using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// One entry of a panel's storage (PanelStorageCollection): a named item that the panel editor shows on the tab of
    /// its category. The category may have several levels (e.g. meter, then filter); level 0 is the outermost tab.
    /// </summary>
    public class BasePanelEntry : INotifyPropertyChanged
    {
        #region Static Members

        /// <summary>
        /// The category of the entries every panel has (its title).
        /// </summary>
        public static readonly string GeneralCategoryName = "General";

        /// <summary>
        /// The category of the sample count entry, which the panel editor shows apart from the others.
        /// </summary>
        public static readonly string SamplesCategoryName = "Samples";

        /// <summary>
        /// Returns the entries of the list that are of the given type (or derive from it), in their order.
        /// </summary>
        /// <param name="entries">The entries to look through; may be null.</param>
        /// <param name="entryType">The type of entry wanted.</param>
        public static List<BasePanelEntry> LoadAllFromType(List<BasePanelEntry> entries, Type entryType)
        {
            List<BasePanelEntry> found = new List<BasePanelEntry>();
            if (entries != null)
            {
                foreach (BasePanelEntry entry in entries)
                {
                    if (entry != null && entryType.IsAssignableFrom(entry.GetType()))
                    {
                        found.Add(entry);
                    }
                }
            }
            return found;
        }

        #endregion

        #region Fields

        private string[] _categoryLevels = new string[] { String.Empty };

        #endregion

        #region Constructors

        public BasePanelEntry()
        {
        }

        public BasePanelEntry(string name, string category)
        {
            Name = name;
            Category = category;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The name of the entry, as the panel editor shows it.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The outermost category of the entry; setting it makes the entry's category a single level.
        /// </summary>
        public string Category
        {
            get { return GetCategoryAtLevel(0); }
            set { CategoryLevels = new string[] { value ?? String.Empty }; }
        }

        /// <summary>
        /// The levels of the entry's category, outermost first.
        /// </summary>
        public string[] CategoryLevels
        {
            get { return _categoryLevels; }
            set { _categoryLevels = (value != null && value.Length > 0) ? value : new string[] { String.Empty }; }
        }

        /// <summary>
        /// The place of this kind of entry among the others.
        /// </summary>
        public virtual int SortOrder { get { return 0; } }

        /// <summary>
        /// Set when one of the entry's values was changed, until the panel has taken the change in.
        /// </summary>
        public bool Changed { get; set; }

        #endregion

        #region Public Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The category at the given level (0 is the outermost); empty past the last level.
        /// </summary>
        public string GetCategoryAtLevel(int level)
        {
            return level < _categoryLevels.Length ? _categoryLevels[level] : String.Empty;
        }

        /// <summary>
        /// The category name of a level that groups entries by an ID (e.g. a filter). The levels are shown in the order
        /// of the entries, which the panels sort by their IDs, so the name is the one given.
        /// </summary>
        /// <param name="id">The ID the entries are grouped by.</param>
        /// <param name="name">The name of the group.</param>
        public string GenerateForcedSortingCategoryName(int id, string name)
        {
            return name ?? id.ToString();
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Marks the entry changed and tells the listeners which property changed.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            Changed = true;
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
