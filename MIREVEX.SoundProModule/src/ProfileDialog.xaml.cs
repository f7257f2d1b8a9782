/*
 * Asks for the name of a setup on the meter: ProfileTitle is the question shown, Value the name
 * (at most 8 characters, as the meter's file names), given back when the user presses OK.
 */
using System.Windows;

namespace MIREVEX.SoundProModule
{
    public partial class ProfileDialog : Window
    {
        public ProfileDialog()
        {
            InitializeComponent();
            Loaded += (sender, e) => TEXTBOX_Value.Focus();
        }

        public string ProfileTitle
        {
            get { return TEXTBLOCK_Title.Text; }
            set { TEXTBLOCK_Title.Text = value; }
        }

        public string Value
        {
            get { return TEXTBOX_Value.Text; }
            set { TEXTBOX_Value.Text = value; }
        }

        private void BUTTON_OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
