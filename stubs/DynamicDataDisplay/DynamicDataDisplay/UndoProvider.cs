// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): takes the changes of a dependency
// property that navigation reports (e.g. a viewport's Visible during a pan). Nothing in MIREVEX undoes a change, so
// none is kept.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public sealed class UndoProvider
    {
        /// <summary>Called with the value the property has before a change begins.</summary>
        public void CaptureOldValue(DependencyObject target, DependencyProperty property, object oldValue)
        {
        }

        /// <summary>Called with the value the property has once the change is done.</summary>
        public void CaptureNewValue(DependencyObject target, DependencyProperty property, object newValue)
        {
        }
    }
}
