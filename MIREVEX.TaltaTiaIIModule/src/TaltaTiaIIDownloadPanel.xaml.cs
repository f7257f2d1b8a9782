/*
 * Downloads logged readings from the instrument over a serial port and hands the saved file on for
 * import. The host calls DownloadForm to supply the import callback and the status list. After
 * that the Download button drives everything: it opens the port and polls it in a loop on the UI
 * thread while a wait window is shown. The loop ends once a second passes with no new byte or the
 * user cancels, and the bytes are then written to the most-recent-download folder and passed to
 * the callback. The port name is re-read from settings on every download, so a port chosen through
 * Setup COM Port applies to the next one.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BralaNex.Diagnostics;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.TaltaTiaIIModule.Communication;
using MIREVEX.Mediator;
using MIREVEX.Localizer;
using MIREVEX.CommonClasses;

namespace MIREVEX.TaltaTiaIIModule
{
    public partial class TaltaTiaIIDownloadPanel : UserControl, IDownloadManager
    {
        public static readonly ExTraceSwitch trace = new ExTraceSwitch(
            "TaltaTiaIIDownloadTraceSwitch",
            "MIREVEX.TaltaTiaIIModule.TaltaTiaIIDownloadPanel Traces.");
        private CreateModuleCallback _onCreateModule;
        /// <summary>
        /// Subscribers are combined into or removed from _onCreateModule with a compare-and-swap
        /// retry loop, so concurrent add or remove calls never lose an update; DownloadForm assigns
        /// the field directly and replaces any handlers added this way.
        /// </summary>
        public event CreateModuleCallback OnCreateModule
        {
            add
            {
                CreateModuleCallback moduleCallback = _onCreateModule;
                CreateModuleCallback moduleCallback1;
                do
                {
                    moduleCallback1 = moduleCallback;
                    CreateModuleCallback value2 =
                        (CreateModuleCallback)Delegate.Combine(moduleCallback1, value);
                    // The swap only succeeds if the field still holds the value read at the top of
                    // the pass; otherwise the loop retries with the newer value.
                    moduleCallback =
                        System.Threading.Interlocked.CompareExchange<CreateModuleCallback>(ref _onCreateModule,
                                                                                           value2, moduleCallback1
                        );
                } while (moduleCallback != moduleCallback1);
            }
            remove
            {
                CreateModuleCallback moduleCallback = _onCreateModule;
                CreateModuleCallback moduleCallback1;
                do
                {
                    moduleCallback1 = moduleCallback;
                    CreateModuleCallback value2 =
                        (CreateModuleCallback)Delegate.Remove(moduleCallback1, value);
                    moduleCallback =
                        System.Threading.Interlocked.CompareExchange<CreateModuleCallback>(ref _onCreateModule,
                                                                                           value2, moduleCallback1
                        );
                } while (moduleCallback != moduleCallback1);
            }
        }

        private readonly MessageMediator _mediator = MessageMediator.Instance;
        private AlleNiaIIComm _comm;
        private ListBox LISTBOX_Status;
        /// <summary>
        /// Bytes of the current download in arrival order; cleared at the start of each Download
        /// click.
        /// </summary>
        private List<byte> _instrumentData = new List<byte>();
        public static BaseDAL.Enumerations.DeviceModelTypes _model = BaseDAL.Enumerations.DeviceModelTypes.AlleNia_II;

        public TaltaTiaIIDownloadPanel()
        {
            InitializeComponent();
            SetupCommunicationPort();
        }

        #region

        /// <summary>
        /// Runs InitializeComponent and SetupCommunicationPort again, keeps the caller's list for
        /// all status output, and sets the callback that receives each saved file. It must run
        /// before Download is clicked, since status messages are written to that list.
        /// </summary>
        public void DownloadForm(CreateModuleCallback onCreateModule, ref ListBox LISTBOX_Status)
        {
            InitializeComponent();
            this.LISTBOX_Status = LISTBOX_Status;
            SetupCommunicationPort();
            _onCreateModule = onCreateModule;
        }

        public UserControl DownloadPanel
        {
            get { return this; }
        }

        /// <summary>
        /// Builds a new port object at 9600 baud from the saved port name and turns on
        /// ManualReceive; the download loop polls Read itself.
        /// </summary>
        private void SetupCommunicationPort()
        {
            _comm = new AlleNiaIIComm();
            _comm.PortName = MIREVEX.Config.Properties.Settings.Default.TaltaTiaIICommPort;
            _comm.BaudRate = 9600;
            _comm.OnCharacterReceived += _comm_OnCharacterReceived;
            _comm.OnDownloadProgress += _Comm_OnDownloadProgress;
            _comm.ManualReceive = true;
        }

        #endregion

        /// <summary>
        /// Can be called from any thread: off the UI thread it re-invokes itself synchronously
        /// through the Dispatcher. Messages go in at index 0, so the newest, stamped with the local
        /// time, shows first.
        /// </summary>
        private void UpdateStatus(String message)
        {
            if (Dispatcher.CheckAccess() == false)
                Dispatcher.Invoke(DispatcherPriority.Normal,
                                  new Action(() => UpdateStatus(message))
                    );
            else
                LISTBOX_Status.Items.Insert(0, message + " - " + DateTime.Now.ToLongTimeString());
        }

        /// <summary>
        /// Re-runs itself on the UI thread if needed; an unchecked or indeterminate box (null
        /// IsChecked) means no switch is requested.
        /// </summary>
        private void GoToSessionFinderCheck()
        {
            if (CHECKBOX_GoToSessionFinder.CheckAccess() == false)
                Dispatcher.Invoke(DispatcherPriority.Normal,
                                  new Action(() => GoToSessionFinderCheck())
                    );
            else
            {
                if (CHECKBOX_GoToSessionFinder.IsChecked ?? false)
                    _mediator.SendMessage(new SwitchToSessionFinderCommand());
            }
        }

        /// <summary>
        /// Appends each byte raised by the port object to the same buffer the download loop fills.
        /// </summary>
        void _comm_OnCharacterReceived(byte ch)
        {
            _instrumentData.Add(ch);
        }

        private delegate void SetProgressDelegate(int currentVal);

        void _Comm_OnDownloadProgress(int Percent)
        {
        }
        #region UI Events

        /// <summary>
        /// Runs the whole download synchronously on the UI thread.
        /// </summary>
        private void Download_Button_Click(object sender, RoutedEventArgs e)
        {
            _instrumentData.Clear();
            WaitForDataWindow win = new WaitForDataWindow
                {
                    Message = MIREVEXLocalizer.TranslateString
                    ("Please press the 'PRINT/DATA' button on the AlleNia II.\nEnsure the baud is 9600 and press the ENTER button."),
                    ButtonMessage = MIREVEXLocalizer.TranslateString("Stop Waiting"),
                    ProgressIndicatorRunning = false
                };

            try
            {
                _comm.PortName = MIREVEX.Config.Properties.Settings.Default.TaltaTiaIICommPort;

                // On a failed open the method returns early, and the finally block still closes
                // the port.
                if (!_comm.Open())
                {
                    LISTBOX_Status.Items.Insert(0,
                                                MIREVEXLocalizer.TranslateString("Failed to open communications port"));
                    return;
                }

                win.Show();

                // Idle timeout of one second after the last received byte. Before the first byte
                // it is pushed forward on every pass, so the loop waits indefinitely for the
                // device to start sending. For example, a last byte at 10.0 s gives a timeout of
                // 11.0 s, and the first pass after 11.0 s with no new byte ends the download.
                var timeout = DateTime.Now.AddSeconds(1);
                var success = true;
                // The loop also ends if the port stops reporting online; success then stays true,
                // so whatever arrived is saved.
                while (_comm.Online)
                {
                    var data = _comm.Read();

                    if (data != null && data.Length > 0)
                    {
                        _instrumentData.Add(data[0]);
                        timeout = DateTime.Now.AddSeconds(1);
                    }

                    // Once the first byte is in, the wait window switches from the prompt to a
                    // loading state with a stop button.
                    if (_instrumentData.Count == 1)
                    {
                        win.Message = MIREVEXLocalizer.TranslateString("Loading.  Press 'Stop Download' to stop.");
                        win.ButtonMessage = MIREVEXLocalizer.TranslateString("Stop Download");
                        win.ProgressIndicatorRunning = true;
                    }

                    var stopWaiting = false;

                    // A cancel marks the download failed, so no file is written.
                    if (win != null && win.UserHasCancelled)
                    {
                        success = false;
                        stopWaiting = true;

                        UpdateStatus(MIREVEXLocalizer.TranslateString("User cancelled download."));
                    }

                    if (_instrumentData.Count > 0)
                    {
                        if (DateTime.Now > timeout)
                            stopWaiting = true;
                    }
                    else
                    {
                        timeout = DateTime.Now.AddSeconds(1);
                    }

                    if (stopWaiting)
                    {
                        if (win == null)
                            break;

                        // win is set to null after closing so the finally block does not close it
                        // a second time.
                        win.Close();
                        win = null;

                        break;
                    }

                    // The loop runs on the UI thread, so pending UI work is processed on each
                    // pass; this is what lets the wait window repaint and register the cancel
                    // click.
                    ApplicationExtensions.DoEvents(Application.Current);
                    Thread.Sleep(0);
                }

                if (success)
                {
                    // Save data
                    var path = MIREVEX.Config.Properties.Settings.Default.MostRecentDownloadFolder;
                    // Creates the download folder on first use.
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    var data = _instrumentData.ToArray();
                    // The file name comes from the folder together with the downloaded bytes read
                    // as ASCII text.
                    var fileName = TaltaTiaIIHelper.BuildDownloadFileName(path,Encoding.ASCII.GetString(data));

                    File.WriteAllBytes(fileName,data);

                    // The import callback receives the saved file path and a null mapping; the
                    // session-finder switch is only considered when a callback is set.
                    if (_onCreateModule != null)
                    {
                        _onCreateModule(fileName, (StudyMapping)null);
                        GoToSessionFinderCheck();
                    }

                    UpdateStatus(MIREVEXLocalizer.TranslateString("Download Successful!"));
                }
            }
            catch (Exception ex)
            {
                LISTBOX_Status.Items.Insert(0,
                                            MIREVEXLocalizer.TranslateString(
                                                          "Failed to download: " + ex.Message
                                                      )
                    );
            }
            finally
            {
                // Closes the wait window if the loop did not, for example after an exception or
                // when the port went offline; the port is closed on every path.
                if (win != null)
                    win.Close();

                _comm.Close();
            }
        }

        /// <summary>
        /// Stores the chosen port only when the dialog returns true; a null or false result leaves
        /// the setting unchanged. The port object is not touched here, and Download reads the
        /// setting on its next run.
        /// </summary>
        private void SetupComPort_Button_Click(object sender, RoutedEventArgs e)
        {
            var selectCOMPortDialog = new MIREVEX.Controls.SelectCOMPort.SelectCOMPortDialog
            {
                Owner = Application.Current.MainWindow,
                ComPort = MIREVEX.Config.Properties.Settings.Default.TaltaTiaIICommPort
            };
            bool? result = selectCOMPortDialog.ShowDialog();
            if (result ?? false)
            {
                MIREVEX.Config.Properties.Settings.Default.TaltaTiaIICommPort = selectCOMPortDialog.ComPort;
            }
        }
        #endregion

    }
}
