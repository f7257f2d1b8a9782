using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule.Dialogs.Converters;
using MIREVEX.Controls;
using Session = MIREVEX.BaseModule.Dialogs.Session;

namespace MIREVEX.BaseModule.Dialogs
{
#pragma warning disable 1591

    /// <summary>
    ///   The Session Downloaded Dispatcher
    /// </summary>
    public partial class SessionDownloadDispatcher : Window
    {
        #region Constants and Fields

        #region Fields

        private const int _maxEditTextLength = 0;

        private readonly SessionList _sessions;


        #endregion
        #region SkipSessionDownloadDispatcher [property]

        public bool SkipSessionDownloadDispatcher { get; set; }

        #endregion
        #region _rawStudyInfoList [field] - List of studies which were just downloaded

        private List<RawStudyInfo> _rawStudyInfoList;


        #endregion

        #endregion

        #region Public Properties

        #region RawStudyInfoList [property] - Accepts a list of downloaded studies

        /// <summary>
        ///   Gets/Sets the raw study info list.  Sets create a new Session, store the contents of the RawStudyInfoList and add itself
        ///   into the Session List used by the dialog.
        /// </summary>
        public List<RawStudyInfo> RawStudyInfoList
        {
            get { return _rawStudyInfoList; }
            set
            {
                // Create a new Session and populate it with information and a list of study items that it needs to display.  When done, add the session
                // to the "Sessions" session list in this dialog's resource collection so that it cna be displayed in the dialog.
                _rawStudyInfoList = value;
                Session session = new Session(new Uri("Images_UI\\Connect06_66x66.png", UriKind.Relative),
                                              string.Format("Session{0}", _newSessionID),
                                              _newSessionID++,
                                              value);
                _sessions.Add(session);
            }
        }

        #endregion
        #region StudyMappingResult [property]

        public StudyMapping StudyMappingResult { get; private set; }

        #endregion

        #endregion

        #region Constructors and Destructors

        public SessionDownloadDispatcher()
          : this(null)
        {
        }

        private int _newSessionID = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionDownloadDispatcher"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public SessionDownloadDispatcher(Window owner)
        {
            // create the layout's visual elements
            InitializeComponent();

            // give the dialog an Owner window so that it can be properly modal and center within the specified Owner window
            Owner = owner ?? Application.Current.MainWindow;

            // bring this Dialog to the top of the ordering so that it is focused and in front of everything else
            BringIntoView();

            // create some session data objects
            _sessions = (SessionList)FindResource("Sessions");

            // When this LayoutRoot grid is created, it has the SessionList as its children in the hierarchical treeview
            DataContext = _sessions;

            // bind dialog commands to its input elements
            BindDialogCommands();
        }

        #endregion

        #region Methods

        #region cbMoveStudyUp_Executed

        private void cbMoveStudyUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (btnMoveStudyUp.IsEnabled)
                MoveStudyUp();
        }

        #endregion
        #region cbMoveStudyDown_Executed

