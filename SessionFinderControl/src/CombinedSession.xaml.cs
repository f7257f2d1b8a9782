/*
 * A window that takes the caller's Selections of session files, loads each one into a
 * ModuleStorage and keeps only those that can be combined with the first loaded session.
 * Window_Loaded binds the list and loads the storage. It then makes the first storage's module the
 * combinable data module, which checks the combining rules and performs the merges. Apply asks
 * that module to merge every other loaded session into the first one and then raises the Apply
 * event. Selections must be assigned before the window loads.
 */
#region Using Directives


using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;
using MIREVEX.Controls;
using MIREVEX.Localizer;
using MIREVEX.ModuleManager;
using MIREVEX.BaseModule;
using BralaNex.Diagnostics;

#endregion

namespace SessionFinderControl
{
    /// <summary>
    /// Interaction logic for CombinedSession.xaml
    /// </summary>
    public partial class CombinedSession : Window
    {
        #region Constructors

        /// <summary>
        /// Title for the critical error dialog shown when merging throws.
        /// </summary>
        private static readonly String CriticalErrorTitle = MIREVEXLocalizer.TranslateString("DMS Fatal Error");
        /// <summary>
        /// Serial number reported with critical errors from merging.
        /// </summary>
        private const string SerialNumber = "0";

        /// <summary>
        /// Set when the window loads and cleared only after Apply has at least one subscriber to
        /// notify.
        /// </summary>
        private bool _dirtyData;

        private ModuleStorage _moduleStorage;

        /// <summary>
        /// Module of the destination session; assigned by SetCombinedDataSession and again by
        /// CanCombine, and every rule check and merge call goes through it.
        /// </summary>
        private QBaseModule combinableDataModule { get; set; }

        public CombinedSession()
            : this(null)
        {
        }

        /// <summary>
        /// Loaded sessions in selection order; index 0 is the destination that the others merge
        /// into, and the list is null if loading stopped on a non-combinable model.
        /// </summary>
        List<ModuleStorage> _storageList = new List<ModuleStorage>();

        /// <summary>
        /// With no owner given, the application's main window becomes the owner.
        /// </summary>
        public CombinedSession(Window owner)
        {
            this.InitializeComponent();
            this.Owner = owner;
            if (null == owner)
            {
                this.Owner = Application.Current.MainWindow;
            }
        }

        #endregion

        #region  Event Handling

        public event EventHandler Apply;

        #endregion

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (_dirtyData)
            {
                return;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            _dirtyData = true;
            // Binding comes before loading so that sessions removed as incompatible disappear from
            // the view.
            lvList.ItemsSource = Selections;

            _storageList = LoadCombinedDataStorage(Selections);
            SetCombinedDataSession();
        }
        
        /// <summary>
        /// Processes the Window Close Requested event.
        /// </summary>
        /// <param name="sender">The object which originated the event.</param>
        /// <param name="e">A RoutedEventArgs that contains the event data.</param>
        private void WindowCloseCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
           this.Close();
        }

        #region  Load/Save Data Methods


        #endregion

        #region  Button Clicks

       

        

        

        #region  Button Clicks

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {

            // Merging runs only when loading produced a list; subscribers are notified afterwards.
            if(_storageList != null){
                _moduleStorage = BuildCombinedSessionFile();
            }      

            
           
            if (Apply != null)
            {
                
                Apply(this, EventArgs.Empty);
                _dirtyData = false;
            }
        }

