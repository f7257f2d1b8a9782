using System;
using System.ComponentModel;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// A file in a selectable list: a session file on an instrument, a sound curve or a saved profile.
    /// </summary>
    public class FileEntry : INotifyPropertyChanged
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The file's name.
        /// </summary>
        public string File { get; set; }

        /// <summary>
        /// The file's size in bytes.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// The file's date.
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// What the lister knows of the file (e.g. the kind of profile).
        /// </summary>
        public int Properties { get; set; }

        /// <summary>
        /// The instrument the file is on.
        /// </summary>
        public DeviceInfo Parent { get; set; }

        /// <summary>
        /// Whether the file is checked in the list.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs("IsSelected"));
                }
            }
        }
    }
}
