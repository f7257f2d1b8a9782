/*
 * Narrows an editable ComboBox's items to those whose display text contains the typed text.
 * FilterPredicate is attached to the default collection view of ItemsSource. Key-up refreshes that
 * view when the text has changed and is either empty or at least MinimumSearchLength long.
 * Key-down records the text before each key so key-up can tell whether it changed, and
 * _currentFilter keeps the last key-up text so Escape can restore it. SetSelectedItem and
 * FilterPredicate share the property lookup cache.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using ComboBox=System.Windows.Controls.ComboBox;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Provide a ComboBox with a Filter Property that matches items containing the typed text.
    /// </summary>
    public class FilteredComboBox : ComboBox
    {
        // Declare a Copy of the property information so we don't have
        // to use reflection during search time.
        private PropertyInfo _propertyInfo = null;

        // We need to have access to the plebe.
        private TextBox _myTextBox;

        // Remember for comparison purposes when we need to refresh the
        // selected item. (Also validate events.)
        private string _oldFilter = string.Empty;
        private string _currentFilter = string.Empty;
        private string _propertyName = string.Empty;

        /// <summary>
        /// Minimum length of the search string.
        /// </summary>
        public static readonly DependencyProperty MinimumSearchLengthProperty =
            DependencyProperty.Register("MinimumSearchLength", typeof(int), typeof(FilteredComboBox),
            new UIPropertyMetadata(3));

        /// <summary>
        /// Constructor
        /// </summary>
        public FilteredComboBox()
            : base()
        {
            // Turn off Standard TextSearch
            IsTextSearchEnabled = false;

            // Keep Open when we are typing.
            StaysOpenOnEdit = true;
        }

        /// <summary>
        /// Gets or sets the length of the search string that triggers
        /// filtering.  This property is set-up like the Dependency
        /// Property.  Default value is 3;
        /// </summary>
        [System.ComponentModel.Category("Filtered ComboBox"),
         System.ComponentModel.DefaultValue(3),
         System.ComponentModel.Description("Length of the search string that triggers filtering.")]
        public int MinimumSearchLength
        {
            get { return (int)GetValue(MinimumSearchLengthProperty); }
            set { SetValue(MinimumSearchLengthProperty, value); }
        }

        /// <summary>
        /// We need Access to the TextBox.
        /// </summary>
        public System.Windows.Controls.TextBox EditableTextBox
        {
            get
            {
                lock (this)
                {
                    // PART_EditableTextBox is the named text box in the ComboBox template. Before
                    // the template is applied the lookup gives null, and a null result is tried
                    // again on the next call; once found, the same instance is returned.
                    if (null == _myTextBox)
                    {
                        _myTextBox = GetTemplateChild("PART_EditableTextBox") as System.Windows.Controls.TextBox;
                    }
                }

                return _myTextBox;
            }
        }

        /// <summary>
        /// Sets the selected item when the text matches an item in the list.
        /// </summary>
        public void SetSelectedItem()
        {
            // Check for a matching item...
            var items = (System.Collections.IList)ItemsSource;

            // Find Item in List.
            for (int i = 0; i < items.Count; i++)
            {
                // Items are scanned in order, and the first whose text equals Text, ignoring case,
                // becomes SelectedItem. This needs a whole match, unlike the filter, so mus
                // selects nothing while My Music is listed.
                object item = items[i];

                // We may or may not want this property again.
                if ((_propertyName != DisplayMemberPath) || (_propertyInfo == null))
                {
                    _propertyName = DisplayMemberPath;
                    // The PropertyInfo comes from the item's runtime type and is reused for later
                    // items and by FilterPredicate. If no property of that name exists it stays
                    // null, ToString is used, and the lookup repeats for each item.
                    _propertyInfo = item.GetType().GetProperty(_propertyName);
                }

                string s = _propertyInfo == null ? item.ToString() : _propertyInfo.GetValue(item, null).ToString();

                if (string.Compare(s, Text, true) == 0)
                {
                    SelectedItem = item;
                    break;
                }
            }
        }

        /// <summary>
        /// For some reason, Default Behavior does not give the Plebe
        /// a Focus?
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Focus is given to the text part only once the template exists, so typing goes
            // straight into the editable box.
            var tb = EditableTextBox;

            if (null != tb)
            {
                tb.Focus();
            }
        }

        /// <summary>
        /// Data-bind to the new collection.
        /// </summary>
        /// <param name="oldValue">Old Data Collection.</param>
        /// <param name="newValue">New Data Collection.</param>
        protected override void OnItemsSourceChanged(
            System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            // Make sure we hook-up the new one
            if (newValue != null)
            {
                // CollectionViewSource returns one default view per collection, so this filter
                // applies to every control showing that collection through its default view.
                ICollectionView view = CollectionViewSource.GetDefaultView(newValue);
                view.Filter += FilterPredicate;
            }

            // let go of the old, if necessary.
            if (oldValue != null)
            {
                // Detaching from the previous collection's view stops it from still being filtered
                // by this control's text.
                ICollectionView view = CollectionViewSource.GetDefaultView(oldValue);
                view.Filter -= FilterPredicate;
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        #region Overrides

        /// <summary>
        /// Handles the keys that close, open or revert the drop-down.
        /// </summary>
        /// <param name="e">Key Parameters.</param>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Check for Tab and Return keys.
            if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                // Lock Value
                IsDropDownOpen = false;
            }
            else if (e.Key == Key.Escape)
            {
                // Lock Value
                IsDropDownOpen = false;

                // Revert Value/(Selected Value if possible):
                SelectedIndex = -1;
                // _currentFilter holds the text as it stood after the last key-up, so Escape drops
                // the selection and brings back that typed text.
                Text = _currentFilter;
            }
            else
            {
                if (e.Key == Key.Down)
                {
                    IsDropDownOpen = true;
                }

                base.OnPreviewKeyDown(e);
            }

            // This runs in the preview phase, before the key reaches the text box, so _oldFilter
            // holds the text from before the key. OnKeyUp compares against it and skips keys such
            // as Shift or Home that change nothing.
            _oldFilter = Text;
        }

        /// <summary>
        /// Ignore the Arrow Keys, clear the filter when Tab or
        /// Return occurs, otherwise continue to trick the user into
        /// assuming they can enter whatever they please.
        /// </summary>
        /// <param name="e">Key event parameters.</param>
        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            // Arrow keys leave the filter as it is.
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                return;
            }
            else if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                ClearFilter();
            }
            else
            {
                // Check for Filterable Items
                if (Text != _oldFilter)
                {
                    // Check for the correct size.
                    if ((Text.Length == 0) || (Text.Length >= MinimumSearchLength))
                    {
                        // Since we don't intercept these keys, we are
                        // Guarenteed an update to the Text string.
                        _currentFilter = Text;
                        RefreshFilter();

                        //Force the Drop-down to open. (Stays Open on Edit to
                        // Maintain Focus).
                        IsDropDownOpen = true;

                        // The TextBox selects the text on a KeyDown event;
                        // move the caret to the end instead.
                        EditableTextBox.SelectionStart = System.Int32.MaxValue;
                    }
                }

                // With the default MinimumSearchLength of 3, typing a and then ab changes Text
                // without a refresh, abc refreshes the view, and deleting back to an empty box
                // refreshes again so every item shows.
                base.OnKeyUp(e);

                // Save our last update, for comparision purposes.
                _currentFilter = Text;
            }
        }

        /// <summary>
        /// Less than optimal way to find the Selected Item when
        /// the Plebe clicks out of the Control.
        /// </summary>
        /// <param name="e">Key event parameters.</param>
        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            ClearFilter();

            // Empty Change:  Can't come up with a better way to
            // find out if the selection changed.
            int selectedIndex = SelectedIndex;
            // Going through -1 and an empty text makes restoring the old index a real change, so
            // the ComboBox reapplies the selected item's text and raises its selection events.
            SelectedIndex = -1;
            Text = string.Empty;
            SelectedIndex = selectedIndex;

            base.OnPreviewLostKeyboardFocus(e);
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Changes the Filter ...
        /// </summary>
        private void RefreshFilter()
        {
            if (ItemsSource != null)
            {
                ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
                // Refresh reruns FilterPredicate on every item, and the predicate reads
                // _currentFilter, so the items shown follow whatever _currentFilter
                // holds at the time of the call.
                view.Refresh();
            }
        }

        /// <summary>
        /// Clears the Filter ...
        /// </summary>
        private void ClearFilter()
        {
            _currentFilter = string.Empty;
            RefreshFilter();
        }

        /// <summary>
        /// Tests the value based on the string in the ComboBox.
        /// </summary>
        /// <param name="value">Item tested for match.</param>
        /// <returns>true if the item contains the text, otherwise false.</returns>
        private bool FilterPredicate(object value)
        {
            if (value == null)
            {
                return false;
            }

            // An empty box shows every item, which is how deleting all the text restores the full
            // list.
            if (_currentFilter.Length == 0)
            {
                return true;
            }

            // Check for format change in the string.
            if ((_propertyName != DisplayMemberPath) || (_propertyInfo == null))
            {
                _propertyName = DisplayMemberPath;
                _propertyInfo = value.GetType().GetProperty(_propertyName);
            }

            string val = _propertyInfo == null ? value.ToString() : _propertyInfo.GetValue(value, null).ToString();
            // The match is a case-insensitive substring test under invariant culture rules; for
            // example mus is found in My Music at index 3, while xyz gives -1 and hides the item.
            int n = val.IndexOf(_currentFilter, 0, StringComparison.InvariantCultureIgnoreCase);

            return n >= 0;
        }
        #endregion  Private Functions
    }
}
