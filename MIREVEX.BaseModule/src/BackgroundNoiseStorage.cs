using System.ComponentModel;

namespace MIREVEX.BaseModule
{
    public class BackgroundNoiseStorage : INotifyPropertyChanged
    {
        /// <summary>
        /// Subscriptions are forwarded to the private _propertyChanged field, which
        /// NotifyPropertyChanged invokes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        event PropertyChangedEventHandler _propertyChanged;

        public string Name { get; set; }
        public double Broadband { get; set; }

        public double Hz125 { get; set; }
        public double Hz250 { get; set; }
        public double Hz500 { get; set; }
        public double Hz1000 { get; set; }
        public double Hz2000 { get; set; }
        public double Hz4000 { get; set; }
        public double Hz8000 { get; set; }

        public const string IsSoundCurveProperty = "IsSoundCurve";
        private bool _isSoundCurve = false;

        public bool IsSoundCurve
        {
            get { return _isSoundCurve; }
            set
            {
                // The notification fires on every assignment, even when the value is unchanged.
                _isSoundCurve = value;
                NotifyPropertyChanged(IsSoundCurveProperty);
            }
        }

        #region Implementation of INotifyPropertyChanged
        void NotifyPropertyChanged(string property)
        {
            // With no subscribers the field is null, so nothing is raised.
            if (_propertyChanged != null) { _propertyChanged(this, new PropertyChangedEventArgs(property)); }
        }
        #endregion Implementation of INotifyPropertyChanged

        /// <summary>
        /// Returns a new array, Hz125 at index 0 through Hz8000 at index 6; Broadband is not
        /// included.
        /// </summary>
        internal double[] ToDoubleArray()
        {
            return new double[] { Hz125, Hz250, Hz500, Hz1000, Hz2000, Hz4000, Hz8000 };
        }
    }
}
