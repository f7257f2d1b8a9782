/*
 * Drives downloads and memory clears for the instruments checked in a tree control supplied by the
 * host, and reports progress in a status list box the host also supplies. EdgeDownloadInitialize
 * must run first: it stores the tree and the list box, builds the EdgeFileDownload extractor and
 * subscribes to its events. Each button starts its work on a new background thread. Every method
 * that touches controls from that thread re-invokes itself through the control's Dispatcher. The
 * extractor's events feed the status lines, the progress bar and the two counters, and its
 * Complete event re-enables the buttons.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BralaNex.Diagnostics;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses;
using MIREVEX.Controls;
using MIREVEX.EdgeModule.Communication;
using MIREVEX.Config;
using MIREVEX.Localizer;
using MIREVEX.Mediator;
using System.Windows.Threading;
namespace MIREVEX.EdgeModule
{
    /// <summary>
    /// Interaction logic for EdgeDownloadPanel.xaml
    /// </summary>
    public partial class EdgeDownloadPanel : UserControl, IDownloadManager
    {
        /// <summary>
        /// ClearInstrumentMemory checks this switch: TraceError gates the per-device failure trace
        /// and TraceInfo gates the final count.
        /// </summary>
        public static readonly ExTraceSwitch trace =
                                            new ExTraceSwitch("EdgeCommTraceSwitch",
                                             "MIREVEX.Edge.EdgeSetupControl Traces.");

        //Create Module Callback
        public event CreateModuleCallback OnCreateModule;
        // We use this to send commands to the main user interface.
        private readonly MessageMediator _mediator = MessageMediator.Instance;
        #region "Private Variables"
        /// <summary>
        /// Counts ExtractComplete events; the count also becomes the progress bar value and appears
        /// in the Complete summary. Only ClearStatus sets it back to zero.
        /// </summary>
        private int _downloadFileCount;
        /// <summary>
        /// Counts ExtractError events for the Complete summary; only ClearStatus sets it back to
        /// zero.
        /// </summary>
        private int _downloadErrorCount;
        private EdgeFileDownload _fileExtractor;
        private EdgeTreeViewCtrl _edgeTreeViewCtrl1;
        /// <summary>
        /// This list box is not declared in the panel's XAML. EdgeDownloadInitialize hands it in,
        /// and every status method dereferences it, so none of them may run before that call.
        /// </summary>
        private ListBox LISTBOX_Status;
        #endregion

        public EdgeDownloadPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The ref parameters are only read. LISTBOX_Status must be stored before ClearStatus runs
        /// at the end, because ClearStatus uses it. The extractor events are subscribed before any
        /// download can start, so no event is missed.
        /// </summary>
        public void EdgeDownloadInitialize(CreateModuleCallback onCreateModule, ref EdgeTreeViewCtrl eTree, ref ListBox LISTBOX_Status)
        {
            OnCreateModule = onCreateModule;
            WireEnumDevicesHandler();
            _edgeTreeViewCtrl1 = eTree;
            _fileExtractor = new EdgeFileDownload(onCreateModule, this);
            _fileExtractor.OnDownloadEvent += _FileExtractor_OnDownloadEvent;
            _fileExtractor.OnDownloadConfirm += _FileExtractor_OnDownloadConfirm;
            this.LISTBOX_Status = LISTBOX_Status;
            EnableAllButtons();
            ClearStatus();
        }

        public UserControl DownloadPanel
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Runs on the thread started by Download_Button_Click. It first walks every device in the
        /// tree, checked or not. For each device whose status is NotReady, it opens an XModem link
        /// to the bay, flushes it and closes it. It then downloads only the checked devices, or
        /// logs that none are selected.
        /// </summary>
        private void DownloadFromInstrument()
        {
            XModem xmConnect;

            xmConnect = new XModem();
            //Send cancel
            EdgeDevices devs = _edgeTreeViewCtrl1.EdgeDevices;
            for (int i = 0; i < devs.Count; i++)
            {
                EdgeDevice ed = devs[i];
                if (ed.DeviceStatus == EdgeDeviceStatus.NotReady)
                {
                    // BayId is zero-based and is shown one-based, so bay 0 is reported as bay 1.
                    AppendToStatus(string.Format(MIREVEXLocalizer.TranslateString("Sending CANCEL to bay {0}"), ed.BayId + 1));
                    // A device whose link fails to open is skipped without a further message.
                    if (xmConnect.Open(ed.BayId, ed.ChargerSerialNumber))
                    {
                        xmConnect.Flush(true);
                        xmConnect.Close(ed.ChargerSerialNumber);
                    }
                }
            }

            // From here on, devs holds only the checked devices; the loop above used all devices.
            devs = _edgeTreeViewCtrl1.CheckedEdgeDevices;
            if (devs.Count > 0)
            {
                // This method normally runs on the worker thread, so the first branch runs and the
                // stop button is enabled through its Dispatcher.
                if (!BUTTON_StopDownload.Dispatcher.CheckAccess())
                    BUTTON_StopDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        BUTTON_StopDownload.IsEnabled = true;
                        this.Cursor = System.Windows.Input.Cursors.Wait;
                    }));                    
                else
                    BUTTON_StopDownload.IsEnabled = true;

                // The download and the optional switch to Session Finder run inside the same
                // delegate passed to the tree control's Dispatch. The mediator message is
                // therefore sent only after the Download call returns.
                _edgeTreeViewCtrl1.Dispatch(() =>
                {
                    // The folder is read from settings on every download, so a changed setting
                    // takes effect on the next run.
                    _fileExtractor.DownloadDirectory = Config.Properties.Settings.Default.MostRecentDownloadFolder;
                    _fileExtractor.Download(false, _edgeTreeViewCtrl1, devs);
                    if (CHECKBOX_GoToSessionFinder.IsChecked.GetValueOrDefault(false))
                        _mediator.SendMessage(new SwitchToSessionFinderCommand());

                });
            }
            else
            {
                AppendToStatus(MIREVEXLocalizer.TranslateString("No devices selected."));
            }
        }

        /// <summary>
        /// Always disables the stop button and sets only the download button. When called from
        /// another thread it re-invokes itself on the dispatcher, so it may be called from any
        /// thread.
        /// </summary>
        private void SetFileDownloadButtonState(bool enable)
        {
            if (!BUTTON_StopDownload.Dispatcher.CheckAccess())
                BUTTON_StopDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                       {
                                                           SetFileDownloadButtonState(enable);
                                                       }));
            else
            {
                BUTTON_StopDownload.IsEnabled = false;
                BUTTON_Download.IsEnabled = enable;
            }
        }

        /// <summary>
        /// Same effect as SetFileDownloadButtonState, except that it checks the download button's
        /// Dispatcher.
        /// </summary>
        private void SetInstrumentDownloadButtonState(bool enable)
        {
            if (!BUTTON_Download.Dispatcher.CheckAccess())
                BUTTON_Download.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                       {
                                                           SetInstrumentDownloadButtonState(enable);
                                                       }));
            else
            {
                BUTTON_Download.IsEnabled = enable;
                BUTTON_StopDownload.IsEnabled = false;
            }
        }

        /// <summary>
        /// Leaves the download button enabled and the stop button disabled; the delete button is
        /// not touched. Cursor is set directly, so this method must run on the UI thread.
        /// </summary>
        private void EnableAllButtons()
        {
            this.Cursor = Cursors.Arrow;
            SetInstrumentDownloadButtonState(true);
            SetFileDownloadButtonState(true);
        }

        /// <summary>
        /// Runs at Send priority, the highest dispatcher priority, so the clear is handled ahead of
        /// other queued work. It also zeroes both counters so the next summary starts fresh.
        /// </summary>
        private void ClearStatus()
        {
            if (!LISTBOX_Status.Dispatcher.CheckAccess())
                this.LISTBOX_Status.Dispatcher.Invoke(DispatcherPriority.Send, (Action)(() =>
                                                        {
                                                            ClearStatus();
                                                        }));
            else
            {
                LISTBOX_Status.Items.Clear();
                LISTBOX_Status.UpdateLayout();
                _downloadFileCount = 0;
                _downloadErrorCount = 0;
            }
        }

        /// <summary>
        /// Inserts at index 0 so the newest line is on top, with the local long time appended, e.g.
        /// "Download Successful! - 3:14:07 PM". Invoke is synchronous, so a worker thread waits
        /// until the line is in the list.
        /// </summary>
        private void AppendToStatus(string status)
        {
            if (!LISTBOX_Status.Dispatcher.CheckAccess())
                this.LISTBOX_Status.Dispatcher.Invoke(DispatcherPriority.Send, (Action)(() =>
                                                        {
                                                            AppendToStatus(status);
                                                        }));
            else
            {
                LISTBOX_Status.Items.Insert(0, status + " - " + DateTime.Now.ToLongTimeString());
                LISTBOX_Status.UpdateLayout();
                System.Windows.Application.Current.DoEvents();
            }
        }

        /// <summary>
        /// Turns each extractor event into exactly one status line. The line may be empty when a
        /// percent or message event carries no parameter. ExtractComplete and ExtractError update
        /// the counters. Complete re-enables the buttons and reports totals: three extractions and
        /// one error give "Sessions successfully processed: 3  Total errors: 1". Complete does not
        /// zero the counters.
        /// </summary>
        private void _FileExtractor_OnDownloadEvent(EventType type, object parameter)
        {
            string status = null;
            switch (type)
            {
                case EventType.DownloadStart:
                    {
                        // parameter must not be null here, because ToString is called on it.
                        status = MIREVEXLocalizer.TranslateString("Downloading from device...") + parameter.ToString();
                        break;
                    }

                case EventType.DownloadPercent:
                    {
                        status = parameter == null ? string.Empty : string.Format("{0}", parameter);
                        break;
                    }

                case EventType.DownloadComplete:
                    {
                        status = MIREVEXLocalizer.TranslateString("Download Successful!");
                        break;
                    }

                case EventType.DownloadError:
                    {
                        status = parameter == null ? MIREVEXLocalizer.TranslateString("Download Failed") : parameter.ToString();
                        break;
                    }

                case EventType.ExtractStart:
                    {
                        status = MIREVEXLocalizer.TranslateString("Extracting session");
                        break;
                    }

                case EventType.ExtractMessage:
                    {
                        status = parameter == null ? string.Empty : parameter.ToString();
                        break;
                    }

                case EventType.ExtractComplete:
                    {
                        status = MIREVEXLocalizer.TranslateString("Extraction") + " " + MIREVEXLocalizer.TranslateString("Complete!");
                        // Pre-increments, so the first completed extraction sets the bar to 1;
                        // with the maximum of 1, the bar shows full.
                        PROGRESSBAR_DownloadProgress.Value = ++_downloadFileCount;
                        break;
                    }

                case EventType.ExtractError:
                    {
                        status = parameter == null ? MIREVEXLocalizer.TranslateString("Extraction failed") : parameter.ToString();
                        _downloadErrorCount++;
                        break;
                    }

                case EventType.CommunicationError:
                    {
                        status = MIREVEXLocalizer.TranslateString("COMMUNICATION_ERROR");
                        break;
                    }

                case EventType.Complete:
                    {
                        EnableAllButtons();
                        status = "\n" + MIREVEXLocalizer.TranslateString("Sessions successfully processed: ") + _downloadFileCount + "  " + MIREVEXLocalizer.TranslateString("Total errors: ") + _downloadErrorCount;
                        // Resets the bar's value and maximum to the XAML defaults for the next
                        // run.
                        PROGRESSBAR_DownloadProgress.Value = 0;
                        this.PROGRESSBAR_DownloadProgress.Maximum = 1;
                        break;
                    }

                default:
                    {
                        ExTrace.WriteLineIf(true, "Bad state: " + type.ToString());
                        status = "Unknown event";
                        break;
                    }
            }

            AppendToStatus(status);
        }

        /// <summary>
        /// Only ExtractUnrecognizedData asks the user. Its parameter must be a string or null and
        /// becomes the message of an OK/Cancel warning, whose answer is returned. Any other type is
        /// traced, logged and answered with Cancel. The message is also appended to the status
        /// list.
        /// </summary>
        private QMessageBoxResult _FileExtractor_OnDownloadConfirm(ConfirmType type, object parameter)
        {
            QMessageBoxResult result = QMessageBoxResult.Cancel;
            string status = null;
            switch (type)
            {
                case ConfirmType.ExtractUnrecognizedData:
                    {
                        status = (string)parameter;
                        result = QMessageBox.Show(status, MIREVEXLocalizer.TranslateString("Unrecognized Data Encountered"), QMessageBoxButton.OKCancel, QMessageBoxImage.Warning);
                        break;
                    }

                default:
                    {
                        ExTrace.WriteLineIf(true, "Bad state: " + type.ToString());
                        status = MIREVEXLocalizer.TranslateString("Unknown event");
                        break;
                    }
            }

            AppendToStatus(status);
            return result;
        }

        private void WireEnumDevicesHandler()
        {
            USBComm.EnumDevicesComplete += MyEnumDevicesCompleteHandler;
        }

        private void RemoveEnumDevicesHandler()
        {
            USBComm.EnumDevicesComplete -= MyEnumDevicesCompleteHandler;
        }

        /// <summary>
        /// USBComm raises this event, possibly on another thread. The handler re-invokes itself on
        /// the panel's Dispatcher and then restores the arrow cursor.
        /// </summary>
        private void MyEnumDevicesCompleteHandler(object sender, EnumDevicesEventArgs e)
        {
            if (!this.Dispatcher.CheckAccess())
                this.Dispatcher.Invoke(new EnumDevicesEventHandler(MyEnumDevicesCompleteHandler), new object[] { sender, e });
            else
                this.Cursor = Cursors.Arrow;
        }
        #region "User Defined Control Events"

        /// <summary>
        /// Only failures in creating or starting the thread reach this catch. Exceptions inside
        /// DownloadFromInstrument occur on the new thread and are not caught here.
        /// </summary>
        private void Download_Button_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                PROGRESSBAR_DownloadProgress.Value = 0;
                Thread xmDownload = new Thread(new ThreadStart(DownloadFromInstrument));
                xmDownload.Start();
            }
            catch (Exception ex)
            {
                EnableAllButtons();
                AppendToStatus(MIREVEXLocalizer.TranslateString("Download Failed") + " -- " + ex.Message);
            }


        }

        /// <summary>
        /// The background clear starts only on Yes; No leaves everything unchanged.
        /// </summary>
        private void Delete_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Confirm delete
                if (QMessageBox.Show(MIREVEXLocalizer.TranslateString("Are you sure?"), MIREVEXLocalizer.TranslateString("Clear Instrument Memory"), QMessageBoxButton.YesNo, QMessageBoxImage.Question) == QMessageBoxResult.Yes)
                {
                    Thread xmClear = new Thread(new ThreadStart(ClearInstrumentMemory));
                    xmClear.Start();
                }
            }
            catch (Exception ex)
            {
                BralaNex.Diagnostics.ExTrace.ShowException(ex);
            }
        }

        private void StopDownload_Button_Click(object sender, RoutedEventArgs e)
        {

        }
        #endregion

        #region "Private Functions"

        /// <summary>
        /// Enables or disables all three buttons together. ClearInstrumentMemory disables them for
        /// the whole clear and enables them again afterwards.
        /// </summary>
        private void SetButtons(bool val)
        {
            if (!BUTTON_Delete.Dispatcher.CheckAccess())
                BUTTON_StopDownload.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                                                       {
                                                           SetButtons(val);
                                                       }));
            else
            {
                BUTTON_Delete.IsEnabled = val;
                BUTTON_Download.IsEnabled = val;
                BUTTON_StopDownload.IsEnabled = val;
            }
        }

        /// <summary>
        /// Runs on the thread started by Delete_Button_Click. For each checked device whose link
        /// opens, it wakes the device, sends the clear command and reports success or failure from
        /// the reply. Devices whose link fails to open are skipped silently. SetButtons(true)
        /// follows the try/catch, so the buttons come back even after an exception.
        /// </summary>
        private void ClearInstrumentMemory()
        {
            try
            {
                EdgeDevices checkedDevs = _edgeTreeViewCtrl1.CheckedEdgeDevices;
                if (checkedDevs.Count > 0)
                {
                    int iCount = 0;
                    SetButtons(false);
                    XModem xmClear = new XModem();
                    for (int i = 0; i < checkedDevs.Count; i++)
                    {
                        EdgeDevice ed = checkedDevs[i];
                        if (xmClear.Open(ed.BayId, ed.ChargerSerialNumber))
                        {
                            xmClear._device.Wake();

                            byte[] bClear = xmClear.ClearData();
                            string strReply = System.Text.Encoding.ASCII.GetString(bClear);
                            if ((strReply == null) || (strReply.Length == 0))
                            {
                                AppendToStatus(string.Format(MIREVEXLocalizer.TranslateString("ClearDeviceChargerBayError"), ed.SerialNumber, ed.ChargerSerialNumber, ed.BayId + 1));
                                ExTrace.WriteLineIf(trace.TraceError, string.Format("Failed to clear memory after setup transfer.   Device {0} in charger {1} bay {2}.", ed.SerialNumber, ed.ChargerSerialNumber, ed.BayId + 1));
                            }
                            else
                            {
                                AppendToStatus(string.Format(MIREVEXLocalizer.TranslateString("InstrumentBayCleared"), ed.SerialNumber, ed.BayId + 1));
                                // Counts only successful clears; the total goes to the info trace
                                // at the end.
                                iCount++;
                            }
                            xmClear.Close(ed.ChargerSerialNumber);
                        }
                    }

                    ExTrace.WriteLineIf(trace.TraceInfo, string.Format("Cleared memory on {0} instruments.", iCount));
                }
                else
                    AppendToStatus(MIREVEXLocalizer.TranslateString("No devices selected."));
            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
            }
            SetButtons(true);
        }
        #endregion
    }

}
