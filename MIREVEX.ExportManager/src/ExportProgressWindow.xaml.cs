/*
 * Shows a non-modal progress bar window, owned by the application's main window, that export code
 * on any thread can create, advance and close. Each public entry point checks thread access and,
 * when called off the UI thread, re-runs itself synchronously on the window's dispatcher, so a
 * worker thread waits until the UI work is done. SetupProgress must come first, because it stores
 * the total count that UpdateProgress divides by to get a 0–100 percentage.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;

namespace MIREVEX.ExportManager
{
    /// <summary>
    /// Interaction logic for ExportProgressWindow.xaml
    /// </summary>
    public partial class ExportProgressWindow : Window
    {
        /// <summary>
        /// Defaults to 1 so a percentage can be computed before a total is set; SetupProgress
        /// replaces it with the item count.
        /// </summary>
        private double _totalProgress = 1d;

        public ExportProgressWindow()
        {
            InitializeComponent();
            progressBar.Minimum = 0;
            progressBar.Maximum = 100;
            progressBar.Value = 0;
        }

        public double TotalProgress
        {
            get { return _totalProgress; }
            set { _totalProgress = value; }
        }

        public void UpdateProgress(int progress)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => UpdateProgress(progress)));
                return;
            }
            
            // Turns the item count into a percent of the total, e.g. 30 of 120 gives 25.
            double t = (((double)progress) / _totalProgress) * 100;

            //This keeps us from updating the bar checking constantly
            double old = progressBar.Value;
            // The bar moves only when the value changes by more than one point: with a total of
            // 200, progress 1 (0.5) is skipped while progress 3 (1.5) redraws.
            if (Math.Abs(t - old) > 1)
            {
                progressBar.Value = t;
                progressBar.InvalidateVisual();

                // We need to be polite and let windows fix us up as we need it.
                Dispatcher.Invoke((Action)(delegate { }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        public static ExportProgressWindow SetupProgress(int totalCount)
        {
            ExportProgressWindow w = null;

            Window owner = Application.Current.MainWindow;
            if (!owner.Dispatcher.CheckAccess())
            {
                // From a worker thread, the window is created on the main window's thread and the
                // new instance is handed back to the caller.
                w = (ExportProgressWindow) owner.Dispatcher.Invoke(DispatcherPriority.Normal, new Func<ExportProgressWindow>(() => SetupProgress(totalCount)));
                return w;
            }

            w = new ExportProgressWindow { TotalProgress = totalCount, Owner = owner };
            w.Show();
            // Invoking an empty delegate at Background priority makes the dispatcher first run
            // pending higher-priority work such as layout and rendering, so the new window is
            // drawn before the export starts.
            w.Dispatcher.Invoke((Action)(delegate { }), System.Windows.Threading.DispatcherPriority.Background);
            return w;
        }

        public void CloseDownProgress()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() => CloseDownProgress()));
                return;
            }

            Close();
        }
    }
}
