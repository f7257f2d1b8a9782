/*
 * The view of the Edge dock updater: one row per bay (bay, serial number, firmware revision, state, progress) and
 * the crawl's log. Start finds the dock, starts the crawl and polls its progress on a timer until it completes.
 * The firmware of each platform comes from the server named by the EdgeProductUpdateURL setting. The crawl
 * thread calls the view too, so each call is carried over to the window's thread.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using MIREVEX.EdgeModule.Communication;
using MIREVEX.Localizer;

namespace ALLELIN.EdgeUpdater
{
    public partial class EdgeUpdaterWindow : Window, IEdgeUpdaterView
    {
        private const int BayCount = 5;

        private readonly EdgeUpdateController _controller;
        /// <summary>
        /// The same context is reused on every Start and passed to InitCrawlContext, StartCrawling
        /// and each progress poll, so all of them work on one shared state.
        /// </summary>
        private readonly CRAWL_CONTEXT _crawlContext = new CRAWL_CONTEXT();
        /// <summary>
        /// A DispatcherTimer raises Tick on the window's thread, so each progress poll it drives
        /// runs there, about five times a second.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(200) };
        private readonly TextBlock[] _serialNumbers = new TextBlock[BayCount];
        private readonly TextBlock[] _revisions = new TextBlock[BayCount];
        private readonly TextBlock[] _notes = new TextBlock[BayCount];
        private readonly ProgressBar[] _progress = new ProgressBar[BayCount];

        public EdgeUpdaterWindow()
        {
            InitializeComponent();
            // Five header cells come first, then five cells per bay in the same order as the
            // titles.
            foreach (string title in new[] { "Bay", "Serial Number", "Revision", "State", "Progress" })
            {
                GRID_Bays.Children.Add(new TextBlock { Text = MIREVEXLocalizer.TranslateString(title), FontWeight = FontWeights.Bold });
            }
            for (int bay = 0; bay < BayCount; bay++)
            {
                // The shown bay number is one more than the index: bay 0 is labelled "1". Only the
                // cells stored in the arrays are changed later by the view methods.
                GRID_Bays.Children.Add(new TextBlock { Text = (bay + 1).ToString() });
                GRID_Bays.Children.Add(_serialNumbers[bay] = new TextBlock());
                GRID_Bays.Children.Add(_revisions[bay] = new TextBlock());
                GRID_Bays.Children.Add(_notes[bay] = new TextBlock());
                GRID_Bays.Children.Add(_progress[bay] = new ProgressBar { Maximum = 100, Height = 14, Margin = new Thickness(2) });
            }
            // The controller receives this window as its IEdgeUpdaterView. The bay arrays are
            // already filled by this point.
            _controller = new EdgeUpdateController(this);
            _timer.Tick += delegate { _controller.ProcessCrawlProgress(_crawlContext); };
            // On close, the context's cancel flag is set and polling stops, so no progress poll
            // runs once the window is closing.
            Closing += delegate { _crawlContext.CrawlCancel = true; _timer.Stop(); };
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            // The serial number is cleared first so that a dock found on an earlier Start cannot
            // pass the empty check below when no dock is found now.
            _crawlContext.DockSerialNumber = null;
            try
            {
                _controller.InitCrawlContext(_crawlContext);
            }
            catch (ApplicationException ex)
            {
                AddDumpString(ex.Message);
                return;
            }
            if (string.IsNullOrEmpty(_crawlContext.DockSerialNumber))
            {
                AddDumpString(MIREVEXLocalizer.TranslateString("No Devices Detected"));
                return;
            }
            // Start stays disabled until ProcessCompletedCrawling enables it again. The timer
            // starts only after the crawl has been started.
            BUTTON_Start.IsEnabled = false;
            _controller.StartCrawling(_crawlContext);
            _timer.Start();
        }

        /// <summary>
        /// On the window's thread the action runs at once. On any other thread, Dispatcher.Invoke
        /// blocks the caller until the window's thread has run it.
        /// </summary>
        private void OnWindowThread(Action action)
        {
            if (Dispatcher.CheckAccess())
                action();
            else
                Dispatcher.Invoke(action);
        }

        #region IEdgeUpdaterView

        /// <summary>
        /// The S-records of the platform's firmware from the server, none when it can't be had.
        /// </summary>
        public string[] LoadFirmwareFromSource(PlatformType type, string deviceSerialNumber, int bayIndex, ref string firmwareVersion)
        {
            // Eg5 and Eg5a map to their own models, and any other platform type falls to Eg4.
            EdgeModelTypes model = type == PlatformType.PlatformTypeEg5 ? EdgeModelTypes.Eg5
                                 : type == PlatformType.PlatformTypeEg5a ? EdgeModelTypes.Eg5a
                                 : EdgeModelTypes.Eg4;
            // The server call fills firmwareVersion through out, and the caller gets it back
            // through ref. An empty path yields an empty array, and no file is read.
            string path = _controller.GetSRecordFileFromServer(out firmwareVersion, model);
            return path.Length > 0 ? File.ReadAllLines(path) : new string[0];
        }

        public void ProcessStartedCrawling()
        {
            // Called from the crawl thread too; the text reaches the list only through
            // AddDumpString, which moves it to the window's thread.
            AddDumpString(MIREVEXLocalizer.TranslateString("Updating the instruments in dock") + " " + _crawlContext.DockSerialNumber);
        }

        public void AddDumpString(string message)
        {
            OnWindowThread(() => LISTBOX_Dump.Items.Add(message));
        }

        public void SetBayNoteText(int bayID, string noteText)
        {
            // bayID is a zero-based index into the arrays: ID 2 changes the third row, which is
            // shown as bay 3.
            OnWindowThread(() => _notes[bayID].Text = noteText);
        }

        public void SetBayRevText(int bayID, string revText)
        {
            OnWindowThread(() => _revisions[bayID].Text = revText);
        }

        public void SetBayProgress(int bayID, int progress)
        {
            // The bar's Maximum is 100, so progress is taken as a percentage.
            OnWindowThread(() => _progress[bayID].Value = progress);
        }

        public void SetBaySNText(int bayID, string snText)
        {
            OnWindowThread(() => _serialNumbers[bayID].Text = snText);
        }

        public void ProcessCompletedCrawling()
        {
            OnWindowThread(() =>
            {
                // Stopping the timer ends the polling, and enabling Start lets another crawl begin
                // with the same context.
                _timer.Stop();
                BUTTON_Start.IsEnabled = true;
            });
        }

        public void UpdateEdgeView()
        {
            OnWindowThread(() => GRID_Bays.UpdateLayout());
        }

        #endregion
    }
}
