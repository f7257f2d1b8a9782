using System.Windows.Controls;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A modal window that hosts a UserControl above its own OK and Cancel buttons and reports
    /// back through a callback once it is closed.
    /// </summary>
    public interface IModalDialogHost
    {
        /// <summary>Gets and sets the title of the host window</summary>
        string Title { get; set; }

        /// <summary>Gets and sets the content to be hosted inside this host</summary>
        UserControl HostedContent { get; set; }

        /// <summary>The result of the dialog when dismissed by the user</summary>
        bool? DialogResult { get; }

        /// <summary>Show this dialog as modal</summary>
        /// <param name="closedCallback">Callback issued when dialog closed</param>
        void Show(DialogClosed closedCallback);
    }
}
