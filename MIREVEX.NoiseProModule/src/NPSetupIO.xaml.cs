/*
 * Runs a WPF dialog that reads a NoisePro-family instrument's setup over a serial port into
 * Configuration, or writes Configuration to the instrument. The constructor opens the port. The
 * instrument's handshake then starts the exchange in _noisePro_NoiseProMessageReceived, which
 * records or checks the model and requests the device's current setup. On the final received
 * packet, retrieval copies that setup into Configuration, while sending applies Configuration to
 * it and transmits the result. The _working and _ourJobHereIsDone flags, shared by all handlers,
 * drive the Finished button and the dialog result. Configuration, and Model when sending, must be
 * set before data arrives.
 */
namespace MIREVEX.NoiseProModule
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO.Ports;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Config.Properties;

    using Localizer;

    using MIREVEX.NoiseProModule.Communication;
    using MIREVEX.NoiseProModule.MyInstruments.Forms.Data;

    using BaseDAL.Enumerations;

    using Mediator;

    using BralaNex.Diagnostics;

    using MIREVEX.Controls.SelectCOMPort;

    /// <summary>
    /// Interaction logic for NPSetupIO.xaml
    /// </summary>
    public partial class NPSetupIO : System.Windows.Window
    {

        public event EventHandler RefreshInstrumentList;

        /// <summary>
        /// Chooses the direction of the exchange. RetrieveSetup copies the device's setup into
        /// Configuration and closes the dialog by itself. SendSetup first reads the device's setup,
        /// then sends it back with Configuration applied.
        /// </summary>
        public enum NoiseProIOMode
        {
            RetrieveSetup,
            SendSetup
        }

        /// <summary>
        /// Filled once in the constructor from SerialPort.GetPortNames; its first entry is the
        /// fallback port when no port is saved in settings.
        /// </summary>
        private List<string> _portNames = new List<string>();

        /// <summary>
        /// Serial link to the instrument. Its four events drive the whole exchange in this window,
        /// and it stays open until the window closes or the selected port changes.
        /// </summary>
        private NoiseProComm _noisePro = null;

        /// <summary>
        /// Used only in retrieve mode, to broadcast the model detected from the device's handshake.
        /// </summary>
        private MessageMediator _mediator = MessageMediator.Instance;

        /// <summary>
        /// Backing field for Configuration; it is null until the caller assigns it, and both
        /// LoadConfiguration and PrepareFromConfiguration read through it.
        /// </summary>
        private NoiseProConfiguration _deviceCfg = null;

        /// <summary>
        /// True from an accepted handshake until the last packet, a data failure or an exception.
        /// It gates the follow-up requests after the handshake and the ClearUnitData step.
        /// </summary>
        private bool _working;

        private NoiseProIOMode _ioMode;

        /// <summary>
        /// In retrieve mode it is set from the handshake prefix. In send mode it holds the model
        /// the caller expects, set through Model, and is compared against the connected device.
        /// </summary>
        private DeviceModelTypes _currentModel;

        private ListBox _callerStatusListBox;

        /// <summary>
        /// Becomes the DialogResult in BUTTON_Finished_Click, so it is set true only after a
        /// completed retrieve or after the final transmitted packet.
        /// </summary>
        private bool _ourJobHereIsDone;

        /// <summary>
        /// Creates the comm object and hooks its events, then builds the UI and opens the port.
        /// InitializeComponent has to run before OpenNoiseProCommPort, because a failed open writes
        /// to TEXTBLOCK_ErrorMessage.
        /// </summary>
        public NPSetupIO()
        {
            _working = false;
            _ourJobHereIsDone = false;

            _noisePro = new NoiseProComm(this);
            _noisePro.PacketReceived += new NoiseProComm.PacketReceivedHandler(_noisePro_PacketReceived);
            _noisePro.PacketDataFailure += new NoiseProComm.PacketDataFailureHandler(_noisePro_PacketDataFailure);
            _noisePro.NoiseProMessageReceived += new NoiseProComm.NoiseProMessageHandler(_noisePro_NoiseProMessageReceived);
            _noisePro.PacketTransmitted += new NoiseProComm.PacketTransmittedHandler(_noisePro_PacketTransmitted);

            InitializeComponent();

            // With the main window as owner, the dialog stays tied to and above it.
            this.Owner = Application.Current.MainWindow;

            // The selector first shows the saved port; below it is overwritten with the port
            // actually opened.
            SelectCOMPort.ComPort = Settings.Default.NoiseProCommPort;

            // A port picked in the selector reconnects the link and is saved to settings by
            // SelectCOMPort_OnComPortChanged.
            SelectCOMPort.OnComPortChanged += new SelectCOMPortControl.ComPortChangedDelegate(SelectCOMPort_OnComPortChanged);

            this.Closing += new System.ComponentModel.CancelEventHandler(NoiseProSetupIOForm_Closing);

            _portNames.AddRange(SerialPort.GetPortNames());

            string portName = Settings.Default.NoiseProCommPort;
            // With no saved port, the first detected port is used. If no port exists the name
            // stays empty, and the open failure is shown as an error message instead of being
            // thrown.
            if (string.IsNullOrEmpty(portName) && (_portNames.Count > 0)) portName = _portNames[0];

            _noisePro.PortName = portName;

            // Only a successful open updates the selector, so a fallback port that was never saved
            // also becomes visible there.
            if (OpenNoiseProCommPort()) SelectCOMPort.ComPort = _noisePro.PortName;

            // Default model until a handshake (retrieve) or the Model setter (send) changes it.
            _currentModel = DeviceModelTypes.NoisePro_DLX_1;
        }
        

        /// <summary>
        /// Constructor used by callers. It runs the parameterless constructor first, so the port
        /// has already been opened before the mode texts are set.
        /// </summary>
        public NPSetupIO(NoiseProIOMode mode, ListBox callerStatusListBox) : this()
        {
            _ioMode = mode;

            if (_ioMode == NoiseProIOMode.RetrieveSetup)
            {
                TEXTBLOCK_Instructions.Text = MIREVEXLocalizer.TranslateString("RetrieveSetupInstructions");
                this.Title = MIREVEXLocalizer.TranslateString("RetrieveSetupTitle");
            }
            else
            {
                TEXTBLOCK_Instructions.Text = MIREVEXLocalizer.TranslateString("SendSetupInstructions");
                this.Title = MIREVEXLocalizer.TranslateString("SendSetupTitle");
                // Only send mode enables Finished here. Retrieve mode leaves the button as the
                // window defines it, because a completed read closes the dialog itself.
                BUTTON_Finished.IsEnabled = true;
            }

            _callerStatusListBox = callerStatusListBox;
        }

        
        /// <summary>
        /// Called when a new handshake starts, so the text of an earlier failure does not linger.
        /// </summary>
        private void ClearErrorMessage()
        {
            this.TEXTBLOCK_ErrorMessage.Text = string.Empty;
        }


        /// <summary>
        /// Shows the failure text and enables Finished so the user can leave. _ourJobHereIsDone is
        /// not changed, so the dialog then closes with false unless the job had already completed.
        /// </summary>
        private void DisplayErrorMessage(string msg)
        {
            this.TEXTBLOCK_ErrorMessage.Text = msg;

            this.BUTTON_Finished.IsEnabled = true;
        }


        /// <summary>
        /// Progress for the outgoing setup in send mode. On the final packet the job is marked done
        /// and Finished is enabled, but the dialog stays open until the user clicks it.
        /// </summary>
        void _noisePro_PacketTransmitted(int currentPacket, int packetSize, int estimatedTotalBytes, bool finalPacket,
        NoiseProComm.AsyncMessageType msgType)
        {
            try
            {                
                PROGRESSBAR_IO.Maximum = estimatedTotalBytes;
                PROGRESSBAR_IO.Minimum = 0;

                // Packets are counted from zero, hence the +1. The estimate can be smaller than a
                // whole number of packets, so the value is clamped. Example: packet 2 of size 64
                // with 150 estimated bytes gives 192, shown as 150.
                int bytesTransmitted = ((currentPacket + 1) * packetSize);
                if (bytesTransmitted > estimatedTotalBytes) bytesTransmitted = estimatedTotalBytes;
                PROGRESSBAR_IO.Value = bytesTransmitted;

                if (finalPacket)
                {
                    this._working = false;                    
                    this.BUTTON_Finished.IsEnabled = true;
                    // Clears the device text, so ConnectedDeviceId returns an empty string after a
                    // finished send.
                    this.LABEL_ConnectedDevice.Content = string.Empty;
                    this._ourJobHereIsDone = true;                    
                }
            }
            catch (Exception ex)
            {
                _working = false;
                DisplayErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// Progress for incoming data. The final packet completes the read of the device's setup
        /// that both modes start with.
        /// </summary>
        void _noisePro_PacketReceived(int currentPacket, int packetSize, int estimatedTotalBytes, bool finalPacket, 
            NoiseProComm.AsyncMessageType msgType)
        {
            try
            {
                PROGRESSBAR_IO.Maximum = estimatedTotalBytes;
                PROGRESSBAR_IO.Minimum = 0;

                int bytesReceived = ((currentPacket + 1) * packetSize);
                // Same clamp as in the transmit handler, so the bar never passes its maximum.
                if (bytesReceived > estimatedTotalBytes) bytesReceived = estimatedTotalBytes;
                PROGRESSBAR_IO.Value = bytesReceived;

                if (finalPacket)
                {
                    // In retrieve mode the flags are set before BUTTON_Finished_Click, because
                    // that call turns _ourJobHereIsDone into the DialogResult, which closes the
                    // window with true.
                    if (_ioMode == NoiseProIOMode.RetrieveSetup)
                    {
                        LoadConfiguration();
                        this._ourJobHereIsDone = true;
                        this._working = false;
                        BUTTON_Finished_Click(null, null);
                    }
                    else
                    {
                        // In send mode the device's own setup is the base. Every field that
                        // PrepareFromConfiguration does not write, including user setups not
                        // marked SendToDevice, goes back unchanged.
                        TransmitSetupReader msg = new TransmitSetupReader(_noisePro.GetRawData);

                        Setup newSetup = msg.SetupStruct;

                        int deviceId = msg.GetDeviceId();

                        PrepareFromConfiguration(ref newSetup);

                        // Progress and completion of this transmission arrive through
                        // _noisePro_PacketTransmitted.
                        _noisePro.SendSetup(newSetup);
                    }
                }
            }
            catch (Exception ex)
            {
                _working = false;
                DisplayErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// Ends the job on a failure reported by the comm object; the message is shown and Finished
        /// is enabled.
        /// </summary>
        void _noisePro_PacketDataFailure(string msg, NoiseProComm.AsyncMessageType msgType)
        {
            _working = false;
            DisplayErrorMessage(msg);
        }


        /// <summary>
        /// Drives the handshake. A Null-type message carrying a response text starts the job. A
        /// ClearUnitData message while working is the step that follows ClearUnit in send mode for
        /// base and DL models.
        /// </summary>
        void _noisePro_NoiseProMessageReceived(RxQElement msg)
        {
            try
            {
                if ((msg.Id == (int)NoiseProMessageType.Null) && (msg.ResponseMessage != null))
                {
                    ClearErrorMessage();
                    PROGRESSBAR_IO.Value = 0;
                    // Set before the model checks, so a model mismatch in send mode can cancel the
                    // job by clearing it again.
                    _working = true;

                    this.BUTTON_Finished.IsEnabled = false;
                    // The response text identifies the device and is also what ConnectedDeviceId
                    // returns.
                    this.LABEL_ConnectedDevice.Content = msg.ResponseMessage;
                    
                    // Sent on every accepted handshake before the model check; the matching
                    // RequestWakeUp follows only if the job is still running afterwards.
                    _noisePro.RequestKeepQuiet();

                    if (_ioMode == NoiseProIOMode.RetrieveSetup)
                    {
                        // Only the response prefix decides the model. An unmatched prefix leaves
                        // _currentModel as it was and sends no ModelSelectedCommand.
                        if (msg.ResponseMessage.StartsWith("NP"))
                        {
                            _currentModel = DeviceModelTypes.NoisePro;
                            _mediator.SendMessage(new ModelSelectedCommand("NoisePro"));
                        }
                        else if (msg.ResponseMessage.StartsWith("NL"))
                        {
                            _currentModel = DeviceModelTypes.NoisePro_DL;
                            _mediator.SendMessage(new ModelSelectedCommand("NoisePro DL"));
                        }
                        else if (msg.ResponseMessage.StartsWith("NX"))
                        {
                            _currentModel = DeviceModelTypes.NoisePro_DLX;
                            _mediator.SendMessage(new ModelSelectedCommand("NoisePro DLX"));
                        }
                        else if (msg.ResponseMessage.StartsWith("NN"))
                        {
                            _currentModel = DeviceModelTypes.NoisePro_DLX_1;
                            _mediator.SendMessage(new ModelSelectedCommand("NoisePro DLX-1"));
                        }
                    }
                    else // Send ...
                    {
                        // Here an unmatched prefix is taken as NoisePro_DLX_1. Example: the caller
                        // expects NoisePro_DLX and the response starts with "NL", so modelType is
                        // NoisePro_DL, the job is cancelled, and the message names NoisePro DLX.
                        DeviceModelTypes modelType = DeviceModelTypes.NoisePro_DLX_1;
                    
                        if (msg.ResponseMessage.StartsWith("NP"))
                            modelType = DeviceModelTypes.NoisePro;
                        else if (msg.ResponseMessage.StartsWith("NL"))
                            modelType = DeviceModelTypes.NoisePro_DL;
                        else if (msg.ResponseMessage.StartsWith("NX"))
                            modelType = DeviceModelTypes.NoisePro_DLX;
                        else if (msg.ResponseMessage.StartsWith("NN"))
                            modelType = DeviceModelTypes.NoisePro_DLX_1;

                        if (modelType != _currentModel)
                        {
                            _working = false;
                            
                            // Holds the DLX-1 text for the default branch. The base NoisePro
                            // branch uses its own message without a placeholder.
                            string modelDescriptor = "NoisePro DLX-1";
                            switch (_currentModel)
                            {
                                case DeviceModelTypes.NoisePro:
                                    modelDescriptor = "NoisePro";
                                    // Send Setup failed! The connected instrument is not a base model NoisePro.
                                    DisplayErrorMessage(MIREVEXLocalizer.TranslateString("Send setup failed! The connected instrument is not a base model NoisePro."));
                                    break;
                                case DeviceModelTypes.NoisePro_DL:
                                    modelDescriptor = "NoisePro DL";
                                    // Send Setup failed! The connected instrument is not a NoisePro DL.
                                    DisplayErrorMessage(string.Format(MIREVEXLocalizer.TranslateString("Send setup failed! The connected instrument is not a {0}."), modelDescriptor));
                                    break;
                                case DeviceModelTypes.NoisePro_DLX:
                                    modelDescriptor = "NoisePro DLX";
                                    // Send Setup failed! The connected instrument is not a NoisePro DLX.
                                    DisplayErrorMessage(string.Format(MIREVEXLocalizer.TranslateString("Send setup failed! The connected instrument is not a {0}."), modelDescriptor));
                                    break;
                                default:
                                    // Send Setup failed! The connected instrument is not a NoisePro DLX-1.
                                    DisplayErrorMessage(string.Format(MIREVEXLocalizer.TranslateString("Send setup failed! The connected instrument is not a {0}."), modelDescriptor));
                                    break;
                                
                            }

                        }
                    }

                    // Still false after a mismatch, so no wake-up or setup request goes to the
                    // wrong instrument.
                    if (_working)
                    {
                        _noisePro.RequestWakeUp(msg.ResponseMessage);
                        
                        // When sending, base and DL models are cleared first; their setup request
                        // follows once ClearUnitData comes back, below. Every other case asks for
                        // the setup at once.
                        if (_ioMode == NoiseProIOMode.SendSetup && 
                            (_currentModel == DeviceModelTypes.NoisePro || _currentModel == DeviceModelTypes.NoisePro_DL))
                            _noisePro.ClearUnit(msg.ResponseMessage);
                        else
                            _noisePro.GetSetupInfo();
                    }
                }
                else if ((_working) && (msg.MessageType == NoiseProMessageType.ClearUnitData))
                {
                    // Second step of the send sequence for base and DL models, after ClearUnit.
                    _noisePro.GetSetupInfo();
                }
            }
            catch (Exception ex)
            {
                // Exceptions are traced and shown, and the job is cancelled.
                ExTrace.ShowException(ex);
                _working = false;
                DisplayErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// Public close for callers; any error while closing is swallowed.
        /// </summary>
        public void CloseComm()
        {
            try
            {
                if (_noisePro.Online) _noisePro.Close();
            }
            catch { }
        }


        /// <summary>
        /// Closes the port whenever the window closes, including after DialogResult is set. Errors
        /// go to the error text rather than to the caller.
        /// </summary>
        private void NoiseProSetupIOForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (_noisePro.Online) _noisePro.Close();
            }
            catch (Exception ex)
            {
                DisplayErrorMessage(ex.Message);
            }
        }


        /// <summary>
        /// Text of the connected-device label: the handshake response while a job runs, and empty
        /// after a completed send.
        /// </summary>
        public string ConnectedDeviceId
        {
            get { return LABEL_ConnectedDevice.Content.ToString(); }
        }
        

        /// <summary>
        /// Opens the port if needed and then sends RequestKeepQuiet. Returns false and shows the
        /// message when either step throws.
        /// </summary>
        private bool OpenNoiseProCommPort()
        {
            bool _isOpen = false;

            try
            {
                if (!_noisePro.Online) _noisePro.Open();
                
                _noisePro.RequestKeepQuiet();

                _isOpen = true;
            }
            catch (Exception ex)
            {
                DisplayErrorMessage(ex.Message);
            }

            return _isOpen;
        }

        /// <summary>
        /// Copies the setup just received into Configuration: the four user setups, dosimeter
        /// assignments, logging, display, trigger, security, print and auto-on settings. Its
        /// scalings are the reverse of those in PrepareFromConfiguration.
        /// </summary>
        private void LoadConfiguration()
        {
            // Parses the raw bytes the comm object collected, the same way as the send path does.
            TransmitSetupReader msg = new TransmitSetupReader(_noisePro.GetRawData);

            int deviceId = msg.GetDeviceId();

            // Each user setup object is taken from the configuration and filled from the matching
            // name and custom setup on the device.
            NoiseProSetupData userOne = Configuration.GetSetupData(DosimeterSetting.User_1);
            GetUserSettings(userOne, msg.SetupStruct.CustomSetupName1.ToString(), msg.SetupStruct.CustomSetup1);

            NoiseProSetupData userTwo = Configuration.GetSetupData(DosimeterSetting.User_2);
            GetUserSettings(userTwo, msg.SetupStruct.CustomSetupName2.ToString(), msg.SetupStruct.CustomSetup2);

            NoiseProSetupData userThree = Configuration.GetSetupData(DosimeterSetting.User_3);
            GetUserSettings(userThree, msg.SetupStruct.CustomSetupName3.ToString(), msg.SetupStruct.CustomSetup3);

            NoiseProSetupData userFour = Configuration.GetSetupData(DosimeterSetting.User_4);
            GetUserSettings(userFour, msg.SetupStruct.CustomSetupName4.ToString(), msg.SetupStruct.CustomSetup4);

            // Enum.ToObject does not validate, so a device byte with no matching DosimeterSetting
            // name is kept as an unnamed enum value.
            Configuration.Dosimeter1Setting = (DosimeterSetting)Enum.ToObject(typeof(DosimeterSetting), msg.SetupStruct.meterSetup.meter0);
            Configuration.Dosimeter2Setting = (DosimeterSetting)Enum.ToObject(typeof(DosimeterSetting), msg.SetupStruct.meterSetup.meter1);
            Configuration.Dosimeter3Setting = (DosimeterSetting)Enum.ToObject(typeof(DosimeterSetting), msg.SetupStruct.meterSetup.meter2);
            Configuration.Dosimeter4Setting = (DosimeterSetting)Enum.ToObject(typeof(DosimeterSetting), msg.SetupStruct.meterSetup.meter3);

            // The device stores seconds, and integer division keeps whole hours: 28800 becomes 8,
            // and 30000 also becomes 8.
            Configuration.LogDataSettings.ProjectedTimeHours = (int)(msg.SetupStruct.instSetupEx.projTimeForDoseLEP.LittleEndian / 3600);

            // The logging interval is read only for DLX and DLX-1; for other models the
            // configuration keeps its existing value.
            if ((this._currentModel == DeviceModelTypes.NoisePro_DLX) || (this._currentModel == DeviceModelTypes.NoisePro_DLX_1 ))
                Configuration.LogDataSettings.LoggingIntervalSeconds = (int)msg.SetupStruct.instSetupEx.loggingInterval.LittleEndian;                 

            Configuration.LogDataSettings.LogDosimeter1Lavg = msg.SetupStruct.instSetupEx.LogDosimeter1Lavg;
            Configuration.LogDataSettings.LogDosimeter2Lavg = msg.SetupStruct.instSetupEx.LogDosimeter2Lavg;
            Configuration.LogDataSettings.LogDosimeter3Lavg = msg.SetupStruct.instSetupEx.LogDosimeter3Lavg;
            Configuration.LogDataSettings.LogDosimeter4Lavg = msg.SetupStruct.instSetupEx.LogDosimeter4Lavg;
            Configuration.LogDataSettings.LogSlowLmax = msg.SetupStruct.instSetupEx.LogSlowLmax;
            Configuration.LogDataSettings.LogFastLmax = msg.SetupStruct.instSetupEx.LogFastLmax;
            Configuration.LogDataSettings.LogSlowLmin = msg.SetupStruct.instSetupEx.LogSlowLmin;
            Configuration.LogDataSettings.LogFastLmin = msg.SetupStruct.instSetupEx.LogFastLmin;
            Configuration.LogDataSettings.LogLPeak = msg.SetupStruct.instSetupEx.LogLPeak;
            Configuration.LogDataSettings.LogSlowCeilingExceedance = msg.SetupStruct.instSetupEx.LogSlowCeilingExceedance;
            Configuration.LogDataSettings.LogFastCeilingExceedance = msg.SetupStruct.instSetupEx.LogFastCeilingExceedance;

            // Device levels are in tenths of a dB, so 1155 becomes 115 after the integer division.
            Configuration.LogDataSettings.SlowCeilingLimitDb = (int)msg.SetupStruct.instSetupEx.intervalSlowCeilingLevel.LittleEndian / 10;
            Configuration.LogDataSettings.FastCeilingLimitDb = (int)msg.SetupStruct.instSetupEx.intervalFastCeilingLevel.LittleEndian / 10;

            Configuration.DisplaySettings.Contrast = msg.SetupStruct.Contrast;
            Configuration.DisplaySettings.Backlight = msg.SetupStruct.menuState.Backlight;
            Configuration.DisplaySettings.Language = msg.SetupStruct.menuState.Language;
            Configuration.DisplaySettings.Descriptor = msg.SetupStruct.menuState.Descriptor;
            

            Configuration.VibrationSettings.OverallTwaTriggerEnabled = msg.SetupStruct.instSetupEx.TwaTriggerEnabled;            
            Configuration.VibrationSettings.TwaTrigger = msg.SetupStruct.instSetupEx.TwaTriggerValue;    
            Configuration.VibrationSettings.IntervalLavgTriggerEnabled = msg.SetupStruct.instSetupEx.LavgTriggerEnabled;
            Configuration.VibrationSettings.IntervalLavgTrigger = msg.SetupStruct.instSetupEx.LavgTriggerValue;

            Configuration.SecuritySettings.SecureRunModeEnabled = msg.SetupStruct.securityStatus.SecureRunModeEnabled;
            Configuration.SecuritySettings.SecureRunCode = msg.SetupStruct.securityCode1.DecryptedCode; 

            Configuration.SecuritySettings.SecureSetupModeEnabled = msg.SetupStruct.securityStatus.SecureSetupModeEnabled;
            Configuration.SecuritySettings.SecureSetupCode = msg.SetupStruct.securityCode2.DecryptedCode;

            Configuration.PrintSettings.PrintDosimeter1 = msg.SetupStruct.printSetup.PrintDosimeter1;
            Configuration.PrintSettings.PrintDosimeter2 = msg.SetupStruct.printSetup.PrintDosimeter2;
            Configuration.PrintSettings.PrintDosimeter3 = msg.SetupStruct.printSetup.PrintDosimeter3;
            Configuration.PrintSettings.PrintDosimeter4 = msg.SetupStruct.printSetup.PrintDosimeter4;
            Configuration.PrintSettings.PrintLogging = msg.SetupStruct.printSetup.PrintLogging;

            // The device holds a 12-hour flag and the configuration a 24-hour flag, so the value
            // is inverted.
            Configuration.AutoOn.TimeFormat24Hour = !msg.SetupStruct.alarmSetup.Is12HourFormat;
            Configuration.AutoOn.AutoRunEnabled = msg.SetupStruct.alarmSetup.AutoRunEnabled;
            // Weekdays come only from the first day-of-week alarm; PrepareFromConfiguration writes
            // the same set to both.
            Configuration.AutoOn.DaysOfWeekRunMode.WeekDays = msg.SetupStruct.alarmSetup.dowAlarm1.DayOfWeek;
            Configuration.AutoOn.RunMode = msg.SetupStruct.alarmSetup.RunMode;

            // Each of the four date alarms gives hour, minute, month, day and a duration in
            // seconds.
            DateAlarm alarm = msg.SetupStruct.alarmSetup.alarm1;
            // Only a status of exactly 1 counts as enabled; any other value reads as disabled.
            Configuration.AutoOn.DateRunMode.AutoRun1Enabled = (alarm.status == 1);
            Configuration.AutoOn.DateRunMode.AutoRun1StartTime.Set(alarm.hour, alarm.minute);
            Configuration.AutoOn.DateRunMode.AutoRun1StartDate.Set(alarm.month, alarm.day);
            Configuration.AutoOn.DateRunMode.AutoRun1Duration.Set(alarm.alarmSeconds.LittleEndian);

            alarm = msg.SetupStruct.alarmSetup.alarm2;
            Configuration.AutoOn.DateRunMode.AutoRun2Enabled = (alarm.status == 1);
            Configuration.AutoOn.DateRunMode.AutoRun2StartTime.Set(alarm.hour, alarm.minute);
            Configuration.AutoOn.DateRunMode.AutoRun2StartDate.Set(alarm.month, alarm.day);
            Configuration.AutoOn.DateRunMode.AutoRun2Duration.Set(alarm.alarmSeconds.LittleEndian);

            alarm = msg.SetupStruct.alarmSetup.alarm3;
            Configuration.AutoOn.DateRunMode.AutoRun3Enabled = (alarm.status == 1);
            Configuration.AutoOn.DateRunMode.AutoRun3StartTime.Set(alarm.hour, alarm.minute);
            Configuration.AutoOn.DateRunMode.AutoRun3StartDate.Set(alarm.month, alarm.day);
            Configuration.AutoOn.DateRunMode.AutoRun3Duration.Set(alarm.alarmSeconds.LittleEndian);

            alarm = msg.SetupStruct.alarmSetup.alarm4;
            Configuration.AutoOn.DateRunMode.AutoRun4Enabled = (alarm.status == 1);
            Configuration.AutoOn.DateRunMode.AutoRun4StartTime.Set(alarm.hour, alarm.minute);
            Configuration.AutoOn.DateRunMode.AutoRun4StartDate.Set(alarm.month, alarm.day);
            Configuration.AutoOn.DateRunMode.AutoRun4Duration.Set(alarm.alarmSeconds.LittleEndian);

            DayOfWeekAlarm dowAlarm = msg.SetupStruct.alarmSetup.dowAlarm1;
            Configuration.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled = (dowAlarm.status == 1);
            Configuration.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Set(dowAlarm.hour, dowAlarm.min);
            Configuration.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.Set(dowAlarm.alarmSeconds.LittleEndian);
            dowAlarm = msg.SetupStruct.alarmSetup.dowAlarm2;
            Configuration.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled = (dowAlarm.status == 1);
            Configuration.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Set(dowAlarm.hour, dowAlarm.min);
            Configuration.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.Set(dowAlarm.alarmSeconds.LittleEndian);

            // The timed run uses the same rule: only 1 enables it.
            Configuration.AutoOn.TimedRunMode.AutoRun1Enabled = (msg.SetupStruct.alarmSetup.timedRun == 1);
            Configuration.AutoOn.TimedRunMode.AutoRun1Duration.Set(msg.SetupStruct.alarmSetup.runTimeSeconds.LittleEndian);

        }


        /// <summary>
        /// Writes Configuration into the setup read from the device. The setup is passed by ref, so
        /// these assignments reach the value the caller then sends. User setups are written only
        /// when marked SendToDevice; every other field below is written each time.
        /// </summary>
        private void PrepareFromConfiguration(ref Setup newSetup)
        {
            newSetup.meterSetup.meter0 = (byte)Configuration.Dosimeter1Setting;
            newSetup.meterSetup.meter1 = (byte)Configuration.Dosimeter2Setting;
            newSetup.meterSetup.meter2 = (byte)Configuration.Dosimeter3Setting;
            newSetup.meterSetup.meter3 = (byte)Configuration.Dosimeter4Setting;

            NoiseProSetupData userOne = Configuration.GetSetupData(DosimeterSetting.User_1);
            // A disabled threshold or alert level is sent as 0, which GetUserSettings reads back
            // as disabled.
            if (userOne.SendToDevice)
            {
                newSetup.CustomSetupName1.SetString(Configuration.GetSetupData(DosimeterSetting.User_1).SetupName);
                newSetup.CustomSetup1.TH = (byte)(userOne.ThresholdEnabled ? userOne.Threshold : 0);
                newSetup.CustomSetup1.EX = (byte)userOne.ExchangeRate;
                newSetup.CustomSetup1.UL = (byte)userOne.UpperLimit;
                newSetup.CustomSetup1.CL = (byte)userOne.CiterionLevel;
                newSetup.CustomSetup1.CT = (byte)userOne.CriterionTime;
                newSetup.CustomSetup1.AL1 = (byte)(userOne.AlertLevel1Enabled ? userOne.AlertLevel1 : 0);
                newSetup.CustomSetup1.AL2 = (byte)(userOne.AlertLevel2Enabled ? userOne.AlertLevel2 : 0);
                newSetup.CustomSetup1.ResponseSetting = userOne.Response;
                newSetup.CustomSetup1.Range = userOne.Range;
                newSetup.CustomSetup1.SetRMS_PeakWeighting(userOne.RmsWeighting, userOne.PeakWeighting);
            }

            NoiseProSetupData userTwo = Configuration.GetSetupData(DosimeterSetting.User_2);
            if (userTwo.SendToDevice)
            {
                newSetup.CustomSetupName2.SetString(Configuration.GetSetupData(DosimeterSetting.User_2).SetupName);
                newSetup.CustomSetup2.TH = (byte)(userTwo.ThresholdEnabled ? userTwo.Threshold : 0);
                newSetup.CustomSetup2.EX = (byte)userTwo.ExchangeRate;
                newSetup.CustomSetup2.UL = (byte)userTwo.UpperLimit;
                newSetup.CustomSetup2.CL = (byte)userTwo.CiterionLevel;
                newSetup.CustomSetup2.CT = (byte)userTwo.CriterionTime;
                newSetup.CustomSetup2.AL1 = (byte)(userTwo.AlertLevel1Enabled ? userTwo.AlertLevel1 : 0);
                newSetup.CustomSetup2.AL2 = (byte)(userTwo.AlertLevel2Enabled ? userTwo.AlertLevel2 : 0);
                newSetup.CustomSetup2.ResponseSetting = userTwo.Response;
                newSetup.CustomSetup2.Range = userTwo.Range;
                newSetup.CustomSetup2.SetRMS_PeakWeighting(userTwo.RmsWeighting, userTwo.PeakWeighting);
            }

            NoiseProSetupData userThree = Configuration.GetSetupData(DosimeterSetting.User_3);
            if (userThree.SendToDevice)
            {
                newSetup.CustomSetupName3.SetString(Configuration.GetSetupData(DosimeterSetting.User_3).SetupName);
                newSetup.CustomSetup3.TH = (byte)(userThree.ThresholdEnabled ? userThree.Threshold : 0);
                newSetup.CustomSetup3.EX = (byte)userThree.ExchangeRate;
                newSetup.CustomSetup3.UL = (byte)userThree.UpperLimit;
                newSetup.CustomSetup3.CL = (byte)userThree.CiterionLevel;
                newSetup.CustomSetup3.CT = (byte)userThree.CriterionTime;
                newSetup.CustomSetup3.AL1 = (byte)(userThree.AlertLevel1Enabled ? userThree.AlertLevel1 : 0);
                newSetup.CustomSetup3.AL2 = (byte)(userThree.AlertLevel2Enabled ? userThree.AlertLevel2 : 0);
                newSetup.CustomSetup3.ResponseSetting = userThree.Response;
                newSetup.CustomSetup3.Range = userThree.Range;
                newSetup.CustomSetup3.SetRMS_PeakWeighting(userThree.RmsWeighting, userThree.PeakWeighting);
            }

            NoiseProSetupData userFour = Configuration.GetSetupData(DosimeterSetting.User_4);
            if (userFour.SendToDevice)
            {
                newSetup.CustomSetupName4.SetString(Configuration.GetSetupData(DosimeterSetting.User_4).SetupName);
                newSetup.CustomSetup4.TH = (byte)(userFour.ThresholdEnabled ? userFour.Threshold : 0);
                newSetup.CustomSetup4.EX = (byte)userFour.ExchangeRate;
                newSetup.CustomSetup4.UL = (byte)userFour.UpperLimit;
                newSetup.CustomSetup4.CL = (byte)userFour.CiterionLevel;
                newSetup.CustomSetup4.CT = (byte)userFour.CriterionTime;
                newSetup.CustomSetup4.AL1 = (byte)(userFour.AlertLevel1Enabled ? userFour.AlertLevel1 : 0);
                newSetup.CustomSetup4.AL2 = (byte)(userFour.AlertLevel2Enabled ? userFour.AlertLevel2 : 0);
                newSetup.CustomSetup4.ResponseSetting = userFour.Response;
                newSetup.CustomSetup4.Range = userFour.Range;
                newSetup.CustomSetup4.SetRMS_PeakWeighting(userFour.RmsWeighting, userFour.PeakWeighting);
            }
            
            // The inverse of the 24-hour flag, as in LoadConfiguration.
            newSetup.alarmSetup.Is12HourFormat = !Configuration.AutoOn.TimeFormat24Hour;
            newSetup.alarmSetup.AutoRunEnabled = Configuration.AutoOn.AutoRunEnabled;

            newSetup.alarmSetup.dowAlarm1.DayOfWeek = Configuration.AutoOn.DaysOfWeekRunMode.WeekDays;
            // Both day-of-week alarms share one weekday set, copied from the first.
            newSetup.alarmSetup.dowAlarm2.DayOfWeek = newSetup.alarmSetup.dowAlarm1.DayOfWeek;
            newSetup.alarmSetup.RunMode = Configuration.AutoOn.RunMode;

            // Enabled becomes status 1 and disabled becomes 0, matching the check in
            // LoadConfiguration.
            newSetup.alarmSetup.alarm1.status = (byte)(Configuration.AutoOn.DateRunMode.AutoRun1Enabled ? 1 : 0);
            newSetup.alarmSetup.alarm1.hour = (byte)Configuration.AutoOn.DateRunMode.AutoRun1StartTime.Hour;
            newSetup.alarmSetup.alarm1.minute = (byte)Configuration.AutoOn.DateRunMode.AutoRun1StartTime.Minute;
            newSetup.alarmSetup.alarm1.month = (byte)Configuration.AutoOn.DateRunMode.AutoRun1StartDate.Month;
            newSetup.alarmSetup.alarm1.day = (byte)Configuration.AutoOn.DateRunMode.AutoRun1StartDate.Day;
            newSetup.alarmSetup.alarm1.alarmSeconds.SetValue(Configuration.AutoOn.DateRunMode.AutoRun1Duration.TotalSeconds);

            newSetup.alarmSetup.alarm2.status = (byte)(Configuration.AutoOn.DateRunMode.AutoRun2Enabled ? 1 : 0);
            newSetup.alarmSetup.alarm2.hour = (byte)Configuration.AutoOn.DateRunMode.AutoRun2StartTime.Hour;
            newSetup.alarmSetup.alarm2.minute = (byte)Configuration.AutoOn.DateRunMode.AutoRun2StartTime.Minute;
            newSetup.alarmSetup.alarm2.month = (byte)Configuration.AutoOn.DateRunMode.AutoRun2StartDate.Month;
            newSetup.alarmSetup.alarm2.day = (byte)Configuration.AutoOn.DateRunMode.AutoRun2StartDate.Day;
            newSetup.alarmSetup.alarm2.alarmSeconds.SetValue(Configuration.AutoOn.DateRunMode.AutoRun2Duration.TotalSeconds);

            newSetup.alarmSetup.alarm3.status = (byte)(Configuration.AutoOn.DateRunMode.AutoRun3Enabled ? 1 : 0);
            newSetup.alarmSetup.alarm3.hour = (byte)Configuration.AutoOn.DateRunMode.AutoRun3StartTime.Hour;
            newSetup.alarmSetup.alarm3.minute = (byte)Configuration.AutoOn.DateRunMode.AutoRun3StartTime.Minute;
            newSetup.alarmSetup.alarm3.month = (byte)Configuration.AutoOn.DateRunMode.AutoRun3StartDate.Month;
            newSetup.alarmSetup.alarm3.day = (byte)Configuration.AutoOn.DateRunMode.AutoRun3StartDate.Day;
            newSetup.alarmSetup.alarm3.alarmSeconds.SetValue(Configuration.AutoOn.DateRunMode.AutoRun3Duration.TotalSeconds);

            newSetup.alarmSetup.alarm4.status = (byte)(Configuration.AutoOn.DateRunMode.AutoRun4Enabled ? 1 : 0);
            newSetup.alarmSetup.alarm4.hour = (byte)Configuration.AutoOn.DateRunMode.AutoRun4StartTime.Hour;
            newSetup.alarmSetup.alarm4.minute = (byte)Configuration.AutoOn.DateRunMode.AutoRun4StartTime.Minute;
            newSetup.alarmSetup.alarm4.month = (byte)Configuration.AutoOn.DateRunMode.AutoRun4StartDate.Month;
            newSetup.alarmSetup.alarm4.day = (byte)Configuration.AutoOn.DateRunMode.AutoRun4StartDate.Day;
            newSetup.alarmSetup.alarm4.alarmSeconds.SetValue(Configuration.AutoOn.DateRunMode.AutoRun4Duration.TotalSeconds);

            newSetup.alarmSetup.dowAlarm1.status = (byte)(Configuration.AutoOn.DaysOfWeekRunMode.AutoRun1Enabled ? 1 : 0);
            newSetup.alarmSetup.dowAlarm1.hour = (byte)Configuration.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Hour;
            newSetup.alarmSetup.dowAlarm1.min = (byte)Configuration.AutoOn.DaysOfWeekRunMode.AutoRun1StartTime.Minute;
            newSetup.alarmSetup.dowAlarm1.alarmSeconds.SetValue(Configuration.AutoOn.DaysOfWeekRunMode.AutoRun1Duration.TotalSeconds);

            newSetup.alarmSetup.dowAlarm2.status 
                = (byte)(Configuration.AutoOn.DaysOfWeekRunMode.AutoRun2Enabled ? 1 : 0);
            newSetup.alarmSetup.dowAlarm2.hour = (byte)Configuration.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Hour;
            newSetup.alarmSetup.dowAlarm2.min = (byte)Configuration.AutoOn.DaysOfWeekRunMode.AutoRun2StartTime.Minute;
            newSetup.alarmSetup.dowAlarm2.alarmSeconds.SetValue(Configuration.AutoOn.DaysOfWeekRunMode.AutoRun2Duration.TotalSeconds);

            newSetup.alarmSetup.timedRun = (byte)(Configuration.AutoOn.TimedRunMode.AutoRun1Enabled ? 1 : 0);
            newSetup.alarmSetup.runTimeSeconds.SetValue(Configuration.AutoOn.TimedRunMode.AutoRun1Duration.TotalSeconds);

            // Hours go back to seconds for the device, so 8 hours gives 28800, cast to ushort.
            newSetup.instSetupEx.projTimeForDoseLEP.SetValue(
                (ushort)(Configuration.LogDataSettings.ProjectedTimeHours * 3600));
            // Written for every model, while LoadConfiguration reads it back only for DLX and
            // DLX-1.
            newSetup.instSetupEx.loggingInterval.SetValue((ushort)Configuration.LogDataSettings.LoggingIntervalSeconds);

            newSetup.instSetupEx.LogDosimeter1Lavg = Configuration.LogDataSettings.LogDosimeter1Lavg;
            newSetup.instSetupEx.LogDosimeter2Lavg = Configuration.LogDataSettings.LogDosimeter2Lavg;
            newSetup.instSetupEx.LogDosimeter3Lavg = Configuration.LogDataSettings.LogDosimeter3Lavg;
            newSetup.instSetupEx.LogDosimeter4Lavg = Configuration.LogDataSettings.LogDosimeter4Lavg;
            newSetup.instSetupEx.LogSlowLmax = Configuration.LogDataSettings.LogSlowLmax;
            newSetup.instSetupEx.LogFastLmax = Configuration.LogDataSettings.LogFastLmax;
            newSetup.instSetupEx.LogSlowLmin = Configuration.LogDataSettings.LogSlowLmin;
            newSetup.instSetupEx.LogFastLmin = Configuration.LogDataSettings.LogFastLmin;
            newSetup.instSetupEx.LogLPeak = Configuration.LogDataSettings.LogLPeak;
            newSetup.instSetupEx.LogSlowCeilingExceedance = Configuration.LogDataSettings.LogSlowCeilingExceedance;
            newSetup.instSetupEx.LogFastCeilingExceedance = Configuration.LogDataSettings.LogFastCeilingExceedance;

            // dB go back to tenths of a dB, so 115 becomes 1150.
            newSetup.instSetupEx.intervalSlowCeilingLevel.SetValue((ushort)(Configuration.LogDataSettings.SlowCeilingLimitDb * 10));
            newSetup.instSetupEx.intervalFastCeilingLevel.SetValue((ushort)(Configuration.LogDataSettings.FastCeilingLimitDb * 10));

            // Display and trigger values are narrowed to bytes for the device fields.
            newSetup.Contrast = (byte)Configuration.DisplaySettings.Contrast;
            newSetup.menuState.Backlight = Configuration.DisplaySettings.Backlight;
            newSetup.menuState.Language = Configuration.DisplaySettings.Language;
            newSetup.menuState.Descriptor = Configuration.DisplaySettings.Descriptor;

            newSetup.instSetupEx.TwaTriggerEnabled = Configuration.VibrationSettings.OverallTwaTriggerEnabled;
            newSetup.instSetupEx.TwaTriggerValue = (byte)Configuration.VibrationSettings.TwaTrigger;
            newSetup.instSetupEx.LavgTriggerEnabled = Configuration.VibrationSettings.IntervalLavgTriggerEnabled;
            newSetup.instSetupEx.LavgTriggerValue = (byte)Configuration.VibrationSettings.IntervalLavgTrigger;
            
            newSetup.printSetup.PrintDosimeter1 = Configuration.PrintSettings.PrintDosimeter1;
            newSetup.printSetup.PrintDosimeter2 = Configuration.PrintSettings.PrintDosimeter2;
            newSetup.printSetup.PrintDosimeter3 = Configuration.PrintSettings.PrintDosimeter3;
            newSetup.printSetup.PrintDosimeter4 = Configuration.PrintSettings.PrintDosimeter4;
            newSetup.printSetup.PrintLogging = Configuration.PrintSettings.PrintLogging;
            
            newSetup.securityStatus.SecureRunModeEnabled = Configuration.SecuritySettings.SecureRunModeEnabled;
            // The run and setup codes go through DecryptedCode, the same property
            // LoadConfiguration reads.
            newSetup.securityCode1.DecryptedCode = Configuration.SecuritySettings.SecureRunCode;
            newSetup.securityStatus.SecureSetupModeEnabled = Configuration.SecuritySettings.SecureSetupModeEnabled;
            newSetup.securityCode2.DecryptedCode = Configuration.SecuritySettings.SecureSetupCode;
        }


        /// <summary>
        /// Fills one user setup from the device's custom setup. A zero threshold or alert level
        /// means disabled, and the stored level then falls back to 40. Example: TH = 0 gives
        /// ThresholdEnabled false and Threshold 40, while TH = 85 gives true and 85.
        /// </summary>
        private void GetUserSettings(NoiseProSetupData data, string setupName, CustomSetup customSetup)
        {
            data.SetupName = setupName;
            data.ThresholdEnabled = customSetup.TH == 0 ? false : true;
            data.Threshold = data.ThresholdEnabled ? customSetup.TH : 40;
            data.ExchangeRate = customSetup.EX;
            data.UpperLimit = customSetup.UL;
            data.CiterionLevel = customSetup.CL;
            data.CriterionTime = customSetup.CT;
            data.AlertLevel1Enabled = customSetup.AL1 == 0 ? false : true;
            data.AlertLevel1 = data.AlertLevel1Enabled ? customSetup.AL1 : 40;
            data.AlertLevel2Enabled = customSetup.AL2 == 0 ? false : true;
            data.AlertLevel2 = data.AlertLevel2Enabled ? customSetup.AL2 : 40;
            data.Response = customSetup.ResponseSetting;
            data.Range = customSetup.Range;
            data.RmsWeighting = customSetup.RMSWeighting;
            data.PeakWeighting = customSetup.PeakWeighting;
        }


        /// <summary>
        /// Keeps Finished disabled during a send job and greys the instructions while any job runs.
        /// </summary>
        private void Application_Idle()
        {
            if (_ioMode == NoiseProIOMode.SendSetup)
            {
                BUTTON_Finished.IsEnabled = !_working;
            }

            TEXTBLOCK_Instructions.Foreground = (_working ? Brushes.LightGray : SystemColors.WindowTextBrush);
        }


        /// <summary>
        /// The configuration the dialog reads into or sends from; the caller must assign it before
        /// the device's data arrives.
        /// </summary>
        public NoiseProConfiguration Configuration
        {
            get { return _deviceCfg; }
            set { _deviceCfg = value; } 
        }

        /// <summary>
        /// Set by the caller to the expected model before a send. Read after a retrieve to learn
        /// the model the handshake detected.
        /// </summary>
        public DeviceModelTypes Model
        {
            get { return _currentModel; }
            set { _currentModel = value; }
        }


        /// <summary>
        /// Also called directly after a completed retrieve. Assigning DialogResult closes the
        /// dialog, with true only when the job finished.
        /// </summary>
        private void BUTTON_Finished_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = _ourJobHereIsDone;
        }


        /// <summary>
        /// Reacts only to a real port change: it closes the old port, opens the new one, and saves
        /// the choice to settings even if opening failed. It returns true in every case.
        /// </summary>
        private bool SelectCOMPort_OnComPortChanged(Controls.SelectCOMPort.SelectCOMPortControl sender)
        {
            string comPort = sender.ComPort;

            if (comPort != _noisePro.PortName)
            {
                if (_noisePro.Online) _noisePro.Close();

                _noisePro.PortName = comPort;

                OpenNoiseProCommPort();

                Settings.Default.NoiseProCommPort = comPort;
                Settings.Default.Save();
            }

            return true;
        }
    }
}
