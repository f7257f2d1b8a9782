/*
 * Picks a colour from the palette of named colours. Color holds the chosen colour (bindable) and
 * is shown above the palette; each change raises the routed ColorChanged event with the old and
 * the new colour.
 */
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MIREVEX.Controls
{
    public partial class ColorPicker : UserControl
    {
        /// <summary>
        /// Defaults to Black and binds two-way by default, so a binding on Color is updated when
        /// the user picks from the palette; OnColorChanged runs only when the value actually
        /// changes.
        /// </summary>
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnColorChanged));

        public static readonly RoutedEvent ColorChangedEvent = EventManager.RegisterRoutedEvent("ColorChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ColorPicker));

        public ColorPicker()
        {
            InitializeComponent();
            // Builds the palette by reflection over the public static properties of Colors, each
            // as an anonymous object with Name and Color; colours whose alpha is below 255 are
            // left out.
            _palette.ItemsSource = typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(p => new { p.Name, Color = (Color)p.GetValue(null, null) })
                .Where(c => c.Color.A == 255)
                .ToList();
            // OnColorChanged does not run for the default value, so the preview is painted here,
            // or it would stay blank until the first change.
            _preview.Background = new SolidColorBrush(Color);
        }

        public event RoutedPropertyChangedEventHandler<Color> ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        private static void OnColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (ColorPicker)d;
            picker._preview.Background = new SolidColorBrush((Color)e.NewValue);
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<Color>((Color)e.OldValue, (Color)e.NewValue, ColorChangedEvent));
        }

        private void _palette_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Marking the event handled keeps the palette's SelectionChanged from bubbling to
            // outer controls; the colour is read back by reflection because the items are
            // anonymous objects.
            e.Handled = true;
            if (_palette.SelectedItem != null)
                Color = (Color)_palette.SelectedItem.GetType().GetProperty("Color").GetValue(_palette.SelectedItem, null);
        }
    }
}
