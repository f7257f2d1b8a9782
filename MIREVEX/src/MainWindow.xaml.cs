using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using BralaNex.Diagnostics;
using Microsoft.Win32;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Dialogs;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.CommonClasses.Enumerations;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Dialogs;
using MIREVEX.ExportManager;
using MIREVEX.GalviRen;
using MIREVEX.Localizer;
using MIREVEX.MasterFileList;
using MIREVEX.Mediator;
using MIREVEX.Metadata;
using MIREVEX.ModuleManager;
using MIREVEX.QPanelManager;
using MIREVEX.SoundExaminerModule;
using MIREVEX.TaltaTiaIIModule;
using SessionFinderControl;

namespace MIREVEX
{
    /// <summary>
    /// The program's main window: its menu, the content area (the start page, the instruments, the session finder and
    /// the opened sessions) and the status bar.
    /// </summary>
    public partial class MainWindow : Window, IHandleMessages
    {
        public MainWindow()
        {
            InitializeComponent();
            StatusBarText.Text = MIREVEXLocalizer.TranslateString(Settings.Default.StatusReadyText);
            ModuleList.ItemsSource = QModuleManager.Modules;
            MessageMediator.Instance.Register(this, typeof(SwitchToSessionFinderCommand));
            MessageMediator.Instance.Register(this, typeof(OnUserDataChangedCommand));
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

        #region Instruments

        /// <summary>
        /// The view of each module shown so far, made once, so that its panels keep their state while another shows.
        /// </summary>
        private readonly Dictionary<QBaseModule, UIElement> _instrumentViews = new Dictionary<QBaseModule, UIElement>();

        private void ModuleList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var module = ModuleList.SelectedItem as QBaseModule;
            if (module == null)
                return;
            UIElement view;
            if (!_instrumentViews.TryGetValue(module, out view))
            {
                view = MakeInstrumentView(module);
                _instrumentViews.Add(module, view);
            }
            InstrumentView.Content = view;
        }

        /// <summary>
        /// A module's setup panel holds its download panel (Edge, NoisePro, SoundPro) and hands the downloaded files on
        /// through OnCreateModule, which is subscribed before the panel shows. A module without one shows its download
        /// panel, given a status list and what to do with a downloaded file in the form its kind asks for.
        /// </summary>
        private UIElement MakeInstrumentView(QBaseModule module)
        {
            ISetupInfo setup = module.SetupPanel;
            if (setup != null)
            {
                setup.OnCreateModule += CreateModule;
                return setup.SetupPanel;
            }

            var status = new ListBox { Height = 120 };
            UserControl download = module.DownloadManager.DownloadPanel;
            if (download is SoundExaminerDownloadControl)
                ((SoundExaminerDownloadControl)download).InitSoundExaminer(CreateModule, status);
            else if (download is TaltaTiaIIDownloadPanel)
                ((TaltaTiaIIDownloadPanel)download).DownloadForm(CreateModule, ref status);
            else if (download is TaltaTiaDownloadPanel)
                ((TaltaTiaDownloadPanel)download).DownloadForm(CreateModule, ref status);
            var view = new DockPanel();
            DockPanel.SetDock(status, Dock.Bottom);
            view.Children.Add(status);
            view.Children.Add(download);
            return view;
        }

        /// <summary>
        /// A downloaded file (handed on from a download's worker thread or the UI thread): the studies of an instrument's
        /// session file (.SES) are first sorted into sessions in the session download dispatcher, unless the preferences
        /// skip it; the module manager converts the file into session files and the session finder reads their folder
        /// anew. A file that gives no session throws, which the download panels report as an extraction error.
        /// </summary>
        private void CreateModule(string fileName, StudyMapping studyMapping)
        {
            if (studyMapping == null && !Settings.Default.SkipSessionDownloadDispatcher && String.Equals(Path.GetExtension(fileName), ".SES", StringComparison.OrdinalIgnoreCase))
                studyMapping = Dispatcher.Invoke(() => DispatchStudies(fileName));
            if (ModuleStorage.IsNullOrEmpty(QModuleManager.BuildAndLoadModule(fileName, studyMapping)))
                throw new InvalidOperationException(String.Format(MIREVEXLocalizer.TranslateString("Failed to convert the file {0}"), fileName));

            string folder = Path.GetDirectoryName(fileName);
            MetadataManager.RefreshDirectoryMetadata(folder, false);
            MessageMediator.Instance.SendMessage(new UpdateSessionFinderFoldersCommand(new StringCollection { folder }));
        }

