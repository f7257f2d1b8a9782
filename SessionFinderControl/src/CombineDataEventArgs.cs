using System.Collections.Generic;
using System.Windows;
using MIREVEX.BaseDAL;

namespace SessionFinderControl
{
    /// <summary>
    /// Class defines event for requesting combine data
    /// </summary>
    public class CombineDataEventArgs : RoutedEventArgs
    {
        readonly List<Selection> _selections;

        /// <summary>
        /// Constructor
        /// </summary>
        public CombineDataEventArgs(List<Selection> selections)
        {
            _selections = selections;
        }

        /// <summary>
        /// Current list of selections for session/study
        /// </summary>
        public List<Selection> Selections { get { return _selections; } }
    }
}
