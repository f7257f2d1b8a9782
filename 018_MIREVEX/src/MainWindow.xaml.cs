using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;
using MIREVEX.Config.Properties;
using MIREVEX.Dialogs;
using MIREVEX.Localizer;
using MIREVEX.Mediator;
using MIREVEX.QPanelManager;

namespace MIREVEX
{
    /// <summary>
    /// The program's main window: its menu, the content area (the start page and the opened sessions) and the status bar.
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
            if (_panelManager == null)
            {
                // Made once the window shows, as its panel editor is owned by the main window.
                _panelManager = new PanelManager();
                _panelManager.PanelsLoaded += (sender, e) => PanelList.ItemsSource = _panelManager.PanelInfoList;
                PanelManagerHost.Content = _panelManager;
            }
            if (_panelManager.LoadPanels(selections))
            {
                SelectionChoice.ItemsSource = selections.SelectMany(session => new[] { session }.Concat(session.Children)).ToList();
                SelectionChoice.SelectedIndex = 0;
                SessionsTab.IsEnabled = true;
                SessionsTab.IsSelected = PanelsTab.IsSelected = true;
            }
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
    }
}
