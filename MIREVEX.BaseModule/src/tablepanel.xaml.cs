/*
 * A WPF user control that shows a list through a GridView-backed ListView inside a header panel
 * with a toolbar, and reports row drags, header-click sorts and toolbar clicks to subscribers
 * through events. Columns are built from TableColumnDefinition objects, and BindData sets the
 * items source and clears any view sorting. Row reordering goes through a DragDropHelper whose
 * moved-item callback is attached only while CanReorderRows is true; that callback turns the
 * insertion index into the item now at that position. A header click flips direction only when the
 * same column is clicked again while ascending, then either defers to OnCustomSort or replaces the
 * view's sort descriptions with the column's binding path, and swaps the header template. After a
 * move handled without an exception, and after each sort click, an OnPanelMiscChangedCommand goes
 * out through the shared MessageMediator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using MIREVEX.Mediator;
using MIREVEX.Controls;
using MIREVEX.Controls.DragDropper;
using MIREVEX.BaseModule.Interfaces;
using System.ComponentModel;
using System.Windows.Input;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Interaction logic for TablePanel.xaml
    /// </summary>
    public partial class TablePanel : UserControl, IDraggablePanel, IToolbarSupported, IPanelControl
    {

        /// <summary>
        /// The only view lvList gets, created in the constructor; every column method reads or
        /// writes its Columns collection, and AllowsColumnReorder passes straight through to it.
        /// </summary>
        private GridView _gridView;
        
        #region Events

        public event OnToolbarButtonPressedDelegate OnToolbarButtonPressed;
        public event MoveItemsDelegate OnItemsMoved;
        public event CustomSortDelegate OnCustomSort;
        public event ColumnSortedDelegate OnColumnSorted;

        /// <summary>
        /// staticObject is the item found at the insertion index before the move, or null when the
        /// drop lands past the last item.
        /// </summary>
        public delegate void MoveItemsDelegate(TablePanel panel, object movedObject, object staticObject);
        /// <summary>
        /// The returned bool becomes e.Handled for the header click that triggered the sort.
        /// </summary>
        public delegate bool CustomSortDelegate(TablePanel panel, int columnIndex, bool isAscending);
        public delegate void ColumnSortedDelegate(TablePanel panel, int columnIndex, bool isAscending);
        #endregion

        /// <summary>
        /// Remembered so a second click on the same column can toggle direction, and so its arrow
        /// template can be removed when another header is clicked.
        /// </summary>
        private GridViewColumn _lastColumnSorted;
        private ListSortDirection _lastSortingDirection;

        /// <summary>
        /// Compared in the setter so drag registration and the event subscription change only on a
        /// real change of value.
        /// </summary>
        private bool _canReorderRows;
        private bool _allowColumnSorting;


        private DragDropHelper _ddHelper = new DragDropHelper();
        private MessageMediator _mediator = MessageMediator.Instance;
        /// <summary>
        /// Created once in the constructor and reused by the CanReorderRows setter for both += and
        /// -=.
        /// </summary>
        private DragDropHelper.MoveItemsDelegate _itemsMovedHandler;


        public TablePanel()
        {
            InitializeComponent();
            // Sorting starts off, so header clicks do nothing until a caller enables it.
            AllowColumnSorting = false;

            _gridView = new GridView();
            _gridView.AllowsColumnReorder = false;


            lvList.View = _gridView;

            _itemsMovedHandler = new DragDropHelper.MoveItemsDelegate(dragDropHandler_ItemsMoved);
        }


        
        #region IDraggablePanel members

        public bool IsDraggableFromPoint(Point point)
        {
            // Only points inside the panel header can start dragging the panel itself.
            return _panel.IsPointInHeader(point);
        }

        #endregion

        public Cursor CurrentCursor
        {
            get { return Cursor; }
            set { Cursor = value; }
        }

        
        #region GetToolbar & GetToolbarParent & GetToolbarTray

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
            // Returns a new delegate on each call; every toolbar button wired with it routes
            // through button_Click.
            return new RoutedEventHandler(button_Click);
        }

        #endregion

        #region PanelControlProperties
        public string HeaderText
        {
            get { return _panel.Header.ToString();  }
            set { _panel.Header = value; }
        }

        public string FamilyType
        {
            get { return _panel.FamilyType; }
            set { _panel.FamilyType = value; }
        }
        #endregion

        #region Boring Properties

        public bool CanReorderRows
        {
            set
            {
                // Inside this check, setting true twice attaches the handler only once; AllowDrop
                // and the field below are still written on every set.
                if (_canReorderRows != value)
                {
                    _ddHelper.SetIsDragSource(lvList, value);
                    _ddHelper.SetIsDropTarget(lvList, value);
                    if (value)
                        _ddHelper.OnItemsMoved += _itemsMovedHandler;
                    else
                        _ddHelper.OnItemsMoved -= _itemsMovedHandler;
                }

                lvList.AllowDrop = value;
                _canReorderRows = value;
            }

            get { return _canReorderRows; }
        }


        public bool AllowColumnSorting 
        {
            set
            {
                _allowColumnSorting = value;
            }

            get{ return _allowColumnSorting; } 
            
        }


        public bool AllowsColumnReorder
        {
            set
            {
                _gridView.AllowsColumnReorder = value;
            }

            get { return _gridView.AllowsColumnReorder; }

        }


        public int ColumnCount
        {
            get { return _gridView.Columns.Count; }
        }

        #endregion

        #region Column Modification

        public TableColumnDefinition[] GetColumns()
        {
            // Widths are rounded by Convert.ToInt32 (to even on a tie, so 120.5 gives 120), and no
            // binding is carried over, so the results hold header text and width only.
            TableColumnDefinition[] ret = new TableColumnDefinition[_gridView.Columns.Count];
            for (int i = 0; i < _gridView.Columns.Count; i++)
            {
                GridViewColumn c = _gridView.Columns[i];
                ret[i] = new TableColumnDefinition
                    (c.Header.ToString(),
                     Convert.ToInt32(c.Width),
                     (Binding)null);
            }
            return ret;
        }
        
        /// <summary>
        /// Takes an array of table column definitions, and sets them as the current layout
        /// for this list.;
        /// </summary>
        /// <param name="columns">Column definitionsl</param>
        public void SetColumns(TableColumnDefinition[] columns)
        {
            // Old columns go first, then each definition is appended in array order, which becomes
            // the display order; an empty array leaves the table with no columns.
            ClearColumns();
            foreach(TableColumnDefinition d in columns)
                AddColumn(d);


        }

        public void ClearColumns()
        {
            _gridView.Columns.Clear();
        }


        public void AddColumn(TableColumnDefinition colDef)
        {
            // The current count is the new column's index, so the first added column gets 0, the
            // next 1, and so on.
            _gridView.Columns.Add(
                colDef.MakeGridViewColumn(_gridView.Columns.Count));
        }


        public void UpdateColumnNames(string[] newColumnNames)
        {
            // Every column must be an AlignableGridViewColumn and newColumnNames must have at
            // least as many entries as there are columns; extra names are ignored.
            for (int i = 0; i < _gridView.Columns.Count; i++)
            {
                AlignableGridViewColumn agcol = (AlignableGridViewColumn)_gridView.Columns[i];
                TableColumnDefinition def = agcol.ColumnDefinition;
                string headerText = newColumnNames[i];

                def.HeaderName = headerText;
                agcol.Header = headerText;

                // The column is replaced by one rebuilt from the updated definition at the same
                // index, so the rebuilt column carries the new header as well.
                _gridView.Columns[i] = def.MakeGridViewColumn(i);

            }
        }

     
        #endregion

        public void BindData(IEnumerable data)
        {
            // GetStorage returns this same object, and the drag handler casts it to IList, so row
            // reordering needs a list as the source.
            lvList.ItemsSource = data;

            //Clear out our Collection Sort Descriptions
            SortDescriptionCollection col = lvList.Items.SortDescriptions;
            col.Clear();

        }

        public IEnumerable GetStorage()
        {
            return lvList.ItemsSource;
        }

        public IEnumerable GetItemsAsDisplayed()
        {
            // Items follows the view's sorting, while GetStorage returns the source in its own
            // order.
            return lvList.Items;
        }

        #region Helpers
        internal void SetCustomSorter(IComparer sorter)
        {
            // The cast needs the default view to be a ListCollectionView, which WPF creates for
            // IList sources; setting CustomSort on it also clears the view's SortDescriptions.
            ListCollectionView col = (ListCollectionView)
            CollectionViewSource.GetDefaultView(lvList.ItemsSource);

            col.CustomSort = sorter;
        }

        public static bool IsMovementBigEnough(Point initialMousePosition,
                                      Point currentPosition)
        {
            // Either axis alone is enough: with a 4-pixel minimum, a move of 4 across and 0 down
            // counts as a drag.
            return Math.Abs(currentPosition.X - initialMousePosition.X) >= SystemParameters.MinimumHorizontalDragDistance ||
                Math.Abs(currentPosition.Y - initialMousePosition.Y) >= SystemParameters.MinimumVerticalDragDistance;
        }

        #endregion

        #region Handlers
        private void dragDropHandler_ItemsMoved(object movedObject, int insertionIndex)
        {
            if (OnItemsMoved != null)
            {
                // Any exception from the cast or a subscriber is swallowed, and the mediator
                // message below is then not sent.
                try
                {
                    IList items = (IList)GetStorage();
                    // With five items and insertionIndex 2, staticObject is items[2];
                    // insertionIndex 5 gives null. The storage is not changed here; moving the
                    // item is left to the subscriber.
                    object staticObject = (insertionIndex < items.Count) ? items[insertionIndex] : null;

                    OnItemsMoved(this, movedObject, staticObject);
                    _mediator.SendMessage(new OnPanelMiscChangedCommand(this));
                }
                catch { }
            }
        }

        private void lv_HeaderClick(object sender, RoutedEventArgs e)
        {

            GridViewColumnHeader clickedHeader = e.OriginalSource as GridViewColumnHeader;
            // The filler header to the right of the last column has no Column and is ignored, as
            // is every click while sorting is disabled.
            if (clickedHeader != null && clickedHeader.Column != null && _allowColumnSorting)
            {
                GridViewColumn currentColumn = clickedHeader.Column;

                //Clean up after any defunct templates.
                if (_lastColumnSorted != null)
                    _lastColumnSorted.HeaderTemplate = null;

                //Set ourselves up to resort stuff!
                ListSortDirection sortingDirection = ListSortDirection.Ascending;

                //Save the old column header, we can only display one
                //ascend/descend arrow at a time... or at least, I think
                if (currentColumn == _lastColumnSorted &&
                    _lastSortingDirection == ListSortDirection.Ascending)
                {
                    // First click on a column sorts ascending, a second click descending, a third
                    // ascending again; switching to another column always starts ascending.
                    sortingDirection = ListSortDirection.Descending;
                }

                // Saved before sorting runs, so the toggle state survives even if a custom sorter
                // throws.
                _lastSortingDirection = sortingDirection;
                _lastColumnSorted = currentColumn;

                GridView gv = (GridView)lvList.View;
                // Index within the current columns, handed to both sort events.
                int columnIndex = gv.Columns.IndexOf(currentColumn);

                if (OnCustomSort != null)
                {
                    try
                    {
                        // With a custom sorter attached, the built-in sort is skipped entirely,
                        // and an exception from it is swallowed.
                        e.Handled = OnCustomSort(this, columnIndex,
                            (sortingDirection == ListSortDirection.Ascending));
                    }
                    catch { }
                }
                else //No custom sort, so use the builtin datagrid listener
                {
                    SortDescriptionCollection coll = lvList.Items.SortDescriptions;
                    
                    Binding binding =
                        TableColumnDefinition.FindColumnBinding(currentColumn);

                    // A column with no findable binding leaves the existing sort untouched, though
                    // its header arrow still changes below.
                    if (null != binding)
                    {
                        // Cleared first so only the clicked column acts as a sort key.
                        coll.Clear();
                        coll.Add(new SortDescription(binding.Path.Path, sortingDirection));
                    }
                }

                // The key is built from the enum name, giving "HeaderTemplateAscending" or
                // "HeaderTemplateDescending"; FindResource throws if neither resource exists.
                currentColumn.HeaderTemplate =
                    (DataTemplate)lvList.FindResource("HeaderTemplate" + sortingDirection.ToString());

                if (OnColumnSorted != null)
                {
                    try
                    {
                        OnColumnSorted(this, columnIndex, 
                            (sortingDirection == ListSortDirection.Ascending));
                    }
                    catch { }
                }

                // Sent after every accepted header click, whether the sort was custom or built in.
                _mediator.SendMessage(new OnPanelMiscChangedCommand(this));

            }

            
        }


        private void button_Click(object sender, RoutedEventArgs e)
        {
            // The sender must be a Button whose Tag holds a ToolbarButtonCurrentState, or these
            // casts throw.
            Button b = (Button)sender;
            ToolbarButtonCurrentState state = (ToolbarButtonCurrentState)b.Tag;
            e.Handled = true;

            // The toggle runs before the event args are made, so subscribers get args built after
            // the button's state change.
            ToolbarButtonManager.ToggleButtonState(state, b);

            if (OnToolbarButtonPressed != null)
            {
                try
                {
                    OnToolbarButtonPressed(this, state.MakeButtonPressedEventArgs());
                }
                catch { }
            }
        }

        #endregion

        #region IToolbarSupported Members

        /// <summary>
        /// The explicit implementation forwards to the control's own Tag, so the interface and the
        /// control share one value.
        /// </summary>
        object IToolbarSupported.Tag
        {
            get
            {
                return Tag;
            }
            set
            {
                Tag = value;
            }
        }

        #endregion

    }




}
