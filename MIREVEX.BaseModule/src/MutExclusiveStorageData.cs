namespace MIREVEX.BaseModule
{
    /// <summary>
    /// One of a group of entries of which only one is switched on at a time (PanelStorageCollection.ManageList),
    /// e.g. the meter a panel shows.
    /// </summary>
    public class MutExclusiveStorageData : CheckedPanelEntry
    {
        public MutExclusiveStorageData(int id, string name, bool isEnabled, string category)
            : base(name, category, isEnabled)
        {
            ID = id;
        }

        /// <summary>
        /// The ID of what the entry stands for (e.g. the meter).
        /// </summary>
        public int ID { get; set; }
    }
}
