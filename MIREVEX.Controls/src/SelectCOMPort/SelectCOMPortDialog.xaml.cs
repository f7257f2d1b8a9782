/*
 * Code-behind for a dialog that hosts a port selector control and exposes its choice as ComPort.
 * Change closes the dialog with true and Cancel with false, and both call Cleanup on the selector
 * after closing. The caller reads ComPort once ShowDialog has returned.
 */
using System.Windows;

namespace MIREVEX.Controls.SelectCOMPort
{
    /// <summary>COM Port enumeration controller and component</summary>
    public partial class SelectCOMPortDialog
    {
        /// <summary>Initialize the dialog</summary>
        public SelectCOMPortDialog()
        {
            InitializeComponent();
        }

        /// <summary>Gets or sets the COM port of the hosted port selector</summary>
        public string ComPort
        {
            // Reads and writes the hosted control directly rather than ComPortProperty, so the
            // registered "COM1" default never reaches this getter.
            get { return (string)(SelectComPort.ComPort); }
            set { SelectComPort.ComPort = value; }
        }

        /// <summary>Registers the COMPort property</summary>
        public static readonly DependencyProperty ComPortProperty =
            DependencyProperty.Register("ComPort", typeof(string), typeof(SelectCOMPortDialog),
                                        new UIPropertyMetadata(@"COM1"));

        /// <summary>Cancel the dialog (close with false)</summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">RoutedEventArgs object for this event</param>
        private void BUTTON_Cancel_Click(object sender, RoutedEventArgs e)
        {
            // WPF throws InvalidOperationException when DialogResult is set on a window not opened
            // with ShowDialog.
            DialogResult = false;
            Close();
            // Cleanup runs only after the window has closed.
            SelectComPort.Cleanup();
        }

        /// <summary>Change dialog controls button handler</summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">RoutedEventArgs object for this event</param>
        private void BUTTON_ChangeCommPort_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
            SelectComPort.Cleanup();
        }

    }
}
