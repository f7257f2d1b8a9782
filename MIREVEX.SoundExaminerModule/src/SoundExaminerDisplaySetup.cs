/*
 * Row object for data binding in which only BackgroundColor announces its changes; DisplayIndex
 * and DisplayValue are plain auto-properties, so bound screens are not told when they change.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

namespace MIREVEX.SoundExaminerModule
{
    public class SoundExaminerDisplaySetup:INotifyPropertyChanged
    {
        private Brush _backgroundColor;
        public string DisplayIndex { get; set; }
        public string DisplayValue { get; set; }
        public Brush BackgroundColor
        {
            get
            {
                return _backgroundColor;
            }
            set
            {
                _backgroundColor = value;
                // Raised on every assignment, even when the same brush is set again.
                NotifyPropertyChanged("BackgroundColor");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String property)
        {
            // With no subscribers the event is null, so raising is skipped.
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
