/*
 * Each setter stores the new value and then raises PropertyChanged with the property's name, so
 * WPF bindings reread it. No setter compares the old and new values, so assigning an unchanged
 * value still raises the event.
 */
using System.ComponentModel;

namespace MIREVEX.QPanelManager {
    public class TemplateInfoStorage : INotifyPropertyChanged {
        #region Declarations
        private bool _isSystemTemplate = false;
        private string _fileName = string.Empty;
        private string _templateName = string.Empty;
        private bool _isDefaultTemplate = false;
        /// <summary>
        /// Set when the instance is created, so a template that was never saved reports its
        /// creation moment; DateTime.UtcNow gives a value whose Kind is Utc.
        /// </summary>
        private System.DateTime _lastSavedTime = System.DateTime.UtcNow;

        #endregion

        #region Methods
        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #endregion

        #region Properties
        public bool IsSystemTemplate {
            get {
                return _isSystemTemplate;
            }
            set {
                 _isSystemTemplate = value;
                // The string passed must match the property name exactly, because bindings are
                // matched by that name and would otherwise not refresh.
                NotifyPropertyChanged("IsSystemTemplate");
            }
        }

        public bool IsDefaultTemplate {
            get {
                return _isDefaultTemplate;
            }
            set {
                 _isDefaultTemplate = value;
                 NotifyPropertyChanged("IsDefaultTemplate");
            }
        }

        public string FileName {
            get {
                return _fileName;
            }
            set {
                _fileName = value;
                NotifyPropertyChanged("FileName");
            }
        }

        public string TemplateName {
            get {
               return _templateName;
            }
            set {
                _templateName = value;
                NotifyPropertyChanged("TemplateName");
            }
        }

         public System.DateTime LastSavedTime {
            get {
                return _lastSavedTime;
            }
            set {
                _lastSavedTime = value;
                NotifyPropertyChanged("LastSavedTime");
            }
        }

        #endregion

        #region Private Methods
        protected void NotifyPropertyChanged(string property) {
            // The event is null while no handler is subscribed, and invoking it then would throw a
            // NullReferenceException.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion
    }
}
