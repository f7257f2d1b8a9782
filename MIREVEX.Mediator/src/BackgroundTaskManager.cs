/*
 * Runs a function on a BackgroundWorker thread and passes its result to a completion callback.
 * RunBackgroundTask wires DoWork to call TaskFunc with WorkerArgument cast to TArg. It wires
 * RunWorkerCompleted to call CompletionAction and then raise BackgroundTaskCompleted, and it
 * raises BackgroundTaskStarted before starting the worker. TaskFunc and CompletionAction must be
 * set before the call.
 */
namespace MIREVEX.Mediator
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    public class BackgroundTaskManager<TArg, TResult>
    {
        public EventHandler<EventArgs> BackgroundTaskStarted;
        public EventHandler<EventArgs> BackgroundTaskCompleted;

        public BackgroundTaskManager()
        {
        }

        public BackgroundTaskManager(Func<TArg, TResult> taskFunc, Action<TResult> completionAction)
        {
            this.TaskFunc = taskFunc;
            this.CompletionAction = completionAction;
        }

        public void RunBackgroundTask()
        {
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += delegate (object sender, DoWorkEventArgs e) {
                e.Result = this.TaskFunc((TArg) e.Argument);
            };
            worker.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs e) {
                // If TaskFunc threw, reading e.Result rethrows its error, so neither
                // CompletionAction nor BackgroundTaskCompleted runs.
                this.CompletionAction((TResult) e.Result);
                EventHandler<EventArgs> completed = this.BackgroundTaskCompleted;
                if (completed != null)
                {
                    completed(null, EventArgs.Empty);
                }
            };
            EventHandler<EventArgs> started = this.BackgroundTaskStarted;
            if (started != null)
            {
                started(null, EventArgs.Empty);
            }
            // Each call builds a fresh worker, so calls can overlap.
            worker.RunWorkerAsync(this.WorkerArgument);
        }

        public Action<TResult> CompletionAction { get; set; }

        public AutoResetEvent CompletionWaitHandle { get; set; }

        public Func<TArg, TResult> TaskFunc { get; set; }

        public object WorkerArgument { get; set; }
    }
}
