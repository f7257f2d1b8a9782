/*
 * Lists the sessions on a connected meter, downloads the checked ones on a thread-pool worker,
 * passes each saved file to the host for import, and deletes checked sessions on request.
 * LoadDeviceInfo fills the shared _fileEntries collection that the ListView, the button handlers
 * and the download snapshot all read. ReadFileThread runs off the UI thread, so every method that
 * touches controls from it first marshals itself onto the dispatcher. The host must call
 * InitCallback before downloads can import files or any status message can appear. A download
 * opens its own SPComm connection per file, and that connection is held in _commForDownload so
 * Stop Download can reach it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;

using BralaNex.Diagnostics;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.Mediator;
using MIREVEX.SoundProModule.Communication;
using MIREVEX.Config.Properties;

namespace MIREVEX.SoundProModule
{
    public partial class SLMDownloadControl : System.Windows.Controls.UserControl, IDownloadManager
    {
        #region Variables and Properties
        // Message Mediator
        private MessageMediator _mediator = MessageMediator.Instance;

        // meter state value when stopped
        private const int METER_STOPPED_STATE = 2;

        // status list
        private ListBox LISTBOX_Status;

        // file entry property changed event for manual refresh list
        private PropertyChangedEventHandler fe_PropertyChanged;

        // communication family for download purposes
        private SPComm _commForDownload;

        // working download directory name
        private string _workingDirectory = string.Empty;

        // File list information
        private ObservableCollection<FileEntry> _fileEntries = new ObservableCollection<FileEntry>();

        // Create Module Callback
        public event CreateModuleCallback OnCreateModule;

        // polling timer
        private System.Timers.Timer timer = new System.Timers.Timer();

        // current upload filename
        private string _currentDownloadFileName = string.Empty;
        #endregion

        #region Construction
        /// <summary>
        /// Sets the initial button state, so that Download and Stop Download start disabled until a
        /// file list is loaded or a download begins.
        /// </summary>
        public SLMDownloadControl()
        {
            InitializeComponent();

            // disable the stop download button at start
            BUTTON_StopDownload.IsEnabled = false;

            // create a common property changed event handler to get file entry notifications
            fe_PropertyChanged = new PropertyChangedEventHandler(FileEntry_PropertyChanged);

            // reset progress bar
            PROGRESSBAR_DownloadProgress.Value = 0;
            // Download stays disabled until SetSelectedFileDownloadButtonStatus finds at least one
            // checked entry, either after a refresh or after a checkbox change.
            BUTTON_Download.IsEnabled = false;
        }
        #endregion

        #region IDownloadManager Implementation
        // (Panel is implemented as URserControl)
        public UserControl DownloadPanel
        {
            // The host places the control itself as its download panel, so the panel and the
            // download manager are the same object.
            get { return this; }
        }

        // Set callbacks
        // onCreateModule - called when a new SES module is available
        // ListBox_Status - list for feedback messages
        public void InitCallback(CreateModuleCallback onCreateModule, ref ListBox LISTBOX_Status)
        {
            // ReadFileThread calls this callback on the worker thread for each saved file. If it
            // is never set, every successful download is reported as an extraction failure and the
            // batch stops after the first file.
            this.OnCreateModule = onCreateModule;

            // get the status list
            this.LISTBOX_Status = LISTBOX_Status;
        }

        // manual refresh call
        public void RefreshFiles()
        {
            // The null sender and args are fine because Refresh_Button_Click ignores them. The
            // call runs LoadDeviceInfo on the caller's thread, and that method sets the ListView's
            // ItemsSource directly, so it must be called on the UI thread.
            Refresh_Button_Click(null, null);
        }
        #endregion

        #region Internal Methods
        // Check for checkbox on handle all open and create new and also switch to session finder
        private void GoToSessionFinderCheck()
        {
            // Called from the download worker, so the checkbox read is re-dispatched to the thread
            // that owns the control.
            if (!this.CHECKBOX_GoToSessionFinder.CheckAccess())
            {
                // Invoke is synchronous, so the worker waits for the possible switch to the
                // session finder before it marks the entry as extracted.
                this.Dispatcher.Invoke(DispatcherPriority.Send, new System.Action(() => GoToSessionFinderCheck()));
                return;
            }
            else
            {
                // switch to session finder tevel?
                if (CHECKBOX_GoToSessionFinder.IsChecked == true)
                    _mediator.SendMessage(new SwitchToSessionFinderCommand());
            }
        }

        // call back from read file thread
        private void ReadFileThread(object state)
        {
            // The state is the list of entries that were checked when Download was clicked. Later
            // changes to checkboxes or a refresh of _fileEntries do not change which files this
            // loop processes.
            List<FileEntry> ret = (List<FileEntry>)state;

            // The wait cursor is set once for the whole batch. It is reset after the loop,
            // including when the loop ends early through the break.
            SetCursorState(true);

            // for all file entries
            foreach (FileEntry fEntry in ret)
            {
                // default is fail, until a successful download
                bool isExtracted = false;

                // current file name downloading
                _currentDownloadFileName = fEntry.File;

                // get parent of the file
                DeviceInfo parent = fEntry.Parent;

                // create the comm object for this download
                _commForDownload = new SPComm();

                // update progress bar to 0%
                comm_OnReadFileProgress(0);

                // open the connection
                _commForDownload.Open();

                // this will be a common instance on everything
                _commForDownload.OnReadFileProgress += new MIREVEX.SoundProModule.Communication.SPComm.ReadFileProgress(comm_OnReadFileProgress);

                // build download file name
                string filename = BuildDownloadFileName(fEntry.File, parent.SerialNumber);

                // download the file
                if (_commForDownload.ReadFile(fEntry.File, filename, fEntry.Size))
                {
                    // ok now real information 
                    UpdateStatus(MIREVEXLocalizer.TranslateString("Success - Download Complete - " + fEntry.File.ToString()));

                    // With no handler, the file is still saved to disk but counts as not
                    // extracted. Because of that, the loop ends after this file.
                    if (OnCreateModule != null)
                    {
                        try
                        {
                            // Receives the full path that BuildDownloadFileName built in
                            // _workingDirectory. Any exception thrown by the handler or by
                            // GoToSessionFinderCheck is caught below and reported as an extraction
                            // error.
                            OnCreateModule(filename, null);
                            // if the sessionfinder checkbox is checked
                            // switch to session finder view
                            GoToSessionFinderCheck();
                            // This is set only after both the import and the session finder check
                            // succeed. Any failed read, failed import or missing handler leaves it
                            // false, and the loop then stops, so the entries that were not
                            // processed stay checked for a retry. A successful entry is unchecked.
                            isExtracted = true;
                            // uncheck file for download list
                            fEntry.IsSelected = false;
                        }
                        catch (Exception ex)
                        {
                            // The file name is appended before translation, so the translator
                            // receives the whole message, name included.
                            UpdateStatus(MIREVEXLocalizer.TranslateString("Failure - Extraction Error - " + fEntry.File.ToString()));
                            ExTrace.ShowException(ex);
                        }
                    }
                    else
                    {
                        // This branch is reached only when the read succeeded but no import
                        // callback was registered.
                        UpdateStatus(MIREVEXLocalizer.TranslateString("Failure - Extraction Error - " + fEntry.File.ToString()));
                    }
                }
                else
                {
                    // ok now real information 
                    UpdateStatus(MIREVEXLocalizer.TranslateString("Failure - Download File Error - " + fEntry.File.ToString()));
                }

                // close the connection
                _commForDownload.Close();
                // delete this comm reader...we are sooooo done with it
                _commForDownload = null;
                // unsuccessful download, break the download thread
                if (!isExtracted) break;
            }

            // cleanup file transfer progress
            CleanUpDownloadProgressInfo();

            // reset cursor state
            SetCursorState(false);
        }

        // resets progress bar info on new file
        private void CleanUpDownloadProgressInfo()
        {
            // Setting window content:
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                // Runs the method again on the UI thread at Send priority and blocks the worker
                // until the controls have been reset.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    new System.Action(() => CleanUpDownloadProgressInfo()));
                // Returning here keeps the worker thread from touching the controls after the
                // dispatched call has finished.
                return;
            }

            // clear
            TEXTBLOCK_DownloadProgress.Text = string.Empty;
            // no progress
            PROGRESSBAR_DownloadProgress.Value = 0;
            // enable download button
            BUTTON_Download.IsEnabled = true;
            // enable delete button
            BUTTON_Delete.IsEnabled = true;
            // enable refresh button
            BUTTON_Refresh.IsEnabled = true;
            // disable the stop download button every download
            BUTTON_StopDownload.IsEnabled = false;
        }

        // set cursor state on user control for downloading and delete in progress
        private void SetCursorState(bool doWait)
        {
            // Setting window content:
            if (!System.Windows.Application.Current.Dispatcher.CheckAccess())
            {
                // Uses the application dispatcher, because both ReadFileThread and UI handlers
                // call this method.
                System.Windows.Application.Current.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    new System.Action(() => SetCursorState(doWait)));
                return;
            }

            // if wait - let windows handle it the default way
            this.Cursor = doWait ? System.Windows.Input.Cursors.Wait : System.Windows.Input.Cursors.Arrow;
        }

        // updates status window
        private void UpdateStatus(string message)
        {
            // Setting window content:
            if (!this.Dispatcher.CheckAccess())
            {
                // Both the worker and the UI thread post messages here. The call is synchronous,
                // so messages appear in the order they were sent.
                this.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    new System.Action(() => UpdateStatus(message)));
                return;
            }

            // The list is only available after InitCallback. Until then, status messages are
            // dropped without error.
            if (LISTBOX_Status != null)
            {
                // New messages are inserted at the top with the local time appended, so the newest
                // entry is always shown first.
                LISTBOX_Status.Items.Insert(0, message + " - " + DateTime.Now.ToLongTimeString());
            }
        }

        /// <summary>
        /// Builds the name as session name without extension, serial number, day-month-year and
        /// hour-minute-second, separated by underscores and ending in ".SES". For example,
        /// "LOG01.dat" on serial "123" becomes "LOG01_123_DDMMYYYY_HHMMSS.SES" in
        /// _workingDirectory.
        /// </summary>
        private string BuildDownloadFileName(string session, string serialNumber)
        {
            string destFilename = string.Empty;

            DateTime currDateTime = DateTime.Now;
            // original session 
            destFilename += System.IO.Path.GetFileNameWithoutExtension(session);

            // underscore is delimeter
            destFilename += "_";
            destFilename += serialNumber;
            destFilename += "_";
            // The order is day, then month, then a four-digit year. Day 5 and month 3 give "0503",
            // followed by the year and an underscore.
            destFilename += string.Format(@"{0:00}{1:00}{2:0000}_", currDateTime.Day, currDateTime.Month, currDateTime.Year);
            // Each field is padded to two digits, so 9:07:04 becomes "090704".
            destFilename += string.Format(@"{0:00}{1:00}{2:00}", currDateTime.Hour, currDateTime.Minute, currDateTime.Second);

            // extension
            destFilename += ".SES";

            // return
            return Path.Combine(_workingDirectory, destFilename);
        }

        // Determines sensitivity of BUTTON_Download
        private void SetSelectedFileDownloadButtonStatus()
        {
            // Setting UI conent
            if (!this.BUTTON_Download.CheckAccess())
            {
                // Entries raise PropertyChanged wherever IsSelected changes, so this call can
                // arrive from any thread and is dispatched to the button's owner.
                this.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    new System.Action(() => SetSelectedFileDownloadButtonStatus()));
                return;
            }

            // determines if any flags are set to true
            bool isSomethingSelected = false;
            // ORs the flags of all entries. An empty collection leaves the result false, which
            // disables Download.
            foreach (FileEntry fe in _fileEntries)
                isSomethingSelected |= fe.IsSelected;

            // store the status
            BUTTON_Download.IsEnabled = isSomethingSelected;
        }
        // callback handler from comm object for progress bar read
        private void comm_OnReadFileProgress(int percent)
        {
            // force UI to update
            // Setting window content:
            if (!PROGRESSBAR_DownloadProgress.Dispatcher.CheckAccess())
            {
                // The comm object reports progress on the download worker. Invoke blocks that
                // worker until the bar and text are updated.
                PROGRESSBAR_DownloadProgress.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    new Action(() => HandleReadFileCallback(percent)));
                // On the UI thread, for example the 0% reset call, the update runs directly.
                return;
            }

            // update it right away
            HandleReadFileCallback(percent);
        }

        // handling read file callback for progress bar update async thru dispatcher invoke
        void HandleReadFileCallback(int percent)
        {
            // Update download progress
            PROGRESSBAR_DownloadProgress.Value = (double)percent;
            // Below 100 the text reads like "LOG01.dat: 42% completed". At 100 it switches to a
            // processing message, because the import runs next in ReadFileThread.
            TEXTBLOCK_DownloadProgress.Text = percent < 100 ?
                string.Format("{0}: {1}% " + MIREVEXLocalizer.TranslateString("completed"), _currentDownloadFileName, percent) :
                _currentDownloadFileName + ": " + MIREVEXLocalizer.TranslateString("Download complete.  Processing file.");
        }

        // Retrieves device information and session list
        private List<DeviceInfo> LoadDeviceInfo()
        {
            // create the return structure
            List<DeviceInfo> ret = new List<DeviceInfo>();

            // create the comm
            SPComm comm = new SPComm();

            // clear the _fileEntries collection
            _fileEntries.Clear();

            // assume failure
            string statusMessage = MIREVEXLocalizer.TranslateString("Failed - Check Instrument Connection");

            // open the comm
            try
            {
            if (comm.Open())
            {
                // create device info
                DeviceInfo dev = new DeviceInfo();
                // get the serial number 
                dev.SerialNumber = comm.GetSerialNumber();
                // get the firmware revision
                dev.Revision = comm.GetFirmwareRevision();
                // get the feature code
                dev.FeatureCode = comm.GetFeatureCode();

                // get the current state
                statusMessage = MIREVEXLocalizer.TranslateString("Failed - Meter must be in stopped state");
                // Files are listed only when the meter reports METER_STOPPED_STATE. Otherwise the
                // list stays empty and the status keeps the stopped-state failure message.
                if (comm.GetMeterState() == METER_STOPPED_STATE)
                {
                    // get the data files from the comm object
                    SoundProFileEntry[] files = comm.GetDataFiles();

                    // create the collection
                    dev.Files = new List<FileEntry>();

                    // iterate thru the list
                    foreach (SoundProFileEntry fe in files)
                    {
                        // Every new entry starts checked, so after a non-empty refresh the
                        // Download button is enabled and Download takes all sessions unless the
                        // user unchecks some.
                        FileEntry rec = new FileEntry()
                        {
                            IsSelected = true,
                            File = fe.File,
                            Size = fe.Size,
                            Date = fe.Date,
                            Parent = dev
                        };

                        // add an event handler to listen for property changed
                        rec.PropertyChanged += fe_PropertyChanged;

                        // update the list
                        _fileEntries.Add(rec);
                    }

                    // The device is added only in the stopped state, so a failed Open or a running
                    // meter returns an empty list. The caller in this control ignores the return
                    // value.
                    ret.Add(dev);

                    // ok now real information 
                    statusMessage = MIREVEXLocalizer.TranslateString("Success - File List Refreshed");
                }
            }
            }
            // A device query that throws after Open is reported here; Close below still runs.
            catch (Exception ex)
            {
                statusMessage = MIREVEXLocalizer.TranslateString("SoundPro Communication Error");
                ExTrace.ShowException(ex);
            }

            // set status
            SetSelectedFileDownloadButtonStatus();

            // ok finally feedback
            UpdateStatus(statusMessage);

            // close the connection
            comm.Close();

            // set the ObservableCollection of this class to Items source
            LISTVIEW_InstrumentSessions.ItemsSource = _fileEntries;

            // return built structure
            return ret;
        }

        // callback handler from file entry property change event
        void FileEntry_PropertyChanged(object sender, global::System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every checkbox toggle recomputes whether Download should be enabled.
            SetSelectedFileDownloadButtonStatus();
        }
        #endregion

        #region Button and UI Events
        // Refresh the available files
        private void Refresh_Button_Click(object sender, RoutedEventArgs e)
        {
            // load the info so we get latest and greatest of the SLM
            LoadDeviceInfo();
        }

        // starts download thread
        private void Download_Button_Click(object sender, RoutedEventArgs e)
        {
            // stop the timer
            timer.Stop();

            // create a list of files I own to download
            List<FileEntry> ret = new List<FileEntry>();

            // create a local set of files
            foreach (FileEntry fe in _fileEntries)
            {
                // Copies the checked entries, so the worker gets a fixed list instead of the bound
                // collection.
                if (fe.IsSelected)
                    ret.Add(fe);
            }

            // anything?
            if (ret.Count > 0)
            {
                // disable the download button
                BUTTON_Download.IsEnabled = false;
                // disable the delete button
                BUTTON_Delete.IsEnabled = false;
                // disable the refresh button
                BUTTON_Refresh.IsEnabled = false;
                // enable the stop download button
                BUTTON_StopDownload.IsEnabled = true;

                // The folder is read at click time into the field that BuildDownloadFileName uses
                // on the worker. A change to the setting during a download therefore does not move
                // the files of that batch.
                _workingDirectory = Settings.Default.MostRecentDownloadFolder;

                // start the thread to do the download
                ThreadPool.QueueUserWorkItem(ReadFileThread, ret);
            }
        }

        // deletes files from the device
        private void Delete_Button_Click(object sender, RoutedEventArgs e)
        {
            // make sure they really want to
            if (QMessageBox.Show(MIREVEXLocalizer.TranslateString("Delete checked sessions?"),
                                 MIREVEXLocalizer.TranslateString("Delete"),
                                 QMessageBoxButton.YesNo,
                                 QMessageBoxImage.Question,
                                 null) != QMessageBoxResult.Yes)
                return;

            // create a list of items to delete
            List<FileEntry> deleteList = new List<FileEntry>();
            
            // create a local set of files
            foreach (FileEntry fe in _fileEntries)
            {
                // Deletes act on the current checked entries. Nothing is removed from _fileEntries
                // here, because the refresh below rebuilds the list.
                if (fe.IsSelected)
                    deleteList.Add(fe);
            }

            // create a new comm to allow delete
            SPComm comm = null;
            try
            {
                // This is a separate connection from the download connection and is opened only
                // for the delete run.
                comm = new SPComm();

                // If Open fails, nothing is deleted and no delete message appears, but the list is
                // still refreshed below.
                if (comm.Open())
                {
                    // for all items in the list call delete on the device
                    foreach (FileEntry fe in deleteList)
                    {
                        // if a delete fails notify user
                        if (!comm.DeleteFile(fe.File))
                        {
                            // The first failure stops the run, so later checked sessions are not
                            // attempted. Sessions deleted before it stay deleted.
                            System.Windows.MessageBox.Show(MIREVEXLocalizer.TranslateString("Failed to delete selected sessions!"),
                                       MIREVEXLocalizer.TranslateString("Delete"),
                                       MessageBoxButton.OK,
                                       MessageBoxImage.Hand);
                            // update the log
                            UpdateStatus(MIREVEXLocalizer.TranslateString("Failure - File Not Deleted"));
                            // exit the loop yo
                            comm.Close();
                            // The connection is closed here and closed again after the loop,
                            // because the break jumps to that final Close.
                            break;
                        }

                        // One success line is logged per deleted session, newest at the top of the
                        // status list.
                        UpdateStatus(MIREVEXLocalizer.TranslateString("Success - File Deleted"));
                    }
                    // anyhow close it.  have to close it manually because Load Device Data
                    // will open connection for us
                    comm.Close();
                }

                // refresh the list for any changes          
                LoadDeviceInfo();
            }
            // catch any communication exceptions here
            catch (Exception ex)
            {
                // Any exception from opening or deleting ends up here and is reported as a
                // communication error; the refresh reports its own errors.
                UpdateStatus(MIREVEXLocalizer.TranslateString("SoundPro Communication Error"));
                ExTrace.ShowException(ex);
                if (comm != null)
                    comm.Close();
            }
        }

        // stop the current file download in progress
        private void BUTTON_StopDownload_Click(object sender, RoutedEventArgs e)
        {
            // _commForDownload is non-null only while ReadFileThread has a per-file connection
            // open. Outside that window, a click does nothing.
            SPComm commForDownload = _commForDownload;
            if (commForDownload != null)
                commForDownload.Abort();
        }

        // select all checks
        private void SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // After each entry's change notification, the handler attached in LoadDeviceInfo
            // recomputes the Download button.
            foreach (FileEntry fe in _fileEntries)
                fe.IsSelected = true;
        }

        // uncheck all entries
        private void SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking all entries leaves nothing selected, so Download is disabled through the
            // same notification path.
            foreach (FileEntry fe in _fileEntries)
                fe.IsSelected = false;
        }
        #endregion

    }
}
