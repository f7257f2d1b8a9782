using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Removes the close (×) button from a window's title bar by taking the system menu off
    /// its window style. A window that has no handle yet gets the change once it is created.
    /// </summary>
    public class CloseButtonHider
    {
        #region Win32

        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        #endregion

        private readonly Window _window;

        public CloseButtonHider(Window window)
        {
            _window = window;
        }

        #region Public Methods

        /// <summary>
        /// Hides the close button now, or when the window's handle is created.
        /// </summary>
        public void Hide()
        {
            IntPtr handle = new WindowInteropHelper(_window).Handle;
            if (handle == IntPtr.Zero)
                _window.SourceInitialized += Window_SourceInitialized;
            else
                RemoveSystemMenu(handle);
        }

        #endregion

        #region Private Methods

        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            _window.SourceInitialized -= Window_SourceInitialized;
            RemoveSystemMenu(new WindowInteropHelper(_window).Handle);
        }

        private static void RemoveSystemMenu(IntPtr handle)
        {
            SetWindowLong(handle, GWL_STYLE, GetWindowLong(handle, GWL_STYLE) & ~WS_SYSMENU);
        }

        #endregion
    }
}
