/*
 * Builds a font-picking window entirely in code, with a family list, an editable size box, bold
 * and italic boxes and a bordered preview text block. SetPropertiesFromObject loads the dialog
 * from an element's font, and ApplyPropertiesToObject writes the choices to an element. Every
 * change of a control re-applies the choices to the preview through that same method, so the
 * preview shows exactly what an element would get. OK sets DialogResult to true, and Cancel closes
 * with false.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A dialog to choose a font: family, size, bold and italic, with a preview. It takes the font of an element
    /// (SetPropertiesFromObject) and gives the chosen one to elements (ApplyPropertiesToObject).
    /// </summary>
    public class FontChooser : Window
    {
        #region Fields

        private readonly ComboBox _families = new ComboBox { Margin = new Thickness(4), MinWidth = 200 };
        private readonly ComboBox _sizes = new ComboBox { Margin = new Thickness(4), IsEditable = true, Width = 60 };
        private readonly CheckBox _bold = new CheckBox { Content = "Bold", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
        private readonly CheckBox _italic = new CheckBox { Content = "Italic", Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };
        private readonly TextBlock _preview = new TextBlock { Margin = new Thickness(4), MinHeight = 60, TextWrapping = TextWrapping.Wrap };

        #endregion

        #region Constructor

        public FontChooser()
        {
            Title = "Font";
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // With no WPF Application running, the owner stays null and CenterOwner has no window
            // to center on.
            Owner = Application.Current != null ? Application.Current.MainWindow : null;

            // Kept as a List because SetPropertiesFromObject casts ItemsSource back to
            // List<FontFamily>.
            _families.ItemsSource = Fonts.SystemFontFamilies.OrderBy(f => f.Source).ToList();
            _families.DisplayMemberPath = "Source";
            // The box is editable, so any size can be typed; ApplyPropertiesToObject reads Text,
            // not SelectedItem.
            _sizes.ItemsSource = new double[] { 8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 36, 48, 72 };

            StackPanel fontRow = new StackPanel { Orientation = Orientation.Horizontal };
            fontRow.Children.Add(_families);
            fontRow.Children.Add(_sizes);
            fontRow.Children.Add(_bold);
            fontRow.Children.Add(_italic);

            Button ok = new Button { Content = "OK", Width = 75, Margin = new Thickness(4), IsDefault = true };
            // Setting DialogResult closes a window shown with ShowDialog; Enter triggers OK
            // through IsDefault, and Escape triggers Cancel through IsCancel.
            ok.Click += (sender, e) => DialogResult = true;
            Button cancel = new Button { Content = "Cancel", Width = 75, Margin = new Thickness(4), IsCancel = true };
            StackPanel buttonRow = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttonRow.Children.Add(ok);
            buttonRow.Children.Add(cancel);

            StackPanel content = new StackPanel { Margin = new Thickness(8) };
            content.Children.Add(fontRow);
            content.Children.Add(new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Margin = new Thickness(4), Child = _preview });
            content.Children.Add(buttonRow);
            Content = content;

            _families.SelectionChanged += (sender, e) => UpdatePreview();
            _sizes.SelectionChanged += (sender, e) => UpdatePreview();
            // Typing a size changes no selection, so leaving the box is what refreshes the
            // preview.
            _sizes.LostFocus += (sender, e) => UpdatePreview();
            _bold.Click += (sender, e) => UpdatePreview();
            _italic.Click += (sender, e) => UpdatePreview();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The text the preview shows.
        /// </summary>
        public string PreviewSampleText
        {
            get { return _preview.Text; }
            set { _preview.Text = value; }
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Starts from the font of the element (a control, a text block, ...).
        /// </summary>
        public void SetPropertiesFromObject(DependencyObject element)
        {
            FontFamily family = (FontFamily)element.GetValue(TextElement.FontFamilyProperty);
            // Matched by Source; when no system family has that source, the selection becomes null
            // and ApplyPropertiesToObject leaves the family unchanged.
            _families.SelectedItem = ((System.Collections.Generic.List<FontFamily>)_families.ItemsSource).FirstOrDefault(f => f.Source == family.Source);
            // Written in the current culture, as Double.TryParse later reads it, so 12 shows as
            // "12" and parses back.
            _sizes.Text = ((double)element.GetValue(TextElement.FontSizeProperty)).ToString();
            // Any weight from Bold up ticks the box (e.g. Black), but applying writes plain Bold
            // back.
            _bold.IsChecked = ((FontWeight)element.GetValue(TextElement.FontWeightProperty)) >= FontWeights.Bold;
            // Oblique also counts as italic and comes back as Italic.
            _italic.IsChecked = ((FontStyle)element.GetValue(TextElement.FontStyleProperty)) != FontStyles.Normal;
            UpdatePreview();
        }

        /// <summary>
        /// Gives the chosen font to the element.
        /// </summary>
        public void ApplyPropertiesToObject(DependencyObject element)
        {
            if (_families.SelectedItem != null)
                element.SetValue(TextElement.FontFamilyProperty, _families.SelectedItem);
            double size;
            // A size that does not parse or is not positive, such as "abc" or "0", leaves the
            // element's size as it was.
            if (Double.TryParse(_sizes.Text, out size) && size > 0)
                element.SetValue(TextElement.FontSizeProperty, size);
            // IsChecked is a nullable bool, so an unset box counts as unchecked.
            element.SetValue(TextElement.FontWeightProperty, _bold.IsChecked == true ? FontWeights.Bold : FontWeights.Normal);
            element.SetValue(TextElement.FontStyleProperty, _italic.IsChecked == true ? FontStyles.Italic : FontStyles.Normal);
        }

        #endregion

        #region Private Members

        private void UpdatePreview()
        {
            ApplyPropertiesToObject(_preview);
        }

        #endregion
    }
}
