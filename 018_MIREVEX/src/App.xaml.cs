using System.Globalization;
using System.Windows;
using Infralution.Localization.Wpf;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;

namespace MIREVEX
{
    /// <summary>
    /// The program's start: loads the settings, sets the language, loads the history lists from the user's
    /// data folder, shows the main window and saves the settings on exit.
    /// </summary>
    public partial class App : Application
    {
        #region Protected Members

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            CultureManager.UICulture = new CultureInfo(Settings.Default.Language);
            QHistoryManager.SetRootDirectory(ApplicationAttributes.UserDataRootPath);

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
