/*
 * Shows calibration history rows in a list view whose grid columns are built at runtime, lets the
 * user sort by clicking headers, and hands the first row plus a chosen calibrator to subscribers
 * when Save Changes is clicked. Callers first set the layout with SetColumns, then supply rows
 * with BindData and choices with SetCalibrators; BindData also enables or disables the save
 * controls. Header clicks go through GetSortDirection and RenderSort, which share
 * _lastColumnSorted to toggle the direction and move the arrow template between columns. Toolbar
 * button clicks toggle the button's state and are forwarded through OnToolbarButtonPressed, while
 * the other toolbar members expose parts of the XAML layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MIREVEX.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Documents;
using System.Collections;
using System.Windows.Shapes;
using MIREVEX.BaseModule.Interfaces;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Interaction logic for CalibrationHistoryPanel.xaml
    /// </summary>
    public partial class CalibrationHistoryPanel : UserControl, IDraggablePanel, IPanelControl, IToolbarSupported
    {
		#region Events
		
		public event OnToolbarButtonPressedDelegate OnToolbarButtonPressed;
        /// <summary>
        /// Subscribers receive the panel, one row's cell values and the calibrator picked in the
        /// combo box, which is null when nothing is selected.
        /// </summary>
        public delegate void OnSaveChangesCallback(CalibrationHistoryPanel panel, string[] selectedEntries, CalibratorInfo selectedCalibrator);
        public event OnSaveChangesCallback OnSaveChanges;
        
		#endregion

        /// <summary>
        /// Width reported by GetColumns for columns whose Width is NaN, which is how WPF marks an
        /// auto-sized column.
        /// </summary>
        private const double DEFAULT_COLUMN_WIDTH = 150.0;

        GridView _gridView;
        /// <summary>
        /// Column whose header currently carries the sort arrow template; null until the first sort
        /// that succeeds.
        /// </summary>
        GridViewColumn _lastColumnSorted;

        public CalibrationHistoryPanel()
        {
            InitializeComponent();
            _gridView = new GridView();
            // Reordering is turned off so the column order returned by GetColumns stays the order
            // that was given to SetColumns.
            _gridView.AllowsColumnReorder = false;
            lvList.View = _gridView; 
        }

		#region ToolbarSupport
		public Cursor CurrentCursor
		{
			set { this.Cursor = value; }
			get { return this.Cursor; }
		}

		public String HeaderText
		{
			set { _panel.Header = value; }
			get { return _panel.Header.ToString(); }
		}

		public String FamilyType
		{
			get { return _panel.FamilyType; }
			set { _panel.FamilyType = value; }
		}

		public bool IsDraggableFromPoint(Point point)
		{
			return _panel.IsPointInHeader(point);
		}

		public ToolBarTray GetToolbarTray()
		{
			return _toolbarTray;
		}

		public ToolBar GetToolbar()
		{
			return _toolbar;
		}

		public Panel GetToolbarParent()
		{
			return _controlParent;
		}

		public RoutedEventHandler GetButtonClickHandler()
		{
			// Each call returns a new delegate to button_Click, so every toolbar button wired with
			// it goes through the same toggle and forwarding logic.
			return new RoutedEventHandler(button_Click);
		}

		object IToolbarSupported.Tag
		{
			set { this.Tag = value; }
			get { return this.Tag; }
		}
		#endregion

		#region table management

        public void ClearColumns()
        {
            _gridView.Columns.Clear();
        }

        public TableColumnDefinition[] GetColumns()
        {
            TableColumnDefinition[] columns = new TableColumnDefinition[_gridView.Columns.Count];

            for (int index = 0; index < _gridView.Columns.Count; index++)
            {
                GridViewColumn column = _gridView.Columns[index];

                double width = column.Width;
                if (double.IsNaN(width))
                {
                    width = DEFAULT_COLUMN_WIDTH;
                }

                // Width is rounded to the nearest whole number, e.g. 120.4 becomes 120, and the
                // definition is built with null as its last argument.
                columns[index] = new TableColumnDefinition(column.Header.ToString(), Convert.ToInt32(width), null);
            }

            return columns;
        }

        public void SetColumns(TableColumnDefinition[] columns)
		{
			#region variable cleanup
			GridViewColumn gridColumn;
			#endregion

			// Existing columns are dropped first, so each call replaces the whole layout rather
			// than appending to it.
			_gridView.Columns.Clear();
            for (int index = 0; index < columns.Length; index++)
            {
				#region variable setup
				gridColumn = new GridViewColumn();
                TableColumnDefinition column = columns[index];
				gridColumn.DisplayMemberBinding = column.Binding;
				gridColumn.Header = column.HeaderName;
				gridColumn.Width = column.Width;
				#endregion

				_gridView.Columns.Add(gridColumn);
			}
		}

		public void BindData(List<string[]> data)
		{
            lvList.ItemsSource = data;

            // A null or empty list disables both the save button and the calibrator combo box,
            // which keeps btnSaveChanges_Click from reading a first row that is not there.
            bool hasData = (data != null && data.Count > 0);
            btnSaveChanges.IsEnabled = hasData;
            cmbExistingCalibrators.IsEnabled = hasData;
		}

        public void SetCalibrators(List<CalibratorInfo> calibrators)
        {
            cmbExistingCalibrators.ItemsSource = calibrators;
        }

        public IEnumerable GetStorage()
        {
            return lvList.ItemsSource;
        }
		#endregion

        private void NotifyClientToSaveChanges(String[] selectedEntries, CalibratorInfo calibrator)
        {
            if (OnSaveChanges != null)
            {
                #region variable setup/cleanup
                List<OnSaveChangesCallback> tempList = new List<OnSaveChangesCallback>();
                #endregion

                #region callback
                Delegate[] delegateList = OnSaveChanges.GetInvocationList();

                #region remove delegates from event to remove memory leaks
                foreach (Object tempFunct in delegateList)
                {
                    OnSaveChangesCallback tempDelegate = tempFunct as OnSaveChangesCallback;

                    // Each subscriber is invoked separately, so an exception in one is shown in a
                    // message box and the remaining subscribers still run.
                    try
                    {
                        tempDelegate(this, selectedEntries, calibrator);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }
                }

                foreach (OnSaveChangesCallback delegateItem in tempList)
                {
                    OnSaveChanges -= delegateItem;
                }
                #endregion
                #endregion
            }
        }

        private ListSortDirection GetSortDirection(SortDescriptionCollection sorts, GridViewColumn column)
        {
			#region variable setup/cleanup
			// Example: the first click on column A sorts ascending; clicking A again finds it in
			// _lastColumnSorted with an ascending sort and returns descending; a third click
			// returns ascending; clicking column B then starts at ascending again.
			ListSortDirection direction = ListSortDirection.Ascending;
			#endregion

			// New sort
			if (column == _lastColumnSorted)
			{
				// sorts[0] is read only when a column was sorted before, and RenderSort sets
				// _lastColumnSorted only after adding a sort description.
				if (sorts[0].Direction == ListSortDirection.Ascending)
				{
					direction = ListSortDirection.Descending;
				}
			}

            return direction;
        }

        private void RenderSort(SortDescriptionCollection sorts, GridViewColumn column, ListSortDirection direction)
        {
            #region variable setup/cleanup
            // The resource key is "HeaderTemplate" followed by the enum name, i.e.
            // HeaderTemplateAscending or HeaderTemplateDescending, and FindResource throws if the
            // list view cannot find it.
            column.HeaderTemplate = (DataTemplate)lvList.FindResource("HeaderTemplate" + direction);
            Binding columnBinding = (column.DisplayMemberBinding as Binding);
            #endregion


            // Create new sort
            if (columnBinding != null)
            {
			    // Only one sort is kept at a time, keyed by the path of the column's
			    // DisplayMemberBinding; a column without a Binding gets the arrow template but
			    // leaves the sort and _lastColumnSorted as they were.
			    sorts.Clear();
                sorts.Add(new SortDescription(columnBinding.Path.Path, direction));
                _lastColumnSorted = column;
            }
        }

        private void btnSaveChanges_Click(object sender, RoutedEventArgs e)
        {
            #region variable setup/cleanup
            string[] selectedEntry = null;
            CalibratorInfo selectedCalibrator = cmbExistingCalibrators.SelectedItem as CalibratorInfo;
            #endregion

			#region ALLELIN-3445
            // just grab the first entry 
			#endregion

            selectedEntry = lvList.Items[0] as string[];
            // Items reflects the current sorted view, so after a header sort the row passed is the
            // top row as displayed.
            NotifyClientToSaveChanges(selectedEntry, selectedCalibrator);
        }
		
		private void lv_HeaderClick(object sender, RoutedEventArgs e)
		{
            // Only clicks whose original source is a column header tied to an actual column are
            // handled; a header with no Column is ignored.
            GridViewColumnHeader headerClick = e.OriginalSource as GridViewColumnHeader;
            if (headerClick != null && headerClick.Column != null)
            {
				#region variable setup/cleanup
				GridViewColumn column = headerClick.Column;
                #endregion

                if (_lastColumnSorted != null)
                {
                    // The arrow is removed from the previous column before RenderSort sets one on
                    // the clicked column, so clicking the same column again still ends with its
                    // new template.
                    _lastColumnSorted.HeaderTemplate = null;
                }

                SortDescriptionCollection sorts = lvList.Items.SortDescriptions;
                ListSortDirection direction = GetSortDirection(sorts, column);

                RenderSort(sorts, column, direction);
            } 
		}
		
		private void button_Click(object sender, RoutedEventArgs e)
        {
            #region set up
            Button button = (Button)sender;
            // The button's Tag must hold a ToolbarButtonCurrentState or the cast throws; e.Handled
            // stops the click from bubbling up to parent handlers.
            ToolbarButtonCurrentState buttonInfo = (ToolbarButtonCurrentState)button.Tag;
            e.Handled = true;
            #endregion

            // toggle the button, update the internal state info
            ToolbarButtonManager.ToggleButtonState(buttonInfo, button);

            if (OnToolbarButtonPressed != null)
            {
                try
                {
                    // Exceptions thrown by subscribers are swallowed so a failing handler does not
                    // break the toolbar click.
                    OnToolbarButtonPressed(this, buttonInfo.MakeButtonPressedEventArgs());
                }
                catch
                {
                }
            }
        }

		
	}
}
