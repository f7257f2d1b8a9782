using Microsoft.Win32;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Asks the user for one existing file through the standard open-file dialog.
    /// </summary>
    public class FileOpen
    {
        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        /// <summary>Filter in the dialog's form, e.g. "PNG (*.png)|*.png|All Files (*.*)|*.*".</summary>
        public string Filter { get; set; }

        /// <summary>
        /// Shows the dialog; the chosen file's full path, or null when the user cancels.
        /// </summary>
        public string OpenFile()
        {
            var dialog = new OpenFileDialog
            {
                Title = Title,
                InitialDirectory = InitialDirectory,
                Filter = Filter,
                CheckFileExists = true,
                Multiselect = false
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }
}
