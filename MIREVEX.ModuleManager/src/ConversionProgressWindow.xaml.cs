/*
 * Runs index rebuilding for each chosen folder when the window loads, and keeps a table of
 * statuses keyed by path that the rebuild callback fills in. A background timer copies that table
 * on every tick, moves to the dispatcher thread, rebinds the list view, refreshes the total time
 * and decides whether the run is over. The callback and the timer share the table, so every read
 * and write locks it. When nothing is pending, the window closes itself if no errors were counted;
 * otherwise it switches to the arrow cursor and waits for the user.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;

namespace MIREVEX.ModuleManager
{
    /// <summary>
    /// Interaction logic for ConversionProgressWindow.xaml
    /// </summary>
    public partial class ConversionProgressWindow : Window, INotifyPropertyChanged
    {
        #region Constructors

        /// <summary>
        /// The timer starts here, before Loaded, and ticks every 100 ms on a thread-pool thread;
        /// UpdateVisualDisplay hands each tick to the dispatcher.
        /// </summary>
        public ConversionProgressWindow()
        {
            InitializeComponent();
            DataContext = this;

            Owner = Application.Current.MainWindow;
            _started = DateTime.Now;

            _timer.Interval = TimerInterval;
            _timer.Elapsed += _timer_Elapsed;
            _timer.Enabled = true;
        }

        #endregion

        #region Properites

        /// <summary>
        /// Must be set before the window loads, because Window_Loaded iterates it directly.
        /// </summary>
        public List<string> DirectoryNames { get; set; }

        public bool RecursiveSearch { get; set; }

        public int ErrorCount
        {
            get {
                return _errorCount;
            }
            set {
                _errorCount = value;
                Notify("ErrorCount");
            }
        }

        /// <summary>
        /// Only the Hours, Minutes and Seconds components are formatted, so days are dropped: 1 day
        /// 2 h 3 min 4 s shows as 02:03:04.
        /// </summary>
        public string TotalDuration
        {
            get {
                var duration = DateTime.Now - _started;
                return string.Format("{0:00}:{1:00}:{2:00}", duration.Hours, duration.Minutes, duration.Seconds);
            }
        }

        #endregion

        #region Window Notifications

        private void Window_Closed(object sender, EventArgs e)
        {
            _closed = true;
            _timer.Stop();
            _timer.Dispose();
            if (_useArrowCursor)
            {
                OverrideCursor.Refresh();
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var directoryName in DirectoryNames)
            {
                // Each call reports per-file status through AddRecordStatus and returns a count
                // that is summed across folders; a total of zero shows the nothing-to-do panel.
                _numFilesProcessed += QModuleManager.RebuildNDXFiles(directoryName, new LogNotificationMessageCallback(AddRecordStatus), RecursiveSearch);
            }

            if (_numFilesProcessed == 0)
            {
                NothingToDoPanel.Visibility = Visibility.Visible;
                _useArrowCursor = true;
                Mouse.OverrideCursor = Cursors.Arrow;
            }

            _loadFinished = true;
        }
        
        #endregion
        
        #region Mouse Notifications
        
        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            if (_useArrowCursor)
            {
                Mouse.OverrideCursor = Cursors.Arrow;
            }
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            if (_useArrowCursor)
            {
                OverrideCursor.Refresh();
            }
        }

        #endregion

        #region Command Handlers

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
                
        private void WindowCloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The flag records that some entry is not ExtractError and is then negated, so closing is
        /// allowed only when every remaining entry is ExtractError or the table is empty; for example,
        /// one ExtractError entry plus one entry in any other state gives CanExecute false.
        /// </summary>
        private void WindowCloseCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = false;
            lock (_storage)
            {
                foreach (var fls in _storage.Values)
                {
                    if (fls.EventType != LogNotificationType.ExtractError)
                    {
                        canExecute = true;
                        break;
                    }
                }
            }
            
            e.CanExecute = !canExecute;
            e.Handled = true;
        }

        #endregion

        #region Private Methods

        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer stays disabled for the whole update so ticks cannot overlap; Invoke is
            // synchronous, so the timer is re-enabled only after the UI work finishes.
            _timer.Enabled = false;
            UpdateVisualDisplay();
            if (!_closed)
            {
                _timer.Enabled = true;
            }
        }

        private void UpdateRecordsDuration()
        {
            bool stillRunning = false;
            lock (_storage)
            {
                foreach (var fls in _storage.Values)
                {
                    // Any state other than ExtractError or ExtractComplete counts as still running; an empty
                    // table counts as finished.
                    if (fls.EventType != LogNotificationType.ExtractError &&
                        fls.EventType != LogNotificationType.ExtractComplete)
                    {
                        stillRunning = true;
                    }
                }
            }

            if (!stillRunning && _loadFinished && _numFilesProcessed > 0)
            {
                if (_errorCount == 0)
                {
                    // Nothing is pending and no errors were counted, so the window closes itself.
                    Close();
                }
                else
                {
                    _useArrowCursor = true;
                    Mouse.OverrideCursor = Cursors.Arrow;
                }
            }
        }

        private void UpdateVisualDisplay()
        {
            // Timer ticks arrive off the dispatcher thread, so the method re-enters itself there
            // and waits for it.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        UpdateVisualDisplay();
                    })
                );
                return;
            }

            if (_closed)
            {
                return;
            }

            var work = new List<FileLoadStatus>();
            lock (_storage)
            {
                foreach (var fls in _storage.Values)
                {
                    // The new FileLoadStatus object is neccessary to support update
                    // While we are populating the work list
                    work.Add(new FileLoadStatus(fls));
                }
            }

            // The previous copy list is emptied before the list view is rebound to the new one.
            var existing = lvEntries.ItemsSource as List<FileLoadStatus>;
            if (existing != null)
            {
                existing.Clear();
            }

            lvEntries.ItemsSource = work;

            // Raising TotalDuration on every tick makes the binding read the getter again, which
            // recomputes the value from _started.
            Notify("TotalDuration");
            UpdateRecordsDuration();
        }

        /// <summary>
        /// Merges one notification into the table. A new path is added unless the event is
        /// ExtractComplete. An existing path is dropped on ExtractComplete, unless it is already ExtractError so
        /// its error stays listed, or when the message is empty. Otherwise the entry's state,
        /// translated message and progress are replaced.
        /// </summary>
        private void AddRecordStatus(LogNotificationType eventType, string path, string message, int progress)
        {
            // For removal
            var retireFls = new List<FileLoadStatus>();

            if (Dispatcher.CheckAccess())
            {
                // Load through output messages already posted
                Application.Current.DoEvents();
            }

            lock (_storage)
            {
                FileLoadStatus fls = null;
                _storage.TryGetValue(path, out fls);
                if (fls == null)
                {
                    if (eventType != LogNotificationType.ExtractComplete)
                    {
                        fls = new FileLoadStatus(eventType, path, message, progress);
                        _storage.Add(path, fls);
                        if (eventType == LogNotificationType.ExtractError)
                        {
                            ErrorCount++;
                        }
                    }
                }
                else
                {
                    if (eventType == LogNotificationType.ExtractComplete)
                    {
                        if (fls.EventType != LogNotificationType.ExtractError)
                        {
                            retireFls.Add(fls);
                        }
                    }
                    else if (string.IsNullOrEmpty(message))
                    {
                        retireFls.Add(fls);
                    }
                    else
                    {
                        var sb = new StringBuilder();

                        fls.EventType = eventType;
                        if (eventType == LogNotificationType.ExtractError)
                        {
                            // An ExtractError event is counted as an error: with message m, the entry
                            // stores the translated error label followed by m translated, and
                            // ErrorCount goes up by one, which raises its change notification.
                            ErrorCount++;

                            sb.Append(_errorMessage);
                        }
	                    
                        sb.Append(message.TranslateString());

                        fls.Message = sb.ToString();
                        fls.Progress = progress;
                    }
                }

                // Removals are applied after the lookup, still inside the lock, by the stored
                // Path.
                foreach (var retired in retireFls)
                {
                    _storage.Remove(retired.Path);
                }
            }
        }

        #endregion

        #region PropertChanged Event

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Fields

        private const int TimerInterval = 100;

        private DateTime _started;
        /// <summary>
        /// Translated once, when the type is initialised, and put in front of every ExtractError
        /// message.
        /// </summary>
        private static readonly string _errorMessage = "Error".TranslateString() + ": ";
        /// <summary>
        /// Keyed by file path; locked on itself because the callback and the timer thread both use
        /// it.
        /// </summary>
        private Dictionary<string, FileLoadStatus> _storage = new Dictionary<string, FileLoadStatus>();
        private Timer _timer = new Timer();
        private int _errorCount;
        private int _numFilesProcessed;
        private volatile bool _closed;
        private bool _loadFinished;
        /// <summary>
        /// Set once the run ends with errors or finds nothing; from then on the arrow cursor is
        /// forced while the pointer is over the window, and OverrideCursor.Refresh is called on
        /// leave and on close.
        /// </summary>
        private bool _useArrowCursor;

        #endregion

        #region public class FileLoadStatus

        /// <summary>
        /// One row of the list view; the list binds to copies of these made on each tick.
        /// </summary>
        public class FileLoadStatus
        {
            public FileLoadStatus()
            {
            }
            
            public FileLoadStatus(LogNotificationType eventType, 
                string path, 
                string message,
                int progress)
            {
                EventType = eventType;
                Path = path;
                Message = message;
                Progress = progress;
                // The file name without folder or extension, e.g. C:\data\run1.dat gives run1.
                Name = System.IO.Path.GetFileNameWithoutExtension(path);

                _started = DateTime.Now;
            }

            /// <summary>
            /// _started is copied too, so a copy reports the same Duration as its source and keeps
            /// counting from when the file was first reported.
            /// </summary>
            public FileLoadStatus(FileLoadStatus fls)
            {
                _started = fls._started;
                EventType = fls.EventType;
                Name = fls.Name;
                Message = fls.Message;
                Progress = fls.Progress;
                Path = fls.Path;
            }
            
            public string Name { get; set; }
            
            public string Path { get; set; }
            
            public LogNotificationType EventType { get; set; }
            
            public string Message {get; set;}
            
            public int Progress { get; set; }

            /// <summary>
            /// Rebuilt from Hours, Minutes and Seconds only, which drops days and fractions: 1 day
            /// 0:00:05.7 elapsed gives 00:00:05.
            /// </summary>
            public TimeSpan Duration 
            { 
                get {
                    var duration = DateTime.Now - _started;
                    return new TimeSpan(duration.Hours, duration.Minutes, duration.Seconds);
                }
            }

            private DateTime _started = DateTime.Now;
        }

        #endregion
    }
}
