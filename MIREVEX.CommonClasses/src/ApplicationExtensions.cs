using System;
using System.Windows;
using System.Windows.Threading;

namespace MIREVEX.CommonClasses
{
    public static class ApplicationExtensions
    {
        #region Public Methods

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
