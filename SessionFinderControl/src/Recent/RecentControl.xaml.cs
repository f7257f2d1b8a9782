/*
 * Shows recent sessions with their studies, filtered by two combo boxes: which date field to test
 * and how old a record may be. RefreshRecentResults turns that choice into one query record,
 * empties the list and has MetadataManager search every configured data folder, with RecordFound
 * as the callback. RecordFound builds a row for each record, links the studies under their session
 * and passes them to AddRecordingSafe. That method inserts them on the UI thread in session-name
 * order. After the search, the rows are regrouped by family into a new dictionary and a bubbling
 * routed event is raised. A mediator message for folder updates triggers the same refresh.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using MIREVEX.BaseModule.RosterEntries;
using MIREVEX.Mediator;
using MIREVEX.Config.Properties;
using MIREVEX.Localizer;
using MIREVEX.Metadata;
using MIREVEX.BaseDAL;
using MIREVEX.Controls;
using MIREVEX.CommonClasses;
using MIREVEX.CommonClasses.Enumerations;

namespace SessionFinderControl.Recent
{
    /// <summary>
    /// Interaction logic for RecentControl
    /// </summary>
    public partial class RecentControl : IHandleMessages
    {
        #region Declarations
        /// <summary>
        /// Flat list shown by the view, with each session row followed directly by its study rows.
        /// It is locked while it is cleared or filled from RecordFound.
        /// </summary>
        ObservableCollection<FMColumn> _selections = new ObservableCollection<FMColumn>();
        /// <summary>
        /// RefreshSelectionsByFamily replaces this dictionary as a whole, so a reference taken
        /// before a refresh goes stale afterwards.
        /// </summary>
        Dictionary<string, ObservableCollection<FMColumn>> _selectionsByFamily = new Dictionary<string, ObservableCollection<FMColumn>>();
        MessageMediator _mediator = MessageMediator.Instance;

        /// <summary>
        /// Raised from OnSelectionsByFamilyChanged after each regrouping. It bubbles, so ancestor
        /// elements can listen for it.
        /// </summary>
        public static RoutedEvent SelectionsByFamilyChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionsByFamilyChanged", RoutingStrategy.Bubble, typeof(SelectionsByFamilyChangedEventHandler), typeof(RecentControl));
        #endregion // Declarations

        /// <summary>
        /// Constructor
        /// </summary>
        public RecentControl()
        {
            // InitializeComponent has to run first because Init selects and subscribes to the
            // combo boxes it creates. Init also performs the first refresh.
            InitializeComponent();
            Init();
            // Registers for folder-update commands, which then arrive through ProcessMessage.
            _mediator.Register(this, typeof(UpdateSessionFinderFoldersCommand));
        }

        #region Properties
        /// <summary>
        /// List of sessions/studies
        /// </summary>
        public ObservableCollection<FMColumn> RecentResultItems { get { return _selections; } }

        /// <summary>
        /// List of sessions/studies organized by family type.
        /// </summary>
        public Dictionary<string, ObservableCollection<FMColumn>> RecentResultItemsByFamily
        {
            get { return _selectionsByFamily; }
        }
        #endregion // Properties

        #region Events

        /// <summary>
        /// Raised when the selections are grouped by family
        /// </summary>
        public event SelectionsByFamilyChangedEventHandler SelectionsByFamilyChanged
        {
            add { AddHandler(SelectionsByFamilyChangedEvent, value);  }
            remove { RemoveHandler(SelectionsByFamilyChangedEvent, value); }
        }
        #endregion // Events

        #region Methods

        /// <summary>
        /// Both combo handlers are detached before Init attaches them again, so repeated calls
        /// never subscribe twice. While they are detached, Init's index resets cannot fire extra
        /// refreshes.
        /// </summary>
        public void LoadRecentMode()
        {
            cmbAgeField.SelectionChanged -= cmbAgeField_SelectionChanged;
            cmbAgeRange.SelectionChanged -= cmbAgeRange_SelectionChanged;
            Init();
        }

        /// <summary>
        /// Refresh the list of sessions/studies
        /// </summary>
        public void RefreshRecentResults()
        {
            // Does nothing until both combo boxes exist and each has a selected item with a tag;
            // in that case the current list is left as it is.
            if (cmbAgeField != null && cmbAgeRange != null)
            {
                using (new OverrideCursor(Cursors.Wait))
                {
                    var queryRecords = new List<QueryRecord>();
                    // This default record is kept if the chosen range matches no case below, and
                    // it is still added to the query.
                    var thisRecord = new QueryRecord();
                    
                    var cmbField = cmbAgeField.SelectedItem as ComboBoxItem;
                    var cmbRange = cmbAgeRange.SelectedItem as ComboBoxItem;

                    if (cmbField != null && cmbField.Tag != null && cmbRange != null && cmbRange.Tag != null)
                    {
                        var field = (AgeFields)cmbField.Tag;
                        string theFieldTag;

                        // Only FileCreationTime selects the created-date field; every other
                        // AgeFields value tests the start time.
                        if (field == AgeFields.FileCreationTime)
                        {
                            theFieldTag = "Created Date";
                        }
                        else
                        {
                            theFieldTag = "Start Time";
                        }

                        var range = (AgeFilters)cmbRange.Tag;
                        DateTime theTime;

                        // Each case sets a lower bound, so a record passes when its field is at or
                        // after now minus the span. Example: LessThan1WeekOld picked at 10:00 on a
                        // Friday gives a GE bound of 10:00 on the previous Friday. The bound goes
                        // in as DateTime.ToString text, which uses the current culture's format.
                        switch (range)
                        {
                            case AgeFilters.LessThan1HourOld:
                                theTime = DateTime.Now;
                                var theHour = theTime.AddHours(-1);
                                thisRecord = new QueryRecord(theFieldTag, "", ALLELIN_DataType.DATETIME, QueryOperation.GE, theHour.ToString());
                                break;
                            case AgeFilters.LessThan1DayOld:
                                theTime = DateTime.Now;
                                var theDay = theTime.AddHours(-24);
                                thisRecord = new QueryRecord(theFieldTag, "", ALLELIN_DataType.DATETIME, QueryOperation.GE, theDay.ToString());
                                break;
                            case AgeFilters.LessThan1WeekOld:
                                theTime = DateTime.Now;
                                var theWeek = theTime.AddDays(-7);
                                thisRecord = new QueryRecord(theFieldTag, "", ALLELIN_DataType.DATETIME, QueryOperation.GE, theWeek.ToString());
                                break;
                            case AgeFilters.LessThan1MonthOld:
                                theTime = DateTime.Now;
                                var theMonth = theTime.AddMonths(-1);
                                thisRecord = new QueryRecord(theFieldTag, "", ALLELIN_DataType.DATETIME, QueryOperation.GE, theMonth.ToString());
                                break;
                            case AgeFilters.LessThan1YearOld:
                                theTime = DateTime.Now;
                                var theYear = theTime.AddYears(-1);
                                thisRecord = new QueryRecord(theFieldTag, "", ALLELIN_DataType.DATETIME, QueryOperation.GE, theYear.ToString());
                                break;
                        }

                        queryRecords.Add(thisRecord);

                        // Clears the list under the same lock that RecordFound takes, so the clear
                        // cannot interleave with a callback that is adding rows.
                        lock (_selections)
                        {
                            _selections.Clear();
                        }

                        MetadataManager.RecordFoundCallback recordFoundCallback = RecordFound;
                        try
                        {
                            // Runs the same query against each data folder in turn, and rows from
                            // all folders land in one list.
                            foreach (var folder in Settings.Default.DataFolders())
                            {
                                MetadataManager.LoadRecords(folder, true, queryRecords.ToArray(),null, recordFoundCallback);
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception from any folder ends the loop, so later folders are not
                            // searched. After the message, the family grouping still runs on
                            // whatever rows were added.
                            QMessageBox.Show(
                                MIREVEXLocalizer.TranslateString("Refresh error: " + ex.Message),
                                MIREVEXLocalizer.TranslateString("Recent"));
                        }

                        // Runs once after the folder loop and groups the rows that are in
                        // _selections at that point.
                        RefreshSelectionsByFamily();
                    }
                }
            }
        }
        #endregion // Methods

        #region Helpers
        private void Init()
        {
            // The indices are set before the handlers are attached, so these assignments trigger
            // no refresh; the single explicit refresh follows.
            cmbAgeField.SelectedIndex = 0;
            cmbAgeRange.SelectedIndex = 0;

            cmbAgeField.SelectionChanged += cmbAgeField_SelectionChanged;
            cmbAgeRange.SelectionChanged += cmbAgeRange_SelectionChanged;

            RefreshRecentResults();
        }
        /// <summary>
        /// Called once for each batch of found records, together with their directory. Every record
        /// becomes a row whose FileLocation is joined to foundDir. Study records are numbered 1, 2,
        /// 3 in the order they are met, while the session keeps 0. Returns true for every batch.
        /// </summary>
        private bool RecordFound(Dictionary<Guid, QueryResultsRecord> fieldDataList, string foundDir)
        {
            var studies = new List<FMColumn>();
            FMColumn session = null;

            FMColumn col;
            foreach (var item in fieldDataList.Values)
            {
                col = new FMColumn
                {
                    Name = item.Name,
                    FileLocation = Path.Combine(foundDir, item.FileLocation),
                    FamilyName = item.FamilyName,
                    DeviceName = item.DeviceName,
                    FileType = item.FileType,
                    RosterVersion = item.RosterVersion,
                    Parent = null,  // default to top-level
                    IsExpanded = false
                };
                col.AddRange((IEnumerable<RosterEntryStorage>)item.Data);
                int studyNumber = 0;
                if (item.IsSession)
                {
                    // If a batch holds several session records, the last one becomes the parent of
                    // all the studies.
                    session = col; // save off parent
                }
                else
                {
                    studyNumber = studies.Count + 1;
                    studies.Add(col);
                }
                col.Selection = new Selection(studyNumber, item.ID, col.Name, item.IsSession ? Selection.StoredNodeType.Session : Selection.StoredNodeType.Study, col.FileLocation);

            }
            lock (_selections)
            {
                bool alwaysShowStudies = Settings.Default.AlwaysShowStudies;
                // With AlwaysShowStudies off, a lone study is dropped so the session appears by
                // itself; two or more studies are all kept.
                if (alwaysShowStudies==false && studies.Count == 1)
                {
                    studies.Clear();
                }

                foreach (var thisStudy in studies)
                {
                    thisStudy.Parent = session;
                }

                // A batch with no session record adds nothing, so its studies are discarded.
                if (session != null)
                {
                    var list = new List<Selection>();
                    foreach (var thisStudy in studies)
                    {
                        list.Add(thisStudy.Selection);
                    }
                    // The session's Selection gets the studies' selections as children, matching
                    // the rows that follow it in the list.
                    session.Selection.SetChildren(list);
                }

                if (session != null)
                {
                    AddRecordingSafe(session, studies);
                }

            }
            return true;
        }

        /// <summary>
        /// Adds an FMColumn (session node) and a list of FMColumns (study nodes) into 
        /// the selections collection.  This method basically takes those objects
        /// and inserts them at the correct point based on the comparison
        /// of the session names.  This method is cross-thread safe.
        /// </summary>
        /// <param name="session">The session node</param>
        /// <param name="studies">The study nodes for that session.</param>
        private void AddRecordingSafe(FMColumn session, List<FMColumn> studies)
        {

            // Off the UI thread, the method calls itself again through Dispatcher.Invoke, which
            // blocks until the insert has run on the UI thread.
            if (Dispatcher.CheckAccess())
            {
                // find session match
                int pos = _selections.Count;

                // Finds the first session row whose name sorts after the new one, ignoring case,
                // and skips study rows. Example: with Alpha and Delta listed, inserting Charlie
                // compares Alpha (-1) and then Delta (1), so Charlie takes Delta's index. If no
                // later name exists, pos stays at Count and the session is appended.
                for (int index = 0; index < _selections.Count; index++)
                {
                    var item = _selections[index];
                    if (item.Selection.IsSession)
                    {
                        var comparisonResult = String.Compare(item.Name, session.Name, true);

                        if (comparisonResult == 1)
                        {
                            pos = index;
                            break;
                        }
                    }
                }
                _selections.Insert(pos, session);


                // Studies go right after their session in the given order, which shifts the later
                // sessions down.
                for (int index = 0; index < studies.Count; index++)
                {
                    _selections.Insert(pos + 1 + index, studies[index]);
                }

            }
            else
            {
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                 new Action(() => { AddRecordingSafe(session, studies); }));
            }
        }

        /// <summary>
        /// Builds one collection for each FamilyTypes value except None, holding the rows whose
        /// FamilyName equals that value's name. Families without rows get no entry, and rows whose
        /// family name matches no value are left out.
        /// </summary>
        void RefreshSelectionsByFamily()
        {
            var dict = new Dictionary<string, ObservableCollection<FMColumn>>();
            foreach (FamilyTypes family in Enum.GetValues(typeof(FamilyTypes)))
            {
                if (family != FamilyTypes.None)
                {
                    var familyName = family.ToString();
                    ObservableCollection<FMColumn> familyColumns = null;
                    foreach (FMColumn col in _selections)
                    {
                        if (col.FamilyName == familyName)
                        {
                            if (familyColumns == null)
                            {
                                familyColumns = new ObservableCollection<FMColumn>();
                            }
                            familyColumns.Add(col);
                        }
                    }

                    if (familyColumns != null)
                    {
                        dict.Add(familyName, familyColumns);
                    }
                }

            }

            // Swaps in the new dictionary rather than editing the old one, then raises the event
            // so listeners read RecentResultItemsByFamily again.
            _selectionsByFamily = dict;
            OnSelectionsByFamilyChanged();
        }
        #endregion // Helpers

        #region Event Handlers

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshRecentResults();
        }

        private void cmbAgeRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var theComboBox = sender as ComboBox;
            // Skips the refresh when the selection has been cleared to index -1.
            if(theComboBox != null && theComboBox.SelectedIndex != -1)
            {
                RefreshRecentResults();
            }
        }

        private void cmbAgeField_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var theComboBox = sender as ComboBox;
            if (theComboBox != null && theComboBox.SelectedIndex != -1)
            {
                RefreshRecentResults();
            }
        }

        void OnSelectionsByFamilyChanged()
        {
            var args = new RoutedEventArgs();
            args.RoutedEvent = RecentControl.SelectionsByFamilyChangedEvent;
            RaiseEvent(args);
        }

        #endregion // Event Handlers
        #region IHandleMessages members
        /// <summary>
        /// Reacts only to UpdateSessionFinderFoldersCommand, by passing RefreshRecentResults to the
        /// layout root's Dispatch; any other command is ignored.
        /// </summary>
        public void ProcessMessage(CommandObject command)
        {
            var cmd = command as UpdateSessionFinderFoldersCommand;
            if (cmd != null)
            {
                LayoutRoot_RecentControl.Dispatch(RefreshRecentResults);
            }
        }
        /// <summary>
        /// Accepts every registration and unregistration by returning true.
        /// </summary>
        public bool OnRegistered(Type clientType)
        {
            return true;
        }
        public bool OnUnregistered(Type clientType)
        {
            return true;
        }
        #endregion
     }

}
