using System;
using System.Windows.Threading;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Running work on the UI thread.
    /// </summary>
    public static class DispatcherExtensions
    {
        #region Public Methods

        /// <summary>
        /// Queues <paramref name="action"/> on the thread of <paramref name="element"/>; it runs after
        /// the work already queued there (from any thread, the UI thread included).
        /// </summary>
        public static void Dispatch(this DispatcherObject element, Action action)
        {
            element.Dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        #endregion
    }
}
