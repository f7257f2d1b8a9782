/*
 * Downloads the instrument's memory as a chain of replies. Download opens the port and asks for
 * the status byte. Each successful reply in _Comm_OnCommandEvent stores its value, moves _state on
 * and issues the next request: serial number, model, memory length, then memory contents. The
 * memory is split into one file per session, and each file is passed to OnCreateModule. Any path
 * that ends in Idle closes the port, starts the timer that clears the progress bar and re-enables
 * the buttons. DownloadForm must run before any button is used, because it creates the connection
 * and supplies the status list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using BralaNex.Diagnostics;
using Microsoft.Win32;

using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Controls;
using MIREVEX.Controls.SelectCOMPort;
using MIREVEX.Localizer;
using MIREVEX.Mediator;
using MIREVEX.GalviRen.Communication;

namespace MIREVEX.GalviRen
{
    public partial class TaltaTiaDownloadPanel : UserControl, IDownloadManager
    {
        public static readonly ExTraceSwitch trace = new ExTraceSwitch("TaltaTiaDownloadTraceSwitch", "MIREVEX.GalviRen.TaltaTiaDownloadPanel Traces.");

        public event CreateModuleCallback OnCreateModule;
        /// <summary>
        /// Public and static, so the model read by the last download is shared by all panel
        /// instances and open to any caller.
        /// </summary>
        public static DeviceModelTypes _model = DeviceModelTypes.Unknown;

        private delegate void SetProgressDelegate(int currentVal);
        private System.Windows.Threading.DispatcherTimer TIMER_Download;
        private AlleNiaComm _Comm;

        /// <summary>
        /// Current step of the download chain. Idle is the only state in which Download, Clear
        /// Memory and Setup COM Port are enabled.
        /// </summary>
        private State _state;
        private string _SerialNumber;
        private LengthOfMemory _MemorySize;
        /// <summary>
        /// Not created by this control. DownloadForm stores the host's list here, so UpdateStatus
        /// needs DownloadForm to have run first.
        /// </summary>
        private ListBox LISTBOX_Status;

        private readonly MessageMediator _mediator = MessageMediator.Instance;

        public TaltaTiaDownloadPanel()
        {
            InitializeComponent();
        }

        public UserControl DownloadPanel { get { return this; } }

        //Update Methods
        private enum State { Idle = 0, StatusByte, SerialNumber, Model, MemorySize, DownloadMemory }
        private void UpdateStatus(string message)
        {
            // Invoke is synchronous, so a caller on another thread waits until the line is shown.
            // Newest lines go to the top with the time appended.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate { UpdateStatus(message); });
                return;
            }

            LISTBOX_Status.Items.Insert(0, message + " - " + DateTime.Now.ToLongTimeString());
        }

        //Public and Private Methods
        public void DownloadForm(CreateModuleCallback onCreateModule, ref ListBox LISTBOX_Status)
        {
            // Setup that the host must call before use. It keeps the host's status list, starts at
            // Idle, and creates the connection with its reply and progress handlers and the saved
            // port. It also builds the timer that later clears the progress bar.
            this.InitializeComponent();
            this.LISTBOX_Status = LISTBOX_Status;
            this.SetState(State.Idle);

            // This placeholder only supplies the size reported at setup. The MemorySize step
            // replaces it with the instrument's value.
            _MemorySize = new LengthOfMemory();
            UpdateStatus(MIREVEXLocalizer.TranslateString("File Size: ") + _MemorySize.Length.ToString());

            _Comm = new AlleNiaComm(this);
            _Comm.OnCommandEvent += new AlleNiaComm.CommandEvent(_Comm_OnCommandEvent);
            _Comm.OnDownloadProgress += new AlleNiaComm.DownloadProgress(_Comm_OnDownloadProgress);
            // Download_Button_Click reads the port again from settings, so a change made through
            // Setup COM Port takes effect on the next download.
            _Comm.PortName = MIREVEX.Config.Properties.Settings.Default.TaltaTiaCommPort;
            _Comm.BaudRate = 9600;
            TimeSpan pause = TimeSpan.FromMilliseconds(4000);
            TIMER_Download = new System.Windows.Threading.DispatcherTimer();
            TIMER_Download.Interval = pause;
            TIMER_Download.Tick += new EventHandler(TIMER_Download_Tick);
            this.OnCreateModule = onCreateModule;
        }

        public static DeviceModelTypes GetQTDeviceTypeFromModel(string model)
        {
            DeviceModelTypes type = DeviceModelTypes.Unknown;
            // Matching is exact and case-sensitive, and any other text gives Unknown.
            switch (model)
            {
                case "36":
                    type = DeviceModelTypes.AlleNia_36;
                    break;
                case "44":
                    type = DeviceModelTypes.AlleNia_44;
                    break;
                case "46":
                    type = DeviceModelTypes.AlleNia_46;
                    break;
                case "48N":
                    type = DeviceModelTypes.AlleNia_48N;
                    break;
            }
            return type;
        }

        private void GoToSessionFinderCheck()
        {
            if (!CHECKBOX_GoToSessionFinder.CheckAccess())
            {
                CHECKBOX_GoToSessionFinder.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (System.Action)delegate { GoToSessionFinderCheck(); });
                return;
            }

            // A null IsChecked counts as unchecked. The switch request goes through the shared
            // mediator instance.
            if (CHECKBOX_GoToSessionFinder.IsChecked.GetValueOrDefault(false))
            {
                this._mediator.SendMessage(new SwitchToSessionFinderCommand());
            }
        }

        private void _Comm_OnCommandEvent(object receive, AlleNiaComm.CommandResult result)
        {
            // A null reply returns before any state change. The state, the open port and the
            // button states all stay as they were.
            if (receive == null)
            {
                return;
            }

            if (result == AlleNiaComm.CommandResult.Success)
            {

                switch (_state)
                {
                    case State.StatusByte:
                        // If the FirstSession bit is set in the status byte, the download ends
                        // with "no tests". Otherwise the serial number is requested next.
                        if ((Convert.ToByte(receive) & Convert.ToByte(StatusByte1.FirstSession)) == Convert.ToByte(StatusByte1.FirstSession))
                        {
                            UpdateStatus(MIREVEXLocalizer.TranslateString("The connected instrument contains no tests"));
                            this.SetState(State.Idle);
                        }
                        else
                        {
                            this.SetState(State.SerialNumber);
                            _Comm.GetSerialNumber();
                        }
                        break;
                    case State.SerialNumber:
                        _SerialNumber = Convert.ToString(receive);
                        this.SetState(State.Model);
                        _Comm.GetModelNumber();
                        break;
                    case State.Model:
                        // An unrecognised model does not stop the download. Unknown is recorded
                        // and the chain continues.
                        _model = GetQTDeviceTypeFromModel(receive.ToString());
                        this.SetState(State.MemorySize);
                        _Comm.GetLengthOfMemory();
                        break;
                    case State.MemorySize:
                        // The reply object must be a LengthOfMemory, or this cast throws. Its
                        // Length sizes the memory request, and its Beginning is later used to turn
                        // instrument addresses into offsets.
                        _MemorySize = (LengthOfMemory)receive;
                        this.SetState(State.DownloadMemory);
                        _Comm.GetMemory(_MemorySize.Length);
                        break;
                    case State.DownloadMemory:
                        try
                        {
                            string directory = MIREVEX.Config.Properties.Settings.Default.MostRecentDownloadFolder;
                            // An exception while saving is shown by ExTrace. The success line is
                            // then skipped, but the panel still returns to Idle.
                            List<string> sessionFiles = this.SaveSessionFiles(directory, ".qtf", _Comm.InstrumentHeaderData.ToArray(), _Comm.InstrumentData.ToArray());
                            // With no handler attached, the files are still written, but none is
                            // opened and the Session Finder switch is never checked.
                            if (OnCreateModule != null)
                            {
                                foreach (string file in sessionFiles)
                                {
                                    this.OnCreateModule(file, null);
                                }
                                GoToSessionFinderCheck();
                            }

                            UpdateStatus(MIREVEXLocalizer.TranslateString("Download Successfull!"));
                        }
                        catch (Exception ex)
                        {
                            ExTrace.ShowException(ex);
                        }
                        this.SetState(State.Idle);
                        break;
                }
            }
            else
            {
                //Stop and error cases resulting in Idle State.
                if (result == AlleNiaComm.CommandResult.Stop)
                {
                    UpdateStatus(MIREVEXLocalizer.TranslateString("Download Cancelled"));
                    this.SetState(State.Idle);
                }
                else
                {
                    // Failure in the serial number, memory size or memory step reports a failed
                    // download. Any other step, including the first status byte, is reported as no
                    // response and traced with the state name.
                    switch (_state)
                    {
                        case State.SerialNumber:
                        case State.MemorySize:
                        case State.DownloadMemory:
                            UpdateStatus(MIREVEXLocalizer.TranslateString("Download Failed"));
                            break;
                        case State.Model:
                        default:
                            UpdateStatus(MIREVEXLocalizer.TranslateString("No response from unit detected"));
                            ExTrace.WriteLineIf(trace.TraceError, "TaltaTia Error State = " + _state.ToString());
                            break;
                    }
                    this.SetState(State.Idle);
                }
            }

            // Runs after every branch that left the state at Idle, success included.
            if (_state == State.Idle)
            {
                TIMER_Download.Start();
                _Comm.Close();
                // Applying Idle again after closing the port refreshes the buttons.
                this.SetState(_state);
            }
        }

        /// <summary>
        /// Each file holds the whole header, then startIndex as four bytes in platform byte order,
        /// then that session's bytes. Example with Beginning 256 and 1000 data bytes: a first
        /// session pointing to 656 gives offset 400, so bytes 0 to 399 are written and startIndex
        /// becomes 400. A second session pointing to 0 gives -256, which is not ahead of 400. That
        /// offset becomes 1000, 600 bytes are written and the loop ends.
        /// </summary>
        private List<string> SaveSessionFiles(string directory, string extension, byte[] headerData, byte[] data)
        {
            List<string> fileList = new List<string>();
            if (!System.IO.Directory.Exists(directory))
            {
                System.IO.Directory.CreateDirectory(directory);
            }

            int sessionCount = 0;
            int startIndex = 0;
            TaltaTiaSession session;
            do
            {
                //Find the actual session start
                session = (TaltaTiaSession)TaltaTiaHelper.CopyBytesToStructure(data, startIndex, typeof(TaltaTiaSession));
                sessionCount++;
                string sessionName = TaltaTiaHelper.GetSessionName(session, _SerialNumber, sessionCount);
                fileList.Add(Path.Combine(directory, sessionName + extension));
                // FileMode.Create overwrites a same-named file from an earlier download.
                using (Stream fs = new FileStream(fileList[sessionCount - 1], FileMode.Create, FileAccess.Write))
                {
                    fs.Write(headerData, 0, headerData.Length);
                    byte[] sessionIndexBytes = BitConverter.GetBytes(startIndex);
                    fs.Write(sessionIndexBytes, 0, sessionIndexBytes.Length);

                    // Converts the instrument's address of the next session into an offset within
                    // data.
                    int nextSessionAddress = session.AddressNextSession.Value - _MemorySize.Beginning;
                    // An offset that is not ahead of the current start, or that lies past the
                    // data, makes this session run to the end of the data. This ensures every pass
                    // moves forward.
                    if (nextSessionAddress <= startIndex || nextSessionAddress > data.Length)
                    {
                        nextSessionAddress = data.Length;
                    }
                    int sessionDataLength = nextSessionAddress - startIndex;
                    fs.Write(data, startIndex, sessionDataLength);

                    startIndex = nextSessionAddress;
                }
            } while (session.AddressNextSession.Value != 0 && startIndex < data.Length);
            return fileList;
        }

        private void TIMER_Download_Tick(object sender, EventArgs e)
        {
            // One-shot: the timer stops itself, so the bar keeps its final value until the first
            // tick after the download ends.
            TIMER_Download.Stop();
            PROGRESSBAR_DownloadProgress.Value = 0;
        }

        private void SetState(State state)
        {
            _state = state;
            // Stop is enabled exactly when the other three buttons are disabled.
            bool EnableControls = _state == State.Idle;
            BUTTON_StopDownload.IsEnabled = !EnableControls;
            BUTTON_Download.IsEnabled = EnableControls;
            BUTTON_Delete.IsEnabled = EnableControls;
            ButtonSetupComPort.IsEnabled = EnableControls;
        }

        private void _Comm_OnDownloadProgress(int Percent)
        {
            // Invoke is synchronous, so the reporting thread waits for the bar to update.
            if (PROGRESSBAR_DownloadProgress.Dispatcher.Thread != Thread.CurrentThread)
            {
                PROGRESSBAR_DownloadProgress.Dispatcher.Invoke(new SetProgressDelegate(_Comm_OnDownloadProgress), new object[] { Percent });
                return;
            }
            PROGRESSBAR_DownloadProgress.Value = Percent;
        }

        private void Download_Button_Click(object sender, RoutedEventArgs e)
        {
            ExTrace.WriteMethodIf(trace.TraceVerbose);
            PROGRESSBAR_DownloadProgress.Value = 0;

            try
            {
                _Comm.PortName = MIREVEX.Config.Properties.Settings.Default.TaltaTiaCommPort;
                // Open failures go straight into the status list without a time because this
                // handler already runs on the UI thread. The state stays at Idle, so the buttons
                // remain usable.
                if (!_Comm.Open())
                {
                    LISTBOX_Status.Items.Insert(0, MIREVEXLocalizer.TranslateString("Failed to open communications port"));
                    return;
                }
            }
            catch (Exception ex)
            {
                LISTBOX_Status.Items.Insert(0, MIREVEXLocalizer.TranslateString("Failed to open communications port " + ex.ToString()));
                return;
            }

            this.SetState(State.StatusByte);
            // Only the first request is made here. Each later request is made from
            // _Comm_OnCommandEvent after the previous reply arrives.
            _Comm.GetStatusByte(0);
        }

        private void Delete_Button_Click(object sender, RoutedEventArgs e)
        {
            // Memory is cleared only after the user answers Yes. A failure shows the exception
            // message in the status list.
            if (QMessageBox.Show(MIREVEXLocalizer.TranslateString("Clear Memory?"), MIREVEXLocalizer.TranslateString("Setup"), QMessageBoxButton.YesNo, QMessageBoxImage.Question) == QMessageBoxResult.Yes)
            {
                try
                {
                    _Comm.ClearLoggingMemory();
                    UpdateStatus(MIREVEXLocalizer.TranslateString("Success - Memory Cleared"));
                }
                catch (Exception ex)
                {
                    UpdateStatus(MIREVEXLocalizer.TranslateString("Failed to clear memory") + ":" + ex.Message);
                }
            }
        }

        private void Stop_Download_Click(object sender, RoutedEventArgs e)
        {
            // Stops and closes the connection and sets Idle directly, without waiting for a reply.
            if (_Comm != null)
            {
                _Comm.Stop();
                _Comm.Close();
            }
            this.SetState(State.Idle);
        }

        private void SetupComPort_Button_Click(object sender, RoutedEventArgs e)
        {
            SelectCOMPortDialog dialog = new SelectCOMPortDialog();
            dialog.Owner = Application.Current.MainWindow;
            dialog.ComPort = MIREVEX.Config.Properties.Settings.Default.TaltaTiaCommPort;
            // The chosen port is stored only when the dialog returns true. Cancelling keeps the
            // previous setting.
            if (dialog.ShowDialog().GetValueOrDefault() == true)
            {
                MIREVEX.Config.Properties.Settings.Default.TaltaTiaCommPort = dialog.ComPort;
            }
        }
    }
}
