// Stand-in for the third-party TreeViewEx library's in-place editing box, which no package registry serves: a text box
// that shows a tree item's name (a click selects the item) and, on F2 or a double click, lets the user edit it; Enter or leaving it ends editing.
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class EditTextBox : TextBox
    {
        public EditTextBox()
        {
            IsReadOnly = true;
            BorderThickness = new Thickness(0);
            Background = Brushes.Transparent;
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // a click on a name that isn't being edited selects its tree item
            DependencyObject parent = this;
            while (IsReadOnly && parent != null && !(parent is TreeViewItem))
                parent = VisualTreeHelper.GetParent(parent);
            if (parent != null)
                ((TreeViewItem)parent).IsSelected = true;
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            IsReadOnly = false;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.F2)
                IsReadOnly = false;
            else if (e.Key == Key.Enter)
                IsReadOnly = true;
            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            IsReadOnly = true;
        }
    }
}
