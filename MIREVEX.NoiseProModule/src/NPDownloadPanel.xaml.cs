/*
 * A WPF user control that implements IDownloadManager and offers itself as the download panel.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;

namespace MIREVEX.NoiseProModule
{
    /// <summary>
    /// Interaction logic for NPDownloadPanel.xaml
    /// </summary>
    public partial class NPDownloadPanel : UserControl, IDownloadManager
    {
        public NPDownloadPanel()
        {
            // Loads the XAML layout; named child elements stay null until this runs.
            InitializeComponent();
        }

        /// <summary>
        /// Returns this same instance, so callers embed the control directly.
        /// </summary>
        public UserControl DownloadPanel => this;

        public void SetSelected(List<FileEntry> fe)
        {

        }
    }
}
