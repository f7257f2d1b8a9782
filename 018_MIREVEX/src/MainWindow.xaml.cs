using System.Windows;
using MIREVEX.Config.Properties;
using MIREVEX.Localizer;

namespace MIREVEX
{
    /// <summary>
    /// The program's main window: its content area and the status bar.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            StatusBarText.Text = MIREVEXLocalizer.TranslateString(Settings.Default.StatusReadyText);
        }
    }
}
