using System.Globalization;
using System.Windows;
using Infralution.Localization.Wpf;
using MIREVEX.Config.Properties;

namespace MIREVEX
{
    /// <summary>
    /// The program's start: loads the settings, sets the language, shows the main window and saves the
    /// settings on exit.
    /// </summary>
    public partial class App : Application
    {
        #region Protected Members

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CultureManager.UICulture = new CultureInfo(Settings.Default.Language);

            var mainWindow = new MainWindow();
            MainWindow = mainWindow;
            Properties["MainWindow"] = mainWindow;
            Properties["MainStatusBar"] = mainWindow.StatusBarText;
            mainWindow.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Settings.Default.Save();
            base.OnExit(e);
        }

        #endregion
    }
}
