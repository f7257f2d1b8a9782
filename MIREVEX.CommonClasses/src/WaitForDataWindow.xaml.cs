using System;
using System.Windows;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A window shown while waiting for an instrument to send data: a message, a running progress
    /// indicator and a button to stop. The waiting code polls UserHasCancelled (set by the button or
    /// by closing the window) and closes the window when done.
    /// </summary>
    public partial class WaitForDataWindow : Window
    {
        public WaitForDataWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }

        #region Public Properties

        public string Message
        {
            get { return _message.Text; }
            set { _message.Text = value; }
        }

        public string ButtonMessage
        {
            get { return _button.Content as string; }
            set { _button.Content = value; }
        }

        public bool ProgressIndicatorRunning
        {
            get { return _progress.IsIndeterminate; }
            set { _progress.IsIndeterminate = value; }
        }

        public bool UserHasCancelled { get; private set; }

        #endregion

        #region Event Handlers

        private void _button_Click(object sender, RoutedEventArgs e)
        {
            UserHasCancelled = true;
        }

        protected override void OnClosed(EventArgs e)
        {
            UserHasCancelled = true;
            base.OnClosed(e);
        }

        #endregion
    }
}
