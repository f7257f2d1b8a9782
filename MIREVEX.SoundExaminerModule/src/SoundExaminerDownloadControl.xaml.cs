/*
 * Lists the recorded sessions on a connected meter as a checkbox list, then downloads or deletes
 * the checked ones. Refresh, RefreshSessions and each delete end in LoadDeviceInfo. It refills the
 * shared _fileEntries with every entry checked and hooks each entry to the handler that keeps the
 * Download button's state current. Download hands a list of the checked entries to ReadFileThread
 * on a thread-pool thread. That thread transfers one file at a time, passes each saved file to
 * OnCreateModule and stops at the first failure. Work off the UI thread reaches the controls
 * through Dispatcher.Invoke, and status lines appear only after InitSoundExaminer has supplied the
 * status list box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading;
using System.Timers;
using System.ComponentModel;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Config.Properties;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.Mediator;
using BralaNex.Diagnostics;
using MIREVEX.SoundExaminerModule.Communication;

namespace MIREVEX.SoundExaminerModule
{
    /// <summary>
    /// Interaction logic for SoundExaminerDownloadControl.xaml
    /// </summary>
    public partial class SoundExaminerDownloadControl : System.Windows.Controls.UserControl, IDownloadManager, IHandleMessages
    {
        #region constants
        /// <summary>
        /// Used in the shown code only by BuildDownloadFileName, to trace the case where the
        /// serial-number part of the name is replaced.
        /// </summary>
        static readonly ExTraceSwitch trace = new ExTraceSwitch("SoundExaminerDownloadTraceSwitch", "MIREVEX.SoundExaminerModule.Download.SoundExaminerDownload Traces.");
        #endregion

        #region private member constants
        /// <summary>
        /// Bound to the list view and cleared and refilled by every LoadDeviceInfo call; the
        /// entries' Parent links give the worker the device serial number for the output file name.
        /// </summary>
        private ObservableCollection<FileEntry> _fileEntries = new ObservableCollection<FileEntry>();
        /// <summary>
        /// Written by the worker thread before each file and read on the UI thread by
        /// HandleReadFileCallback to label the progress text.
        /// </summary>
        private string _currentDownloadFileName = string.Empty;
        /// <summary>
        /// The constructor registers with this mediator for ParsingMessageCommand, which routes
        /// those messages to ProcessMessage; it is also used to send SwitchToSessionFinderCommand.
        /// </summary>
        private readonly MessageMediator _mediator = MessageMediator.Instance;
        #endregion

        /// <summary>
        /// Set by InitSoundExaminer. The worker calls it with the saved file's path after each
        /// transfer; while it is null every download is reported as an extraction failure and the
        /// batch stops.
        /// </summary>
        public event CreateModuleCallback OnCreateModule;
        #region Vars
        /// <summary>
        /// Read from Settings.Default.MostRecentDownloadFolder each time Download is clicked, so a
        /// folder change takes effect on the next batch; BuildDownloadFileName combines it with the
        /// generated name.
        /// </summary>
        private string _workingDirectory = string.Empty;
        /// <summary>
        /// Null until InitSoundExaminer runs; UpdateStatus drops every message while it is null.
        /// </summary>
        private ListBox LISTBOX_Status;
        /// <summary>
        /// One delegate instance, created in the constructor and attached to every FileEntry, so
        /// that any change on an entry re-evaluates the Download button.
        /// </summary>
        private PropertyChangedEventHandler fe_PropertyChanged;
        #endregion

        private System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// The communication interface between the download panel and the
        /// instrument used to actually download the sessions.
        /// </summary>
        private SEComm _commForDownload;

        #region constructor
        /// <summary>
        /// Constructor of the user control SoundExaminerDownload for initializing all variables required for user control.
        /// </summary>
        public SoundExaminerDownloadControl()
        {
            // Must run first: it creates the named elements that the following lines configure.
            this.InitializeComponent();

            // Stop is only useful while ReadFileThread runs; Download stays off until a loaded
            // list has a checked entry.
            BUTTON_StopDownload.IsEnabled = false;
            fe_PropertyChanged = new PropertyChangedEventHandler(FileEntry_PropertyChanged);
            PROGRESSBAR_DownloadProgress.Value = 0;
            BUTTON_Download.IsEnabled = false;

            // Makes ParsingMessageCommand messages from the communication layer reach
            // ProcessMessage, which forwards them to the status list.
            this._mediator.Register(this, typeof(ParsingMessageCommand));

        }
        #endregion

        #region initialization
        /// <summary>
        /// Called from setup configuration when the selection is made to use this 
        /// control as the current download control.   This method is used to 
        /// initialize anything specific to this panel.
        /// </summary>
        /// <param name="OnCreateModule">The action that needs to be invoked when
        /// we have completed our download.   (Such as adding a session module.)
        /// </param>
        /// <param name="LISTBOX_Status">Where we tell the world what we are doing.</param>
        public void InitSoundExaminer(CreateModuleCallback OnCreateModule,
            ListBox LISTBOX_Status)
        {
            this.LISTBOX_Status = LISTBOX_Status;
            this.OnCreateModule = OnCreateModule;
        }

        // Sets the Button_Download.IsEnabled based on whether any sessions are selected
        private void SetSelectedFileDownloadButtonStatus()
        {
            // if not on the UI thread we need to switch
            if (!this.BUTTON_Download.CheckAccess())
            {
                // Invoke blocks the calling thread until the UI thread has run the re-entrant
                // call; on the UI thread CheckAccess succeeds and the else branch does the work.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(delegate()
                    {
                        this.SetSelectedFileDownloadButtonStatus();
                    }));
            }
            else
            {
                // ORs IsSelected over all entries: with three entries and only the second checked,
                // the result is true. An empty list leaves false, so Download is disabled.
                bool enableDownload = false;
                foreach (FileEntry file in this._fileEntries)
                {
                    enableDownload |= file.IsSelected;
                }

                this.BUTTON_Download.IsEnabled = enableDownload;
            }
        }
        #endregion

        #region event handlers
        /// <summary>
        /// Recalc BTN_DownloadSelected.IsEnable = true when File Entry is toggled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void FileEntry_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Reacts to any property change and ignores the property name; the recalculation is
            // cheap, so the name is not checked.
            this.SetSelectedFileDownloadButtonStatus();
        }
        /// <summary>
        /// Handles the Delete Button clicks from setting's main Window
        /// Deletes selected files from the instrument
        /// </summary>
        /// <param name="sender">Button Click object</param>
        /// <param name="e">Button Click event data</param>
        private void Delete_Button_Click(object sender, RoutedEventArgs e)
        {
            // Asks for confirmation first; any answer other than Ok leaves the device and the list
            // untouched.
            QMessageBoxResult confirmResult = QMessageBox.Show(Localizer.MIREVEXLocalizer.TranslateString("Delete checked sessions?"),
                Localizer.MIREVEXLocalizer.TranslateString("Delete"),
                QMessageBoxButton.OKCancel, QMessageBoxImage.Question);

            if (confirmResult != QMessageBoxResult.OK)
            {
                return;
            }

            // The checked entries are collected before any connection is made.
            List<FileEntry> fileEntriesToDelete = new List<FileEntry>();
            foreach(FileEntry f in _fileEntries)
            {
                if(f.IsSelected)
                {
                    fileEntriesToDelete.Add( f );
                }
            }

            // at this point we know what sessions need to be deleted
            // do not start the thread if nothing has been selected
            if(fileEntriesToDelete.Count == 0)
            {
                // With nothing checked, no connection is opened and the list is not reloaded.
                return;
            }

            SEComm comm = null;
            try
            {
                // A separate connection is opened for the delete. If Open returns false, nothing
                // is deleted and no message is written here.
                comm = new SEComm();

                if(comm.Open())
                {
                    foreach(FileEntry f in fileEntriesToDelete)
                    {
                        // A failed delete shows a message box and a status line, but the loop
                        // still tries the remaining files. Each file gets its own success or
                        // failure line.
                        if(!comm.DeleteFile(f.File))
                        {
                            QMessageBox.Show(Localizer.MIREVEXLocalizer.TranslateString("Failed to delete selected sessions!"),
                                Localizer.MIREVEXLocalizer.TranslateString("Delete"),
                                QMessageBoxButton.OK, QMessageBoxImage.Error);

                            // set the status message
                            this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("Failure - File Not Deleted"));
                        }
                        else
                        {
                            // set the status message
                            this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("Success - File Deleted"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // error communicating with the device
                this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("SoundExaminer Communication Error"));
                ExTrace.ShowException( ex );
            }
            finally
            {
                if (comm != null)
                {
                    comm.Close();
                }
            }

            // The list is reloaded whatever happened, including after an exception, so the view
            // matches the device again; the reload checks every entry.
            this.LoadDeviceInfo();
        }
        /// <summary>
        ///  Handles Download button clicks from setting main window.
        ///  Download selected sessions from the instrument and put it in Session Finder.
        /// </summary>
        /// <param name="sender">Button Click object</param>
        /// <param name="e">Button Click event data</param>
        private void Download_Button_Click(object sender, RoutedEventArgs e)
        {
            // Takes a snapshot of the checked entries. Checking or unchecking boxes later does not
            // change this batch, although the worker still unchecks the entries it completes.
            List<FileEntry> selectedFiles = new List<FileEntry>();
            foreach(FileEntry file in this._fileEntries )
            {
                if(file.IsSelected)
                {
                    selectedFiles.Add(file);
                }
            }

            if(selectedFiles.Count > 0)
            {
                // The buttons that would start other device operations are disabled while the
                // worker runs; CleanUpDownloadProgressInfo enables them again when the batch ends.
                this.BUTTON_Download.IsEnabled = false;
                this.BUTTON_Delete.IsEnabled = false;
                this.BUTTON_Refresh.IsEnabled = false;
                this.BUTTON_StopDownload.IsEnabled = true;
                this._workingDirectory = Settings.Default.MostRecentDownloadFolder;
                // The transfer runs on a thread-pool thread so the UI stays responsive and can
                // show progress and accept Stop.
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.ReadFileThread), selectedFiles);
            }
        }
        /// <summary>
        /// This allows the user to stop the downloading mid-stream.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Stop_Download_Click(object sender, RoutedEventArgs e)
        {
            // _commForDownload is non-null only while a file is being transferred; between files
            // and after the batch, Stop does nothing.
            SEComm comm = _commForDownload;
            if (comm != null)
            {
                comm.Abort();
            }
        }


        /// <summary>
        /// Called from outside the download control to cause the download
        /// control to refresh the session list.
        /// </summary>
        public void RefreshSessions()
        {
            // just rock the refresh button
            this.Refresh_Button_Click(null, null);
        }

        /// <summary>
        ///  Handles Refresh button clicks from setting main window.
        ///  Called when we want to update the sessions list box.
        /// </summary>
        /// <param name="sender">Button Click object</param>
        /// <param name="e">Button Click event data</param>
        private void Refresh_Button_Click(object sender, RoutedEventArgs e)
        {
            // Runs the device query synchronously on the UI thread; RefreshSessions calls this
            // with null arguments, which are not used.
            this.LoadDeviceInfo();
        }

        /// <summary>
        /// Called from the Sound Examiner communication library to feed updates
        /// to the progress bar during a download operation.
        /// </summary>
        /// <param name="percent"></param>
        private void comm_OnReadFileProgress(int percent)
        {
            // Called by SEComm during ReadFile on the worker thread, and directly by
            // ReadFileThread to reset the bar, so the UI update is marshalled when needed.
            if (!this.PROGRESSBAR_DownloadProgress.Dispatcher.CheckAccess())
            {
                // Invoke the method on the right thread...
                this.PROGRESSBAR_DownloadProgress.Dispatcher.Invoke(
                            System.Windows.Threading.DispatcherPriority.Send, new Action(delegate()
                {
                    this.HandleReadFileCallback(percent);
                }));
            }
            else
            {
                // current thread is the UI thread, so just invoke the callback
                this.HandleReadFileCallback(percent);
            }
        }

        /// <summary>
        /// On the UI thread update the download controls.
        /// </summary>
        /// <param name="percent"></param>
        private void HandleReadFileCallback(int percent)
        {
            // The bar's range is 0 to 100, so the percentage is used as it is.
            PROGRESSBAR_DownloadProgress.Value = percent;

            // Below 100 the text reads, for example, "S1.SES: 42% completed"; at 100 or more the
            // transfer is done and the file is being handed to OnCreateModule.
            if (percent < 100)
            {
                TEXTBLOCK_DownloadProgress.Text = string.Format("{0}: {1}% " + Localizer.MIREVEXLocalizer.TranslateString("completed"),
                    _currentDownloadFileName, percent);
            }
            else
            {
                TEXTBLOCK_DownloadProgress.Text = _currentDownloadFileName + ": " + Localizer.MIREVEXLocalizer.TranslateString("Download complete.  Processing file.");
            }
        }

        /// <summary>
        /// Handles the 'Select All' button checks from setting's main Window
        /// CheckAll
        /// </summary>
        /// <param name="sender">Button Click object</param>
        /// <param name="e">Button Click event data</param>
        private void SelectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Only the model is changed here; the binding updates the row checkboxes, and the
            // Download button follows through the entries' change notifications.
            foreach (FileEntry file in this._fileEntries)
            {
                file.IsSelected = true;
            }
        }

        /// <summary>
        /// Handles the 'Select All' button unchecks from setting's main Window
        /// UnCheckAll
        /// </summary>
        /// <param name="sender">Button Click object</param>
        /// <param name="e">Button Click event data</param>
        private void SelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (FileEntry file in this._fileEntries)
            {
                file.IsSelected = false;
            }
        }
        #endregion

        #region private methods


        /// <summary>
        /// Called when transfering multiple files from the instrument
        /// to the PC.
        /// </summary>
        /// <param name="selectedFiles">Selected files to download.</param>
        private void ReadFileThread(object selectedFiles)
        {
            // Runs on a thread-pool thread, and the argument must be the List<FileEntry> queued by
            // Download_Button_Click. Each pass opens its own connection, transfers one file, calls
            // OnCreateModule and optionally switches to the session finder.
            List<FileEntry> selectedFileEntries = (List<FileEntry>)selectedFiles;
            // SetCursorState marshals to the UI thread itself, so it can be called from this
            // worker.
            this.SetCursorState(true);
            foreach (FileEntry file in selectedFileEntries)
            {
                bool downloadedSuccessfuly = false;
                //Empty	Player is Off	Player is On	Download in Progress	Extraction in Progress	Copy to SessionFinder in Progress	Entire operation success? 
                //X	X	X	X	X	X	Fail
                //X	X	X	X	X	3 Steps OK	Success
                //X	X	X	X	Pass	3 Steps OK	Success
                //X	X	X	Pass	Pass	3 Steps OK	Success
                //X	X	Pass	Pass	Pass	3 Steps OK	Success
                //X	Pass	Pass	Pass	Pass	3 Steps OK	Success
                this._currentDownloadFileName = file.File;
                // Parent is the DeviceInfo that LoadDeviceInfo attached, and it supplies the
                // serial number for the output name.
                DeviceInfo device = file.Parent;
                this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("File Download Started"));
                // A new connection for each file, kept in the field so Stop_Download_Click can
                // abort it while ReadFile runs.
                _commForDownload = new SEComm();
                // Resets the bar and labels it with the new file name before the connection opens.
                comm_OnReadFileProgress(0);
                try
                {
                    // If Open returns false, no failure line is written. The finally block runs,
                    // downloadedSuccessfuly stays false, and the batch ends.
                    if (_commForDownload.Open())
                    {
                        // The handler is attached to a connection object that is discarded after
                        // this file, so handlers never pile up on one instance.
                        _commForDownload.OnReadFileProgress += new SEComm.ReadFileProgress(comm_OnReadFileProgress);
                        // build the new file name
                        string outputFileName = this.BuildDownloadFileName(file.File, device.SerialNumber);

                        // The device file name, the local output path and the size from the device
                        // listing are passed in; a false result ends the batch after a status
                        // line.
                        if (_commForDownload.ReadFile(file.File, outputFileName, file.Size ))
                        {
                            
                            this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("Success - Download Complete"));

                            if (this.OnCreateModule != null)
                            {
                                try
                                {
                                    // Hands the saved file to the host; any exception it throws is
                                    // reported as an extraction error and stops the batch.
                                    this.OnCreateModule(outputFileName, null);

                                    // go to the session finder if this checkbox is set
                                    this.GoToSessionFinderCheck();

                                    downloadedSuccessfuly = true;

                                    // A completed entry is unchecked, so a later Download click
                                    // skips it. SetSelectedFileDownloadButtonStatus marshals
                                    // itself, so the notification raised on this thread is handled
                                    // on the UI thread.
                                    file.IsSelected = false;
                                }
                                catch (Exception ex)
                                {
                                    this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("Failure - Extraction Error"));
                                    ExTrace.ShowException(ex);
                                }
                            }
                            else
                            {
                                this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("Failure - Extraction Error"));
                            }
                        }
                        else
                        {
                            this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("Failure - Download File Error"));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from Open, ReadFile or name building are only traced. No status
                    // line is added, and the file counts as failed.
                    ExTrace.WriteLineIf(true, "Failed to download: " + ex.Message);
                }
                finally
                {
                    if (_commForDownload != null)
                    {
                        // The connection is closed and the field is cleared on every path, so Stop
                        // becomes a no-op and the next file starts with a fresh connection.
                        _commForDownload.Close();
                    }
                    _commForDownload = null;
                }

                // if the download / extract / session finder didn't succeed
                // stop the operation here
                if (downloadedSuccessfuly == false)
                {
                    // Files after the first failure are not attempted, and they stay checked for a
                    // retry.
                    break;
                }
            }

            // clean up the download progress section of the UI
            this.CleanUpDownloadProgressInfo();
            this.SetCursorState(false);
        }

        /// <summary>
        /// Restores the idle UI after a batch. It always enables Download, which simply does
        /// nothing if clicked with no entry checked.
        /// </summary>
        private void CleanUpDownloadProgressInfo()
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(delegate()
                    {
                        this.CleanUpDownloadProgressInfo();
                    }));
            }
            else
            {
                this.TEXTBLOCK_DownloadProgress.Text = string.Empty;
                this.PROGRESSBAR_DownloadProgress.Value = 0;
                this.BUTTON_Download.IsEnabled = true;
                this.BUTTON_Delete.IsEnabled = true;
                this.BUTTON_Refresh.IsEnabled = true;
                this.BUTTON_StopDownload.IsEnabled = false;
            }
        }

        /// <summary>
        /// Shows a wait cursor over this control only while ReadFileThread is running.
        /// </summary>
        private void SetCursorState(bool doWait)
        {
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(delegate()
                    {
                        this.SetCursorState(doWait);
                    }));
            }
            else
            {
                this.Cursor = doWait ? Cursors.Wait : Cursors.Arrow;
            }
        }
        /// <summary>
        /// The checkbox can only be read on the UI thread, so the call is marshalled. The switch
        /// message is sent after every successful file, not once per batch.
        /// </summary>
        private void GoToSessionFinderCheck()
        {
            if (!this.CHECKBOX_GoToSessionFinder.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(delegate()
                    {
                        this.GoToSessionFinderCheck();
                    }));
            }
            else
            {
                if (this.CHECKBOX_GoToSessionFinder.IsChecked.GetValueOrDefault(false))
                {
                    this._mediator.SendMessage(new SwitchToSessionFinderCommand());
                }
            }
        }


        /// <summary>
        /// Builds a session name for the file just downloaded
        /// from the instrument.
        /// Ex:
        /// SEREG999_01022008_141010.SES
        /// </summary>
        /// <param name="session">Original session name on the device.</param>
        /// <param name="serialNumber">Serial Number of the device.</param>
        /// <returns></returns>
        private string BuildDownloadFileName(string session, string serialNumber)
        {
            // The name is built as original-name_serial_DDMMYYYY_HHMMSS.SES. With session "S1.BIN"
            // and serial "1234" it starts "S1_1234_", then day, month and four-digit year, an
            // underscore, and hour, minute and second, each two digits.
            string download = string.Empty;

            // put the file name first...
            download += Path.GetFileNameWithoutExtension( session );
            // The device file's extension is dropped, and ".SES" is always appended at the end.
            download += "_";
            // see if the serial number has invalid path characters
            if (string.IsNullOrEmpty(serialNumber) ||
                serialNumber.IndexOfAny( Path.GetInvalidPathChars() ) >= 0)
            {
                // either the serial number is empty or it has invalid characters in it
                download += "SoundExaminer";         // force the file's prefix
                // A null or empty serial number, or one containing any character from
                // Path.GetInvalidPathChars, is replaced by the fixed text so that Path.Combine
                // gets a usable name.
                ExTrace.WriteLineIf(trace.TraceError, "Invalid characters or length in file path.   Forcing file name prefix: " + download);
            }
            else
            {
                download += serialNumber;
            }
            download += "_";
            // date time to downloaded file
            download += String.Format("{0:00}{1:00}{2:0000}_", DateTime.Now.Day, DateTime.Now.Month, DateTime.Now.Year);
            download += String.Format("{0:00}{1:00}{2:00}", DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
            download += ".SES";

            return Path.Combine( this._workingDirectory, download );
        }

        /// <summary>
        /// Updates the list box on the main setup window as to what
        /// the status of the unit is currently.
        /// </summary>
        /// <param name="message"></param>
        private void UpdateStatus(string message)
        {
            // Messages are dropped until InitSoundExaminer has supplied the list box.
            if ( this.LISTBOX_Status != null )
            {
                if ( !this.Dispatcher.CheckAccess() )
                {
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Send, new Action(delegate()
                    {
                        this.UpdateStatus( message );
                    }));
                }
                else
                {
                    // The newest message goes at the top, stamped with the local time at which it
                    // reaches the UI thread.
                    this.LISTBOX_Status.Items.Insert(0, message + " - " + DateTime.Now.ToLongTimeString());
                }
            }
        }

        /// <summary>
        /// Loads deviceInfo from the connected device.
        /// </summary>
        /// <returns>LoadDeviceInfo returns deviceInfo</returns>
        private List<DeviceInfo> LoadDeviceInfo()
        {
            // Runs on the calling thread and blocks it while the device is queried. The list is
            // cleared before Open, so a failed connection leaves an empty list rather than a stale
            // one.
            List<DeviceInfo> ret = new List<DeviceInfo>();
            SEComm comm = new SEComm();
            _fileEntries.Clear();
            try
            {
            if (comm.Open())
            {
                DeviceInfo info = new DeviceInfo();
                info.SerialNumber = comm.GetSerialNumber();
                info.Revision = comm.GetFirmwareRevision();
                info.FeatureCode = comm.GetFeatureCode();
                // The file count is read first and passed to GetDataFiles.
                int fileCount = comm.GetDataFileCount();
                SoundExaminerFileEntry[] files = comm.GetDataFiles(fileCount);
                info.Files = new List<FileEntry>();
                // Add fileENtry info to the _fileEntries ObservableCollectrions                
                foreach (var file in files)
                {
                    // Each entry starts checked, so a fresh list enables Download at once; the
                    // Parent link carries the serial number into the download file name.
                    FileEntry fe = new FileEntry { File = file.File, Size = file.Size, Date = file.Date, IsSelected = true, Parent = info  };
                    fe.PropertyChanged += fe_PropertyChanged;
                    _fileEntries.Add(fe);                   
                }
                // The returned list holds one DeviceInfo on success and is empty on failure; the
                // shown callers discard it.
                ret.Add(info);
                // The same collection instance is assigned each time, so the view keeps following
                // later Clear and Add calls.
                LISTVIEW_InstrumentSessions.ItemsSource = _fileEntries;
                this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("Success - File List Refreshed"));
            }
            else
            {
                this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("Failure - File List Not Refreshed, No Sound Examiner Connected"));
            }
            }
            catch (Exception ex)
            {
                this.UpdateStatus(Localizer.MIREVEXLocalizer.TranslateString("SoundExaminer Communication Error"));
                ExTrace.ShowException(ex);
            }

            // Re-evaluated after the list changes, because clearing the list raises no entry
            // notifications.
            this.SetSelectedFileDownloadButtonStatus();

            // Close is called even when Open returned false.
            comm.Close();
            return ret;
        }
        #endregion

        /// <summary>
        /// The UI panel used for configuring this instrument type.
        /// </summary>
        public System.Windows.Controls.UserControl DownloadPanel
        {
            // The control is its own panel, so the host places this same instance in its layout.
            get { return this; }
        }

        /// <summary>
        /// Called if there is a communication error.   We can look
        /// for the bad transfer messages to show that we couldn't
        /// communicate with the instrument.
        /// </summary>
        /// <param name="command"></param>
        public void ProcessMessage(CommandObject command)
        {
            // Only ParsingMessageCommand is handled; other commands are ignored. UpdateStatus
            // marshals to the UI thread, so the call may come from any thread.
            if (command is ParsingMessageCommand)
            {
                this.UpdateStatus(((ParsingMessageCommand)command).Message);
            }
        }

        /// <summary>
        /// Called when the control is registered with the mediator.
        /// </summary>
        /// <param name="clientType"></param>
        /// <returns></returns>
        public bool OnRegistered(Type clientType)
        {
            // Accepts every registration without doing anything further.
            return true;
        }

        /// <summary>
        /// Called when the control is unregistered with the mediator.
        /// </summary>
        /// <param name="clientType"></param>
        /// <returns></returns>
        public bool OnUnregistered(Type clientType)
        {
            return true;
        }

    }
}
