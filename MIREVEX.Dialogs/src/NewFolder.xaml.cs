/*
 * Creates a subfolder, named by the user, inside a folder chosen in a folder picker, and hands
 * back the new folder's full path. The caller sets CreateInFolder before showing the dialog, and
 * the Loaded handler passes it to the picker. After a true DialogResult, CreatedFolder holds the
 * full path.
 */
using MIREVEX.BagOTricks;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MIREVEX.Dialogs
{
    public partial class NewFolder : Window
    {
        #region Members

        private static ConfiguredFolders _folderTreeData;
        private ToggleButton _titleButton;
        /// <summary>
        /// Stays empty unless the folder is created.
        /// </summary>
        private string _createdFolder = string.Empty;

        #endregion

        #region ctor
        public NewFolder() : this(null)
        { }

        public NewFolder(Window owner)
        {
            InitializeComponent();

            this.Owner = owner;
            // When no owner is passed in, the application's main window becomes the owner.
            if (null == owner)
            {
                Owner = Application.Current.MainWindow;
            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Get/set the Create In Folder.
        /// </summary>
        public string CreateInFolder { get; set; }

        /// <summary>
        /// Get the fullpath of the created folder.
        /// </summary>
        public string CreatedFolder
        {
            get { return _createdFolder; }
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Loaded override.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.qfpCreateInFolder.SelectedFolder = CreateInFolder;
        }

        /// <summary>
        /// OK the result.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            if (txtNewFolderName.Text.Length > 0)
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(qfpCreateInFolder.SelectedFolder);
                    // Uses whatever folder the picker holds at click time, which the user may have
                    // changed from CreateInFolder. If the subfolder already exists,
                    // CreateSubdirectory returns it without an error.
                    DirectoryInfo newfolder = di.CreateSubdirectory(txtNewFolderName.Text);

                    _createdFolder = newfolder.FullName;

                    this.DialogResult = true;
                }
                catch(Exception ex) 
                { 
                    // The dialog stays open after an error, so the user can change the name or the
                    // folder and try again. The inner exception's message is appended directly
                    // after the outer one, with no separator.
                    QMessageBox.Show(
                        MIREVEXLocalizer.TranslateString("Error creating folder: ") + ex.Message + (ex.InnerException != null ? ex.InnerException.Message : ""),
                        MIREVEXLocalizer.TranslateString("New Folder Error"),
                        QMessageBoxButton.OK,
                        QMessageBoxImage.Error,
                        this);
                }
            }
            else
            {
                // An empty name creates nothing and leaves the dialog open.
                e.Handled = true;
            }
        }
        #endregion
    }
}
