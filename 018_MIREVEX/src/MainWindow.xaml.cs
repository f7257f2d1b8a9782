using System;
using System.Collections.ObjectModel;
using System.Windows;
using MIREVEX.BaseDAL;
using MIREVEX.Config.Properties;
using MIREVEX.Dialogs;
using MIREVEX.Localizer;
using MIREVEX.MasterFileList;
using MIREVEX.Mediator;
using SessionFinderControl;

namespace MIREVEX
{
    /// <summary>
    /// The program's main window: its menu, the content area (the start page and the session finder) and the status bar.
    /// </summary>
    public partial class MainWindow : Window, IHandleMessages
    {
        public MainWindow()
        {
            InitializeComponent();
            StatusBarText.Text = MIREVEXLocalizer.TranslateString(Settings.Default.StatusReadyText);
            MessageMediator.Instance.Register(this, typeof(SwitchToSessionFinderCommand));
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

        #region Session Finder

        /// <summary>
        /// A file or folder is in use while a session file in it is open (the open-file list).
        /// </summary>
        private void SessionFinder_IsFileInUseRequested(object sender, IsFileInUseRequestedEventArgs e)
        {
            e.IsFileInUse = MasterFileListSingleton.Instance.IsFileInUse(e.Filepath);
        }

        private void SessionFinder_IsFolderInUseRequested(object sender, IsFolderInUseRequestedEventArgs e)
        {
            e.IsFolderInUse = MasterFileListSingleton.Instance.IsFolderInUse(e.Folder);
        }

        private void SessionFinder_CombineData(object sender, CombineDataEventArgs e)
        {
            new CombinedSession(this) { Selections = new ObservableCollection<Selection>(e.Selections) }.ShowDialog();
        }

        #endregion

        #region IHandleMessages Members

        /// <summary>
        /// After a download the modules ask for the session finder, which shows the downloaded sessions.
        /// </summary>
        public void ProcessMessage(CommandObject command)
        {
            if (command is SwitchToSessionFinderCommand)
                Dispatcher.BeginInvoke((Action)(() => SessionFinderTab.IsSelected = true));
        }

        public bool OnRegistered(Type clientType)
        {
            return true;
        }

        public bool OnUnregistered(Type clientType)
        {
            return true;
        }

        #endregion
    }
}
