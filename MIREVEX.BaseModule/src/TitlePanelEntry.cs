/*
 * Holds a panel's title as an entry whose setter stores the text and raises a change notification
 * through the base panel entry.
 */
namespace MIREVEX.BaseModule
{
    /// <summary>
    /// The entry that holds a panel's title.
    /// </summary>
    public class TitlePanelEntry : BasePanelEntry
    {
        /// <summary>
        /// Null until Title is first set, since the constructor takes no title.
        /// </summary>
        private string _title;

        public TitlePanelEntry(string name, string category)
            : base(name, category)
        {
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                NotifyPropertyChanged(Name);
            }
        }
    }
}
