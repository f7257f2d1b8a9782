/*
 * Modal window that implements IModalDialogHost by hosting a caller-supplied UserControl above OK
 * and Cancel buttons. Show blocks in ShowDialog until a button sets DialogResult. It then hands
 * this host to the callback, so the caller can read DialogResult and HostedContent.
 */
using System.Windows;
using System.Windows.Controls;
using MIREVEX.CommonClasses;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Interaction logic for AddMediaDialogHost.xaml
    /// </summary>
    public partial class AddMediaDialogHost : IModalDialogHost
    {
        public AddMediaDialogHost(Window owner)
        {
            InitializeComponent();
            Name = @"AddMedia";
            // A null owner falls back to the application's main window, which the window then
            // centers on because the XAML uses CenterOwner.
            Owner = owner ?? Application.Current.MainWindow;
            BringIntoView();
        }

        #region contentHost Handling

        /// <summary>Gets and sets the content to be hosted inside this host</summary>
        public UserControl HostedContent
        {
            get
            {
                // Throws InvalidCastException if the content was set to something other than a
                // UserControl.
                return (UserControl)(contentHost.Content);
            }

            set
            {
                contentHost.Content = value;
            }
        }

        #endregion  // #region contentHost Handling

        #region IModalDialogHost Properties

        /// <summary>The result of the dialog when dismissed by the user</summary>
        bool? IModalDialogHost.DialogResult
        {
            // Exposed read-only through the interface, so callers holding an IModalDialogHost can
            // read the result but cannot set it.
            get { return DialogResult; }
        }

        #endregion  // #region IModalDialogHost Properties

        #region Public Methods

        /// <summary>Show this dialog as modal</summary>
        /// <param name="closedCallback">Callback issued when dialog closed</param>
        public void Show(DialogClosed closedCallback)
        {
            ShowDialog();
            // Runs only after the dialog has closed. A null callback throws NullReferenceException
            // at this point.
            closedCallback(this);
        }

        #endregion  // #region Public Methods

        #region Form Event Handlers

        /// <summary>Handles button click to mark dialog as OK</summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event Arguments</param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult during ShowDialog closes the window, so no Close call is
            // needed.
            base.DialogResult = true;
        }

        /// <summary>Handles button click to mark dialog as cancelled</summary>
        /// <param name="sender">Sending object</param>
        /// <param name="e">Event Arguments</param>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            base.DialogResult = false;
        }

        #endregion  // #region Form Event Handlers
    }
}
