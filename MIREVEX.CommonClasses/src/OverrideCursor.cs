using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Sets the application-wide cursor for as long as it lives (use it in a using block).
    /// Nested instances stack: disposing one brings back the cursor of the one below it, and
    /// the last one gives cursor control back to the controls.
    /// </summary>
    public class OverrideCursor : IDisposable
    {
        private static readonly Stack<Cursor> _cursors = new Stack<Cursor>();

        public OverrideCursor(Cursor cursor)
        {
            _cursors.Push(cursor);
            Refresh();
        }

        #region Public Methods

        public void Dispose()
        {
            if (_cursors.Count > 0)
                _cursors.Pop();
            Refresh();
        }

        /// <summary>
        /// Sets the application-wide cursor again from the innermost living instance, or clears
        /// it when there is none (e.g. after a dialog changed it).
        /// </summary>
        public static void Refresh()
        {
            Mouse.OverrideCursor = _cursors.Count > 0 ? _cursors.Peek() : null;
        }

        #endregion
    }
}