        /// <summary>
        /// Processes the Click event of the btnCancel button.
        /// </summary>
        /// <param name="sender">The object which originated the event.</param>
        /// <param name="e">A RoutedEventArgs that contains the event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        
        /// <summary>
        /// Raises Apply without merging, then closes the window.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (Apply != null)
            {
                Apply(this, EventArgs.Empty);
                _dirtyData = false;
            }
            this.Close();
        }

        #endregion

        #endregion

        #region  Control Updates

        #endregion
        /// <summary>
        /// Assigned by the caller before the window loads; loading removes the sessions it rejects.
        /// </summary>
        public ObservableCollection<Selection> Selections { get; set; }

        /// <summary>
        /// The first successfully built session is the reference for the later ones. A file whose
        /// module cannot be built is reported and skipped. A session that fails CanCombine is
        /// queued for removal from Selections. For example, with A, B and C where B's parameters
        /// differ, the result is [A, C] and B leaves Selections.
        /// </summary>
        public List<ModuleStorage> LoadCombinedDataStorage(ObservableCollection<Selection> studySelections)
        {

            List<ModuleStorage> storageList = new List<ModuleStorage>();
            List<Selection> removeList = new List<Selection>();
            

            using (new OverrideCursor(Cursors.Wait))
            {
                foreach (Selection selection in studySelections)
                {
                    ModuleStorage loadSession = QModuleManager.BuildAndLoadModule(selection.FileName, (StudyMapping)null);

                    if( loadSession == null){

                        QMessageBox.Show(
                            MIREVEXLocalizer.TranslateString("Error making module for") + "  '" + selection.FileName + "'.",
                            ApplicationAttributes.ProductName, null);


                    } 
                    else {

                        if (!loadSession.Module.IsCombinableType)
                        {
                            QMessageBox.Show(
                                MIREVEXLocalizer.TranslateString("The") + " " +
                                MIREVEXLocalizer.TranslateString(loadSession.ModuleDAL.DeviceModeTypeID.ToString()) + " " +
                                MIREVEXLocalizer.TranslateString("model type does not support data combining."),
                             MIREVEXLocalizer.TranslateString("Combined data error"), null);

                            // Any non-combinable model aborts the whole load with null, before the
                            // removal loop runs, so Selections is left as it was.
                            return null; 
                        }


                        // Each new session is checked only against storageList[0], not against
                        // every kept session.
                        if (storageList.Count > 0
                            && !CanCombine(storageList[0], loadSession, selection.Name))
                        {
                            // remove the session from the selection list
                            if (Selections.Contains(selection))
                            {
                                removeList.Add(selection);
                            }
                        }
                        else
                        {
                            storageList.Add(loadSession);
                        }
                    }
                }
            }
            
            // remove incompatible sessions - done after loading to minimize the number of collection change events
            foreach (var selection in removeList )
            {
                Selections.Remove(selection);
            }

            return storageList;
        }

        

        /// <summary>
        /// Determine if the source session is compatible with the destination session.
        /// </summary>
        /// <param name="dest">Destination session data file</param>
        /// <param name="src">Source session data file</param>
        /// <param name="studyName">Source session name</param>
        /// <returns>True if sessions can be combined; False otherwise</returns>
        public bool CanCombine(ModuleStorage dest, ModuleStorage src, string studyName)
        {
            var result = false;

            // Different device model types are rejected, except when the destination's type is
            // Unknown, which lets any source type go on to the module's own rule.
            if ((dest.ModuleDAL.DeviceModeTypeID
                != MIREVEX.BaseDAL.Enumerations.DeviceModelTypes.Unknown)
                && (dest.ModuleDAL.DeviceModeTypeID != src.ModuleDAL.DeviceModeTypeID
                )
                )
            {
                QMessageBox.Show(MIREVEXLocalizer.TranslateString("Cannot combine data from different types of meters."),
                    MIREVEXLocalizer.TranslateString("Combined data error"), null);
                return false;
            }

            try
            {
                // The rule is evaluated by the destination session's module.
                combinableDataModule = dest.Module;
                result = CombinableDataRule(src.ModuleDAL, dest.ModuleDAL);
                if( !result ){
                    QMessageBox.Show(MIREVEXLocalizer.TranslateString("Unable to combine study data from the source study")
                        + " '" + studyName + "'. "
                         + MIREVEXLocalizer.TranslateString("Parameters from the source session do not match the combined data session."),
                        MIREVEXLocalizer.TranslateString("Combined data error"), null);

                }

            }
            catch (Exception ex)
            {
                ExTrace.ShowException(ex);
                // Prefers the inner exception's message; result stays false, so the session counts
                // as incompatible.
                QMessageBox.Show(string.Format(MIREVEXLocalizer.TranslateString("Unable to combine study data - error: '{0}'"), (ex.InnerException != null ? ex.InnerException.Message : ex.Message)),
                    MIREVEXLocalizer.TranslateString("Combined data error"), null);
            }

            return result;
        }

        /// <summary>
        /// Relies on combinableDataModule having been assigned by CanCombine or
        /// SetCombinedDataSession.
        /// </summary>
        private bool CombinableDataRule(BaseModuleDAL srcDal, BaseModuleDAL destDal)
        {
            return combinableDataModule.CombinableDataRule(srcDal, destDal);
        }


        private void CombineData(Type type)
        {
            combinableDataModule.CombineData("name", true, Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid());
        }

        private void SetCombinedDataSession()
        {
            // Marks the first loaded session as the combined data session; nothing happens when
            // the list is null or empty.
            if (_storageList != null && _storageList.Count > 0)
            {
                combinableDataModule = _storageList[0].Module;
                combinableDataModule.SetCombinedDataSession(_storageList[0].ModuleDAL);
            }
        }


        private ModuleStorage BuildCombinedSessionFile()
        {


            ModuleStorage test = null;
            try
            {
                // Starts at 1 because index 0 is the destination; each other session's file is
                // merged under the destination's load session ID.
                for (int idx = 1; idx < _storageList.Count; idx++)
                {

                    ModuleStorage testLocal = _storageList[idx];

                    combinableDataModule.CombineData(testLocal.ModuleDAL.FileName,
                        true,
                        _storageList[0].ModuleDAL.LoadSessionID(),
                        new Guid(),
                        new Guid());
                }

            }
            catch (Exception ex)
            {
                // The owner window is read from Application.Current.Properties["MainWindow"], not
                // from this window's Owner.
                ExTrace.ShowCriticalError(CriticalErrorTitle,
                    ex,
                    ApplicationAttributes.Version,
                    SerialNumber,
                    (Window) Application.Current.Properties["MainWindow"]);
            }
            return test;
        }
    }
}