        private StudyMapping DispatchStudies(string fileName)
        {
            var dialog = new SessionDownloadDispatcher(this) { RawStudyInfoList = SESParser.LoadStudyInfo(fileName) };
            dialog.ShowDialog();
            Settings.Default.SkipSessionDownloadDispatcher = dialog.SkipSessionDownloadDispatcher;
            return dialog.StudyMappingResult;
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

        /// <summary>
        /// Export writes the rows chosen to a file (of the kind its extension names): a table per family, with a column
        /// per roster value and the values as the finder shows them.
        /// </summary>
        private void SessionFinder_ExportRequested(object sender, ExportRequestedEventArgs e)
        {
            var dialog = new SaveFileDialog { Title = MIREVEXLocalizer.TranslateString("Export"), FileName = "Export", AddExtension = true, Filter = QExportManager.GetExportFilter(true) };
            if (dialog.ShowDialog(this) != true)
                return;

            var entries = new List<ExportEntry>();
            foreach (KeyValuePair<string, List<FMColumn>> family in e.Selections)
            {
                var table = new DataMatrix();
                List<string> columns = family.Value.SelectMany(row => row.Select(entry => entry.FullName)).Distinct().ToList();
                columns.ForEach(column => table.AddColumn(column));
                foreach (FMColumn row in family.Value)
                    table.Rows.Add(columns.Select(column => (object)(row.Where(entry => entry.FullName == column).Select(entry => entry.DisplayValue).FirstOrDefault() ?? String.Empty)).ToList());
                entries.Add(new ExportEntry(MIREVEXLocalizer.TranslateString(family.Key), String.Empty, table));
            }

            string details;
            try
            {
                QExportManager.ExportToFile(entries, dialog.FileName);
                details = String.Format(MIREVEXLocalizer.TranslateString("Successful export to: {0}"), dialog.FileName);
            }
            catch (Exception ex)
            {
                details = String.Format(MIREVEXLocalizer.TranslateString("Failed on export to: {0} because {1}"), dialog.FileName, ex.Message);
                ExTrace.WriteLineIf(true, details);
            }
            QMessageBox.Show(details, MIREVEXLocalizer.TranslateString("Export to file"), QMessageBoxButton.OK, QMessageBoxImage.Information);
        }

        #endregion

        #region IHandleMessages Members

        /// <summary>
        /// After a download the modules ask for the session finder, which shows the downloaded sessions. A session or
        /// study renamed in its information panel is shown under its new name in the list of the opened ones.
        /// </summary>
        public void ProcessMessage(CommandObject command)
        {
            if (command is SwitchToSessionFinderCommand)
                Dispatcher.BeginInvoke((Action)(() => SessionFinderTab.IsSelected = true));
            else if (command is OnUserDataChangedCommand)
                Dispatcher.BeginInvoke((Action)(() => RenameSelection((OnUserDataChangedCommand)command)));
        }

        private void RenameSelection(OnUserDataChangedCommand command)
        {
            string name;
            var opened = SelectionChoice.ItemsSource as List<Selection>;
            if (opened == null || !command.NewUserData.TryGetValue("Name", out name))
                return;
            Selection renamed = command.IsSession
                ? opened.FirstOrDefault(selection => selection.IsSession && selection.ID == command.SessionID)
                : opened.FirstOrDefault(selection => selection.IsStudy && selection.Parent.ID == command.SessionID && selection.StudyIndex == command.StudyIndex);
            if (renamed != null)
            {
                renamed.Name = name;
                SelectionChoice.Items.Refresh();
            }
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
