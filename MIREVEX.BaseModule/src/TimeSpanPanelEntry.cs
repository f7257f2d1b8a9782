using MIREVEX.CommonClasses;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// A panel entry that holds a duration (a time picker in the panel editor).
    /// </summary>
    public class TimeSpanPanelEntry : BasePanelEntry
    {
        private ALLELINTimeSpan _selectedTime;

        public TimeSpanPanelEntry(string name, ALLELINTimeSpan selectedTime, string category)
            : base(name, category)
        {
            _selectedTime = selectedTime;
        }

        public ALLELINTimeSpan SelectedTime
        {
            get { return _selectedTime; }
            set
            {
                _selectedTime = value;
                NotifyPropertyChanged("SelectedTime");
            }
        }
    }
}
