/*
 * Keeps the ordered list of entries a panel displays, with one title entry created in the
 * constructor and put at the front of the list by SetStorage. Every stored entry is subscribed to
 * one shared handler that raises this collection's PropertyChanged with the entry's name, and
 * ClearPanelEntries detaches them all before the list is dropped. ManageList and FindSelectedIndex
 * work only on the exclusive entries. SetNameAsSelected sets the enabled and Changed flags that a
 * later ManageList reads. SetStorage has to run before the list-based methods, because the list
 * stays null until then.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// This is the class that will store the information that will be used with any MIREVEX Panel work. This is all about how to layout
    /// and define the information that should be stored as well as how the panel should display that  information based on it's 
    /// own criteria.
    /// </summary>
    public class PanelStorageCollection
    {
        /// <summary>
        /// This is the name of the title property.
        /// </summary>
        private readonly static string TitlePropertyName = "Title";

        /// <summary>
        /// This is the parent of the panel storage type.
        /// </summary>
        private PanelInformation _parent = null;

        /// <summary>
        /// This is the list of storage data that can be displayed.
        /// </summary>
        private List<BasePanelEntry> _panelEntries = null;

        /// <summary>
        /// When one of the storage will have changes, the event will react and set off the main event to tell others that information
        /// has changed.
        /// </summary>
        private PropertyChangedEventHandler _propertyChangedHandler = null;
                
        /// <summary>
        /// This is the property that will provide a title to the panel.
        /// </summary>
        private TitlePanelEntry _titlePanelEntry = null;

        /// <summary>
        /// This is the main way to tell the panel that something changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This is the default constructor that will create the panel storage options for a panel.
        /// </summary>
        /// <param name="parent"></param>
        public PanelStorageCollection(PanelInformation parent)
        {
            _parent = parent;
            // The title entry lives as long as the collection and is reused each time SetStorage
            // rebuilds the list, so the Title value survives a reset.
            _titlePanelEntry = new TitlePanelEntry(TitlePropertyName, BasePanelEntry.GeneralCategoryName);

            // One delegate is kept so that SetPropertyChangedEvent attaches and detaches the same
            // handler for any entry.
            _propertyChangedHandler += new PropertyChangedEventHandler(OnPropertyChanged);
        }

        /// <summary>
        /// This is the list of panel entries that will be diaplyed.
        /// </summary>
        public List<BasePanelEntry> PanelEntries
        {
            get
            {
                // Null until SetStorage is called and again after ClearPanelEntries; in between,
                // the title entry is at index 0.
                return _panelEntries;
            }
        }
               
        /// <summary>
        /// This is the title to display for the panel.
        /// </summary>
        public string Title
        {
            get
            {
                return _titlePanelEntry.Title;
            }

            // Raises the collection event directly with the "Title" name, whether or not the title
            // entry raises its own event.
            set
            {
                // Set information
                _titlePanelEntry.Title = value;

                // Notifying entry is noticed.
                OnPropertyChanged(TitlePropertyName);
            }
        }
                
        /// <summary>
        /// Once a propery has changed, raise an event to triggger the change event to know that this collections's information has changed.
        /// </summary>
        /// <param name="propertyName">This is the name of the property that has changed.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Invoking event for all property changed event.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        
        /// <summary>
        /// This is the method that is called to get access to the parent of this information.
        /// </summary>
        /// <returns>Returns the instance of the PanelInformation class.</returns>
        public PanelInformation GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// This is the method that is called to set the panel entries to use as well as set the display order.
        /// </summary>
        /// <param name="entryList">This is the list of panel entries that can be displyed.</param>
        /// <param name="title">This is the title to display for these set of panel entries.</param>
        public void SetStorage(List<BasePanelEntry> entryList, string title)
        {
            // Setting information.
            Title = title;
            // The title is assigned first, which raises a Title change, and only then is the list
            // rebuilt with the title entry at the front.
            SetStorage(entryList);
        }

        /// <summary>
        /// This is the method that is called to set the panel entries to use as well as set the display order.
        /// </summary>
        /// <param name="entryList">This is the list of panel entries that can be displyed.</param>
        public void SetStorage(List<BasePanelEntry> entryList)
        {
            // Clearing out the old list.
            List<BasePanelEntry> keptEntries = ((entryList != null) && (entryList == _panelEntries)) ? new List<BasePanelEntry>(entryList) : null;
            ClearPanelEntries();
            if (keptEntries != null)
            {
                keptEntries.Remove(_titlePanelEntry);
                entryList.AddRange(keptEntries);
            }

            // Setting panel entries
            _panelEntries = entryList;
            // The caller's list object itself is stored, and the title insert below changes it; a
            // null list is replaced by a new empty one, so the stored list then holds only the
            // title.
            if (entryList == null)
            {
                _panelEntries = new List<BasePanelEntry>();
            }

            // Adding in the title information.
            _panelEntries.Insert(0, _titlePanelEntry);
            
            // Setting property changed event to all the nodes.
            foreach (BasePanelEntry entry in _panelEntries)
            {
                // Every entry, the title included, gets the shared handler, so its changes are
                // passed on under its name.
                SetPropertyChangedEvent(entry, true);
            }
        }

        /// <summary>
        /// This is the way to set whether the event should be in place or not.
        /// </summary>
        /// <param name="bpe">This is the base panel entry to work with.</param>
        /// <param name="addEvent">This is the information if the event should be added in place or not.</param>
        public void SetPropertyChangedEvent(BasePanelEntry bpe, bool addEvent)
        {
            // Setting if it should be added
            if (addEvent)
            {
                bpe.PropertyChanged += _propertyChangedHandler;
            }
            else
            {
                bpe.PropertyChanged -= _propertyChangedHandler;
            }
        }

        /// <summary>
        /// This is the method that should be called to clear the panel entries.
        /// </summary>
        public void ClearPanelEntries()
        {
            // Removing the event so no propertyChanged events get fired.
            if (_panelEntries != null)
            {
                // Handlers are detached before the list is emptied, so entries dropped from the
                // collection no longer raise its event.
                foreach (var entry in _panelEntries)
                {
                    SetPropertyChangedEvent(entry, false);
                }

                // Clear empties the list object that was passed to SetStorage, so the caller's
                // list is emptied too.
                _panelEntries.Clear();
            }

            // Setting to null.
            _panelEntries = null;
        }

        /// <summary>
        /// This is the method that will go through and try to find the first selected node and set that back to the calling panel.
        /// </summary>
        public int FindSelectedIndex()
        {
            // locaing the selected index.
            int selectedIndex = 0;
            // The index counts only the exclusive entries in the list returned here, not positions
            // in PanelEntries, so the title and other entry kinds do not shift it.
            List<BasePanelEntry> processedList = BasePanelEntry.LoadAllFromType(_panelEntries, typeof(MutExclusiveStorageData));
            for (int index = 0; index < processedList.Count; index++)
            {
                // The first enabled entry wins. With exclusive entries off, on, on this returns 1,
                // and with none enabled, or none at all, it returns 0.
                if (((MutExclusiveStorageData)processedList[index]).IsEnabled == true)
                {
                    selectedIndex = index;
                    break;
                }
            }

            // Return the selected index.
            return selectedIndex;
        }

        /// <summary>
        /// This is the method that will manage the list of mutually exclusive entries. It will work with the selected index and the 
        /// return value to find out if it changed and what the new index should be.
        /// </summary>
        /// <param name="selectedIndex">This is the value that has the current index and the value will change if something new is selected.</param>
        /// <returns>Returns whether a change was made or not.</returns>
        public bool ManageList(ref int selectedIndex)
        {
            // When no changes were made, we want to select the first one found.
            selectedIndex = 0;

            // Checking to do housekeeping to see if a true selected object is enabled
            bool foundSelected = false;
            int currentIndex = 0;
            bool hadGeneratedChange = false;
            List<BasePanelEntry> allMutualEntries = BasePanelEntry.LoadAllFromType(_panelEntries, typeof(MutExclusiveStorageData));
            foreach (MutExclusiveStorageData entry in allMutualEntries)
            {
                // The handler is detached while flags are rewritten so these updates are not
                // passed on as panel changes; it is attached again at the end of each pass.
                SetPropertyChangedEvent(entry, false);

                // Setting the enable flag.
                bool parseEnable = false;
                // An entry keeps its enabled state only when it is flagged Changed, and every
                // unflagged entry is turned off. selectedIndex takes the position of each flagged
                // entry until an enabled one has been seen.
                if (entry.Changed == true)
                {
                    // Setting it to found if it has not been seen yet.
                    if (foundSelected == false)
                    {
                        selectedIndex = currentIndex;
                    }

                    parseEnable = entry.IsEnabled;
                }
                                
                // For entry A enabled and unflagged and entry B enabled and flagged, A is switched
                // off here and B stays on, so selectedIndex becomes 1 and the method returns true.
                if (entry.IsEnabled != parseEnable)
                {
                    entry.IsEnabled = parseEnable;
                    hadGeneratedChange = true;
                }

                // Updating the new states.
                foundSelected |= parseEnable;
                // Changed is cleared as each entry is handled, so the next call starts from
                // unflagged entries.
                entry.Changed = false;
                currentIndex++;

                SetPropertyChangedEvent(entry, true);
            }

            // Selecting first one if nothing is enabled.
            if ((foundSelected == false) && (allMutualEntries.Count > 0))
            {
                // When no flagged entry was enabled, the first exclusive entry is switched on.
                // With no flags at all, entries A off and B on end as A on and B off, with
                // selectedIndex 0 and a true result. An empty set returns false.
                MutExclusiveStorageData firstEntry = (MutExclusiveStorageData)allMutualEntries[0];
                selectedIndex = 0;
                SetPropertyChangedEvent(firstEntry, false);
                firstEntry.IsEnabled = true;
                SetPropertyChangedEvent(firstEntry, true);

                hadGeneratedChange = true;
            }

            // Reseting the changed all exclusive controls.
            foreach (MutExclusiveStorageData entry in allMutualEntries)
            {
                // The flags are cleared again after the first entry may have been enabled above,
                // so every exclusive entry leaves with Changed false.
                entry.Changed = false;
            }

            // Returning results.
            return hadGeneratedChange;
        }
    
        /// <summary>
        /// This is the method that will set the check flagged box to be checked.
        /// </summary>
        /// <param name="name">This is the name of the entry to attempt to find in the collection and set checked as true.</param>
        public void SetNameAsSelected(string name)
        {
            // Works on the checked entries returned here. Every entry whose Name equals name is
            // enabled and every other one is disabled, so no match leaves all of them off and
            // duplicate names all end up on.
            List<BasePanelEntry> allCheckedEntries = BasePanelEntry.LoadAllFromType(_panelEntries, typeof(CheckedPanelEntry));
            foreach (CheckedPanelEntry entry in allCheckedEntries)
            {
                entry.IsEnabled = (entry.Name == name);
                // Changed is set to match the new state, and it is the flag ManageList reads to
                // decide which entries may stay enabled.
                entry.Changed = entry.IsEnabled;
            }
        }

        /// <summary>
        /// This is the method is called to take a property changed event and fire the main property event for the collection.
        /// </summary>
        /// <param name="sender">This is the sender of the event.</param>
        /// <param name="e">This is the data for the event.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name passed on is the sender entry's Name, not e.PropertyName, so listeners
            // learn which entry changed but not which of its properties. A sender that is not a
            // BasePanelEntry throws an InvalidCastException.
            OnPropertyChanged(((BasePanelEntry)sender).Name);
        }
    }
}
