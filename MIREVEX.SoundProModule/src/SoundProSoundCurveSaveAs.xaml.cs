/*
 * Asks for the name to save a sound curve under in the sound curves folder; Save is accepted only
 * with a name that can be a file name.
 */
using System.IO;
using System.Windows;

namespace MIREVEX.SoundProModule
{
    public partial class SoundProSoundCurveSaveAs : Window
    {
        public SoundProSoundCurveSaveAs()
        {
            InitializeComponent();
            Loaded += (sender, e) => TEXTBOX_Name.Focus();
        }

        public string GetProfileName()
        {
            return TEXTBOX_Name.Text.Trim();
        }

        private void BUTTON_Save_Click(object sender, RoutedEventArgs e)
        {
            string name = GetProfileName();
            if (name.Length > 0 && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0)
            {
                DialogResult = true;
            }
        }
    }
}
