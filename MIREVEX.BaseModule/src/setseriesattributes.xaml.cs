/*
 * Dialog for editing the plot background and the line color and width of each enabled series.
 * SetEnabledStorageList wraps each LDStorageEntry in a private WorkingStorage copy bound to the
 * list box, or hides the series tab when given null. The color picker and width spinner edit only
 * the selected copy. UpdateEnabledStorageList writes the copies back onto the entries, so the
 * entries stay unchanged unless the caller makes that call. PlotterBackground reads and writes the
 * background picker directly.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

namespace MIREVEX.BaseModule
{
    public partial class SetSeriesAttributes : Window
    {
        /// <summary>
        /// Starts empty, so UpdateEnabledStorageList does nothing if no list was ever set.
        /// </summary>
        private List<WorkingStorage> _storageList = new List<WorkingStorage>();
        /// <summary>
        /// Tracks the item currently loaded in the editors, because SelectedItem already points to
        /// the new item when SelectionChanged fires.
        /// </summary>
        private WorkingStorage _current = null;

        public SetSeriesAttributes()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        public System.Windows.Media.SolidColorBrush PlotterBackground
        {
            get
            {
                // Each read returns a new brush built from the picker's current color.
                return new System.Windows.Media.SolidColorBrush(backgroundPicker.Color);
            }
            set
            {
                // Only the brush's color is kept; a null brush throws NullReferenceException.
                backgroundPicker.Color = value.Color;
            }
        }

        public void SetEnabledStorageList(List<LDStorageEntry> entries)
        {
            if (entries == null)
            {
                // Null hides the series tab and keeps the previous working list.
                tiSeriesAttributes.Visibility = Visibility.Collapsed;
                return;
            }

            tiSeriesAttributes.Visibility = Visibility.Visible;
            // A fresh list replaces any earlier one, so editing restarts from the entries' current
            // values.
            _storageList = new List<WorkingStorage>();
            foreach (LDStorageEntry entry in entries)
            {
                _storageList.Add(new WorkingStorage
                {
                    Name = entry.Name,
                    Entry = entry,
                    LineColor = entry.LineColor,
                    LineWidth = entry.LineThickness
                });
            }
            // Setting DataContext hands the list to the list box's bindings; WorkingStorage raises
            // change notifications so bound displays follow each edit.
            lbSeries.DataContext = _storageList;
        }

        public void UpdateEnabledStorageList()
        {
            foreach (WorkingStorage storage in _storageList)
            {
                // The original entries are modified in place with each copy's color and width.
                LDStorageEntry entry = storage.Entry;
                entry.LineColor = storage.LineColor;
                entry.LineThickness = storage.LineWidth;
            }
        }

        private void Ok_Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void lbSeries_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The editors' values are saved into the previously selected item before the new item
            // is loaded.
            if (_current != null)
            {
                _current.LineColor = colorPicker.Color;
                // The spinner works in decimal while WorkingStorage keeps a double, so the value
                // is converted in both directions.
                _current.LineWidth = Convert.ToDouble(nudLineWidth.Value);
            }
            _current = (WorkingStorage)lbSeries.SelectedItem;
            if (_current != null)
            {
                // Setting the editors fires their change handlers, which write these same values
                // back into the newly selected item.
                nudLineWidth.Value = Convert.ToDecimal(_current.LineWidth);
                colorPicker.Color = _current.LineColor;
            }
        }

        private void nudLineWidth_ValueChanged(object sender, RoutedPropertyChangedEventArgs<decimal> e)
        {
            // Width changes go straight to the selected item; with no selection they are ignored.
            WorkingStorage storage = (WorkingStorage)lbSeries.SelectedItem;
            if (storage != null)
            {
                storage.LineWidth = Convert.ToDouble(nudLineWidth.Value);
            }
        }

        private void colorPicker_ColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
            // Color changes apply live to the selected item, so its bound color text updates as
            // the picker moves.
            WorkingStorage storage = (WorkingStorage)lbSeries.SelectedItem;
            if (storage != null)
            {
                storage.LineColor = colorPicker.Color;
            }
        }

        private void backgroundPicker_ColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Windows.Media.Color> e)
        {
        }

        
        /// <summary>
        /// Editable copy of one series for the list box; Entry keeps the original so
        /// UpdateEnabledStorageList knows where to write back.
        /// </summary>
        private class WorkingStorage : System.ComponentModel.INotifyPropertyChanged
        {
            private string _name = string.Empty;
            private System.Windows.Media.Color _lineColor = System.Windows.Media.Colors.Black;
            private double _lineWidth = 2.0;

            public LDStorageEntry Entry;

            #region INotifyPropertyChanged Members
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            #endregion

            public string Name
            {
                get { return _name; }
                set
                {
                    _name = value;
                    NotifyPropertyChanged("Name");
                }
            }

            public System.Windows.Media.Color LineColor
            {
                get { return _lineColor; }
                set
                {
                    _lineColor = value;
                    NotifyPropertyChanged("LineColor");
                    // LineColorText is computed from LineColor, so its change is announced as
                    // well; otherwise a binding to the text would go stale.
                    NotifyPropertyChanged("LineColorText");
                }
            }

            public double LineWidth
            {
                get { return _lineWidth; }
                set
                {
                    _lineWidth = value;
                    NotifyPropertyChanged("LineWidth");
                }
            }

            public string LineColorText
            {
                get { return LineColor.ToString(); }
            }

            protected void NotifyPropertyChanged(string property)
            {
                // Raising the event is skipped when no handler is attached, so a change with no
                // listeners does not throw.
                if (null != PropertyChanged)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }
    }
}
