/*
 * Models a panel entry whose samples-per-point and total samples stay linked through a log count,
 * together with an editable start/stop time range that can be restored to the values given at
 * construction. Setting either sample count recomputes the other by integer division of the log
 * count and raises change notifications for both, while changing the log count recomputes only the
 * total.
 */
using System;

namespace MIREVEX.BaseModule
{
    public class SampleCountPanelEntry : BasePanelEntry
    {
        public static readonly string SamplesPerPointName = "SamplesPerPoint";
        public static readonly string TotalSamplesName = "TotalSamples";
        public static readonly string StartTimeName = "StartTime";
        public static readonly string StopTimeName = "StopTime";

        private int _samplesPerPoint;
        private int _totalSamples;
        private int _logCount;
        private DateTime _startTime = DateTime.MinValue;
        private DateTime _stopTime = DateTime.MaxValue;
        /// <summary>
        /// The original times are captured once in the constructor and never reassigned, so
        /// ResetTimes can always return to them.
        /// </summary>
        private DateTime _origStartTime = DateTime.MinValue;
        private DateTime _origStopTime = DateTime.MaxValue;

        public SampleCountPanelEntry(string name, string category, int logCount,
            DateTime startTime, DateTime stopTime)
            : base(name, category)
        {
            _samplesPerPoint = 1;
            _totalSamples = _logCount = logCount;
            _origStartTime = _startTime = startTime;
            _origStopTime = _stopTime = stopTime;
        }

        public override int SortOrder { get { return 7; } }

        public int SamplesPerPoint
        {
            get { return _samplesPerPoint; }
            set
            {
                _samplesPerPoint = value;
                NotifyPropertyChanged(SamplesPerPointName);
                // A zero divisor keeps the previous total instead of dividing by zero; for
                // example, a log count of 100 with a value of 4 gives a total of 25.
                _totalSamples = _samplesPerPoint != 0 ? _logCount / _samplesPerPoint : _totalSamples;
                NotifyPropertyChanged(TotalSamplesName);
            }
        }

        public int TotalSamples
        {
            get { return _totalSamples; }
            set
            {
                _totalSamples = value;
                NotifyPropertyChanged(TotalSamplesName);
                // A total of zero or less resets samples per point to 1; otherwise the division
                // truncates, so 100 logs with a total of 30 gives 3, and a round trip would then
                // give 33 rather than 30.
                _samplesPerPoint = _totalSamples > 0 ? _logCount / _totalSamples : 1;
                NotifyPropertyChanged(SamplesPerPointName);
            }
        }

        public DateTime StartTime
        {
            get { return _startTime; }
            set
            {
                _startTime = value; 
                NotifyPropertyChanged(StartTimeName);
            }
        }

        public DateTime StopTime
        {
            get { return _stopTime; }
            set
            {
                _stopTime = value; 
                NotifyPropertyChanged(StopTimeName);
            }
        }

        public int LogCount
        {
            get { return _logCount; }
            set
            {
                _logCount = value;
                // Only the total is notified here because samples per point is left unchanged.
                _totalSamples = _samplesPerPoint > 0 ? _logCount / _samplesPerPoint : _totalSamples;
                NotifyPropertyChanged(TotalSamplesName);
            }
        }

        public DateTime OriginalStartTime { get { return _origStartTime; } }
        public DateTime OriginalStopTime { get { return _origStopTime; } }

        public void ResetTimes()
        {
            // Assigning through the properties makes each one raise its own change notification.
            StartTime = _origStartTime;
            StopTime = _origStopTime;
        }

        public void SetStartStopTimes(DateTime startTime, DateTime stopTime)
        {
            // Set directly to the field so that the notify is only done once.
            _startTime = startTime;
            _stopTime = stopTime;
            // Only the start time notification is raised, so listeners must reread StopTime when
            // they handle it.
            NotifyPropertyChanged(StartTimeName);
        }
    }
}
