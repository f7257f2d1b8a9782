/*
 * Shows the serial ports reported by SerialPortHelper in a combo box and keeps the chosen port
 * name. The list is filled once at construction and rebuilt on every PortsChanged, with the work
 * run on the UI thread. A stored name survives a refresh while that port still exists and
 * otherwise falls back to the first listed port. Selections update the stored name and raise
 * OnComPortChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using MIREVEX.CommonClasses;

namespace MIREVEX.Controls.SelectCOMPort
{
    /// <summary>
    /// Interaction logic for SelectCOMPortControl.xaml
    /// </summary>
    public partial class SelectCOMPortControl : UserControl
    {
        public const string DEFAULT_COMPORT = "COM1";

        public delegate bool ComPortChangedDelegate(SelectCOMPortControl sender);
        public event ComPortChangedDelegate OnComPortChanged;

        public static readonly DependencyProperty ComPortProperty = DependencyProperty.Register("ComPort", typeof(string), typeof(SelectCOMPortControl), new UIPropertyMetadata(DEFAULT_COMPORT));

        private SerialPortHelper _helper = new SerialPortHelper();
        /// <summary>
        /// Stored choice; it may name a port that is not listed until the next refresh replaces it.
        /// </summary>
        private string _selectedComPort = DEFAULT_COMPORT;

        public SelectCOMPortControl()
        {
            InitializeComponent();

            this.EnumerateCommPorts();

            this._helper.PortsChanged += SerialPortHelper_PortsChanged;
        }

        public string ComPort
        {
            get { return _selectedComPort; }
            set
            {
                // Stored first so a later refresh reselects this port if it is listed, or swaps it
                // for the first listed port.
                _selectedComPort = value;

                if (this.COMBOBOX_CommPortValue != null)
                {
                    this.COMBOBOX_CommPortValue.SelectedItem = value;
                }
            }
        }

        /// <summary>
        /// Releases the helper through CleanUp and drops the reference; call it once the control is
        /// no longer used.
        /// </summary>
        public void Cleanup()
        {
            this._helper.CleanUp();
            this._helper = null;
        }

        private void EnumerateCommPorts()
        {
            // Calls from another thread are re-run synchronously through the Dispatcher, because
            // the combo box may only be touched on its own thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    this.EnumerateCommPorts();
                }));

                return;
            }

            List<string> ports = this._helper.GetAvailableSerialPorts();

            this.COMBOBOX_CommPortValue.ItemsSource = ports;

            if (ports.Count > 0)
            {
                this.COMBOBOX_CommPortValue.IsEnabled = true;

                // Example: the stored name is COM1 but only COM3 and COM4 are present, so COM3
                // becomes the stored choice.
                if (!ports.Contains(this._selectedComPort))
                {
                    this._selectedComPort = ports[0];
                }

                this.COMBOBOX_CommPortValue.SelectedItem = _selectedComPort;
            }
            else
            {
                this.COMBOBOX_CommPortValue.IsEnabled = false;
            }
        }

        private void COMBOBOX_CommPortValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object selectedObj = this.COMBOBOX_CommPortValue.SelectedItem;

            // SelectedItem is null when nothing is selected; the stored name is then kept and no
            // event is raised.
            if (selectedObj != null)
            {
                this._selectedComPort = selectedObj.ToString();

                if (OnComPortChanged != null)
                {
                    // Exceptions from handlers are caught and dropped, and the bool they return is
                    // not used.
                    try { this.OnComPortChanged(this); }
                    catch { }
                }
            }
        }

        private void SerialPortHelper_PortsChanged(object sender, PortsChangedArgs e)
        {
            this.EnumerateCommPorts();
        }
    }
}
