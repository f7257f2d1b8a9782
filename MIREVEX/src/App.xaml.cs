using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using BralaNex.Diagnostics;
using Infralution.Localization.Wpf;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.CommonClasses;
using MIREVEX.Config.Properties;
using MIREVEX.Localizer;

namespace MIREVEX
{
    /// <summary>
    /// The program's start: starts the trace, loads the settings (after an upgrade, those of the version before),
    /// sets the language, loads the history lists from the user's data folder, shows the main window and saves the
    /// settings on exit. Unhandled exceptions go to the critical-error dialog.
    /// </summary>
    public partial class App : Application
    {
        #region Protected Members

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ExTrace.RemoveDefaultTraceListener();
            ExTrace.AddTextWriterTraceListener(true, 4, Path.Combine(ApplicationAttributes.UserDataRootPath, "MIREVEX.log"), TraceOptions.None);
            ExTrace.ShowAppStart();
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // A new version keeps its settings apart: the user's settings of the version before are taken over once.
            if (Settings.Default.UpgradeRequired)
            {
                Settings.Default.Upgrade();
                ReportManager.ReportManager.UpgradeConfigSettings();
                Settings.Default.UpgradeRequired = false;
            }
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
            MIREVEX.ReportManager.Properties.Settings.Default.Save();
            base.OnExit(e);
        }

        #endregion

        #region Private Members

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            ExTrace.ShowCriticalError(MIREVEXLocalizer.TranslateString("DMS Fatal Error"), e.Exception, ApplicationAttributes.Version, String.Empty, MainWindow);
            e.Handled = true;
        }

        /// <summary>
        /// An exception on another thread ends the program; the dialog is shown on the UI thread first.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var err = e.ExceptionObject as Exception;
            if (err != null)
                Dispatcher.Invoke(() => ExTrace.ShowCriticalError(MIREVEXLocalizer.TranslateString("DMS Fatal Error"), err, ApplicationAttributes.Version, String.Empty, MainWindow));
        }

        #endregion
    }
}
