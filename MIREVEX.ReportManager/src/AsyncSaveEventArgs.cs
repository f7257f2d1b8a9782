using System;

namespace MIREVEX.ReportManager
{
    /// <summary>
    /// How far a report's save has come: its progress (0 to 100), a text for the user and whether it has ended.
    /// </summary>
    public class AsyncSaveEventArgs : EventArgs
    {
        public AsyncSaveEventArgs(bool completed, double progressValue, string status)
        {
            Completed = completed;
            ProgressValue = progressValue;
            Status = status;
        }

        public bool Completed { get; private set; }

        public double ProgressValue { get; private set; }

        public string Status { get; private set; }
    }
}
