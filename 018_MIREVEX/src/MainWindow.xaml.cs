using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.Config.Properties;
using MIREVEX.Dialogs;
using MIREVEX.Localizer;
using MIREVEX.MasterFileList;
using MIREVEX.Mediator;
using MIREVEX.ModuleManager;
using MIREVEX.QPanelManager;
using SessionFinderControl;

namespace MIREVEX
{
    /// <summary>
    /// The program's main window: its menu, the content area (the start page, the session finder and the opened
    /// sessions) and the status bar.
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

        /// <summary>
        /// The hearing protection check of the current session or study: its meters' averages against the protection
        /// threshold.
        /// </summary>
        private void MenuItemHearingProtection_Click(object sender, RoutedEventArgs e)
        {
            HPDHelper hpd = SessionsTab.IsEnabled ? _panelManager.EvaluateHPD(this) : null;
            if (hpd != null)
                new HearingProtectionConfig(hpd.measValue0, hpd.measText0, hpd.measValue1, hpd.measText1, hpd.measValue2, hpd.measText2, hpd.measValue3, hpd.measText3) { Owner = this }.ShowDialog();
        }

        #endregion

        #region Sessions

        private PanelManager _panelManager;

        /// <summary>
        /// Opens the sessions (with their studies) in the panel manager, which lays out the first one's panels from its
        /// template, and shows them with the panels that the chosen session or study offers.
        /// </summary>
        public void AnalyzeSessions(List<Selection> selections)
        {
            MakePanelManager();
            if (_panelManager.LoadPanels(selections))
            {
                MakeReportView();
                SelectionChoice.ItemsSource = selections.SelectMany(session => new[] { session }.Concat(session.Children)).ToList();
                SelectionChoice.SelectedIndex = 0;
                SessionsTab.IsEnabled = true;
                SessionsTab.IsSelected = PanelsTab.IsSelected = true;
            }
        }

        /// <summary>
        /// Made once the window shows, as its panel editor is owned by the main window.
        /// </summary>
        private void MakePanelManager()
        {
            if (_panelManager == null)
            {
                _panelManager = new PanelManager();
                _panelManager.PanelsLoaded += (sender, e) => PanelList.ItemsSource = _panelManager.PanelInfoList;
                PanelManagerHost.Content = _panelManager;
            }
        }

        /// <summary>
        /// A new report view for new sessions, as a view keeps the sessions it was given.
        /// </summary>
        private void MakeReportView()
        {
            ReportView = new ReportManager.ReportManager();
            ReportView.DisableNormalView += ReportView_DisableNormalView;
            ReportView.CloseDataViewTabItem += ReportView_CloseDataViewTabItem;
            ReportTab.Content = ReportView;
            ReportTab.Header = MIREVEXLocalizer.TranslateString("Report");
        }

        private void SelectionChoice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChoice.SelectedItem != null)
                _panelManager.SetSelection((Selection)SelectionChoice.SelectedItem);
        }

        private void PanelList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            _panelManager.AddPanel(PanelList);
        }

        /// <summary>
        /// The report is made from the panels laid out when its tab is chosen.
        /// </summary>
        private void SessionViews_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source == SessionViews && ReportTab.IsSelected)
                ReportView.GenerateReport(_panelManager);
        }

        private void ReportView_DisableNormalView(object sender, System.EventArgs e)
        {
            ReportTab.Header = sender;
        }

        private void ReportView_CloseDataViewTabItem(object sender, System.EventArgs e)
        {
            ReportTab.Header = MIREVEXLocalizer.TranslateString("Report");
            PanelsTab.IsSelected = true;
        }

        #endregion

        #region Session Finder

        /// <summary>
        /// Analyze opens the sessions of the rows chosen (a study's session for a study).
        /// </summary>
        private void SessionFinder_AnalyzeRequested(object sender, AnalyzePrintRequestedEventArgs e)
        {
            AnalyzeSessions(e.Selections.Select(selection => selection.IsStudy ? selection.Parent : selection).Distinct().ToList());
        }

        /// <summary>
        /// Report makes the template report of the sessions and studies chosen, read through the first one's module.
        /// </summary>
        private void SessionFinder_PrintRequested(object sender, AnalyzePrintRequestedEventArgs e)
        {
            ModuleStorage storage = QModuleManager.BuildAndLoadModule(e.Selections[0].FileName);
            if (ModuleStorage.IsNullOrEmpty(storage))
                return;
            MakePanelManager();
            MakeReportView();
            ReportView.SetupBuildReportSelections(storage.Module, storage.ModuleDAL, e.Selections);
            ReportView.OptionSelection = ReportTypeOption.Two;
            SessionsTab.IsEnabled = true;
            SessionsTab.IsSelected = true;
            if (ReportTab.IsSelected)
                ReportView.GenerateReport(_panelManager);
            else
                ReportTab.IsSelected = true;
        }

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
