using System;
using System.Windows;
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

        /// <summary>
        /// Lets the UI thread process what is queued (input, layout, rendering) before going on.
        /// </summary>
        public static void DoEvents(this Application application)
        {
            var frame = new DispatcherFrame();
            application.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() => frame.Continue = false));
            Dispatcher.PushFrame(frame);
        }

        #endregion
    }
}
