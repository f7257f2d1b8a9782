/*
 * A dialog around ColorPicker: the caller sets Color, calls ShowDialog and reads Color back when
 * it returns true (OK).
 */
using System.Windows;
using System.Windows.Media;

namespace MIREVEX.Controls
{
    public partial class ColorPickerWindow : Window
    {
        public ColorPickerWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        public Color Color
        {
            get { return _picker.Color; }
            set { _picker.Color = value; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
