using System.Collections.Generic;
using System.Windows;
using MIREVEX.BaseDAL;

namespace SessionFinderControl
{
    /// <summary>
    /// Class defines event for requesting print
    /// </summary>
    public class AnalyzePrintRequestedEventArgs : RoutedEventArgs
    {
        readonly List<Selection> _selections;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalyzePrintRequestedEventArgs(List<Selection> selections)
        {
            _selections = selections;
        }

        /// <summary>
        /// Current list of selections for session/study
        /// </summary>
        public List<Selection> Selections { get { return _selections; } }
    }
}
