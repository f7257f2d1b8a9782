/*
 * Drives a playback position between StartTime and EndTime, and between index 0 and MaxIndex,
 * shown as a formatted time label and a slider. The buttons and a background timer move the shared
 * _currentTime and _currentIndex together in Delta steps, then UpdateTime redraws the label and
 * slider. A slider change made by hand recomputes both values from the slider position; any
 * slider change raises OnGoIndexTime. The timer fires on a worker thread, so each tick is
 * marshalled to the Dispatcher. Setting StartTime, EndTime or MaxIndex calls Reset,
 * which rewinds to the start.
 */
using System;
using System.Diagnostics;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Reflection;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Interaction logic for IndexControl.xaml
    /// </summary>
    public partial class IndexControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Current position. The buttons and the timer keep it in step with _currentIndex, while
        /// the slider handler recomputes time and index separately.
        /// </summary>
        private DateTime _currentTime;
        private int _currentIndex;
        private int _maxIndex;
        /// <summary>
        /// EndTime minus StartTime in ticks, set only by Reset; a zero or negative span turns off
        /// the slider mapping in both directions.
        /// </summary>
        private double _duration;
        /// <summary>
        /// True while UpdateTime moves the slider, so the slider handler keeps the stepped values.
        /// </summary>
        private bool _settingSlider;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread.
        /// </summary>
        private Timer _timer;
        private BitmapImage _playButtonImageSource;
        private BitmapImage _stopButtonImageSource;
        /// <summary>
        /// Milliseconds added or removed per index step. With TimerInterval at 100 ms, playback
        /// covers about ten steps, or ten seconds of recorded time, per real second.
        /// </summary>
        private const int Delta = 1000;
        private const int TimerInterval = 100; 

        #endregion

        #region Ctor

        public IndexControl()
        {
            InitializeComponent();
            _lblIndex.Text = string.Empty;
            _playButtonImageSource = GetImage("media_play.png");
            _stopButtonImageSource = GetImage("media_stop_red.png");

            // Created disabled; PlayButton_Click is what starts it.
            _timer = new System.Timers.Timer();
            _timer.Interval = TimerInterval;
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(_timer_Elapsed);
            _timer.Enabled = false;
        }

        #endregion

        #region Events

        public event EventHandler OnPlay;
        public event EventHandler OnGoForward;
        public event EventHandler OnGoBack;
        public event EventHandler OnGoBegin;
        public event EventHandler OnGoEnd;

        /// <summary>
        /// Passed to OnGoIndexTime with the position as it was when the event was raised.
        /// </summary>
        public class IndexTimeEventArgs
        {
            private DateTime _dt;
            private int _index;

            public IndexTimeEventArgs(DateTime dt, int index)
            {
                _dt = dt;
                _index = index;
            }

            public DateTime IndexTime
            {
                get { return _dt; }
            }

            public int Index
            {
                get { return _index; }
            }
        }

        public delegate void IndexTimeEventHandler(object sender, IndexTimeEventArgs e);
        /// <summary>
        /// Raised after every slider value change, including those caused by UpdateTime(true), so
        /// stepping, jumping and playback all reach the host through it.
        /// </summary>
        public event IndexTimeEventHandler OnGoIndexTime;

        #endregion

        #region Properties

        /// <summary>
        /// Label format: 24-hour hours, minutes, seconds and tenths of a second.
        /// </summary>
        string _dateFormat = "HH:mm:ss.f";
        public string DateFormat
        {
            get { return _dateFormat; }
            set { _dateFormat = value; }
        }

        DateTime _startTime = DateTime.MinValue;
        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value;
                Reset();
            }
        }

        DateTime _endTime = DateTime.MinValue;
        public DateTime EndTime
        {
            get { return _endTime; }
            set
            {
                _endTime = value;
                Reset();
            }
        }

        public int MaxIndex
        {
            get { return _maxIndex; }
            set
            {
                _maxIndex = value;
                Reset();
            }
        }

        /// <summary>
        /// True while the play image is shown, meaning the timer is not meant to be running.
        /// </summary>
        private bool _playButtonIsShown = true;
        public bool PlayButtonIsShown
        {
            get { return _playButtonIsShown; }
        }

        #endregion

        #region Methods

        public void Reset()
        {
            _currentTime = _startTime;
            _currentIndex = 0;
            _slider.Value = _slider.Minimum;
            // Kept as a double so the slider ratios divide without integer truncation; a 60 s span
            // gives 600,000,000 ticks.
            _duration = Convert.ToDouble(_endTime.Ticks - _startTime.Ticks);
            UpdateTime(true);
        }

        /// <summary>
        /// Only disables the timer; _playButtonIsShown and the button image stay as they are.
        /// </summary>
        public void StopProcessing()
        {
            _timer.Enabled = false;
        }

        private void UpdateTime(bool setSlider)
        {
            // Returns early if InitializeComponent has not yet assigned the label.
            if (_lblIndex == null)
                return;

            // Also called from the timer thread; Invoke blocks until the UI thread has run the
            // update.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    UpdateTime(setSlider);
                }));
                return;
            }
            _lblIndex.Text = _currentTime.ToString(_dateFormat);
            if (setSlider)
            {
                var range = _slider.Maximum - _slider.Minimum;
                if(range > 0 && _duration > 0)
                {
                    // A position 15 s into a 60 s span gives ratio 0.25, and with the default
                    // slider range of 0 to 10 this sets Value to 2.5; when that differs from the
                    // current value, _slider_ValueChanged runs.
                    var ratio = (_currentTime.Ticks - _startTime.Ticks)/_duration;
                    var val = ratio*range;
                    _settingSlider = true;
                    _slider.Value = val;
                    _settingSlider = false;
                }
            }
        }

        private void NotifyClientOfIndexTimeChange()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    NotifyClientOfIndexTimeChange();
                }));
                return;
            }
            // Exceptions from the host are swallowed so that a failing handler cannot interrupt
            // the slider update.
            if (OnGoIndexTime != null)
            {
                var args = new IndexTimeEventArgs(_currentTime, _currentIndex);
                try
                {
                    this.OnGoIndexTime(this, args);
                }
                catch {}
            }
        }

        private BitmapImage GetImage(string iconName)
        {
            var thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            var assemblyName = thisExe.GetName().Name;
            var iconPath = string.Format("pack://application:,,,/{0};component/{1}", assemblyName, "IndexControl/Images/"+iconName);
            var bitmap = new BitmapImage();
            try
            {
                bitmap.BeginInit();
                // OnLoad decodes the image at EndInit, and IgnoreImageCache skips any cached copy
                // of the same URI.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitmap.UriSource = new Uri(iconPath);
                bitmap.EndInit();
            }
            catch(Exception exc)
            {
                // On failure the error is traced, and the bitmap is still returned.
                Trace.WriteLine(exc.ToString());
            }
            return bitmap;
        }

        private void SetPlayButtonImage(BitmapImage imageSource)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    SetPlayButtonImage(imageSource);
                }));
                return;
            }
            this.PlayButtonImage.Source = imageSource;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Jumps to the start without the index guard the step buttons use; OnGoBegin is raised
        /// before the label and slider are redrawn.
        /// </summary>
        private void ToStartButton_Click(object sender, RoutedEventArgs e)
        {
            _currentTime = _startTime;
            _currentIndex = 0;
            if (OnGoBegin != null)
            {
                try
                {
                    this.OnGoBegin(this, null);
                }
                catch { }
            }
            UpdateTime(true);
        }

        private void RewindButton_Click(object sender, RoutedEventArgs e)
        {
            // Stops at index 0; when MaxIndex is 0, both step buttons do nothing.
            if (_currentIndex > 0)
            {
                _currentTime = _currentTime.AddMilliseconds(-Delta);
                _currentIndex--;

                if (OnGoBack != null)
                {
                    try
                    {
                        this.OnGoBack(this, null);
                    }
                    catch { }
                }
                UpdateTime(true);
            }
        }

        /// <summary>
        /// Toggles playback. If the play image was shown, it swaps to the stop image and starts the
        /// timer; otherwise it restores the play image and leaves the timer off. The timer is held
        /// off while OnPlay runs, and handlers already see PlayButtonIsShown flipped, where false
        /// means playback is starting.
        /// </summary>
        private void PlayButton_Click(object sender, RoutedEventArgs e)
        {
            _timer.Enabled = false;
            var wasPlaying = _playButtonIsShown;
            _playButtonIsShown = !_playButtonIsShown;
            var imageSource = wasPlaying ? _stopButtonImageSource : _playButtonImageSource;
            SetPlayButtonImage(imageSource);

            if (OnPlay != null)
            {
                try
                {
                    this.OnPlay(this, null);
                }
                catch { }
            }
            _timer.Enabled = wasPlaying;
        }

        private void ForwardButton_Click(object sender, RoutedEventArgs e)
        {
            // Bounded by _maxIndex, so stepping never passes the last index.
            if (_currentIndex < _maxIndex)
            {
                _currentTime = _currentTime.AddMilliseconds(Delta);
                _currentIndex++;

                if (OnGoForward != null)
                {
                    try
                    {
                        this.OnGoForward(this, null);
                    }
                    catch { }
                }
                UpdateTime(true);
            }
        }

        private void ToEndButton_Click(object sender, RoutedEventArgs e)
        {
            // Sets time and index directly from EndTime and MaxIndex, so they need not equal
            // StartTime plus MaxIndex steps of Delta.
            _currentTime = _endTime;
            _currentIndex = _maxIndex;

            if (OnGoEnd != null)
            {
                try
                {
                    this.OnGoEnd(this, null);
                }
                catch { }
            }
            UpdateTime(true);
        }

        private void _slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Treats Value divided by range as the fraction of the span, which holds because
            // Minimum is 0. Value 5 on a 0 to 10 slider with a 60 s duration gives start plus 30
            // s; with MaxIndex 120, the index is 120 × 5 / 10 = 60, truncated toward zero.
            var range = _slider.Maximum - _slider.Minimum;
            if (!_settingSlider && range > 0 && _duration > 0)
            {
                var val = _slider.Value;
                var ratio = val / range;
                var ticks = Convert.ToInt64(ratio * _duration);
                _currentTime = _startTime.AddTicks(ticks);
                _currentIndex = (int)(_maxIndex * val / _slider.Maximum);
            }
            // Runs even when the mapping was skipped, so the label and host still get the current
            // position; passing false avoids setting the slider again from inside its own handler.
            UpdateTime(false);
            NotifyClientOfIndexTimeChange();
        }

        void _timer_Elapsed(Object sender, ElapsedEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate()
                {
                    _timer_Elapsed(sender, e);
                }));
                return;
            }
            // Disabled first so ticks cannot overlap. It is re-enabled only after a successful
            // step while playback is on, so a stop leaves the timer off, and reaching _maxIndex
            // leaves it off and restores the play image.
            _timer.Enabled = false;
            if (_currentIndex < _maxIndex)
            {
                _currentTime = _currentTime.AddMilliseconds(Delta);
                _currentIndex++;
                UpdateTime(true);
                _timer.Enabled = !_playButtonIsShown;
            }
            else 
            {
                _playButtonIsShown = true;
                SetPlayButtonImage(_playButtonImageSource);
            }
        }
        #endregion
    }
}
