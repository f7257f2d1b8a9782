// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): records the changes of a
// dependency property (e.g. a viewport's Visible during a pan) as old/new value pairs.
using System.Collections.Generic;
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public sealed class UndoProvider
    {
        private readonly Dictionary<KeyValuePair<DependencyObject, DependencyProperty>, object> _oldValues =
            new Dictionary<KeyValuePair<DependencyObject, DependencyProperty>, object>();
        private readonly Stack<PropertyChange> _changes = new Stack<PropertyChange>();

        /// <summary>Keeps the value the property had before a change begins.</summary>
        public void CaptureOldValue(DependencyObject target, DependencyProperty property, object oldValue)
        {
            _oldValues[new KeyValuePair<DependencyObject, DependencyProperty>(target, property)] = oldValue;
        }

        /// <summary>Records the change from the captured old value to newValue; without an old value nothing is recorded.</summary>
        public void CaptureNewValue(DependencyObject target, DependencyProperty property, object newValue)
        {
            KeyValuePair<DependencyObject, DependencyProperty> key = new KeyValuePair<DependencyObject, DependencyProperty>(target, property);
            object oldValue;
            if (_oldValues.TryGetValue(key, out oldValue))
            {
                _oldValues.Remove(key);
                _changes.Push(new PropertyChange { Target = target, Property = property, OldValue = oldValue, NewValue = newValue });
            }
        }

        private sealed class PropertyChange
        {
            public DependencyObject Target;
            public DependencyProperty Property;
            public object OldValue;
            public object NewValue;
        }
    }
}
