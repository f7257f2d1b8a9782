namespace MIREVEX.BaseDAL
{
    /// <summary>
    /// BaseDAL Log Notification Type Enumeration
    /// </summary>
    public enum LogNotificationType
    {
        /// <summary>
        /// Represents a notification that a download has started
        /// </summary>
        DownloadStart,

        /// <summary>
        /// Represents a notification that a download has progressed
        /// </summary>
        DownloadPercent,
        
        /// <summary>
        /// Represents a notification that a download has completed
        /// </summary>
        DownloadComplete,
        
        /// <summary>
        /// Represents an error with download operation
        /// </summary>
        DownloadError,
        
        /// <summary>
        /// Represents a notification that a data extract has started
        /// </summary>
        ExtractStart,
        
        /// <summary>
        /// Represents a notification containing a data extract message (Caution: Message should be displayed only, and not used as status to base further process on)
        /// </summary>
        ExtractMessage,
        
        /// <summary>
        /// Represents a notification that a data extract has completed
        /// </summary>
        ExtractComplete,
        
        /// <summary>
        /// Represents an error during data extract operation
        /// </summary>
        ExtractError,

        /// <summary>
        /// Represents a notification that all operations are complete
        /// </summary>
        Complete,

        /// <summary>
        /// Represents a notification that an error has occurred during communication
        /// </summary>
        CommunicationError,

        /// <summary>
        /// Represents a general notification message (Caution: Message should be displayed only, and not used as status to base further process on)
        /// </summary>
        LoadMessage,
    };

    /// <summary>
    /// Operations object will call this delegate to return status information during operations
    /// </summary>
    /// <param name="eventType">Identifies what kind of notification was provided (@see LogNotificationType)</param>
    /// <param name="name">Name of the file being downloaded or extracted</param>
    /// <param name="message">Additional notificationm essage (such as result of an operation, progress of some action, etc)</param>
    /// <param name="progress">Current progress as a percentage (not always valid)</param>
    public delegate void LogNotificationMessageCallback(LogNotificationType eventType, string name, string message, int progress);
}
