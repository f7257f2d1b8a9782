/*
 * The log-data time chart: one line graph a logged measurement against time, each on the vertical axis of its
 * units, over a date/time horizontal axis. Time is kept in the viewport as DateTime ticks / 1e10
 * (ConvertDateTimeToDouble); a vertical axis whose ConvertToDouble maps its values into the viewport (several axes
 * of different units share one viewport) carries its graphs' values with it. The cursor state chooses what a left
 * drag on the chart does: pan or box zoom (TimeChartNavigation), or mark a calculation window (SelectionRectangle),
 * whose points are then selected. The context menu calculates over the windows (OnFindSelectedPoints), and, for a
 * chart that isn't read only, edits the selected points of an editable series (replaced by the line between the
 * points either side), and shows, saves or undoes the changes through the creator's events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.ViewportConstraints;
using MIREVEX.BaseDAL.DataCombiners;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses;
using MIREVEX.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.BaseModule
{
    public partial class TimeChartPanel : UserControl, IDraggablePanel, IToolbarSupported, IPanelControl, ICaptureScreenshot
    {
        #region Delegates and Events

        /// <summary>
        /// CalculateSelection raises this once for each selectable series. It passes a fresh set of
        /// the series' selected points, the current calculation windows and the IDs of the checked
        /// extra items. A null summary, or one with no titles, adds no label.
        /// </summary>
        public delegate CalculationSummaryStorage FindSelectedPointsDelegate(TimeChartPanel panel, HashSet<IndexedPoint> centers,
                                                                             List<SelectionRange> ranges, GraphStorage gs,
                                                                             List<int> extraMenuItemIDs);
        /// <summary>
        /// Raised by ResetEditedPoints before the points are restored, so handlers still see the
        /// edited values in Y.
        /// </summary>
        public delegate void ResetLogDataChangesDelegate(List<GraphStorage> graphsToUpdate);
        /// <summary>
        /// Raised by CommitEditedPoints before OrigY is overwritten, so handlers still see both the
        /// old and the new values.
        /// </summary>
        public delegate void CommitLogDataSeriesDelegate(List<GraphStorage> graphsToUpdate);
        public delegate void ReportOnDataSeriesChangesDelegate(TimeChartPanel panel, List<GraphStorage> gsList);
        /// <summary>
        /// The handler's return value becomes the item's IsChecked, so a handler can refuse a check
        /// by returning false.
        /// </summary>
        public delegate bool ProcessExtraContextMenuItemDelegate(TimeChartPanel panel, int menuItemID, bool isChecked);
        /// <summary>
        /// Raised only when a title edit ends with a text different from the one before.
        /// </summary>
        public delegate void VerticalAxisTitleChanged(IToolbarSupported panel, string oldText, string newText);
        public delegate void OnSizeChangedDelegate(TimeChartPanel panel);

        public event FindSelectedPointsDelegate OnFindSelectedPoints;
        public event ResetLogDataChangesDelegate OnResetLogDataChanges;
        public event CommitLogDataSeriesDelegate OnCommitLogDataSeries;
        public event ReportOnDataSeriesChangesDelegate ReportOnDataSeriesChanges;
        public event ProcessExtraContextMenuItemDelegate OnExtraMenuItemPressed;
        public event VerticalAxisTitleChanged OnVerticalAxisTitleChanged;
        public event OnSizeChangedDelegate OnSizeChanged;
        /// <summary>
        /// Exceptions thrown by its handlers are caught and dropped in button_Click.
        /// </summary>
        public event OnToolbarButtonPressedDelegate OnToolbarButtonPressed;

        #endregion

        #region Constants

        /// <summary>
        /// DateTime ticks per unit of the chart's horizontal (time) axis.
        /// </summary>
        private const double TicksPerUnit = 1e10;

        /// <summary>
        /// The element and attribute names of the XML that WriteCalculationWindowSettings writes
        /// and UpdateCalculationWindowSettings reads back.
        /// </summary>
        private const string CalculationWindowElementName = "CalculationWindow";
        private const string CalculationItemElementName = "CalculationItem";
        private const string IDAttributeName = "ID";
        private const string IsCheckedAttributeName = "IsChecked";

        #endregion

        #region Fields

        /// <summary>
        /// When true, the context menu offers none of the items that edit, save or undo data
        /// changes.
        /// </summary>
        private readonly bool _isReadOnly;
        /// <summary>
        /// Each item's IsChecked is shared by the context menu, the extra IDs passed to
        /// OnFindSelectedPoints, and the saved settings.
        /// </summary>
        private readonly List<CalculationWindowMenuItem> _extraMenuItems;
        private readonly LabelManager _labelManager;
        /// <summary>
        /// The navigation keeps its own stack of zoom rectangles; _zoomLevels is kept in step with
        /// it.
        /// </summary>
        private readonly TimeChartNavigation _navigation = new TimeChartNavigation();
        private readonly SelectionRectangle _selection = new SelectionRectangle { Opacity = 0.44 };
        private readonly List<GraphStorage> _graphs = new List<GraphStorage>();
        /// <summary>
        /// Only series added with a SelectedSeries have an entry. Its keys are the series
        /// UpdateSelectedPoints selects points in.
        /// </summary>
        private readonly Dictionary<GraphStorage, EllipseShape> _selectedPointShapes = new Dictionary<GraphStorage, EllipseShape>();
        /// <summary>
        /// Parallel lists: the title at index i belongs to the axis at index i. Index 0 is the main
        /// vertical axis, and RemoveVerticalAxis removes from both at the same index.
        /// </summary>
        private readonly List<VerticalAxis> _verticalAxes = new List<VerticalAxis>();
        private readonly List<VerticalAxisTitle> _verticalAxisTitles = new List<VerticalAxisTitle>();
        /// <summary>
        /// Pushed by Navigation_OnStopZooming after a box zoom that changed the view, popped by
        /// UndoZoomLevel, and rebuilt by ViewportDataRectList.
        /// </summary>
        private readonly List<DataRect> _zoomLevels = new List<DataRect>();
        private readonly List<IPlotterElement> _addedChildren = new List<IPlotterElement>();
        private HorizontalAxisTitle _horizontalAxisTitle;
        /// <summary>
        /// At most one vertical title is edited at a time. Starting another edit ends this one
        /// first.
        /// </summary>
        private VerticalAxisTitle _editedVerticalAxisTitle;
        /// <summary>
        /// True from a left press in Selection state until the button is released. While it is
        /// true, mouse moves stretch the current range instead of showing the tooltip.
        /// </summary>
        private bool _isSelecting;
        private bool _showTooltip = true;
        /// <summary>
        /// Relative placement lets Chart_MouseMove position the tooltip by offsets from the central
        /// grid's top-left corner.
        /// </summary>
        private readonly ToolTip _valueToolTip = new ToolTip { Placement = System.Windows.Controls.Primitives.PlacementMode.Relative };

        #endregion

        #region Constructors

        /// <summary>
        /// A read-only chart without extra calculations (e.g. for a report image).
        /// </summary>
        public TimeChartPanel()
            : this(true, new List<CalculationWindowMenuItem>())
        {
        }

        /// <param name="readOnly">True when the session's data may not be edited.</param>
        /// <param name="extraMenuItems">The calculations the context menu offers beside the creator's own.</param>
        public TimeChartPanel(bool readOnly, List<CalculationWindowMenuItem> extraMenuItems)
        {
            // The XAML parts (_plotter, _panel and others) exist only after this call, so it must
            // come before any line below that uses them.
            InitializeComponent();

            _isReadOnly = readOnly;
            // A null list becomes an empty one, so the menu and settings loops need no null
            // checks.
            _extraMenuItems = extraMenuItems ?? new List<CalculationWindowMenuItem>();
            _labelManager = new LabelManager(_plotter);
            // Calculation is allowed by default; a creator switches it off where it doesn't apply.
            AllowCalculationProcessing = true;

            _plotter.Children.Add(_navigation);
            _plotter.Children.Add(_selection);
            _navigation.OnStopZooming += Navigation_OnStopZooming;

            UIElement central = _plotter.CentralGrid;
            // The final true makes the handler run even when an element inside the plotter has
            // already marked the mouse event as handled.
            central.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(Chart_MouseLeftButtonDown), true);
            central.AddHandler(MouseMoveEvent, new MouseEventHandler(Chart_MouseMove), true);
            central.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Chart_MouseLeftButtonUp), true);
            // Closes the value tooltip once the mouse leaves the plot area, because
            // Chart_MouseMove only opens or moves it.
            central.MouseLeave += (sender, e) => _valueToolTip.IsOpen = false;
            // The menu starts empty; Plotter_ContextMenuOpening rebuilds its items each time it
            // opens.
            _plotter.ContextMenu = new ContextMenu();
            _plotter.ContextMenuOpening += Plotter_ContextMenuOpening;

            SizeChanged += (sender, e) =>
            {
                if (OnSizeChanged != null)
                {
                    OnSizeChanged(this);
                }
            };
        }

        #endregion

        #region Static Members

        /// <summary>
        /// A time as the chart's horizontal axis holds it.
        /// </summary>
        public static double ConvertDateTimeToDouble(DateTime time)
        {
            // A tick is 100 ns, so one unit is 1e10 ticks, or 1000 seconds. For example, 6.3e17
            // ticks becomes 6.3e7.
            return time.Ticks / TicksPerUnit;
        }

        /// <summary>
        /// A value of the chart's horizontal axis as a time.
        /// </summary>
        public static DateTime ConvertDoubleToDateTime(double value)
        {
            // Rounding undoes the loss from dividing by 1e10. Clamping to the DateTime range stops
            // the constructor from throwing when the view is panned past the first or last
            // representable time.
            long ticks = (long)Math.Round(value * TicksPerUnit);
            return new DateTime(Math.Min(Math.Max(ticks, DateTime.MinValue.Ticks), DateTime.MaxValue.Ticks));
        }

        #endregion

        #region Properties

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
        }

        /// <summary>
        /// Whether the calculation windows may be calculated (not when several samples make one point).
        /// </summary>
        public bool AllowCalculationProcessing { get; set; }

        /// <summary>
        /// The brush of the calculation windows.
        /// </summary>
        public Brush CalculationRegionFillColor
        {
            get { return _selection.Fill; }
            set { _selection.Fill = value; }
        }

        /// <summary>
        /// Whether every series is drawn against the main vertical axis' plotter only.
        /// </summary>
        public bool UseOnlyMainPlotter { get; set; }

        /// <summary>
        /// Data of the creator that owns the chart.
        /// </summary>
        public object ClientLocalData { get; set; }

        public string HeaderText
        {
            // Convert.ToString turns a null header into an empty string.
            get { return Convert.ToString(_panel.Header); }
            set { _panel.Header = value; }
        }

        public string FamilyType
        {
            get { return _panel.FamilyType; }
            set { _panel.FamilyType = value; }
        }

        public Cursor CurrentCursor
        {
            get { return Cursor; }
            set { Cursor = value; }
        }

        /// <summary>
        /// Maps the interface's Tag onto the control's own FrameworkElement.Tag.
        /// </summary>
        object IToolbarSupported.Tag
        {
            get { return Tag; }
            set { Tag = value; }
        }

        public GeneralAxis MainHorizontalAxis
        {
            get { return _plotter.MainHorizontalAxis; }
            set
            {
                // A date axis gets this panel's converters, so its labels read the same ticks/1e10
                // scale the series use. Any other axis is set as it is.
                HorizontalDateTimeAxis dateAxis = value as HorizontalDateTimeAxis;
                if (dateAxis != null)
                {
                    dateAxis.ConvertFromDouble = ConvertDoubleToDateTime;
                    dateAxis.ConvertToDouble = ConvertDateTimeToDouble;
                }
                _plotter.MainHorizontalAxis = value;
            }
        }

        /// <summary>
        /// The main vertical axis (the first one added); null takes the plotter's own away.
        /// </summary>
        public GeneralAxis MainVerticalAxis
        {
            get { return _plotter.MainVerticalAxis; }
            set { _plotter.MainVerticalAxis = value; }
        }

        public HorizontalAxisTitle HorizontalAxisTitle
        {
            get { return _horizontalAxisTitle; }
            set
            {
                // The old title is taken off the plotter before the new one is put on, so at most
                // one horizontal title is shown.
                if (_horizontalAxisTitle != null)
                {
                    _plotter.Children.Remove(_horizontalAxisTitle);
                }
                _horizontalAxisTitle = value;
                if (value != null)
                {
                    _plotter.Children.Add(value);
                }
            }
        }

        /// <summary>
        /// The title of the main vertical axis.
        /// </summary>
        public VerticalAxisTitle VerticalAxisTitle
        {
            get { return _verticalAxisTitles.Count > 0 ? _verticalAxisTitles[0] : null; }
        }

        public DataRect CurrentViewPort
        {
            // In viewport units: X is time as ConvertDateTimeToDouble gives it, and Y is after the
            // vertical axes' ConvertToDouble.
            get { return _plotter.Visible; }
            set { _plotter.Visible = value; }
        }

        /// <summary>
        /// The zoom levels that UndoZoomLevel goes back through, oldest first.
        /// </summary>
        public List<DataRect> ViewportDataRectList
        {
            // Returns a copy, so callers can't change the list that UndoZoomLevel works through.
            get { return new List<DataRect>(_zoomLevels); }
            set
            {
                // The navigation can only push the current view. So each saved level is made
                // current and pushed in turn, oldest first, leaving the newest on top. The view
                // the user had is restored at the end.
                DataRect current = CurrentViewPort;
                _navigation.Clear();
                _zoomLevels.Clear();
                foreach (DataRect level in value)
                {
                    _plotter.Visible = level;
                    _navigation.PushCurrentZoomRect();
                    _zoomLevels.Add(level);
                }
                CurrentViewPort = current;
            }
        }

        public ChartCursorState CursorState
        {
            get { return _navigation.CursorState; }
            set
            {
                // The navigation is told first, so a drag acts in the new state; the plotter's
                // cursor only shows it.
                _navigation.CursorState = value;
                switch (value)
                {
                    case ChartCursorState.Pan:
                        _plotter.Cursor = Cursors.Hand;
                        break;
                    case ChartCursorState.Zoom:
                    case ChartCursorState.Selection:
                        _plotter.Cursor = Cursors.Cross;
                        break;
                    default:
                        _plotter.Cursor = null;
                        break;
                }
            }
        }

        public bool GridLineVisibility
        {
            get { return _plotter.AxisGrid.Visibility == Visibility.Visible; }
            // Hidden keeps the grid's layout space, unlike Collapsed.
            set { _plotter.AxisGrid.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public SolidColorBrush PlotterBackground
        {
            // The as cast gives null when the background is a brush of another kind.
            get { return _plotter.Background as SolidColorBrush; }
            set { _plotter.Background = value; }
        }

        public double ChartWidth
        {
            // Width is NaN while the size is automatic; ForceChartLoad checks for that.
            get { return Width; }
            set { Width = value; }
        }

        public double ChartHeight
        {
            get { return Height; }
            set { Height = value; }
        }

        public List<MessageWindow> Labels
        {
            get { return _labelManager.Labels; }
        }

        #endregion

        #region Series and Axes

        /// <summary>
        /// Adds a series: a line through its samples (a sample without a value leaves a gap) against the given axis.
        /// </summary>
        /// <param name="name">The series' name, by which it is removed.</param>
        /// <param name="text">The text that describes it.</param>
        /// <param name="units">The units of its values.</param>
        /// <param name="axis">The vertical axis it is drawn against (null: the main one).</param>
        /// <param name="lineColor">The colour of its line.</param>
        /// <param name="lineThickness">The thickness of its line.</param>
        /// <param name="selectedSeries">What the series stands for, when its points may be selected; else null.</param>
        /// <param name="data">Its samples, time in the chart's units.</param>
        public void AddSeries(string name, string text, string units, VerticalAxis axis, Color lineColor, double lineThickness,
                              SelectedSeries selectedSeries, List<SampledLogData> data)
        {
            // A series is replaced by name: adding one under a name already in use first removes
            // the old one.
            RemoveSeries(name);

            // The ?? binds after the as cast. So a null axis falls back to the main axis, or to
            // null when the main axis isn't a VerticalAxis, and ToViewport then leaves the values
            // unconverted.
            GraphStorage gs = new GraphStorage
            {
                Name = name,
                Text = text,
                AxisTitle = units,
                Axis = axis ?? MainVerticalAxis as VerticalAxis,
                LineColor = lineColor,
                SelectedSeries = selectedSeries
            };
            // The list SetupPoints returns becomes the source of FlagData below.
            List<SampledLogData> flags = gs.SetupPoints(data);

            // A local copy, so the mapping lambdas keep using the axis the series was added with.
            VerticalAxis seriesAxis = gs.Axis;
            gs.PointData = new EnumerableDataSource<IndexedPoint>(gs.PointList);
            gs.PointData.SetXMapping(p => p.X);
            // The lambda calls the axis' ConvertToDouble each time the points are read. That is
            // why RedrawGraph, through UpdateGraphConversions, is enough after a conversion
            // changes.
            gs.PointData.SetYMapping(p => ToViewport(seriesAxis, p.Y));
            gs.FlagData = new EnumerableDataSource<SampledLogData>(flags);
            gs.FlagData.SetXMapping(f => f.TimeStamp);
            gs.FlagData.SetYMapping(f => ToViewport(seriesAxis, f.Value));
            gs.Graph = _plotter.AddLineGraph(gs.PointData, lineColor, lineThickness, text);

            if (selectedSeries != null)
            {
                // The ellipse draws a circle of radius 4 at each of the series' selected points,
                // in its line colour. AxisDataTransform puts the circles on the line, and with hit
                // testing off they don't catch the clicks meant for the chart.
                EllipseShape shape = new EllipseShape
                {
                    Stroke = new SolidColorBrush(lineColor),
                    StrokeThickness = 1.5,
                    RadiusX = 4,
                    RadiusY = 4,
                    DataTransform = new AxisDataTransform(seriesAxis),
                    IsHitTestVisible = false
                };
                _plotter.Children.Add(shape);
                _selectedPointShapes[gs] = shape;
            }

            _graphs.Add(gs);
            // Labels are raised again after every new graph, so a new line never covers them.
            _labelManager.BringLabelsToFront(_plotter);
            // The loading message goes away as soon as any series has been added.
            HideLoadingMessage(true);
        }

        public void RemoveSeries(string name)
        {
            // ToList takes a copy because RemoveGraph removes from _graphs during the loop.
            foreach (GraphStorage gs in _graphs.Where(g => g.Name == name).ToList())
            {
                RemoveGraph(gs);
            }
        }

        public void ClearSeries()
        {
            foreach (GraphStorage gs in _graphs.ToList())
            {
                RemoveGraph(gs);
            }
        }

        /// <summary>
        /// Adds a vertical axis with its title; the first one becomes the main vertical axis.
        /// </summary>
        public void AddVerticalAxis(string units, VerticalAxis axis, VerticalAxisTitle axisTitle)
        {
            // The first axis replaces the plotter's main axis; later ones are added beside it. For
            // example, adding A then B makes A the main axis and adds B as a child.
            if (_verticalAxes.Count == 0)
            {
                MainVerticalAxis = axis;
            }
            else
            {
                // Only a non-main axis becomes a plotter child; the main axis is shown through
                // MainVerticalAxis.
                _plotter.Children.Add(axis);
            }
            _verticalAxes.Add(axis);
            _verticalAxisTitles.Add(axisTitle);
            // Each title is put on the plotter, including the main axis' title.
            _plotter.Children.Add(axisTitle);
        }

        public void RemoveVerticalAxis(VerticalAxis axis)
        {
            // An axis that was never added gives index -1, and the call does nothing.
            int index = _verticalAxes.IndexOf(axis);
            if (axis == null || index < 0)
            {
                return;
            }
            if (MainVerticalAxis == axis)
            {
                MainVerticalAxis = null;
            }
            else
            {
                _plotter.Children.Remove(axis);
            }
            // The title at the same index in the parallel list belongs to this axis.
            _plotter.Children.Remove(_verticalAxisTitles[index]);
            _verticalAxes.RemoveAt(index);
            _verticalAxisTitles.RemoveAt(index);

            // the next axis becomes the main one
            if (MainVerticalAxis == null && _verticalAxes.Count > 0)
            {
                // The promoted axis is first taken off the plotter's children, so it isn't held
                // both as a child and as the main axis. For example, removing main A from [A, B,
                // C] makes B the main axis.
                _plotter.Children.Remove(_verticalAxes[0]);
                MainVerticalAxis = _verticalAxes[0];
            }
        }

        /// <summary>
        /// Redraws the series after their axes' conversions changed.
        /// </summary>
        public void UpdateGraphConversions()
        {
            foreach (GraphStorage gs in _graphs)
            {
                RedrawGraph(gs);
            }
        }

        /// <summary>
        /// Adds other elements to the chart (e.g. axis titles of a creator's own).
        /// </summary>
        public void AddChildren(params IPlotterElement[] children)
        {
            foreach (IPlotterElement child in children)
            {
                _plotter.Children.Add(child);
                _addedChildren.Add(child);
            }
        }

        public void ShowLegend(bool isVisible)
        {
            // Switches the plotter's legend on or off.
            _plotter.NewLegendVisible = isVisible;
        }

        public void SetTooltipVisibility(bool isVisible)
        {
            // Only stops new tooltips; one already open is closed just below.
            _showTooltip = isVisible;
            if (!isVisible)
            {
                _valueToolTip.IsOpen = false;
            }
        }

        public void HideLoadingMessage(bool hide)
        {
            // Collapsed frees the message's layout space.
            _loadingMessage.Visibility = hide ? Visibility.Collapsed : Visibility.Visible;
        }

        #endregion

        #region Viewport

        public void FitToView()
        {
            _plotter.FitToView();
        }

        public void SetVisible(double xMin, double yMin, double width, double height)
        {
            // The rectangle is in viewport units: X as ConvertDateTimeToDouble gives it, and Y
            // after the axis conversion.
            _plotter.Visible = new DataRect(xMin, yMin, width, height);
        }

        public void SetConstraints(ViewportConstraint constraint)
        {
            // Any earlier constraints are cleared, so only the given one applies.
            _plotter.Viewport.Constraints.Clear();
            _plotter.Viewport.Constraints.Add(constraint);
        }

        /// <summary>
        /// Goes back to the zoom level before the last box zoom.
        /// </summary>
        public void UndoZoomLevel()
        {
            // Pops the navigation's stack and _zoomLevels together, keeping the two in step.
            _navigation.PopCurrentZoomRect();
            if (_zoomLevels.Count > 0)
            {
                _zoomLevels.RemoveAt(_zoomLevels.Count - 1);
            }
        }

        /// <summary>
        /// Lays the chart out at its own size, for a chart that isn't shown (e.g. rendered into a report image).
        /// </summary>
        public void ForceChartLoad()
        {
            // Measure and Arrange run only when both sizes are set; NaN means the size is
            // automatic.
            if (!double.IsNaN(Width) && !double.IsNaN(Height))
            {
                Size size = new Size(Width, Height);
                Measure(size);
                Arrange(new Rect(size));
            }
            UpdateLayout();
            _plotter.PerformLoad();
            _plotter.InvalidateVisual();
            // Invoking an empty action at Background priority waits until the queued layout and
            // render work has run, so the chart is drawn before a screenshot is taken.
            Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Lets the user type the range of an axis.
        /// </summary>
        public void SetAxisRange(GeneralAxis axis)
        {
            // With no axis there is nothing to set, and the view stays as it is.
            if (axis == null)
            {
                return;
            }
            DataRect visible = CurrentViewPort;
            SetAxisRangeDialog dialog = new SetAxisRangeDialog();
            VerticalAxis verticalAxis = axis as VerticalAxis;
            if (verticalAxis == null)
            {
                // Any axis that isn't vertical is treated as the horizontal one; the dialog shows
                // dates only for a date axis.
                dialog.IsDateTime = axis is HorizontalDateTimeAxis;
                dialog.StartingValue = visible.XMin;
                dialog.EndingValue = visible.XMin + visible.Width;
                // The view changes only when the dialog is confirmed with an end above its start;
                // the Y range is kept.
                if (dialog.ShowDialog() == true && dialog.EndingValue > dialog.StartingValue)
                {
                    CurrentViewPort = new DataRect(dialog.StartingValue, visible.YMin, dialog.EndingValue - dialog.StartingValue, visible.Height);
                }
            }
            else
            {
                // The dialog works in the axis' own units: the view's Y range is converted out and
                // the typed values back in. For example, with a ConvertToDouble of v/10, typing 0
                // to 50 gives yMin 0 and height 5.
                dialog.StartingValue = verticalAxis.ConvertFromDouble(visible.YMin);
                dialog.EndingValue = verticalAxis.ConvertFromDouble(visible.YMin + visible.Height);
                if (dialog.ShowDialog() == true && dialog.EndingValue > dialog.StartingValue)
                {
                    double yMin = verticalAxis.ConvertToDouble(dialog.StartingValue);
                    double yMax = verticalAxis.ConvertToDouble(dialog.EndingValue);
                    CurrentViewPort = new DataRect(visible.XMin, yMin, visible.Width, yMax - yMin);
                }
            }
        }

        #endregion

        #region Axis Titles

        /// <summary>
        /// Ends the editing of every vertical axis title.
        /// </summary>
        public void SetVerticalEditMode()
        {
            // Ends only the title being edited, which is at most one.
            if (_editedVerticalAxisTitle != null)
            {
                SetVerticalEditMode(_editedVerticalAxisTitle, false);
            }
        }

        /// <summary>
        /// Starts or ends the editing of a vertical axis title in place; an edited title is reported to
        /// OnVerticalAxisTitleChanged.
        /// </summary>
        public void SetVerticalEditMode(VerticalAxisTitle title, bool allowEdit)
        {
            if (title == null)
            {
                return;
            }
            if (allowEdit)
            {
                // Ends any other title's edit first, so only one vertical title is edited at a
                // time.
                SetVerticalEditMode();
                _editedVerticalAxisTitle = title;
            }
            else if (title == _editedVerticalAxisTitle)
            {
                // Clears the field only when the title that ends is the one being edited.
                _editedVerticalAxisTitle = null;
            }

            // The old text is read before the content is swapped, to compare with the new text.
            string oldText = TitleText(title.Content);
            // Null when the title already has the requested form; then nothing changes and nothing
            // is reported.
            object newContent = SetTitleContent(title.Content, allowEdit);
            if (newContent != null)
            {
                title.Content = newContent;
                string newText = TitleText(newContent);
                // An edit is reported only when it ends and the text differs. Starting an edit
                // never raises the event.
                if (!allowEdit && oldText != newText && OnVerticalAxisTitleChanged != null)
                {
                    OnVerticalAxisTitleChanged(this, oldText, newText);
                }
            }
            if (!allowEdit)
            {
                // Ending an edit sets the YAxisTitle toolbar button's state back to true, whether
                // or not the text changed.
                ToolbarButtonManager.SetButtonState(this, ToolbarButton.YAxisTitle, true);
            }
        }

        public void SetHorizontalEditMode(bool allowEdit)
        {
            if (_horizontalAxisTitle != null)
            {
                // Unlike the vertical titles, a changed horizontal title raises no event.
                object newContent = SetTitleContent(_horizontalAxisTitle.Content, allowEdit);
                if (newContent != null)
                {
                    _horizontalAxisTitle.Content = newContent;
                }
            }
            if (!allowEdit)
            {
                ToolbarButtonManager.SetButtonState(this, ToolbarButton.XAxisTitle, true);
            }
        }

        #endregion

        #region Labels and Calculation Windows

        public void AddLabel(string text)
        {
            _labelManager.AddLabel(text);
        }

        public void AddLabel(MessageWindow label)
        {
            _labelManager.AddLabel(label);
        }

        public List<SelectionRange> GetSelectionRanges()
        {
            return _selection.Ranges;
        }

        public void SetSelectionRanges(List<SelectionRange> ranges)
        {
            // The points are selected again right away, so the circles match the new windows.
            _selection.Ranges = ranges;
            UpdateSelectedPoints();
        }

        /// <summary>
        /// Writes which extra calculations are chosen.
        /// </summary>
        public void WriteCalculationWindowSettings(XmlWriter writer)
        {
            // Writes, for example, <CalculationWindow><CalculationItem ID="2"
            // IsChecked="True"/></CalculationWindow>, one item for each extra menu item.
            writer.WriteStartElement(CalculationWindowElementName);
            foreach (CalculationWindowMenuItem item in _extraMenuItems)
            {
                writer.WriteStartElement(CalculationItemElementName);
                writer.WriteAttributeString(IDAttributeName, item.ID.ToString());
                writer.WriteAttributeString(IsCheckedAttributeName, item.IsChecked.ToString());
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Takes in which extra calculations are chosen, from a panel template that WriteCalculationWindowSettings wrote.
        /// </summary>
        public void UpdateCalculationWindowSettings(XmlElement node)
        {
            // The path is relative: the CalculationWindow element must be a child of the given
            // node.
            XmlNodeList items = node.SelectNodes(CalculationWindowElementName + "/" + CalculationItemElementName);
            foreach (XmlElement element in items)
            {
                int id;
                bool isChecked;
                // An item is skipped when its ID or IsChecked attribute doesn't parse.
                // bool.TryParse reads the "True" and "False" that bool.ToString wrote.
                if (int.TryParse(element.GetAttribute(IDAttributeName), out id) &&
                    bool.TryParse(element.GetAttribute(IsCheckedAttributeName), out isChecked))
                {
                    // An ID that no menu item has changes nothing; every item with that ID gets
                    // the value.
                    foreach (CalculationWindowMenuItem item in _extraMenuItems.Where(i => i.ID == id))
                    {
                        item.IsChecked = isChecked;
                    }
                }
            }
        }

        #endregion

        #region IDraggablePanel, IToolbarSupported and ICaptureScreenshot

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
            return button_Click;
        }

        public BitmapSource CreateJpegScreenshot()
        {
            return _plotter.CreateScreenshot();
        }

        public void SaveScreenShotToFile(string imagePath)
        {
            // The chart is laid out first, so the screenshot shows it even when it isn't on
            // screen.
            ForceChartLoad();
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(_plotter.CreateScreenshot()));
            // File.Create replaces any file already at the path.
            using (Stream stream = File.Create(imagePath))
            {
                encoder.Save(stream);
            }

            // The image is already saved, so a failure to set its file security is dropped.
            try
            {
                DMSFileSecurity.AddFileSecurityAllUsers(imagePath);
            }
            catch { }
        }

        public void ResetSize(double width, double height)
        {
            Width = width;
            Height = height;
            // The chart is laid out again at once, so the new size is ready for a screenshot.
            ForceChartLoad();
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Maps the data transform of a series' selected points through its axis, as its line is.
        /// </summary>
        private class AxisDataTransform : DataTransform
        {
            private readonly VerticalAxis _axis;

            public AxisDataTransform(VerticalAxis axis)
            {
                _axis = axis;
            }

            public override Point DataToViewport(Point pt)
            {
                // X passes through unchanged, and Y goes through the same ToViewport as the
                // series' Y mapping, so the circles sit on the line.
                return new Point(pt.X, ToViewport(_axis, pt.Y));
            }
        }

        private static double ToViewport(VerticalAxis axis, double value)
        {
            // A missing axis or converter means the values are already in viewport units.
            return (axis != null && axis.ConvertToDouble != null) ? axis.ConvertToDouble(value) : value;
        }

        private void RemoveGraph(GraphStorage gs)
        {
            // The line is removed only when one was made.
            if (gs.Graph != null)
            {
                _plotter.Children.Remove(gs.Graph);
            }
            EllipseShape shape;
            if (_selectedPointShapes.TryGetValue(gs, out shape))
            {
                _plotter.Children.Remove(shape);
                _selectedPointShapes.Remove(gs);
            }
            _graphs.Remove(gs);
            // CleanUp runs only after the series has left the plotter and every list here.
            gs.CleanUp();
        }

        private void RedrawGraph(GraphStorage gs)
        {
            // Invalidating both measure and visual makes the line read its points again and draw
            // them with the current Y mapping.
            gs.Graph.InvalidateMeasure();
            gs.Graph.InvalidateVisual();
            EllipseShape shape;
            if (_selectedPointShapes.TryGetValue(gs, out shape))
            {
                // The circles of the selected points are redrawn too, so they follow the line.
                shape.UpdateUIRepresentation();
            }
        }

        /// <summary>
        /// Selects the points of the selectable series that lie in a calculation window, and shows them.
        /// </summary>
        private void UpdateSelectedPoints()
        {
            List<SelectionRange> ranges = _selection.Ranges;
            foreach (KeyValuePair<GraphStorage, EllipseShape> pair in _selectedPointShapes)
            {
                // Each series gets a new set, so the shape never shares a set with another series.
                HashSet<IndexedPoint> centers = new HashSet<IndexedPoint>();
                foreach (IndexedPoint point in pair.Key.PointList)
                {
                    // Both ends of a window count. With the window [10, 20], a point at X = 20 is
                    // selected and one at 20.5 isn't. Invalid points and gaps (NaN Y) are never
                    // selected.
                    point.IsSelected = point.IsValid && !double.IsNaN(point.Y) && ranges.Any(r => point.X >= r.Start && point.X <= r.End);
                    if (point.IsSelected)
                    {
                        centers.Add(point);
                    }
                }
                pair.Value.Centers = centers;
            }
        }

        private static HashSet<IndexedPoint> SelectedPoints(GraphStorage gs)
        {
            // Reads the IsSelected flags that UpdateSelectedPoints set.
            return new HashSet<IndexedPoint>(gs.PointList.Where(p => p.IsSelected));
        }

        private List<GraphStorage> EditedGraphs()
        {
            // A point counts as edited when Y differs from OrigY. NaN != NaN is true, so the
            // second test stops a gap that is NaN in both from counting.
            return _graphs.Where(g => g.SelectedSeries != null && g.PointList.Any(p => p.Y != p.OrigY && !(double.IsNaN(p.Y) && double.IsNaN(p.OrigY)))).ToList();
        }

        /// <summary>
        /// Replaces the selected points of the editable series by the straight line between the unselected points
        /// either side of each run (by the nearer one at an end).
        /// </summary>
        private void EditSelectedPoints()
        {
            // Only series marked editable are changed; other selectable series keep their points.
            foreach (GraphStorage gs in _graphs.Where(g => g.SelectedSeries != null && g.SelectedSeries.IsEditable))
            {
                IndexedPoint[] points = gs.PointList;
                int index = 0;
                // Walks the points in runs: unselected points are skipped, and each run of
                // selected ones is replaced as a whole.
                while (index < points.Length)
                {
                    if (!points[index].IsSelected)
                    {
                        index++;
                        continue;
                    }
                    int first = index;
                    // Afterwards index is one past the run's last point, and the outer loop
                    // carries on from there.
                    while (index < points.Length && points[index].IsSelected)
                    {
                        index++;
                    }
                    // The nearest unselected neighbours: null when the run starts at the first
                    // point or ends at the last.
                    IndexedPoint before = first > 0 ? points[first - 1] : null;
                    IndexedPoint after = index < points.Length ? points[index] : null;
                    for (int i = first; i < index; i++)
                    {
                        // A straight line between the neighbours. For example, with before at (0,
                        // 10) and after at (4, 30), a point at X = 1 gets 10 + 20 × 1/4 = 15. The
                        // X test avoids dividing by zero.
                        if (before != null && after != null && after.X != before.X)
                        {
                            points[i].Y = before.Y + (after.Y - before.Y) * (points[i].X - before.X) / (after.X - before.X);
                        }
                        else if (before != null || after != null)
                        {
                            // At an end the single neighbour's value is copied. When every point
                            // is selected, both are null and the points keep their values.
                            points[i].Y = (before ?? after).Y;
                        }
                    }
                }
                // The points stay selected after the edit, so the circles keep showing them.
                RedrawGraph(gs);
            }
        }

        private void ResetEditedPoints()
        {
            // The edited series are found before restoring, because afterwards none differ.
            List<GraphStorage> edited = EditedGraphs();
            if (OnResetLogDataChanges != null)
            {
                OnResetLogDataChanges(edited);
            }
            foreach (GraphStorage gs in edited)
            {
                foreach (IndexedPoint point in gs.PointList)
                {
                    // Undo goes back to OrigY, which is the last committed value when Save ran
                    // before.
                    point.Y = point.OrigY;
                }
                RedrawGraph(gs);
            }
        }

        private void CommitEditedPoints()
        {
            List<GraphStorage> edited = EditedGraphs();
            if (OnCommitLogDataSeries != null)
            {
                OnCommitLogDataSeries(edited);
            }
            foreach (GraphStorage gs in edited)
            {
                foreach (IndexedPoint point in gs.PointList)
                {
                    // After this, the series no longer count as edited, and a later Undo returns
                    // to these values.
                    point.OrigY = point.Y;
                }
            }
        }

        /// <summary>
        /// Asks the creator for the calculations over the windows of each selectable series, and shows them in a label.
        /// </summary>
        private void CalculateSelection()
        {
            List<SelectionRange> ranges = _selection.Ranges;
            // Only the checked extra calculations are asked for.
            List<int> extraIDs = _extraMenuItems.Where(i => i.IsChecked).Select(i => i.ID).ToList();
            foreach (GraphStorage gs in _graphs.Where(g => g.SelectedSeries != null))
            {
                // With no handler the summary is null, and the series is skipped.
                CalculationSummaryStorage summary = OnFindSelectedPoints != null ?
                    OnFindSelectedPoints(this, SelectedPoints(gs), ranges, gs, extraIDs) : null;
                if (summary == null)
                {
                    continue;
                }

                List<string> lines = new List<string>();
                // Reads the title groups at index 0, 1, 2 and so on, stopping at the first empty
                // one; an empty group 0 gives no lines.
                for (int index = 0; summary.GetTitles(index).Count > 0; index++)
                {
                    lines.AddRange(summary.GetTitles(index));
                }
                if (lines.Count > 0)
                {
                    DataRect visible = CurrentViewPort;
                    // The label starts with the series' text, one title per line. It is placed 90%
                    // of the way up the view (YMin 0 and height 50 give 45), at the first window's
                    // start or else the view's left edge.
                    MessageWindow label = MessageWindow.MakeDefaultLabel(true, gs.Text + Environment.NewLine + String.Join(Environment.NewLine, lines),
                                                                         visible.YMin + visible.Height * 0.9, ranges.Count > 0 ? ranges[0].Start : visible.XMin);
                    AddLabel(label);
                }
            }
        }

        private void Plotter_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ContextMenu menu = _plotter.ContextMenu;
            // The items are rebuilt at every opening, so their presence and enabled states match
            // the current windows and edits.
            menu.Items.Clear();
            bool hasRanges = _selection.Ranges.Count > 0;
            bool hasSelectable = _graphs.Any(g => g.SelectedSeries != null);

            // Calculation items appear only when calculation is allowed and some series has
            // selectable points.
            if (AllowCalculationProcessing && hasSelectable)
            {
                AddMenuItem(menu, "Calculate", hasRanges, CalculateSelection);
                foreach (CalculationWindowMenuItem item in _extraMenuItems)
                {
                    // A copy for the closure, so each menu item's handler sets its own extra item.
                    CalculationWindowMenuItem extra = item;
                    MenuItem menuItem = new MenuItem
                    {
                        Header = MIREVEXLocalizer.TranslateString(extra.Header),
                        ToolTip = MIREVEXLocalizer.TranslateString(extra.ToolTip),
                        IsCheckable = true,
                        IsChecked = extra.IsChecked
                    };
                    menuItem.Click += (s, args) =>
                    {
                        // By the time Click runs, a checkable item has already toggled its
                        // IsChecked; the new state is copied to the extra item.
                        extra.IsChecked = menuItem.IsChecked;
                        if (OnExtraMenuItemPressed != null)
                        {
                            extra.IsChecked = OnExtraMenuItemPressed(this, extra.ID, extra.IsChecked);
                        }
                    };
                    menu.Items.Add(menuItem);
                }
            }
            // Offered always, but enabled only when there are windows to clear.
            AddMenuItem(menu, "Clear calculation windows", hasRanges, () => SetSelectionRanges(new List<SelectionRange>()));

            // Edit items appear only on a chart that isn't read only and has an editable series.
            if (!_isReadOnly && _graphs.Any(g => g.SelectedSeries != null && g.SelectedSeries.IsEditable))
            {
                bool hasEdits = EditedGraphs().Count > 0;
                menu.Items.Add(new Separator());
                // Enabled only with windows, since those are what select the points to replace.
                AddMenuItem(menu, "Replace selected points", hasRanges, EditSelectedPoints);
                AddMenuItem(menu, "Show data changes", hasEdits, () =>
                {
                    if (ReportOnDataSeriesChanges != null)
                    {
                        ReportOnDataSeriesChanges(this, EditedGraphs());
                    }
                });
                AddMenuItem(menu, "Save data changes", hasEdits, CommitEditedPoints);
                AddMenuItem(menu, "Undo data changes", hasEdits, ResetEditedPoints);
            }
        }

        private static void AddMenuItem(ContextMenu menu, string text, bool isEnabled, Action action)
        {
            // Each menu text passes through the localizer before it is shown.
            MenuItem item = new MenuItem { Header = MIREVEXLocalizer.TranslateString(text), IsEnabled = isEnabled };
            item.Click += (sender, e) => action();
            menu.Items.Add(item);
        }

        private void Navigation_OnStopZooming()
        {
            // the navigation keeps a zoom level only when the box zoom changed the view
            DataRect before = CurrentViewPort;
            // BeginInvoke at Background priority runs the comparison after the navigation has
            // applied the zoom, while before holds the view from this moment. A box that leaves
            // the view unchanged stores no level.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!CurrentViewPort.Equals(before))
                {
                    _zoomLevels.Add(before);
                }
            }), DispatcherPriority.Background);
        }

        private void Chart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Windows are drawn only in Selection state, and a press on a label is left to the
            // label.
            if (CursorState != ChartCursorState.Selection || _labelManager.IsPointInsideMessageWindow(e.GetPosition(_plotter.CentralGrid)))
            {
                return;
            }
            // The screen position becomes data coordinates; only X is used, since a window spans a
            // time range.
            Point data = e.GetPosition(_plotter.CentralGrid).ScreenToData(_plotter.Viewport.Transform);
            // With Ctrl held down, the new range is started as a removing one.
            bool isRemoving = (Keyboard.Modifiers & ModifierKeys.Control) != 0;
            _selection.StartNewRange(data.X, isRemoving);
            _isSelecting = true;
            // Capturing the mouse keeps moves and the release arriving even when the pointer
            // leaves the plot area mid-drag.
            _plotter.CentralGrid.CaptureMouse();
        }

        private void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            Point screen = e.GetPosition(_plotter.CentralGrid);
            Point data = screen.ScreenToData(_plotter.Viewport.Transform);
            if (_isSelecting)
            {
                _selection.UpdateCurrentRange(data.X);
            }
            else if (_showTooltip && CursorState == ChartCursorState.Normal && _graphs.Count > 0)
            {
                VerticalAxis axis = MainVerticalAxis as VerticalAxis;
                // The value is shown in the main axis' units, converted back from viewport Y. The
                // 0.0 format shows 12.345 as 12.3.
                double value = (axis != null && axis.ConvertFromDouble != null) ? axis.ConvertFromDouble(data.Y) : data.Y;
                _valueToolTip.PlacementTarget = _plotter.CentralGrid;
                // A 12-unit offset keeps the tooltip from sitting under the pointer.
                _valueToolTip.HorizontalOffset = screen.X + 12;
                _valueToolTip.VerticalOffset = screen.Y + 12;
                _valueToolTip.Content = String.Format("{0}\n{1:0.0}", ConvertDoubleToDateTime(data.X), value);
                _valueToolTip.IsOpen = true;
            }
        }

        private void Chart_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isSelecting)
            {
                return;
            }
            // The drag ends: capture is released, the range is kept, and the points in the windows
            // are selected again.
            _isSelecting = false;
            _plotter.CentralGrid.ReleaseMouseCapture();
            _selection.AddCurrentRange();
            UpdateSelectedPoints();
        }

        private static string TitleText(object content)
        {
            TextBlock block = content as TextBlock;
            if (block != null)
            {
                return block.Text;
            }
            TextBox box = content as TextBox;
            // Any content other than a text block or text box is shown through Convert.ToString.
            return box != null ? box.Text : Convert.ToString(content);
        }

        /// <summary>
        /// The content that shows a title for editing (a text box) or not (a text block), with the same font and text;
        /// null when it already is so.
        /// </summary>
        private FrameworkElement SetTitleContent(object content, bool allowEdit)
        {
            FrameworkElement newContent = null;
            // Only a text box becomes a text block, and only a text block becomes a text box. Any
            // other content gives null.
            if (!allowEdit && content is TextBox)
            {
                newContent = new TextBlock { Text = ((TextBox)content).Text };
            }
            else if (allowEdit && content is TextBlock)
            {
                TextBox box = new TextBox { Text = ((TextBlock)content).Text };
                box.Loaded += (sender, e) =>
                {
                    // Focus and the caret are set on Loaded, since the box can't take focus before
                    // it is in the visual tree.
                    Keyboard.Focus(box);
                    box.CaretIndex = box.Text.Length;
                };
                box.PreviewKeyUp += (sender, e) =>
                {
                    if (e.Key == Key.Return)
                    {
                        // Return ends every title edit, vertical and horizontal alike.
                        SetVerticalEditMode();
                        SetHorizontalEditMode(false);
                    }
                };
                newContent = box;
            }

            if (newContent != null)
            {
                // content is a TextBox or TextBlock here, since only those two cases set
                // newContent, so the cast holds.
                AxisPropertyStorage storage = new AxisPropertyStorage((FrameworkElement)content);
                storage.PopulateObject(newContent);
            }
            return newContent;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // The button's Tag must hold its ToolbarButtonCurrentState, or the cast throws.
            ToolbarButtonCurrentState toolbarButton = (ToolbarButtonCurrentState)b.Tag;
            // Marking the click handled stops it from bubbling further up.
            e.Handled = true;
            ToolbarButtonManager.ToggleButtonState(toolbarButton, b);
            if (OnToolbarButtonPressed != null)
            {
                // A handler's exception is dropped, so the button keeps its toggled state.
                try
                {
                    OnToolbarButtonPressed(this, toolbarButton.MakeButtonPressedEventArgs());
                }
                catch { }
            }
        }

        #endregion
    }
}
