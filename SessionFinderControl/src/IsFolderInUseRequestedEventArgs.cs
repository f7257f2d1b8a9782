using System.Windows;

namespace SessionFinderControl
{
    /// <summary>
    /// Class defines event for requesting if a folder is in use
    /// </summary>
    public class IsFolderInUseRequestedEventArgs : RoutedEventArgs
    {
        public string Folder { get; set; }
        public bool IsFolderInUse { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public IsFolderInUseRequestedEventArgs(string folder)
        {
            Folder = folder;
        }
    }
}
