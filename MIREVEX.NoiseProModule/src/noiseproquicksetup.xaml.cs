/*
 * Lets the user read or set the clock of every registered noise meter over one serial connection.
 * Meters register by answering with a serial number, and each new one becomes a row in the
 * instrument list. A Get or Set click starts a run that visits the meters in list order: wake up,
 * then query or write date and time, then tell the meter to keep quiet; the reply to that moves
 * the run to the next meter. The click handlers and the message callback share _working,
 * _currentInstrument and _cmdType, and InitializeQuickSetup must run before any button is used
 * because it creates the connection and the device collection.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.IO.Ports;
using System.Windows.Media;
using MIREVEX.NoiseProModule.Communication;
using MIREVEX.CommonClasses;
using BralaNex.Diagnostics;
using MIREVEX.Localizer;
using MIREVEX.Controls;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Controls.SelectCOMPort;
using MIREVEX.Config;

namespace MIREVEX.NoiseProModule
{
    public partial class NoiseProQuickSetup : System.Windows.Controls.UserControl
    {
        #region Nested utility Classes

        /// <summary>
        /// Chooses which request follows a successful wake-up in the message handler.
        /// </summary>
        public enum CommandType
        {
            None,
            Get_DateTime,
            Set_DateTime
        };

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread; here it refreshes the system time label once a
        /// second.
        /// </summary>
        private DispatcherTimer _dTimer = new System.Windows.Threading.DispatcherTimer();

        private delegate void ShowMessageDelegate(string msg);
        #endregion Nested utility Classes

        #region Non-Public Member variables

        /// <summary>
        /// The host's status list, set by InitializeQuickSetup; messages are inserted at the top,
        /// so the newest is first.
        /// </summary>
        private System.Windows.Controls.ListBox LISTBOX_Status;

        // internal
        private NoiseProComm _noisePro;
        /// <summary>
        /// Device rows in list order; _currentInstrument indexes into it and RefreshDeviceList
        /// rebuilds the list view from it.
        /// </summary>
        protected DeviceStatusCollection _collectionDevice;

        /// <summary>
        /// True from a Get or Set click until the last meter is handled; while false, replies can
        /// only register devices.
        /// </summary>
        private bool _working;
        /// <summary>
        /// Index in _collectionDevice of the meter the run is talking to.
        /// </summary>
        private int _currentInstrument;
        private CommandType _cmdType;


        #endregion Non-Public Member variables

        #region Public Methods

        public NoiseProQuickSetup()
        {
            InitializeComponent();
            UpdateUserConnectionInfo();
            // Called once directly so the label shows the time at once rather than after the first
            // one-second tick.
            dTimer_Tick(this, null);
            _dTimer.Tick += new EventHandler(dTimer_Tick);
            _dTimer.Interval = new TimeSpan(0, 0, 1);
            _dTimer.Start();
        }

        public void InitializeQuickSetup(System.Windows.Controls.ListBox parentStatusListBox)
        {
            // Assigned first because every DisplayMessage call below writes into this list.
            LISTBOX_Status = parentStatusListBox;
            _collectionDevice = new DeviceStatusCollection();

            _currentInstrument = 0;
            _working = false;
            _cmdType = CommandType.None;
            // Dispose stops the clock when the region collapses; it runs again while expanded.
            _dTimer.Start();

            _noisePro = new NoiseProComm(this);
            // The port comes from the saved setting that the COM Port dialog writes.
            _noisePro.PortName = MIREVEX.Config.Properties.Settings.Default.NoiseProCommPort;
            _noisePro.NoiseProMessageReceived += new NoiseProComm.NoiseProMessageHandler(_noisePro_NoiseProMessageReceived);

            try
            {
                // The connection is opened only when it is not already online; a false return and
                // an exception both report the connection error, and the Ready or NotReady line
                // that follows reflects the final Online state.
                if (!this._noisePro.Online)
                    if (!this._noisePro.Open())
                    {
                        DisplayMessage(MIREVEXLocalizer.TranslateString("MultipleDeviceConnectionError"));
                    }
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
                DisplayMessage(MIREVEXLocalizer.TranslateString("MultipleDeviceConnectionError") + " " + ex.Message);
            }
            string message = _noisePro.Online ? MIREVEXLocalizer.TranslateString("Ready") : MIREVEXLocalizer.TranslateString("NotReady");
            DisplayMessage(message);

            RefreshDeviceList();
        }

        private void SetButtonControls(bool workInProcess)
        {
            // Disables all three buttons during a run, so a second run or a port change cannot
            // start while replies are awaited.
            _working = workInProcess;
            BUTTON_GetDateTime.IsEnabled = !_working;
            BUTTON_SetDateTime.IsEnabled = !_working;
            ButtonSetupComPort.IsEnabled = !_working;
        }

        #endregion Public Methods

        #region Protected Methods
        private void BUTTON_GetDateTime_Click(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_Instrumentation.Items.Count > 0)
            {
                this.SetButtonControls(true);

                // Query Instrument Date/Time
                _currentInstrument = 0;
                _cmdType = CommandType.Get_DateTime;

                // Only the first meter is woken here; each later one is woken from
                // HandleNextDevice after the previous meter's turn ends.
                _noisePro.RequestWakeUp(_collectionDevice[_currentInstrument].DeviceName);
            }
            else
            {
               QMessageBox.Show(MIREVEXLocalizer.TranslateString("You must first register device with PC by pressing the Communcations Button on NoisePro"),
                    MIREVEXLocalizer.TranslateString("Notification"), null);
            }
        }

        private void BUTTON_SetDateTime_Click(object sender, RoutedEventArgs e)
        {
            if (LISTVIEW_Instrumentation.Items.Count > 0)
            {
                SetButtonControls(true);

                // Set Instrument Date/Time
                _cmdType = CommandType.Set_DateTime;
                _currentInstrument = 0;
                // Set marks the first meter as working before the wake-up request, so the list
                // shows it in progress.
                _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Working;
                _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;
                _noisePro.RequestWakeUp(_collectionDevice[_currentInstrument].DeviceName);

                this.RefreshDeviceList();
                _noisePro.GetSetupInfo();
                
            }
            else
            {
               QMessageBox.Show(MIREVEXLocalizer.TranslateString("You must first register device with PC by pressing the Communcations Button on NoisePro"),
                    MIREVEXLocalizer.TranslateString("Notification"), null);
            }
        }

        private void LISTVIEW_Instrumentation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Release all memory as needed.
        /// </summary>
        public void Dispose()
        {
            // Only an online connection is closed and detached; the device collection is released
            // in every case.
            if (this._noisePro != null)
            {
                if (this._noisePro.Online)
                {
                    _noisePro.Close();
                    _noisePro.NoiseProMessageReceived -= new NoiseProComm.NoiseProMessageHandler(_noisePro_NoiseProMessageReceived);
                    _noisePro = null;
                }
            }

            _dTimer.Stop();

            this._collectionDevice = null;
        }

        /// <summary>
        /// timer updates the current Date and Time
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dTimer_Tick(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;

            // Date and time go on separate lines, both in the current culture's long format.
            LABEL_CurrentSystemTime.Content =
                now.ToLongDateString() +
                "\r\n" +
                now.ToLongTimeString();
        }

        private void DisplayMessage(string msg)
        {
            // Callable from any thread; a call off the UI thread is re-invoked synchronously on
            // the dispatcher at Send priority and returns.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, new System.Action(() => { DisplayMessage(msg);} ));
                return;
            }

            LISTBOX_Status.Items.Insert(0, msg);
        }
        private void AddDevice(string msg)
        {
            System.Windows.Controls.ListViewItem item = new System.Windows.Controls.ListViewItem();

            item.Content = msg;
            // New devices go to the end of the collection; DeviceListChanged then enables Get and
            // Set unless a run is in progress.
            _collectionDevice.Add(new DeviceMgmtStatus(msg));
            DeviceListChanged(_collectionDevice.Count);
            this.RefreshDeviceList();
        }

        private void RemoveDevice(int idx)
        {
            if (idx != -1)
            {
                this.LISTVIEW_Instrumentation.Items.RemoveAt(idx);
                _collectionDevice.RemoveAt(idx);
                DeviceListChanged(_collectionDevice.Count);
            }
        }

        protected void RefreshDeviceList()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, new System.Action(() => { RefreshDeviceList(); } ));
                return;
            }

            // The whole table is rebuilt from _collectionDevice on every call, with each row a
            // two-item list of name and status text; a Working device with extra details "x" shows
            // "Working... x".
            DataMatrix source = new DataMatrix();
            int idxRows = 0;
            foreach (DeviceMgmtStatus device in _collectionDevice)
            {
                StringBuilder sb = new StringBuilder();
                string status = device.Status.ToString();

                if (device.Status == DeviceMgmtStatusType.Working)
                {
                    status += "...";
                }

                sb.Append(status);

                // An empty StatusExtraDetails still appends, leaving a trailing space.
                if (device.StatusExtraDetails != null)
                {
                    sb.AppendFormat(" {0}",device.StatusExtraDetails);
                }

                var rowItem = new List<object>();
                rowItem.Insert(0, device.DeviceName);
                rowItem.Insert(1, sb.ToString());

                source.Rows.Insert(idxRows++, rowItem);
            }

            LISTVIEW_Instrumentation.ItemsSource = source.Rows;

            // The bindings index into each row list: [0] is the name and [1] the status text.
            COLUMN_Instrument.DisplayMemberBinding = new System.Windows.Data.Binding("[0]");
            COLUMN_Status.DisplayMemberBinding = new System.Windows.Data.Binding("[1]");
        }

        #endregion Protected Methods

        #region Private Methods
        private void AddToDeviceList(string deviceSerialNum)
        {
            bool bFound = false;
            // Rows are the List<object> rows built by RefreshDeviceList, compared by their first
            // cell, so a serial number already listed is not added twice.
            foreach (var v in this.LISTVIEW_Instrumentation.Items)
            {
                if (((List<object>)v)[0].ToString() == deviceSerialNum.ToString())
                {
                    bFound = true;
                    break;
                }
            }

            if (!bFound)
            {
                AddDevice(deviceSerialNum);
            }
            // Keep-quiet is sent whether or not the device was new, but not during a run, whose
            // turns end on keep-quiet replies.
            if (!_working)
                _noisePro.RequestKeepQuiet();
        }

        private void SetupComPort_Button_Click(object sender, RoutedEventArgs e)
        {
            SelectCOMPortDialog dlg = new SelectCOMPortDialog();
            dlg.Owner = Application.Current.MainWindow;
            // The dialog starts on the saved port and writes back only when confirmed;
            // InitializeQuickSetup reads this setting when it creates the connection.
            dlg.ComPort = MIREVEX.Config.Properties.Settings.Default.NoiseProCommPort;
            if (dlg.ShowDialog() == true)
                MIREVEX.Config.Properties.Settings.Default.NoiseProCommPort = dlg.ComPort;
            return;
        }

        private void DeviceListChanged(int count)
        {
            // Enabled only when at least one device is listed and no run is in progress.
            BUTTON_GetDateTime.IsEnabled = count > 0 && !_working;
            BUTTON_SetDateTime.IsEnabled = count > 0 && !_working;
        }

        private void _noisePro_NoiseProMessageReceived(RxQElement msg)
        {
            // Handle the generic responses here, and then pass it on for additional handling
            if (msg.Id == 0 && msg.Successful)
            {
                // check to see if the connect device responded...assumes that the serial number is
                // the only thing that will be returned successfully from this call
                bool validatedSerialNumber = false;
                // ValidateSerialNumberFormat reports a bad format by throwing; any exception
                // leaves the device unregistered. Every message then goes on to the run handler.
                try
                {
                    NoiseProMessages.ValidateSerialNumberFormat(msg.ResponseMessage);
                    validatedSerialNumber = true;
                }
                catch (Exception )
                {
                }

                if (validatedSerialNumber)
                {
                    AddToDeviceList(msg.ResponseMessage);
                }
            }

            // Command specific handling
            this.NoiseProMessageReceived(msg);
        }
        /// <summary>
        /// Drives a run one reply at a time and does nothing unless _working is set. The checks are
        /// separate ifs, not else-ifs, so a message type that matches two of them, as SetDateTime
        /// does, runs both blocks in order.
        /// </summary>
        private void NoiseProMessageReceived(RxQElement msg)
        {
            if (_working)
            {
                // The keep-quiet reply ends one meter's turn on every path except a failed
                // wake-up, which advances the run directly.
                if (msg.MessageType == NoiseProMessageType.KeepQuiet)
                    this.HandleNextDevice(msg.Successful);

                // Wake up sequence which is required on all dfns before talking to them
                if (msg.MessageType == NoiseProMessageType.WakeUp)
                {
                    if (_cmdType == CommandType.Set_DateTime)
                    {
                        if (msg.Successful)
                        {
                            DateTime dtSetDateTo;
                            // A null IsChecked counts as unchecked, so the picker's time is used.
                            if (RADIOBUTTON_CurrentSystemTime.IsChecked ?? false)
                                dtSetDateTo = DateTime.Now;
                            else
                                dtSetDateTo = DATETIME_SpecificTime.DateTimeSelected;
                            _noisePro.SetDateTime(dtSetDateTo);
                        }
                        else
                        {
                            // A meter that does not wake is marked as an error and skipped, with
                            // no keep-quiet request.
                            _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                            _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("UnableToWakeUp");
                            this.HandleNextDevice(msg.Successful);
                        }
                    }
                    else if (_cmdType == CommandType.Get_DateTime)
                    {
                        if (msg.Successful)
                        {
                            _noisePro.RequestDate();
                        }
                        else
                        {
                            _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                            _collectionDevice[_currentInstrument].StatusExtraDetails = MIREVEXLocalizer.TranslateString("UnableToWakeUp");
                            this.HandleNextDevice(msg.Successful);
                        }
                    }
                }

                // Status follows the reply, then the meter is told to keep quiet, and that reply
                // advances the run.
                if (msg.MessageType == NoiseProMessageType.SetDateTime)
                {
                    if (msg.Successful)
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Successfull;
                    }
                    else
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                    }
                    _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;
                    _noisePro.RequestKeepQuiet();
                }

                // Date and time arrive in two replies; the time request is sent even when the date
                // query failed.
                if (msg.MessageType == NoiseProMessageType.QueryDate)
                {
                    if (msg.Successful)
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Successfull;
                        ParseDate(msg.ResponseMessage);
                    }
                    else
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                    }
                    _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;
                    _noisePro.RequestTime();
                }

                if (msg.MessageType == NoiseProMessageType.QueryTime)
                {
                    if (msg.Successful)
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Successfull;
                        // ParseTime keeps the date already in the picker, so it relies on
                        // ParseDate having run for this meter first.
                        ParseTime(msg.ResponseMessage);
                    }
                    else
                    {
                        _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Error;
                    }
                    _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;
                    _noisePro.RequestKeepQuiet();
                }

                // Runs after the block above for the same SetDateTime reply, after keep-quiet has
                // been requested.
                if (msg.MessageType == NoiseProMessageType.SetDateTime)
                {
                    HandleSetupInfo();
                }
            }
        }

        /// <summary>
        /// isSuccessful comes from the reply that ended this meter's turn, so only the last meter's
        /// value chooses the final message.
        /// </summary>
        private void HandleNextDevice(bool isSuccessful)
        {
            if (_working)
            {
                // With three meters, after meter 2 the index becomes 3, which equals Count, so the
                // buttons are re-enabled and the closing message is shown.
                _currentInstrument++;

                if (_currentInstrument < _collectionDevice.Count)
                {
                    _collectionDevice[_currentInstrument].Status = DeviceMgmtStatusType.Working;
                    _collectionDevice[_currentInstrument].StatusExtraDetails = string.Empty;
                    _noisePro.RequestWakeUp(_collectionDevice[_currentInstrument].DeviceName);
                }
                else
                {
                    SetButtonControls(false);
                    string msg = isSuccessful ? MIREVEXLocalizer.TranslateString("Complete!") : MIREVEXLocalizer.TranslateString("UnableToWakeUp");
                    DisplayMessage(msg);
                }
                // Refreshed in both branches so the status set just before shows in the list.
                this.RefreshDeviceList();
            }
        }

        private void HandleSetupInfo()
        {
            TransmitSetupReader reader = new TransmitSetupReader(_noisePro.GetRawData);
            // Reads the device id through a TransmitSetupReader over the connection's raw data.
            reader.GetDeviceId(); //use serial number as dfn name when spawning dfn...
        }

        private void UpdateUserConnectionInfo()
        {

            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Send, new System.Action(() => { UpdateUserConnectionInfo(); }));
                return;
            }

            // Checks only that some serial port exists, not that a meter answers; with none, the
            // error text is shown in red, otherwise the instructions in black.
            int count = SerialPort.GetPortNames().Length;
            string message = "MultipleDeviceInstructions";
            Brush redColor = Brushes.Black;
            if (count == 0)
            {
                message = "MultipleDeviceConnectionError";
                redColor = Brushes.Red;
            }

            TEXTBLOCK_NoiseProDownloadInstructions.Text = MIREVEXLocalizer.TranslateString(message);
            TEXTBLOCK_NoiseProDownloadInstructions.Foreground = redColor;
        }

        private void ParseDate(string response)
        {
            char[] splitter = { ',' };
            string[] dateArray = new string[3];

            // Expects "DATE" followed by month, day and year separated by commas; a missing field
            // throws IndexOutOfRangeException and a non-numeric one FormatException.
            response = response.Replace("DATE", "");
            dateArray = response.Split(splitter);
            DATETIME_SpecificTime.DateTimeSelected = new DateTime(Convert.ToInt16(dateArray[2]),
               Convert.ToInt16(dateArray[0]),
               Convert.ToInt16(dateArray[1]));
        }

        private void ParseTime(string response)
        {
            char[] splitter = { ',' };
            string[] timeArray = new string[3];

            // Expects "TIME" followed by hours, minutes and seconds, so "TIME13,05,09" gives
            // 13:05:09 on the picker's current date.
            response = response.Replace("TIME", "");
            timeArray = response.Split(splitter);
            DateTime dtCurrent = DATETIME_SpecificTime.DateTimeSelected;
            DATETIME_SpecificTime.DateTimeSelected = new DateTime(dtCurrent.Year,
                dtCurrent.Month, dtCurrent.Day, Convert.ToInt16(timeArray[0]),
                Convert.ToInt16(timeArray[1]), Convert.ToInt16(timeArray[2]));
            // With Specific Time selected, a later Set writes this read-back time unless the user
            // switches back.
            this.RADIOBUTTON_SpecificTime.IsChecked = true;
        }
        #endregion Private Methods
    }
}
