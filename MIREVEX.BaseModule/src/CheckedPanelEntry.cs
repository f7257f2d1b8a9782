namespace MIREVEX.BaseModule
{
    /// <summary>
    /// A panel entry that the user switches on or off (a check box in the panel editor).
    /// </summary>
    public class CheckedPanelEntry : BasePanelEntry
    {
        /// <summary>
        /// The name of the property the panel editor binds its check box to.
        /// </summary>
        public static readonly string IsEnabledPropertyName = "IsEnabled";

        private bool _isEnabled;

        public CheckedPanelEntry()
        {
            ParticipatesInSelectAll = true;
        }

        public CheckedPanelEntry(string name, string category, bool isEnabled)
            : base(name, category)
        {
            _isEnabled = isEnabled;
            ParticipatesInSelectAll = true;
        }

        /// <summary>
        /// Whether the entry is switched on; a change marks the entry changed.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged(IsEnabledPropertyName);
                }
            }
        }

        /// <summary>
        /// Whether the entry was switched on when the panel last drew it.
        /// </summary>
        public bool WasEnabled { get; set; }

        /// <summary>
        /// Whether the entry's value is up to date.
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Whether "select all" in the panel editor switches this entry too.
        /// </summary>
        public bool ParticipatesInSelectAll { get; set; }
    }
}
