// Stand-in for the third-party multi-selection tree view TreeViewEx, which no package registry serves. It holds only
// what MIREVEX calls, written from those calls: a tree view whose SelectedItems collection holds every selected item
// (a click selects one item, Ctrl+click adds or removes one) and that code may fill or clear itself.
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class TreeViewEx : TreeView
    {
        private readonly ObservableCollection<object> _selectedItems = new ObservableCollection<object>();

        /// <summary>
        /// The selected items, in the order they were selected.
        /// </summary>
        public ObservableCollection<object> SelectedItems
        {
            get { return _selectedItems; }
        }

        protected override void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            base.OnSelectedItemChanged(e);
            if (e.NewValue == null)
                return;
            if ((Keyboard.Modifiers & ModifierKeys.Control) == 0)
            {
                _selectedItems.Clear();
                _selectedItems.Add(e.NewValue);
            }
            else if (_selectedItems.Contains(e.NewValue))
                _selectedItems.Remove(e.NewValue);
            else
                _selectedItems.Add(e.NewValue);
        }
    }
}
