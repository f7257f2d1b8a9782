using System.Collections.Generic;
using System.Windows;

namespace SessionFinderControl
{
    /// <summary>
    /// Class defines event for requesting export
    /// </summary>
    public class ExportRequestedEventArgs : RoutedEventArgs
    {
        readonly Dictionary<string, List<FMColumn>> _selections;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExportRequestedEventArgs(Dictionary<string, List<FMColumn>> selections)
        {
            _selections = selections;
        }

        /// <summary>
        /// Current list of selections for session/study
        /// </summary>
        public Dictionary<string, List<FMColumn>> Selections { get { return _selections; } }
    }
}