        private void cbMoveStudyDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MoveStudyDown();
        }

        #endregion
        #region cbDelete_Executed

        private void cbDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DeleteSessionOrStudy();
        }

        #endregion
        #region cbAddSession_Executed

        private void cbAddSession_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddSession();
        }

        #endregion

        #region btnAddSession_Click

        private void btnAddSession_Click(object sender, RoutedEventArgs e)
        {
            AddSession();
        }

        #endregion
        #region btnDelete_Click

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSessionOrStudy();
        }

        #endregion
        #region btnMoveStudyDown_Click

        private void btnMoveStudyDown_Click(object sender, RoutedEventArgs e)
        {
            MoveStudyDown();
        }

        #endregion
        #region btnMoveStudyUp_Click

        private void btnMoveStudyUp_Click(object sender, RoutedEventArgs e)
        {
            MoveStudyUp();
        }

        #endregion
        #region btnRestore_Click

        private void btnRestore_Click(object sender, RoutedEventArgs e)
        {
            _newSessionID = 1;
            Session session = new Session(
                                          new Uri("Images_UI\\Connect06_66x66.png", UriKind.Relative),
                                          string.Format("Session{0}", _newSessionID),
                                          _newSessionID++, _rawStudyInfoList);
            _sessions.Clear();
            _sessions.Add(session);
            if (_sessions.Count > 0)
            {
                tvOrganizer.SelectedItems.Clear();
                tvOrganizer.SelectedItems.Add(_sessions[0]); // set to the initial selection in case something else was selected prior to the Restore
            }
        }

        #endregion
        #region btnOK_Click

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region EDITBOX_PreviewTextInput

        private void EDITBOX_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var editBox = (TextBox) sender;
            var handled = false;

            var proposedText = editBox.ProposedText(e.Text);
            if (!_fileRegEx.Match(proposedText).Success)
            {
                handled = true;
            }
            else if (proposedText.IndexOf('.') >= 0)
            {
                handled = true;
            }

            e.Handled = handled;
            return;
        }

        #endregion
        #region tvOrganizerSelectedItems_CollectionChanged

        private void tvOrganizerSelectedItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            var converter = new IsStudyAndMoreSessionsAboveConverter();
            object[] values = {tvOrganizer.SelectedItems, _sessions};
            btnMoveStudyUp.IsEnabled = (bool)converter.Convert(values, typeof(bool), null, null);
            var converter2 = new IsStudyAndMoreSessionsBelowConverter();
            btnMoveStudyDown.IsEnabled = (bool)converter2.Convert(values, typeof(bool), null, null);
            btnDelete.IsEnabled = tvOrganizer.SelectedItems.Count > 0;
        }

        #endregion
        #region Window_Closing

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var bSuccessful = true;

            // check for any duplicates which will cause problems
            if (_sessions != null)
            {
                // Loop through the sessions to ensure no duplicates within sessions
                var sessionNames = new StringCollection();
                foreach (var session in _sessions)
                {
                    // only check if there are Studies within this Session
                    if (session.Studies.Count > 0)
                    {
                        if (!sessionNames.Contains(session.Name.ToUpper()))
                        {
                            sessionNames.Add(session.Name.ToUpper());

                            // Loop through the child Studies for this session to ensure no duplicates
                            var studyNames = new StringCollection();
                            foreach (var study in session.Studies)
                            {
                                if (!studyNames.Contains(study.Name.ToUpper()))
                                {
                                    studyNames.Add(study.Name.ToUpper());
                                }
                                else
                                {
                                    bSuccessful = false;
                                    QMessageBox.Show(
                                      string.Format("The study name '{0}' is duplicated.  All study names within a session must be unique to continue.", study.Name),
                                      "Study Name Duplicates", QMessageBoxButton.OK, QMessageBoxImage.Warning, this);
                                    break;
                                }
                            }
                            if (!bSuccessful)
                            {
                                break;
                            }
                        }
                        else
                        {
                            bSuccessful = false;
                            QMessageBox.Show(
                              string.Format("The session name '{0}' is duplicated.  All session names must be unique to continue.", session.Name),
                              "Session Name Duplicates", QMessageBoxButton.OK, QMessageBoxImage.Warning, this);
                            break;
                        }
                    }
                }

                if (bSuccessful)
                {
                    StudyMappingResult = new StudyMapping();
                    if (_sessions != null)
                    {
                        // We need to use the StudyView because it maintains group inforamtion
                        var command = new SortStudyConverter();
                        foreach (var session in _sessions)
                        {
                            var collectionView = (ListCollectionView)command.Convert(session.Studies, typeof(ListCollectionView), null, null);
                            if (collectionView.Count > 0)
                            {
                                // Create a SessionMapping object and start adding the new StudyMapping objects to it
                                var newSessionName = string.Compare(session.OrigName, session.Name, true) == 0 ? null : session.Name;
                                var sessionMapping = new SessionConversionInfo
                                                     {
                                                       NewSessionName = newSessionName, StudyConversion = new List<StudyConversionInfo>()
                                                     };
                                foreach (RawStudyInfo study in collectionView)
                                {
                                    var newStudyName = string.Compare(study.OrigName, study.Name, true) == 0 ? null : study.Name;
                                    var studyMapping = new StudyConversionInfo {NewStudyName = newStudyName, StudyIndex = study.Index};

                                    // Add the StudyMapping object to the SessionMapping object
                                    sessionMapping.StudyConversion.Add(studyMapping);
                                }

                                StudyMappingResult.Add(sessionMapping);
                            }
                        }
                    }

                    SkipSessionDownloadDispatcher = chkSkipDialog.IsChecked == true;
                }
                else
                {
                    // Stop the closing of the window.
                    e.Cancel = true;
                }
            }
        }

        #endregion
        #region Window_Loaded

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // save the starting width/height of the layout window
            InitialMinWidth = ActualWidth;
            InitialMinHeight = ActualHeight;

            // Recognize that events are sent by the control containing the set of values (selected items)
            // as being ObservableCollection, which can notify when changes in this collection occur.
            var selectedItemsChangedSource = tvOrganizer.SelectedItems as ObservableCollection<object>;
            if (selectedItemsChangedSource != null)
                selectedItemsChangedSource.CollectionChanged += tvOrganizerSelectedItems_CollectionChanged;

            // Setup initial selected item in the control
            if (_sessions.Count > 0)
            {
                tvOrganizer.SelectedItems.Clear();
                tvOrganizer.SelectedItems.Add(_sessions[0]);
            }
        }

        #endregion

        #region AddSession

        private void AddSession()
        {
            var newSession = new Session(
                                         new Uri("Images_UI\\Connect06_66x66.png", UriKind.Relative),
                                         string.Format("Session{0}", _newSessionID),
                                         _newSessionID++,
                                         null);
            _sessions.Add(newSession);
            tvOrganizer.SelectedItems.Clear();
            tvOrganizer.SelectedItems.Add(newSession);
        }

        #endregion
        #region DeleteSessionOrStudy

        private void DeleteSessionOrStudy()
        {
            if (tvOrganizer.SelectedItems.Count > 0)
            {
                // Since we will be deleting objects from the collection, we cannot just iterate that collection because
                // the iterator route cannot handle missing objects.  To remedy this we copy the list of items so we can cycle
                // through them and not be concerned about the removals
                var itemsToRemove = new object[tvOrganizer.SelectedItems.Count];
                tvOrganizer.SelectedItems.CopyTo(itemsToRemove, 0);

                // First we need to check if some items are Sessions because if a Session is deleted, then the list must
                // also be deleted.  Note that since we check this for the entire list before deleting anything, this should
                // always work.
                foreach (var item in itemsToRemove)
                {
                    if (item is Session)
                    {
                        var sessionIndex = _sessions.IndexOf((Session)item);
                        Session newSelectedSession = null;
                        if (sessionIndex > 0)
                        {
                            newSelectedSession = _sessions[sessionIndex - 1];
                        }
                        else if (sessionIndex == 0 && _sessions.Count > 1)
                        {
                            newSelectedSession = _sessions[sessionIndex + 1];
                        }

                        if (((Session)item).Studies.Count == 0)
                        {
                            _sessions.Remove((Session)item);
                            if (newSelectedSession != null)
                            {
                                tvOrganizer.SelectedItems.Clear();
                                tvOrganizer.SelectedItems.Add(newSelectedSession);
                            }
                        }
                        else
                        {
                            var result = QMessageBox.Show(
                              "The session you've selected has child studies.  If you delete it, the studies will also be deleted.  Continue?",
                              "Delete Confirmation", QMessageBoxButton.YesNo, QMessageBoxImage.Question, this);
                            if (result == QMessageBoxResult.Yes)
                            {
                                _sessions.Remove((Session)item);
                                if (newSelectedSession != null)
                                {
                                    tvOrganizer.SelectedItems.Clear();
                                    tvOrganizer.SelectedItems.Add(newSelectedSession);
                                }
                                continue;
                            }

                            // set selection back to this this session
                            tvOrganizer.SelectedItems.Clear();
                            tvOrganizer.SelectedItems.Add(item);
                        }
                    }
                    else if (item is RawStudyInfo)
                    {
                        // goes thorough the sessions till the study is found
                        foreach (var session in _sessions)
                        {
                            var childIndex = session.Studies.IndexOf((RawStudyInfo)item);
                            if (childIndex > -1)
                            {
                                session.Studies.RemoveAt(childIndex);
                                if (childIndex > 0)
                                {
                                    tvOrganizer.SelectedItems.Clear();
                                    tvOrganizer.SelectedItems.Add(session.Studies[childIndex - 1]);
                                }
                                else
                                {
                                    tvOrganizer.SelectedItems.Clear();
                                    tvOrganizer.SelectedItems.Add(session);
                                }
                                break;
                            }
                        }
                    }
                }
            }
        }

        #endregion
        #region BindDialogCommands - Because we aren't using standard dialog command, we have to interface them ourselves

        private void BindDialogCommands()
        {
            // bind up the Command and InputBinding for the Session Dispatcher Layout dialog - Add
            var commandBinding = new CommandBinding(Commands.AddSessionCommand, cbAddSession_Executed);
            CommandBindings.Add(commandBinding);
            var inputBinding = new InputBinding(Commands.AddSessionCommand, new KeyGesture(Key.Add, ModifierKeys.Alt));
            InputBindings.Add(inputBinding);

            // bind up the Command and InputBinding for the Session Dispatcher Layout dialog - Delete
            commandBinding = new CommandBinding(
                                                Commands.DeleteCommand, cbDelete_Executed, (sender, args) => { args.CanExecute = btnDelete.IsEnabled; });
            tvOrganizer.CommandBindings.Add(commandBinding);
            inputBinding = new InputBinding(Commands.DeleteCommand, new KeyGesture(Key.Delete, ModifierKeys.None));
            tvOrganizer.InputBindings.Add(inputBinding);

            // bind up the Command and InputBinding for the Session Dispatcher Layout dialog - Move Study Down
            commandBinding = new CommandBinding(
                                                Commands.MoveStudyDownCommand, cbMoveStudyDown_Executed, (sender, args) => { args.CanExecute = btnMoveStudyDown.IsEnabled; });
            tvOrganizer.CommandBindings.Add(commandBinding);
            inputBinding = new InputBinding(Commands.MoveStudyDownCommand, new KeyGesture(Key.Down, ModifierKeys.Alt));
            tvOrganizer.InputBindings.Add(inputBinding);

            // bind up the Command and InputBinding for the Session Dispatcher Layout dialog - Move Study Up
            commandBinding = new CommandBinding(
                                                Commands.MoveStudyUpCommand, cbMoveStudyUp_Executed, (sender, args) => { args.CanExecute = btnMoveStudyUp.IsEnabled; });
            tvOrganizer.CommandBindings.Add(commandBinding);
            inputBinding = new InputBinding(Commands.MoveStudyUpCommand, new KeyGesture(Key.Up, ModifierKeys.Alt));
            tvOrganizer.InputBindings.Add(inputBinding);
        }

        #endregion
        #region MoveStudyDown

        /// <summary>
        /// Moves the study down.
        /// </summary>
        private void MoveStudyDown()
        {
            // Move study item down the hierarchy
            // Since we will be changing the selected item collection in here, we need to make a copy of the collection before looping through it
            if (tvOrganizer.SelectedItems.Count > 0)
            {
                var itemsToMove = new object[tvOrganizer.SelectedItems.Count];
                tvOrganizer.SelectedItems.CopyTo(itemsToMove, 0);
                foreach (RawStudyInfo study in itemsToMove)
                {
                    // goes thorough the sessions till the study is found
                    for (var sessionIndex = 0; sessionIndex < _sessions.Count; sessionIndex++)
                    {
                        // locates the study index in the session
                        var studyIndex = _sessions[sessionIndex].Studies.IndexOf(study);
                        if (studyIndex > -1)
                        {
                            // now removes it from the session
                            if (sessionIndex < _sessions.Count - 1)
                            {
                                _sessions[sessionIndex].Studies.RemoveAt(studyIndex);
                                // adds the study to the session later on
                                _sessions[sessionIndex + 1].Studies.Add(study);
                                break;
                            }

                            break;
                        }
                    }

                    // We need to clear out the selection and repopulate it again because the list of the old selected items may disappear if the selection changed.
                    tvOrganizer.SelectedItems.Clear();
                    foreach (var item in itemsToMove)
                    {
                        tvOrganizer.SelectedItems.Add(item);
                    }
                }
            }
        }

        #endregion
        #region MoveStudyUp

        /// <summary>
        /// Moves the study up.
        /// </summary>
        private void MoveStudyUp()
        {
            // Move study item up the hierarchy
            // Since we will be changing the selected item collection in here, we need to make a copy of the collection before looping through it
            if (tvOrganizer.SelectedItems.Count > 0)
            {
                var itemsToMove = new object[tvOrganizer.SelectedItems.Count];
                tvOrganizer.SelectedItems.CopyTo(itemsToMove, 0);
                foreach (RawStudyInfo study in itemsToMove)
                {
                    // goes thorough the sessions till the study is found
                    for (var sessionIndex = 0; sessionIndex < _sessions.Count; sessionIndex++)
                    {
                        // locates the study index in the session
                        var studyIndex = _sessions[sessionIndex].Studies.IndexOf(study);
                        if (studyIndex > -1)
                        {
                            // now removes it from the session
                            if (sessionIndex > 0)
                            {
                                _sessions[sessionIndex].Studies.RemoveAt(studyIndex);
                                // adds the study to the session later on
                                _sessions[sessionIndex - 1].Studies.Add(study);
                                break;
                            }

                            break;
                        }
                    }
                }

                // We need to clear out the selection and repopulate it again because the list of the old selected items may disappear if the selection changed.
                tvOrganizer.SelectedItems.Clear();
                foreach (var item in itemsToMove)
                {
                    tvOrganizer.SelectedItems.Add(item);
                }
            }
        }

        #endregion

        #endregion

        #region Nested Classes

        #region InitialMinHeightProperty

        protected static DependencyProperty InitialMinHeightProperty =
          DependencyProperty.Register("InitialMinHeight", typeof(double), typeof(SessionDownloadDispatcher));

        protected double InitialMinHeight
        {
            get { return (double)GetValue(InitialMinHeightProperty); }
            set { SetValue(InitialMinHeightProperty, value); }
        }

        #endregion
        #region InitialMinWidthProperty

        protected static DependencyProperty InitialMinWidthProperty =
          DependencyProperty.Register("InitialMinWidth", typeof(double), typeof(SessionDownloadDispatcher));

        protected double InitialMinWidth
        {
            get { return (double)GetValue(InitialMinWidthProperty); }
            set { SetValue(InitialMinWidthProperty, value); }
        }

        #endregion

        #endregion
        #region _fileRegEx - Regular expression for the Session/Study Names

        private static Regex _fileRegEx = new Regex(SystemLimits.FILENAME_REGEX);

        #endregion
    }

    #region SessionList

    /// <summary>
    ///   List of Sessions
    /// </summary>
    public class SessionList : ObservableCollection<Session> {}

    #endregion

    #region Session - Represents the geometric and logical info about a session

    /// <summary>
    ///   Session Class.  Represents the geometric and logical info about a session and contains the studies within it.
    /// </summary>
    public class Session
    {
        #region Public Properties

        public ObservableCollection<RawStudyInfo> Studies { get; set; }

        public Uri Location { get; set; }
        public string Name { get; set; }

        public int ID { get; set; }

        public string OrigName { get; private set; }

        #endregion

        private Session() {}

        public Session(Uri location, string name, int id, List<RawStudyInfo> rawStudyInfoList)
        {
            Location = location;
            Name = name;
            OrigName = name;
            ID = id;
            Studies = new ObservableCollection<RawStudyInfo>();
            if (rawStudyInfoList != null)
                PopulateWithDownloadedStudies(rawStudyInfoList);
        }

        public override string ToString()
        {
            return Name + ", ID = " + ID;
        }

        private void PopulateWithDownloadedStudies(List<RawStudyInfo> rawStudyInfoList)
        {
            if (rawStudyInfoList != null)
            {
                foreach (var item in rawStudyInfoList)
                {
                    Studies.Add(item);
                }
            }
        }
    }

    #endregion

#pragma warning restore 1591
}
