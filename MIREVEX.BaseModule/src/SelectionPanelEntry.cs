using System.Collections;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// A panel entry that selects one of a list of items (a combo box in the panel editor).
    /// </summary>
    public class SelectionPanelEntry : BasePanelEntry
    {
        private int _selectedIndex;

        public SelectionPanelEntry(string name)
            : base(name, GeneralCategoryName)
        {
        }

        /// <summary>
        /// The items to select from.
        /// </summary>
        public IList Entries { get; set; }

        /// <summary>
        /// The index of the selected item in Entries.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex != value)
                {
                    _selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                }
            }
        }

        /// <summary>
        /// The entry at SelectedIndex.
        /// </summary>
        public object SelectedItem
        {
            get { return Entries[SelectedIndex]; }
        }

        /// <summary>
        /// Data of the owner of the entry.
        /// </summary>
        public object Tag { get; set; }
    }
}
