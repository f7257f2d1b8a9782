using System.Windows;

namespace SessionFinderControl
{
    /// <summary>
    /// Class defines event for requesting if a file is in use
    /// </summary>
    public class IsFileInUseRequestedEventArgs : RoutedEventArgs
    {
        public string Filepath { get; set; }
        public bool IsFileInUse { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public IsFileInUseRequestedEventArgs(string filepath)
        {
            Filepath = filepath;
        }
    }
}
