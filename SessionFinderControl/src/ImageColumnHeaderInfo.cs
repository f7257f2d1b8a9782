/*
 * Stores a column header's image string and tooltip string, and raises PropertyChanged with the
 * matching name after every assignment so bound controls reread the value.
 */
using System.ComponentModel;

namespace SessionFinderControl
{
    public class ImageColumnHeaderInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// These strings must equal the property names exactly, because bindings match events by
        /// name.
        /// </summary>
        public const string HeaderImagePropertyName = "HeaderImage";
        public const string ToolTipTextPropertyName = "ToolTipText";
        private string _headerImage;
        private string _toolTipText;

        public string HeaderImage
        {
            get { return _headerImage; }
            set
            {
                _headerImage = value;
                // Fires on every set, even when the new value equals the old.
                NotifyPropertyChanged(HeaderImagePropertyName);
            }

        }

        public string ToolTipText
        {
            get { return _toolTipText; }
            set
            {
                _toolTipText = value;
                NotifyPropertyChanged(ToolTipTextPropertyName);
            }

        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string property)
        {
            // The event is null when nothing has subscribed, so raising it unchecked would throw.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

    }
}
