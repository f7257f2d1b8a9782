/*
 * Runs a multi-instrument download session through the NoiseProComm port. Instruments announce
 * serial numbers, which are validated and listed, and the Download or Clear Memory button then
 * walks _collectionDevice one index at a time. Each instrument is woken and asked for status; if
 * it reports sessions, its data is streamed in packets and handed to a TransmitDataWriter, whose
 * completion event saves a file and then either clears the unit or moves on. The shared
 * _currentInstrument index, the _working flag and _clearMemoryClicked decide how each comm reply
 * is handled, and replies are dropped unless a run is active. A failure arms a ten second timer
 * that reopens the port and restarts the same instrument until the retry limit, and UI updates
 * from comm or writer callbacks are marshalled to the dispatcher thread. NPDownloadInitialize must
 * run before any other member, because it creates the comm object, the writer and the timers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;
using System.IO;
using System.Text;
using System.Threading;
using System.Diagnostics;
using MIREVEX.NoiseProModule.Communication;
using MIREVEX.Config;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using BralaNex.Diagnostics;
using MIREVEX.Mediator;

namespace MIREVEX.NoiseProModule
{
    /// <summary>
    /// Interaction logic for NPDownloadControl.xaml
    /// </summary>
    public partial class NPDownloadControl : UserControl
    {
        #region Private Constants and Member Variables
        /// <summary>
        /// Extension given to each saved download file by BuildDownloadFileName.
        /// </summary>
        private const string ArchiveFileExtension = "nfd";
        private CreateModuleCallback onCreateModule;
        /// <summary>
        /// Switch that gates the verbose and super-verbose traces written throughout the class.
        /// </summary>
        private static readonly ExTraceSwitch trace = new ExTraceSwitch("NoiseProCommTraceSwitch", "MIREVEX.NoiseProModule Traces.");
        // interval for updating the user connection info
        private const int UserConnectionInfoUpdateMs = 500;
        // each download is retried up to 3 times, if an error occurs
        private const int RETRY_COUNT = 3;
        /// <summary>
        /// Ten second wait between a packet failure and the retry that TIMER_DataError_Tick starts.
        /// </summary>
        private static readonly TimeSpan RETRY_DELAY_TIME = new TimeSpan(0, 0, 0, 10, 0);
        /// <summary>
        /// Half-second interval assigned to TIMER_PostKeepQuiet in NPDownloadInitialize.
        /// </summary>
        private static readonly TimeSpan TICK_TIME_SPAN = new TimeSpan(0, 0, 0, 0, 500);
        /// <summary>
        /// GoToSessionFinderCheck uses this to send the switch command.
        /// </summary>
        private readonly MessageMediator _mediator = MessageMediator.Instance;

        /// <summary>
        /// Status list owned by the parent and supplied to NPDownloadInitialize. Messages are
        /// inserted at index 0, so the newest is on top. It is null until initialization.
        /// </summary>
        private ListBox LISTBOX_Status;
        /// <summary>
        /// Index into _collectionDevice of the instrument being downloaded or cleared. Every comm
        /// and writer handler reads it, so it only moves forward through GetNextInstrumentData or
        /// HandleNextDevice, or is reset to zero by the button handlers.
        /// </summary>
        private int _currentInstrument = 0;
        /// <summary>
        /// Holds one DeviceMgmtStatus per listed instrument, in display order; RefreshDeviceList
        /// rebuilds the list view from it.
        /// </summary>
        protected DeviceStatusCollection _collectionDevice = new DeviceStatusCollection();
        private Object[] connectedInstrumentation = new Object[20];
        // current instrumentation status
        private Object[] instrumentationStatus = new Object[20];
        /// <summary>
        /// Non-null means NPDownloadInitialize has run. Dispose sets it back to null so the control
        /// can be initialized again.
        /// </summary>
        private TransmitDataWriter _dataWriter = null;
        /// <summary>
        /// One-shot retry timer: PacketDataFailure starts it, and its tick handler stops it before
        /// doing anything else.
        /// </summary>
        private DispatcherTimer TIMER_DataError = null;
        private DispatcherTimer TIMER_PostKeepQuiet = null;
        protected NoiseProComm _noisePro;
        /// <summary>
        /// True while a download or clear run is active. It is set only through SetButtonControls
        /// and is checked by the message handlers and by button enabling.
        /// </summary>
        private bool _working;

        public event CreateModuleCallback OnCreateModule
        {
            // Lock-free add: read the current delegate, build the combined one and store it only
            // if the field still holds the value read. If another thread changed it in between,
            // CompareExchange returns a different value and the loop tries again.
            add
            {
                CreateModuleCallback callback;
                CreateModuleCallback value2;
                do
                {
                    callback = this.onCreateModule;
                    value2 = (CreateModuleCallback)Delegate.Combine(callback, value);
                }
                while (Interlocked.CompareExchange(ref this.onCreateModule, value2, callback) != callback);
            }
            // Same compare-and-swap loop as add, using Delegate.Remove; removing a handler that
            // was never added leaves the delegate unchanged.
            remove
            {
                CreateModuleCallback callback;
                CreateModuleCallback value2;
                do
                {
                    callback = this.onCreateModule;
                    value2 = (CreateModuleCallback)Delegate.Remove(callback, value);
                }
                while (Interlocked.CompareExchange(ref this.onCreateModule, value2, callback) != callback);
            }
        }

        /// <summary>
        /// Failures counted for the current instrument. It is reset on each new download and each
        /// new instrument, and compared with RETRY_COUNT in TIMER_DataError_Tick.
        /// </summary>
        private int _retryCount = 0;
        /// <summary>
        /// Polls the port state every UserConnectionInfoUpdateMs so the instruction text follows
        /// whether the pod is online.
        /// </summary>
        private DispatcherTimer _checkConnectionTimer = null;
        public event EventHandler RefreshDownloadNode;
        public event EventHandler RefreshInstrumentList;
        #endregion

        #region Constructor
        public NPDownloadControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Members
        /// <summary>
        /// Wires the control to its comm object, writer and timers, opens the configured COM port
        /// and shows the initial state. A second call is ignored until Dispose has cleared
        /// _dataWriter.
        /// </summary>
        public void NPDownloadInitialize(CreateModuleCallback onCreateModule, ListBox parentStatusListbox)
        {
            if (_dataWriter != null) //Module was already initialized
                return;

            LISTBOX_Status = parentStatusListbox;

            // Each session starts with an empty instrument list; devices are added again as they
            // announce their serial numbers.
            _collectionDevice.Clear();
            _currentInstrument = 0;

            // create transmit data writer for writing data files
            _dataWriter = new TransmitDataWriter();

            // create new communications object if needed
            if (this.onCreateModule == null)
            {
                // set the delegate method to be called when a new study is downloaded
                this.onCreateModule = onCreateModule;

                // connect the events from NoiseProComm
                _noisePro = new NoiseProComm(this);
                // These comm events deliver device replies, packet progress and packet failures to
                // this control; Dispose detaches the same handlers.
                _noisePro.NoiseProMessageReceived +=
                    new NoiseProComm.NoiseProMessageHandler(_noisePro_NoiseProMessageReceived);
                _noisePro.PacketReceived +=
                    new NoiseProComm.PacketReceivedHandler(_noisePro_PacketReceived);
                _noisePro.PacketDataFailure +=
                    new NoiseProComm.PacketDataFailureHandler(_noisePro_PacketDataFailure);

                // Connect events from TransmitDataWriter
                _dataWriter.StepCompleted += new TransmitDataWriter.StepCompletedHandler(_dataWriter_StepCompleted);
                _dataWriter.WriteFailure += new TransmitDataWriter.WriteFailureHandler(_dataWriter_WriteFailure);
                _dataWriter.WriteCancelled += new TransmitDataWriter.WriteCancelledHandler(_dataWriter_WriteCancelled);

                // create a timer for post KeepQuiet Requests
                TIMER_PostKeepQuiet = new System.Windows.Threading.DispatcherTimer();
                TIMER_PostKeepQuiet.Tick += new EventHandler(TIMER_PostKeepQuiet_Tick);

                // create a timer for errors
                TIMER_DataError = new System.Windows.Threading.DispatcherTimer();
                TIMER_DataError.Tick += new EventHandler(TIMER_DataError_Tick);

                // create a timer for checking the user connection
                _checkConnectionTimer = new DispatcherTimer();
                // At 500 ms, UpdateUserConnectionInfo tries to reopen an offline port about twice
                // a second.
                _checkConnectionTimer.Interval = new TimeSpan(0, 0, 0, 0, UserConnectionInfoUpdateMs);
                _checkConnectionTimer.Tick += new EventHandler(_checkConnectionTimer_Tick);
                _checkConnectionTimer.IsEnabled = true;
            }

            // Set outside the creation block so it is applied again on every initialization.
            TIMER_PostKeepQuiet.Interval = TICK_TIME_SPAN;

            // Loaded before OpenCommPort, which shows the not-connected text if the port fails to
            // open.
            _instructionsConnected = MIREVEXLocalizer.TranslateString("MultipleDeviceInstructions");
            _instructionsNotConnected = MIREVEXLocalizer.TranslateString("MultipleDeviceConnectionError");

            BUTTON_StopDownload.IsEnabled = false; // hasn't started a download
            BUTTON_Download.IsEnabled = false; // disabled until serial nums queried
            // Stays disabled until DeviceListChanged sees at least one instrument.
            BUTTON_Delete.IsEnabled = false;
            OpenCommPort();

            _working = false;
            _retryCount = 0;

            // Online reflects the OpenCommPort attempt just made.
            if (_noisePro.Online)
                DisplayMessage(MIREVEXLocalizer.TranslateString("Ready"));
            else
                DisplayMessage(MIREVEXLocalizer.TranslateString("NotReady"));

            // Pushes the now empty list to the view.
            RefreshDeviceList();
        }

        /// <summary>
        /// Tears down the comm, writer and timer wiring and clears the view. Afterwards
        /// NPDownloadInitialize can run again, because onCreateModule and _dataWriter both end up
        /// null.
        /// </summary>
        public void Dispose()
        {
            this.onCreateModule = null;

            // The comm handlers are detached and the comm object disposed; the port is closed
            // first only while it is online.
            if (_noisePro != null)
            {
                if (_noisePro.Online)
                    _noisePro.Close();

                _noisePro.NoiseProMessageReceived -=
                    new NoiseProComm.NoiseProMessageHandler(_noisePro_NoiseProMessageReceived);
                _noisePro.PacketReceived -=
                    new NoiseProComm.PacketReceivedHandler(_noisePro_PacketReceived);
                _noisePro.PacketDataFailure -=
                    new NoiseProComm.PacketDataFailureHandler(_noisePro_PacketDataFailure);
                _noisePro.Dispose();
                _noisePro = null;
            }

            if (_dataWriter != null)
            {
                _dataWriter.StepCompleted -= new TransmitDataWriter.StepCompletedHandler(_dataWriter_StepCompleted);
                _dataWriter.WriteFailure -= new TransmitDataWriter.WriteFailureHandler(_dataWriter_WriteFailure);
                _dataWriter.WriteCancelled -= new TransmitDataWriter.WriteCancelledHandler(_dataWriter_WriteCancelled);
            }

            if (TIMER_PostKeepQuiet != null)
            {
                TIMER_PostKeepQuiet.Tick -= new EventHandler(TIMER_PostKeepQuiet_Tick);
                TIMER_PostKeepQuiet = null;
            }

            if (TIMER_DataError != null)
                TIMER_DataError.Stop();

            if (_checkConnectionTimer != null)
            {
                _checkConnectionTimer.Stop();
                _checkConnectionTimer.Tick -= new EventHandler(_checkConnectionTimer_Tick);
                _checkConnectionTimer = null;
            }

            _collectionDevice.Clear();
            LISTVIEW_Instrumentation.ItemsSource = null;
            PROGRESSBAR_DownloadProgress.Value = 0;
            // Matches the idle state set by GoToSessionFinderCheck: value 0 with a maximum of .1.
            PROGRESSBAR_DownloadProgress.Maximum = .1;
            BUTTON_Download.IsEnabled = false;
            BUTTON_Delete.IsEnabled = false;

            if (_dataWriter != null)
            {
                _dataWriter.Dispose();
                _dataWriter = null;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Puts an error line at the top of the parent status list, switching to the UI thread
        /// first. Dispatcher.Invoke is synchronous, so the caller waits until the line is inserted.
        /// </summary>
        private void UpdateErrorMessage(string message)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { UpdateErrorMessage(message); });
                return;
            }

            LISTBOX_Status.Items.Insert(0, message);
        }

        /// <summary>
        /// Same marshalling as UpdateErrorMessage, but it also traces the text when super-verbose
        /// tracing is on.
        /// </summary>
        private void DisplayMessage(string msg)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { DisplayMessage(msg); });
                return;
            }

            LISTBOX_Status.Items.Insert(0, msg);
            ExTrace.WriteLineIf(trace.TraceSuperVerbose, msg);
        }

        /// <summary>
        /// Sets the caption drawn over the progress bar; PacketReceived calls it with the received
        /// byte count.
        /// </summary>
        private void UpdateProgressBarText(string msg)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { UpdateProgressBarText(msg); });
                return;
            }

            LABEL_DownloadProgress.Text = msg;
        }

        private DateTime _userConnectionInfoUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Localized instruction texts loaded in NPDownloadInitialize. UpdateUserConnectionInfo
        /// compares the current text with them so it does not reset the text on every tick.
        /// </summary>
        private string _instructionsConnected;
        private string _instructionsNotConnected;

        /// <summary>
        /// Called by the connection timer. If the port is offline it tries to reopen the configured
        /// port, then shows the connected instructions in black or the not-connected instructions
        /// in red.
        /// </summary>
        private void UpdateUserConnectionInfo()
        {
            try
            {
                if (_noisePro != null)
                {
                    bool connected = _noisePro.Online;

                    if (!_noisePro.Online)
                    {
                        // The setting is read again on every attempt, so a port chosen in the COM
                        // port dialog is picked up here as well.
                        _noisePro.PortName = Config.Properties.Settings.Default.NoiseProCommPort;
                        // if there is no device attached, we just don't open the pod, it's fine
                        try { _noisePro.Open(); }
                        catch { } // ignore -- don't update, it will happen again soon anyway
                    }

                    if (_noisePro.Online)
                    {
                        // Assigns only when the text differs, so the 500 ms tick does not rewrite
                        // the block each time.
                        if (TEXTBLOCK_NoiseProDownloadInstructions.Text != _instructionsConnected)
                        {
                            TEXTBLOCK_NoiseProDownloadInstructions.Text = _instructionsConnected;
                            TEXTBLOCK_NoiseProDownloadInstructions.Foreground = Brushes.Black;
                          }
                    }
                    else
                    {
                        if (TEXTBLOCK_NoiseProDownloadInstructions.Text != _instructionsNotConnected)
                        {
                            TEXTBLOCK_NoiseProDownloadInstructions.Text = _instructionsNotConnected;
                            TEXTBLOCK_NoiseProDownloadInstructions.Foreground = Brushes.Red;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure replaces the instructions with the exception text and its
                // inner message, in red. The next tick that runs without an exception puts the
                // instructions back, because the text no longer matches them.
                ExTrace.ShowException(ex);
                string message = "Infrared pod error: " + ex.Message;
                if (ex.InnerException != null)
                    message += " " + ex.InnerException.Message;
                TEXTBLOCK_NoiseProDownloadInstructions.Foreground = Brushes.Red;
                TEXTBLOCK_NoiseProDownloadInstructions.Text = message;
            }
        }

        /// <summary>
        /// Called after the list grows or shrinks. The buttons stay disabled during an active run,
        /// even when instruments are listed.
        /// </summary>
        private void DeviceListChanged(int count)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { DeviceListChanged(count); });
                return;
            }

            BUTTON_Download.IsEnabled = (count > 0 && !_working);
            BUTTON_Delete.IsEnabled = (count > 0 && !_working);
        }

        private delegate void SetButtonControlsDelegate(bool downloading);

        /// <summary>
        /// The only place that changes _working. Download and Clear Memory are enabled exactly when
        /// Stop is disabled.
        /// </summary>
        private void SetButtonControls(bool downloading)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { SetButtonControls(downloading); });
                return;
            }

            _working = downloading;

            BUTTON_Download.IsEnabled = !_working;

            // be sure delete isn't enabled if we're downloading something
            BUTTON_Delete.IsEnabled = !_working;

            // If we're downloading don't allow them to switch comms, and let them stop a download in progress
            BUTTON_StopDownload.IsEnabled = _working;
        }

        /// <summary>
        /// Handles progress for one received packet. Bytes so far are estimated as packet index
        /// times packet size: packet 5 of 256 bytes gives 1280 of an estimated 4000. On the final
        /// packet the device is marked successful and the raw data goes to the writer, whose events
        /// continue the flow.
        /// </summary>
        private void PacketReceived(int currentPacket, int packetSize, int estimatedTotalBytes, bool finalPacket, NoiseProComm.AsyncMessageType msgType)
        {
            SetReadProgress(currentPacket * packetSize, estimatedTotalBytes);

            if (finalPacket)
            {
                PROGRESSBAR_DownloadProgress.Value = 0; // reset for next time

                _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Successfull;
                _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;

                // The write is asynchronous, so completion arrives later through
                // _dataWriter_StepCompleted or _dataWriter_WriteFailure.
                _dataWriter.SetSource(_noisePro.GetRawData);
                _dataWriter.BeginAsynchronousWrite(false);
            }

            string str = string.Format("Received " + PROGRESSBAR_DownloadProgress.Value + " of  " + estimatedTotalBytes);
            UpdateProgressBarText(str);
            ExTrace.WriteLineIf(trace.TraceVerbose, str);
        }

        /// <summary>
        ///  marks the current device as failed and schedules a retry while downloading
        /// </summary>
        /// <param name="message"></param>
        /// <param name="msgType"></param>
        private void PacketDataFailure(string message, NoiseProComm.AsyncMessageType msgType)
        {
            ExTrace.WriteLineIf(trace.TraceVerbose, "PacketDataFailure: " + msgType + " <" + message + ">");

            try
            {
                // Silences the instrument before the retry wait. The device is marked Error and,
                // during a run, changed at once to Pending with the retry number.
                _noisePro.RequestKeepQuiet();

                _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;

                if (_working)
                {
                    _retryCount++;

                    // update status
                    _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Pending;
                    // Shows the retry number after the translated Retry text; the second failure
                    // appends 2.
                    _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("Retry ") + Convert.ToString(_retryCount);

                    RefreshDeviceList();

                    // add in delay for next send
                    TIMER_DataError.Interval = RETRY_DELAY_TIME;
                    // After the delay, TIMER_DataError_Tick decides whether to restart this
                    // instrument or give up on it.
                    TIMER_DataError.Start();
                }
                else
                    _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("DownloadCancelled");
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }
        }

        /// <summary>
        /// Reopens the port named in settings, closing it first if it is already open. A false
        /// return or an exception only updates the status label, so callers carry on with the port
        /// offline.
        /// </summary>
        private void OpenCommPort()
        {
            if (_noisePro.Online)
                _noisePro.Close();

            try
            {
                _noisePro.PortName = Config.Properties.Settings.Default.NoiseProCommPort;
                ExTrace.WriteLineIf(trace.TraceVerbose, "Open port: " + _noisePro.PortName);

                if (!_noisePro.Open())
                {
                    LABEL_StatusMessage.Text = _instructionsNotConnected;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(ex);
                LABEL_StatusMessage.Text = _instructionsNotConnected + " " + ex.Message;
            }
        }

        #region Communication Code
        /// <summary>
        /// Called when the device has completed writing the device mgmt data to a file
        /// </summary>
        /// <returns></returns>
        private bool GetNextInstrumentData()
        {
            // Counts the finished instrument in the overall bar (index 1 of 3 devices shows 2 of
            // 3), then clears read and write progress.
            SetOverallProgress(_currentInstrument + 1, _collectionDevice.Count);
            SetReadProgress(0, 0);
            SetWriteProgress(0, 0);

            bool result = false;
            // Returns true when another instrument was started. False means the run is over, and
            // the caller then finishes with HandleFinish.
            if ((_currentInstrument + 1) < _collectionDevice.Count)
            {
                _retryCount = 0; //Reset the retry count so we don't bail out on THIS download because we retried the last, and messed up

                // get next instrument's device id
                _currentInstrument++;
                BeginDownload(_currentInstrument);
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Handles replies during a run. A WakeUp reply leads to RequestStatus, or to ClearUnit in
        /// clear mode. A SendStatus reply that reports sessions starts the data transfer.
        /// ClearUnitData and KeepQuiet replies advance the clear sequence. sentSendStatus marks the
        /// current instrument as done, so the block at the end starts the next one.
        /// </summary>
        private void NoiseProMessageReceived(RxQElement msg)
        {
            ExTrace.WriteLineIf(trace.TraceVerbose, "Found a : " + msg.MessageType + " <" + msg.ResponseMessage + ">");
            // Replies that arrive outside a run, such as serial number announcements already
            // handled by the caller, end here without effect.
            if (_working) // be sure we didn't odly slip a message in at the end of cancel before the keep quiet was done.
            {
                string strResp = msg.ResponseMessage;

                /*
                 * This is a giant kludge to get around the sequence of behaviors for the Noise pro
                if this is handled better in the future the next if statement is unnecessary.
                 */
                bool sentSendStatus = false;

                if (msg.MessageType == NoiseProMessageType.WakeUp)
                {
                    if (msg.Successful)
                    {
                        if (!_clearMemoryClicked)
                        {
                            // Download mode continues with a status request; its SendStatus reply
                            // is handled further down.
                            _noisePro.RequestStatus();
                        }
                        else if (_clearMemoryClicked)
                        {
                            // The second argument differs from the getNextInstrument=true marker
                            // used after a download, which the ClearUnitData branch checks in
                            // UserData before advancing. In clear mode the next device is started
                            // by HandleNextDevice when the KeepQuiet reply arrives.
                            _noisePro.ClearUnit(_collectionDevice[_currentInstrument].DeviceName, _collectionDevice[_currentInstrument].DeviceName);
                        }
                    } //Handle the case when the device will not wake up
                    else
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                        _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("UnableToWakeUp");
                        // A device that will not wake is skipped. Clear mode moves straight to the
                        // next device; download mode sets sentSendStatus so the final block
                        // requests keep quiet and advances.
                        if (_clearMemoryClicked)
                            HandleNextDevice();
                        else
                            sentSendStatus = true;
                    }
                }

                // A KeepQuiet reply advances only in clear mode; during a download these replies
                // change nothing.
                if (msg.MessageType == NoiseProMessageType.KeepQuiet &&
                    _clearMemoryClicked)
                {
                    HandleNextDevice();
                }

                //2004.06.03 Changed to support new clear memory routine
                if (msg.MessageType == NoiseProMessageType.ClearUnitData)
                {
                    // A reply that carries user data counts as cleared even when it is not marked
                    // successful.
                    if (msg.Successful ||
                      msg.UserData != null)
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Successfull;

                        // The marker sent by _dataWriter_StepCompleted after a download means this
                        // clear ends the instrument's turn.
                        if (msg.UserData != null &&
                            (string)msg.UserData == "getNextInstrument=true")
                            sentSendStatus = true;

                    }
                    else
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;

                    _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;
                    // Every clear is followed by keep quiet. In clear mode the reply to it reaches
                    // the KeepQuiet branch above.
                    _noisePro.RequestKeepQuiet();
                }

                if (msg.MessageType == NoiseProMessageType.SendStatus)
                {
                    bool successful = msg.Successful;
                    if (successful)
                    {
                        successful = false;
                        // Check to see if we have a session to request
                        if (!string.IsNullOrEmpty(strResp) && strResp.Length > 3)
                        {
                            // Reads the session count as two hex digits starting at the third
                            // character; characters "0A" there give 10 sessions.
                            string sessionCount = strResp.Substring(2, 2);
                            int totalSessions = Convert.ToInt32(sessionCount, 16);
                            if ((totalSessions) > 0)
                            {
                                // Starts the packet transfer that is reported through
                                // PacketReceived; successful stays true only on this path.
                                _noisePro.GetSessionStudyData(); successful = true;
                            }
                        }
                    }

                    // No sessions, a failed status or a short response all end this instrument
                    // with NoSessionData.
                    if (!successful)
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                        _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("NoSessionData");
                        sentSendStatus = true;
                    }
                }

                if (sentSendStatus)
                {
                    // get next on keep quiet response, or if device has no data
                    _noisePro.RequestKeepQuiet();
                    // Keep quiet is sent before advancing, so the finished instrument is told to
                    // stop before the next one is woken.
                    if (!GetNextInstrumentData())
                        HandleFinish();
                }
            }
        }

        /// <summary>
        /// Advances the clear-memory sequence: it wakes the next listed instrument or, past the
        /// last one, ends the run and leaves clear mode.
        /// </summary>
        private void HandleNextDevice()
        {
            if (_working)
            {
                // get data for next device
                _currentInstrument++;
                if (_currentInstrument < _collectionDevice.Count)
                {
                    _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Working;
                    _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;

                    _noisePro.RequestWakeUp(_collectionDevice[_currentInstrument].DeviceName);
                }
                else
                {
                    DisplayMessage(MIREVEXLocalizer.TranslateString("Complete!"));
                    SetButtonControls(false);
                    // Once this is reset, later WakeUp replies follow the download path again.
                    _clearMemoryClicked = false;
                }
                RefreshDeviceList();
            }
        }

        /// <summary>
        /// Ends a download run: re-enables the buttons, notifies listeners, reports completion and,
        /// if the box is checked, switches to the session finder.
        /// </summary>
        private void HandleFinish()
        {
            SetButtonControls(false);

            if (RefreshDownloadNode != null)
            {
                // Called directly on the current thread; any exception from the handlers is
                // swallowed.
                try { RefreshDownloadNode(null, null); }
                catch { /* ignore cross-thread errors here */ }
            }

            DisplayMessage(MIREVEXLocalizer.TranslateString("Complete!"));
            RefreshDeviceList();

            // Raised on the UI thread, with the translated text passed as the sender.
            if (RefreshInstrumentList != null)
                Dispatcher.Invoke(RefreshInstrumentList, MIREVEXLocalizer.TranslateString("Download Completed."), EventArgs.Empty);

            GoToSessionFinderCheck();
        }

        /// <summary>
        /// Resets the bar to its idle state and, when the box is checked, asks the mediator to
        /// switch to the session finder.
        /// </summary>
        private void GoToSessionFinderCheck()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { GoToSessionFinderCheck(); });
                return;
            }

            PROGRESSBAR_DownloadProgress.Value = 0;
            PROGRESSBAR_DownloadProgress.Maximum = .1;

            if (CHECKBOX_GoToSessionFinder.IsChecked == true)
                _mediator.SendMessage(new SwitchToSessionFinderCommand());
        }

        private delegate void NoParameterDelegate();

        private delegate void ShowMessageDelegate(string msg);

        /// <summary>
        /// Starts one instrument: marks the run active, sets the device to Working and sends a
        /// wake-up whose reply drives NoiseProMessageReceived. deviceIndex must be a valid index
        /// into _collectionDevice.
        /// </summary>
        private void BeginDownload(int deviceIndex)
        {
            SetButtonControls(true);
            DeviceMgmtStatus item = this._collectionDevice[deviceIndex];
            item.Status = DeviceMgmtStatusType.Working;
            item.StatusExtraDetails = string.Empty;
            _noisePro.RequestWakeUp(item.DeviceName);

            RefreshDeviceList();
        }

        private delegate void SetProgressDelegate(int currentVal, int totalVal);

        /// <summary>
        /// Overall progress counts instruments, read progress counts bytes and write progress
        /// counts writer steps. All three drive the same bar, so each call replaces the range set
        /// by the previous one.
        /// </summary>
        private void SetOverallProgress(int currentVal, int totalVal)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { SetOverallProgress(currentVal, totalVal); });
                return;
            }

            PROGRESSBAR_DownloadProgress.Maximum = totalVal;
            PROGRESSBAR_DownloadProgress.Minimum = 0;
            PROGRESSBAR_DownloadProgress.Value = currentVal;
        }

        private void SetReadProgress(int currentVal, int totalVal)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { SetReadProgress(currentVal, totalVal); });
                return;
            }

            PROGRESSBAR_DownloadProgress.Maximum = totalVal;
            PROGRESSBAR_DownloadProgress.Minimum = 0;
            // Clamped because the byte total is only an estimate: 4200 received of an estimated
            // 4000 shows a full bar at 4000.
            PROGRESSBAR_DownloadProgress.Value = currentVal > totalVal ? totalVal : currentVal;
        }

        private void SetWriteProgress(int currentVal, int totalVal)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { SetWriteProgress(currentVal, totalVal); });
                return;
            }

            PROGRESSBAR_DownloadProgress.Maximum = totalVal;
            PROGRESSBAR_DownloadProgress.Minimum = 0;
            PROGRESSBAR_DownloadProgress.Value = currentVal;
        }

        #region TransmitDataWriter Methods
        /// <summary>
        /// Packet/Session/File write progress update
        /// </summary>
        /// <param name="currentStep"></param>
        /// <param name="totalSteps"></param>
        /// <param name="msg"></param>
        private void _dataWriter_StepCompleted(int currentStep, int totalSteps, string msg, string serialNumber, byte[] data)
        {
            // Called for each writer step. Only the last step, where currentStep equals
            // totalSteps, saves the file and moves on.
            SetWriteProgress(currentStep, totalSteps);
            DisplayMessage(msg);
            if (currentStep == totalSteps)
            {
                // A null data array skips the save but still finishes the instrument.
                if (data != null)
                    SaveBinaryFile(serialNumber, data);

                SetDownloadFinishedState();

                //The use case here is designed to only send the next command once, but
                // surely this is the sort of thing that will have to be changed later.
                bool checkBoxState = false;
                // Reads the checkbox through its dispatcher because this handler may run off the
                // UI thread. The synchronous Invoke fills checkBoxState before it is tested.
                CHECKBOX_DeleteDataOnDownload.Dispatcher.Invoke(
                        DispatcherPriority.Normal, (Action)delegate { checkBoxState = Convert.ToBoolean(CHECKBOX_DeleteDataOnDownload.IsChecked); });
                if (checkBoxState && _collectionDevice[_currentInstrument].Status != DeviceMgmtStatusType.Error)
                {
                    // Clears the unit with the getNextInstrument=true marker, so the run advances
                    // when the ClearUnitData reply arrives in NoiseProMessageReceived.
                    _noisePro.ClearUnit(_collectionDevice[_currentInstrument].DeviceName, "getNextInstrument=true");
                }
                else
                {
                    _noisePro.RequestKeepQuiet();
                    if (!GetNextInstrumentData())
                        HandleFinish();
                }
            }
        }

        /// <summary>
        /// Re-enables the buttons when no run is active and clears the progress caption, bar and file label after each
        /// instrument's write. It sets the buttons directly and leaves _working unchanged.
        /// </summary>
        private void SetDownloadFinishedState()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { SetDownloadFinishedState(); });
                return;
            }

            // can only do this when writing is complete
            BUTTON_Download.IsEnabled = !_working;
            BUTTON_StopDownload.IsEnabled = false;
            BUTTON_Delete.IsEnabled = !_working;
            LABEL_DownloadProgress.Text = string.Empty;
            PROGRESSBAR_DownloadProgress.Value = 0d;
            LABEL_StatusFile.Text = string.Empty;
        }

        /// <summary>
        /// Error during write, fail this instrument's download and continue
        /// </summary>
        /// <param name="msg"></param>
        private void _dataWriter_WriteFailure(string msg)
        {
            DisplayMessage(msg);

            // The instrument is marked Error with SessionsNotStored, and the run continues with
            // the next device instead of retrying.
            _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
            _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("SessionsNotStored");

            // send keep quiet or get next instrument download
            _noisePro.RequestKeepQuiet();
            if (!GetNextInstrumentData())
            {
                try
                {
                    HandleFinish();
                }
                catch { }
            }
        }

        private void _dataWriter_WriteCancelled()
        {
            DisplayMessage(MIREVEXLocalizer.TranslateString("Operation cancelled."));
        }

        private void _dataWriter_SessionExistsError(int sessionNum, string name)
        {
            _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("SessionDuplicates");
        }

        /// <summary>
        /// Writes the downloaded bytes to a new timestamped file, creating the download folder if
        /// needed, then passes the path to the create-module callback. Any IO error is traced and
        /// marks the instrument as not stored, and the run carries on.
        /// </summary>
        private void SaveBinaryFile(string serialNumber, byte[] data)
        {
            try
            {
                string filename = BuildDownloadFileName(serialNumber);
                string directory = Path.GetDirectoryName(filename);
                if (!Directory.Exists(directory))
                    Directory.CreateDirectory(directory);

                // FileMode.Create overwrites an existing file of the same name.
                using (FileStream fs = File.Open(filename, FileMode.Create))
                {
                    fs.Write(data, 0, data.Length);
                    fs.Close();
                }

                if (onCreateModule != null)
                    onCreateModule(filename, null);
            }

            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
                _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("SessionsNotStored");
            }
        }

        /// <summary>
        /// Builds serial_DDMMYYYY_HHMMSS plus the archive extension inside the most recent download
        /// folder. For serial S on day 7, month 3 at 14:05:09 the name is S_0703 followed by the
        /// four-digit year, then _140509.nfd.
        /// </summary>
        private string BuildDownloadFileName(string serialNumber)
        {
            string filename = string.Empty;
            filename += serialNumber + "_";
            DateTime downloadDateTime = DateTime.Now;
            filename += string.Format("{0:00}{1:00}{2:0000}_", downloadDateTime.Day, downloadDateTime.Month, downloadDateTime.Year);
            filename += string.Format("{0:00}{1:00}{2:00}", downloadDateTime.Hour, downloadDateTime.Minute, downloadDateTime.Second);
            filename += "." + ArchiveFileExtension;
            return Path.Combine(Config.Properties.Settings.Default.MostRecentDownloadFolder, filename);
        }
        #endregion
        /// <summary>
        /// Tries to recover the port for device disconnections
        /// </summary>
        private void TIMER_DataError_Tick(object sender, EventArgs e)
        {
            try
            {
                // Stopped first so the timer fires only once per failure.
                TIMER_DataError.Stop();
                _noisePro.RequestKeepQuiet();
                // Short pause after keep quiet. It blocks the UI thread, because DispatcherTimer
                // ticks run there.
                Thread.Sleep(250);

                // Gives up only once the count exceeds RETRY_COUNT. With 3, the fourth failure
                // marks the device Error and moves on, so an instrument gets its first attempt
                // plus three retries.
                if (_retryCount > RETRY_COUNT)
                {
                    _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                    _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("A timeout occurred during the download!");

                    RefreshDeviceList();

                    if (!GetNextInstrumentData())
                        HandleFinish();
                }
                else
                {
                    // Reopening the port resets the link before the same instrument is woken
                    // again.
                    _noisePro.Close();
                    _noisePro.Open();

                    BeginDownload(_currentInstrument);
                }
            }
            catch (System.Exception ex)
            {
                DisplayMessage(string.Format("Error on Timer data error check: {0}\n", ex.Message));
            }
        }
        /// <summary>
        /// Checks to be sure the serial port is still connected
        /// </summary>
        private void _checkConnectionTimer_Tick(object sender, EventArgs e)
        {
            UpdateUserConnectionInfo();
        }
        #endregion

        #region NoiseProComm Event Handlers
        /// <summary>
        /// Adds a device to the status collection, then updates the button states and the list
        /// view.
        /// </summary>
        void AddDevice(string msg)
        {
            ListViewItem item = new ListViewItem();
            item.Content = msg;
            _collectionDevice.Add(new DeviceMgmtStatus(msg));

            DeviceListChanged(_collectionDevice.Count);
            RefreshDeviceList();
        }

        void RemoveDevice(int idx)
        {
            if (idx != -1)
            {
                // remove directly from the ListView children collection
                LISTVIEW_Instrumentation.Items.RemoveAt(idx);
                _collectionDevice.RemoveAt(idx);

                DeviceListChanged(_collectionDevice.Count);
            }
        }

        /// <summary>
        /// Rebuilds the whole list view from _collectionDevice as rows of name and status text. A
        /// Working device with empty details shows Working... followed by a space; a retried one
        /// shows Pending followed by its retry details.
        /// </summary>
        protected void RefreshDeviceList()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // if not on the same thread as the control, the call gets marshalled in this method and re-invoked.
                Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate() { RefreshDeviceList(); });
                return;
            }

            DataMatrix data = new DataMatrix();

            for (int i = 0; i < _collectionDevice.Count; i++)
            {
                DeviceMgmtStatus d = _collectionDevice[i];
                StringBuilder statusString = new StringBuilder();
                string str = (d.Status).ToString();

                if (d.Status == DeviceMgmtStatusType.Working)
                    str += "...";

                statusString.Append(str);

                if (d.StatusExtraDetails != null)
                    statusString.AppendFormat(" {0}", d.StatusExtraDetails);

                switch (d.Status)
                {
                    case DeviceMgmtStatusType.Working:
                        break;

                    case DeviceMgmtStatusType.Successfull:
                        break;

                    case DeviceMgmtStatusType.Error:
                        break;
                }

                List<object> row = new List<object>();
                row.Insert(0, d.DeviceName);
                row.Insert(1, statusString.ToString());

                data.Rows.Insert(i, row);
            }

            LISTVIEW_Instrumentation.ItemsSource = data.Rows;
            // Each row is a List<object>, so the columns bind by index: [0] is the device name and
            // [1] the status text.
            COLUMN_Instrument.DisplayMemberBinding = new System.Windows.Data.Binding("[0]");
            COLUMN_Status.DisplayMemberBinding = new System.Windows.Data.Binding("[1]");
        }

        /// <summary>
        /// Adds a newly announced serial number unless a row with that name is already shown, then
        /// tells the instrument to keep quiet in either case.
        /// </summary>
        protected virtual void AddToDeviceList(string deviceSerialNum)
        {
            bool exists = false;

            // if the device already exists, don't add it again
            foreach (List<object> row in LISTVIEW_Instrumentation.Items)
            {
                // Duplicates are looked up in the list view rows, so this relies on
                // RefreshDeviceList having pushed every device in _collectionDevice to the view.
                if (row[0].ToString() == deviceSerialNum.ToString())
                {
                    exists = true;
                    break;
                }
            }

            if (!exists)
            {
                // build and add new list item with Instrument Details
                AddDevice(deviceSerialNum);
            }

            _noisePro.RequestKeepQuiet();
        }

        /// <summary>
        /// Entry point for every comm reply. A successful reply with Id 0 is treated as a serial
        /// number announcement and is listed if it passes format validation. Every reply, that one
        /// included, then goes to NoiseProMessageReceived, whose exceptions are shown and traced
        /// rather than thrown back to the comm layer.
        /// </summary>
        void _noisePro_NoiseProMessageReceived(RxQElement msg)
        {
            if (msg.Id == 0 && msg.Successful)
            {
                // validate the serial number in the response
                bool validSerialNumber = false;
                try
                {
                    // The format check signals a bad serial number by throwing. That is only
                    // traced, and the reply still goes on to NoiseProMessageReceived.
                    NoiseProMessages.ValidateSerialNumberFormat(msg.ResponseMessage);
                    validSerialNumber = true;
                }
                catch (Exception ex)
                {
                    string Message = "Failed to validate serial number: " +
                      (msg != null ? msg.ResponseMessage : "(null) because " + ex.Message);
                    ExTrace.WriteLineIf(true, Message);
                }

                if (validSerialNumber)
                {
                    AddToDeviceList(msg.ResponseMessage);
                }
            }

            try
            {
                NoiseProMessageReceived(msg);
            }
            catch (Exception Ex)
            {
                string Message = "Failed to process message: " +
                  (msg != null ? msg.ResponseMessage : "(null) because " + Ex.Message);
                DisplayMessage(Message);
                ExTrace.WriteLineIf(true, Message);
            }
        }

        /// <summary>
        /// Wraps PacketReceived so a failure is shown and traced with the packet details instead of
        /// propagating.
        /// </summary>
        void _noisePro_PacketReceived(int currentPacket, int packetSize, int estimatedTotalBytes, bool finalPacket, NoiseProComm.AsyncMessageType msgType)
        {
            try
            {
                PacketReceived(currentPacket, packetSize, estimatedTotalBytes, finalPacket, msgType);
            }
            catch (Exception Ex)
            {
                string Message = string.Format("PacketReceived failure: curr:{0} size:{1} est:{2} final:{3} type:{4} because {5}",
                  currentPacket, packetSize, estimatedTotalBytes, finalPacket, msgType, Ex.Message);
                DisplayMessage(Message);
                ExTrace.WriteLineIf(true, Message);
            }
        }

        /// <summary>
        /// Same wrapping as _noisePro_PacketReceived, applied to failure notifications.
        /// </summary>
        void _noisePro_PacketDataFailure(string msg, NoiseProComm.AsyncMessageType msgType)
        {
            try
            {
                PacketDataFailure(msg, msgType);
            }
            catch (Exception Ex)
            {
                string Message = string.Format("PacketDataFailure failure: {0}: '{1}' because {2}",
                  msgType, msg, Ex.Message);
                DisplayMessage(Message);
                ExTrace.WriteLineIf(true, Message);
            }
        }
        #endregion

        /// <summary>
        /// Refuses to close while a run is active; otherwise it closes the port.
        /// </summary>
        private void NoiseProDownloadControl_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (_noisePro != null)
            {
                if (!_working)
                {
                    _noisePro.Close();
                }
                else
                {
                    e.Cancel = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Tries to get the port back into normal mode
        /// </summary>
        private void TIMER_PostKeepQuiet_Tick(object sender, System.EventArgs e)
        {
            // Disabled on each tick, so each start sends at most one keep quiet.
            TIMER_PostKeepQuiet.IsEnabled = false; // turn it off
            if (_noisePro.Online)
            {
                _noisePro.RequestKeepQuiet();
            }
        }

        // item the mouse is over
        private ListViewItem _hoveredItem = null;

        private void LISTVIEW_Instrumentation_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewItem item = new ListViewItem();
            if (item != _hoveredItem)
                _hoveredItem = item;
        }

        /// <summary>
        /// Reads the device id from the raw setup data and raises RefreshInstrumentList on the UI
        /// thread with a completion text as the sender.
        /// </summary>
        protected virtual void HandleSetupInfo()
        {
            //Although we handle a setup info event here, the purpose was purely one of debugging realtime connections.
            //We continue to get the info for completeness, but we don't do anything with it for this application,
            //beyond updating the progress bar to indicate a successful operation.
            TransmitSetupReader tReader = new TransmitSetupReader(_noisePro.GetRawData);
            int devId = tReader.GetDeviceId();

            if (RefreshInstrumentList != null)
                Dispatcher.Invoke(RefreshInstrumentList, "Setup command completed.", EventArgs.Empty);
        }

        #region UI shtuff
        /// <summary>
        /// Starts a run from the first listed instrument. Later instruments are started by
        /// GetNextInstrumentData as each one finishes.
        /// </summary>
        private void Download_Button_Click(object sender, RoutedEventArgs e)
        {
            _retryCount = 0;
            _currentInstrument = 0;

            //We clear and change the data on the form.
            RefreshDeviceList();
            SetOverallProgress(_currentInstrument, _collectionDevice.Count);

            // DeviceListChanged enables this button only when the list is not empty.
            BeginDownload(_currentInstrument);
        }

        /// <summary>
        /// Lets the user pick a COM port. On OK the choice is stored in settings and the port is
        /// reopened at once.
        /// </summary>
        private void SetupComPort_Button_Click(object sender, RoutedEventArgs e)
        {
            Controls.SelectCOMPort.SelectCOMPortDialog ss = new Controls.SelectCOMPort.SelectCOMPortDialog();
            ss.Owner = System.Windows.Application.Current.MainWindow;

            ss.ComPort = Config.Properties.Settings.Default.NoiseProCommPort;

            if (ss.ShowDialog() == true)
            {
                Config.Properties.Settings.Default.NoiseProCommPort = ss.ComPort;
                OpenCommPort();
            }
        }

        /// <summary>
        /// Marks the current device Pending and reopens the port to drop any transfer in progress,
        /// then moves on to the next instrument or ends the run.
        /// </summary>
        private void Stop_Download_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancel current instrument download, go to next one (if there is one)-- lets user skip a problem device
                // reset progress bar
                SetReadProgress(0, 0);

                _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Pending; //"Download Cancelled"
                _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;
                RefreshDeviceList();

                // cancel and clear any existing communications data
                _noisePro.Close();
                _noisePro.PortName = Config.Properties.Settings.Default.NoiseProCommPort;
                _noisePro.Open();
                DisplayMessage(MIREVEXLocalizer.TranslateString("Download cancelled."));

                TIMER_DataError.Stop();
                if (_clearMemoryClicked)
                    HandleNextDevice();
                else if (!GetNextInstrumentData())
                    HandleFinish();
            }
            catch (System.Exception ex)
            {
                ExTrace.ShowException(ex);//less usefull, but there for debug
                DisplayMessage(String.Format("Error: {0}\n", ex.Message));
            }
        }

        /// <summary>
        /// True from a confirmed Clear Memory click until the end of the clear sequence; it sends
        /// WakeUp and KeepQuiet replies down the clear path.
        /// </summary>
        private bool _clearMemoryClicked = false;

        private void Delete_Button_Click(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_Instrumentation.HasItems)
            {
                // Answering No leaves the instruments and the run state untouched.
                if (QMessageBox.Show(MIREVEXLocalizer.TranslateString("Are you sure?"),
                  MIREVEXLocalizer.TranslateString("Clear Instrument Memory"),
                  QMessageBoxButton.YesNo, QMessageBoxImage.Question)
                  == QMessageBoxResult.No)
                    return;

                // _working must be true before the wake-up is sent, since NoiseProMessageReceived
                // ignores replies otherwise.
                SetButtonControls(true);
                _currentInstrument = 0;
                _clearMemoryClicked = true;

                _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Working;
                _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;
                _noisePro.RequestWakeUp(_collectionDevice[_currentInstrument].DeviceName);

                RefreshDeviceList();
            }
        }
        #endregion
    }
}
