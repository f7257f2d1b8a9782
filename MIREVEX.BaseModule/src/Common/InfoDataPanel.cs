/*
 * Builds a two-column grid inside a PanelControl. AddItem appends one auto-height row per field,
 * with the name in the first column and a value element in the star-sized second column. The value
 * element depends on the panel's read-only flag, the header's IsEditable and whether the header
 * has a FieldMapping. A text box remembers the last accepted value and goes back to it when new
 * text fails the header's pattern or the OnDataChanged handler returns false. ClearItems empties
 * the grid so that fields can be added again, and the screenshot methods render the control itself
 * to a bitmap.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Controls;

namespace MIREVEX.BaseModule.Common
{
    /// <summary>
    /// The information panel: one row per field, its name and its value. The value of a field that may be edited
    /// (and the session isn't read only) is a text box, or a list of the field's history records; a changed value is
    /// handed to OnDataChanged when the user presses Enter, leaves the box or picks a record.
    /// </summary>
    public class InfoDataPanel : UserControl, IDraggablePanel, IPanelControl, ICaptureScreenshot
    {
        #region Fields

        /// <summary>
        /// The handler returns true to accept the value; false, or having no handler at all, makes
        /// a text box go back to its previous text.
        /// </summary>
        public delegate bool OnDataChangedDelegate(InformationPanelHeader header, object updatedValue);

        public event OnDataChangedDelegate OnDataChanged;

        private readonly PanelControl _panel = new PanelControl();
        private readonly Grid _grid = new Grid { Margin = new Thickness(4) };
        private readonly bool _isReadOnly;

        #endregion

        #region Constructor

        /// <summary>
        /// The read-only flag is fixed for the panel's lifetime, and a read-only panel shows every
        /// value as plain text whatever the header allows.
        /// </summary>
        public InfoDataPanel(bool isReadOnly)
        {
            _isReadOnly = isReadOnly;
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The ScrollViewer lets a long list of fields scroll vertically inside the panel.
            _panel.Content = new ScrollViewer { Content = _grid, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            Content = _panel;
        }

        #endregion

        #region Properties

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        public string HeaderText
        {
            get { return Convert.ToString(_panel.Header); }
            set { _panel.Header = value; }
        }

        public string FamilyType
        {
            get { return _panel.FamilyType; }
            set { _panel.FamilyType = value; }
        }

        #endregion

        #region Public Members

        public void ClearItems()
        {
            // Clearing both the children and the row definitions makes the next AddItem start
            // again at row 0.
            _grid.Children.Clear();
            _grid.RowDefinitions.Clear();
        }

        /// <summary>
        /// Adds a row for a field.
        /// </summary>
        /// <param name="header">The field.</param>
        /// <param name="name">The name shown for it.</param>
        /// <param name="value">Its value as shown.</param>
        public void AddItem(InformationPanelHeader header, string name, string value)
        {
            // The new row's index is the current row count: with three fields shown, the next one
            // goes into row 3.
            int row = _grid.RowDefinitions.Count;
            _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            TextBlock label = new TextBlock { Text = name, Margin = new Thickness(2, 2, 8, 2), VerticalAlignment = VerticalAlignment.Center };
            Grid.SetRow(label, row);
            _grid.Children.Add(label);

            FrameworkElement valueElement;
            // Read-only comes first, and a history list is used only for an editable field that
            // has a FieldMapping.
            if (_isReadOnly || !header.IsEditable)
            {
                valueElement = new TextBlock { Text = value, TextWrapping = TextWrapping.Wrap };
            }
            else if (header.FieldMapping != null)
            {
                valueElement = MakeHistoryList(header, value);
            }
            else
            {
                valueElement = MakeTextBox(header, value);
            }
            valueElement.Margin = new Thickness(2);
            valueElement.VerticalAlignment = VerticalAlignment.Center;
            Grid.SetRow(valueElement, row);
            Grid.SetColumn(valueElement, 1);
            _grid.Children.Add(valueElement);
        }

        public bool IsDraggableFromPoint(Point point)
        {
            return _panel.IsPointInHeader(point);
        }

        public BitmapSource CreateJpegScreenshot()
        {
            // Each size is at least 1 pixel, so a control not yet laid out (ActualWidth 0) still
            // gives a bitmap; 96 dpi makes one pixel match one device-independent unit.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)Math.Max(1, ActualWidth), (int)Math.Max(1, ActualHeight), 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(this);
            return bitmap;
        }

        public void SaveScreenShotToFile(string imgFile)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(CreateJpegScreenshot()));
            // File.Create replaces any existing file of that name.
            using (System.IO.FileStream stream = System.IO.File.Create(imgFile))
            {
                encoder.Save(stream);
            }
        }

        public void ResetSize(double width, double height)
        {
            Width = width;
            Height = height;
        }

        #endregion

        #region Private Members

        private TextBox MakeTextBox(InformationPanelHeader header, string value)
        {
            TextBox box = new TextBox { Text = value };
            // The closures below capture this variable, so Enter, Escape and losing focus all
            // share the last accepted text.
            string committed = value;
            Action commit = () =>
            {
                // Unchanged text raises nothing, so leaving the box after pressing Enter doesn't
                // send the same value twice.
                if (box.Text == committed)
                    return;
                // Text that fails the pattern is dropped without notice and the box reverts; with
                // no pattern, any text passes.
                if (header.ValidationRegex != null && !Regex.IsMatch(box.Text, header.ValidationRegex))
                {
                    box.Text = committed;
                    return;
                }
                // Only a true result from the handler makes the new text the committed one.
                if (RaiseDataChanged(header, box.Text))
                    committed = box.Text;
                else
                    box.Text = committed;
            };
            box.LostKeyboardFocus += (sender, e) => commit();
            // Escape restores the last committed text without raising anything.
            box.KeyDown += (sender, e) =>
            {
                if (e.Key == Key.Enter)
                    commit();
                else if (e.Key == Key.Escape)
                    box.Text = committed;
            };
            return box;
        }

        private ComboBox MakeHistoryList(InformationPanelHeader header, string value)
        {
            // The starting selection is the record among the mapping manager's rows whose
            // DisplayMemberPath value matches the shown text.
            ComboBox list = new ComboBox
            {
                ItemsSource = header.FieldMapping.Manager.Rows,
                DisplayMemberPath = header.FieldMapping.DisplayMemberPath,
                SelectedItem = header.FieldMapping.Manager.FindRecord(header.FieldMapping.DisplayMemberPath, value)
            };
            // The whole selected record, not its text, is passed on, and the handler's result
            // doesn't change the selection; a null selection raises nothing.
            list.SelectionChanged += (sender, e) =>
            {
                if (list.SelectedItem != null)
                    RaiseDataChanged(header, list.SelectedItem);
            };
            return list;
        }

        private bool RaiseDataChanged(InformationPanelHeader header, object updatedValue)
        {
            // With no handler attached this gives false, so edits in a text box are reverted.
            return OnDataChanged != null && OnDataChanged(header, updatedValue);
        }

        #endregion
    }
}
