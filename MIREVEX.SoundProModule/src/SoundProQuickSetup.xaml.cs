/*
 * Turns each button click and each change of selection in the profile list into a matching event
 * raised to the host, which does the actual profile work; the control keeps no state of its own.
 * Copy to SoundPro raises its copy event and then the refresh event, in that order. Only the two
 * copy events pass on the click's routed arguments; every other event is raised with null
 * arguments.
 */
using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Interaction logic for SoundProQuickSetup.xaml
    /// </summary>
    public partial class SoundProQuickSetup : UserControl
    {
        public event CustomClickEvent OnCopyToSoundPro;
        public event CustomClickEvent OnCopyToComputer;
        public event CustomClickEvent OnSoundProApply;
        public event CustomClickEvent OnSoundProRefresh;
        public event CustomClickEvent OnSoundProSave;
        public event CustomClickEvent OnSoundProSaveAs;
        public event CustomClickEvent OnSoundProRename;
        public event CustomClickEvent OnSoundProDelete;
        public event CustomClickEvent OnInstrumentListview;

        public SoundProQuickSetup()
        {
            InitializeComponent();
        }

        private void BUTTON_CopyToSoundPro_Click(object sender, RoutedEventArgs e)
        {
            OnCopyToSoundPro(this, e);
            // Raised only after the copy handlers have returned, so the host can reload the list
            // with the copied profile.
            OnSoundProRefresh(this, null);
        }

        private void BUTTON_CopyToComputer_Click(object sender, RoutedEventArgs e)
        {
            OnCopyToComputer(this, e);
        }

        private void BUTTON_ApplySoundProProfiles_Click(object sender, RoutedEventArgs e)
        {
            OnSoundProApply(this, null);
        }

        private void BUTTON_RefreshSoundProProfiles_Click(object sender, RoutedEventArgs e)
        {
            OnSoundProRefresh(this, null);
        }

        private void BUTTON_SaveSoundProProfile_Click(object sender, RoutedEventArgs e)
        {
            OnSoundProSave(this, null);
        }

        private void BUTTON_SaveAsSoundProProfile_Click(object sender, RoutedEventArgs e)
        {
            OnSoundProSaveAs(this, null);
        }

        private void BUTTON_RenameSoundProProfile_Click(object sender, RoutedEventArgs e)
        {
            OnSoundProRename(this, null);
        }

        private void BUTTON_DeleteProfile_Click_1(object sender, RoutedEventArgs e)
        {
            OnSoundProDelete(this, null);
        }

        private void LISTVIEW_SoundProSavedProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Raised with null arguments, so handlers do not receive the added or removed items.
            OnInstrumentListview(this, null);
        }
    }
}
