using System.Windows;
using MIREVEX.Config.Properties;
using MIREVEX.Dialogs;
using MIREVEX.Localizer;
using MIREVEX.Mediator;

namespace MIREVEX
{
    /// <summary>
    /// The program's main window: its menu, the content area (showing the start page) and the status bar.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            StatusBarText.Text = MIREVEXLocalizer.TranslateString(Settings.Default.StatusReadyText);
        }

        #region Menu

        /// <summary>
        /// Creates a folder (in the download folder unless another is picked) and tells the other parts.
        /// </summary>
        private void MenuItemNewFolder_Click(object sender, RoutedEventArgs e)
        {
            var newFolder = new NewFolder(this) { CreateInFolder = Settings.Default.MostRecentDownloadFolder };
            if (newFolder.ShowDialog() == true)
                MessageMediator.Instance.SendMessage(new OnNewFolderCreatedCommand(newFolder.CreatedFolder));
        }

        /// <summary>
        /// Preferences saves the settings and sends the mediator commands for what changed.
        /// </summary>
        private void MenuItemPreferences_Click(object sender, RoutedEventArgs e)
        {
            new Preferences(this).ShowDialog();
        }

        private void MenuItemSubmitAQuestion_Click(object sender, RoutedEventArgs e)
        {
            new SubmitAQuestion(Title) { Owner = this }.ShowDialog();
        }

        #endregion
    }
}
