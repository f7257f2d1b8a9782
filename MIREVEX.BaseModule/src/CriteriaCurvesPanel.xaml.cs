using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using Microsoft.Research.DynamicDataDisplay.ViewportConstraints;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.CommonClasses;
using MIREVEX.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.BaseModule
{
	/// <summary>
	/// Interaction logic for CriteriaCurvesPanel.xaml
	/// </summary>
	public partial class CriteriaCurvesPanel : UserControl, IDraggablePanel, IToolbarSupported, IPanelControl, ICaptureScreenshot
	{
		#region Local Classes

		private class GraphStorage
		{
			internal string Name;
			internal object Graph;
			internal Color Color;
			internal EnumerableDataSource<Point> Data;
		}
		#endregion // Local Classes

		#region Private Members

		private OnToolbarButtonPressedDelegate OnToolbarBtnPressed;

		private readonly List<GraphStorage> _chartGraphs = new List<GraphStorage>();
		private readonly List<GraphStorage> _limitsGraphs = new List<GraphStorage>();

		private ChartPlotter _limits;
		private CriteriaCurvesPanelTabPage _selectedTabPage;

		private HorizontalAxisTitle _chartHorAxisTitle;
		private VerticalAxisTitle _chartVertAxisTitle;

		private HorizontalAxisTitle _limitsHorAxisTitle;
		private VerticalAxisTitle _limitsVertAxisTitle;

		#endregion

		public object ClientStorage;

		#region Events

		public event OnToolbarButtonPressedDelegate OnToolbarButtonPressed
		{
			add
			{
				OnToolbarBtnPressed += value;
			}
			remove
			{
				OnToolbarBtnPressed -= value;
			}
		}

		public delegate void OnCurveModeChangedDelegate(CriteriaCurvesPanel panel);
		public event OnCurveModeChangedDelegate OnCurveModeChanged;

		public delegate void OnCurveTypeChangedDelegate(CriteriaCurvesPanel panel);
		public event OnCurveTypeChangedDelegate OnCurveTypeChanged;

		public delegate void OnUseTangencyChangedDelegate(CriteriaCurvesPanel panel);
		public event OnUseTangencyChangedDelegate OnUseTangencyChanged;

		public delegate void OnCurveCriterianChangedDelegate(CriteriaCurvesPanel panel);
		public event OnCurveCriterianChangedDelegate OnCurveCriterionChanged;

		public delegate void OnSelectedTabPageChangedDelegate(CriteriaCurvesPanel panel, CriteriaCurvesPanelTabPage tabPage);
		public event OnSelectedTabPageChangedDelegate OnSelectedTabPageChanged;
		#endregion

		/// <summary>
		/// Construct this WPF User Control Panel.
		/// </summary>
		public CriteriaCurvesPanel()
		{
			this.InitializeComponent();

			lblCriterion.Text = MIREVEXLocalizer.TranslateString(lblCriterion.Text);
			lblMatchedCurve.Text = MIREVEXLocalizer.TranslateString(lblMatchedCurve.Text);
			lblRating.Text = MIREVEXLocalizer.TranslateString(lblRating.Text);
			lblCurveType.Text = MIREVEXLocalizer.TranslateString(lblCurveType.Text);

			SetListViewItemStyle(lvUserValues);
			SetListViewItemStyle(lvCurveValues);

			_chart.NewLegendVisible = false;

			_limits = new ChartPlotter();
			_limits.NewLegendVisible = false;

			_curveLabelManager = new LabelManager(_chart);
			_limitsLabelManager = new LabelManager(_limits);
		}

		#region Public Methods

		#region IToolbarSupported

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
			return new RoutedEventHandler(this.button_Click);
		}
		#endregion // IToolbarSupported

		public Cursor CurrentCursor
		{
			get { return this.Cursor; }
			set { this.Cursor = value; }
		}

		public string HeaderText
		{
			get { return _panel.Header.ToString(); }
			set { _panel.Header = value; }
		}

		public string FamilyType
		{
			get { return _panel.FamilyType; }
			set { _panel.FamilyType = value; }
		}

		public new double Width
		{
			get { return base.Width; }
			set
			{
				base.Width = value;
				_chart.Width = value;
				_limits.Width = value;
			}
		}

		public new double Height
		{
			get { return base.Height; }
			set
			{
				base.Height = value;
				_chart.Height = value;
				_limits.Height = value;
			}
		}

		public CriteriaCurvesPanelTabPage SelectedTabPage
		{
			get { return _selectedTabPage; }
		}

		public bool CurveGridVisibility
		{
			get { return _chart.AxisGrid.Visibility == Visibility.Visible; }
			set
			{
				if (CurveGridVisibility != value)
				{
					_chart.AxisGrid.Visibility = (value) ? Visibility.Visible : Visibility.Hidden;
				}
			}
		}

		public bool LimitsGridVisibility
		{
			get { return _limits.AxisGrid.Visibility == Visibility.Visible; }
			set
			{
				if (LimitsGridVisibility != value)
				{
					_limits.AxisGrid.Visibility = (value) ? Visibility.Visible : Visibility.Hidden;
				}
			}
		}

		/// <summary>
		/// Create a graphical label and add it to the chart or limits chart depending on which tab is active.
		/// </summary>
		/// <param name="Text"></param>
		public void AddLabel(string text)
		{
			if (tpCurves.IsSelected)
			{
				AddChartLabel(text);
			}
			else
			{
				AddLimitsLabel(text);
			}
		}

		#region Curve Chart

		private LabelManager _curveLabelManager;

		public List<MessageWindow> ChartLabels { get { return _curveLabelManager.Labels; } }

		/// <summary>
		/// Create a graphical label and add it to the curve chart.
		/// </summary>
		/// <param name="Text"></param>
		public void AddChartLabel(string text)
		{
			_curveLabelManager.AddLabel(text);
		}

		/// <summary>
		/// Create a graphical label, set it's top and left location, and add it to the curve chart.
		/// </summary>
		/// <param name="Text"></param>
		/// <param name="Top"></param>
		/// <param name="Left"></param>
		public void AddChartLabel(string text, double top, double left)
		{
			_curveLabelManager.AddLabel(text, top, left);
		}

		/// <summary>
		/// Add the given graphical label to the curve chart.
		/// </summary>
		/// <param name="label"></param>
		public void AddChartLabel(MessageWindow label)
		{
			_curveLabelManager.AddLabel(label);
		}
		#endregion // Curve Chart

		#region Limits Chart

		private LabelManager _limitsLabelManager;

		public List<MessageWindow> LimitsLabels { get { return _limitsLabelManager.Labels; } }

		/// <summary>
		/// Add a graphical label and add it to the limits chart.
		/// </summary>
		/// <param name="Text"></param>
		public void AddLimitsLabel(string text)
		{
			if (_limits.Parent != null)
			{
				_limitsLabelManager.AddLabel(text);
			}
		}

		/// <summary>
		/// Create a graphical label, set it's top and left location, and add it to the limits chart.
		/// </summary>
		/// <param name="Text"></param>
		/// <param name="Top"></param>
		/// <param name="Left"></param>
		public void AddLimitsLabel(string text, double top, double left)
		{
			if (_limits.Parent != null)
			{
				_limitsLabelManager.AddLabel(text, top, left);
			}
		}

		/// <summary>
		/// Add the given graphical label to the limits chart.
		/// </summary>
		/// <param name="label"></param>
		public void AddLimitsLabel(MessageWindow label)
		{
			if (_limits.Parent != null)
			{
				_limitsLabelManager.AddLabel(label);
			}
		}
		#endregion // Limits Chart

		public HorizontalAxisTitle ChartHorizontalAxisTitle
		{
			get { return _chartHorAxisTitle; }
		}

		public VerticalAxisTitle ChartVerticalAxisTitle
		{
			get { return _chartVertAxisTitle; }
		}

		public HorizontalAxisTitle LimitsHorizontalAxisTitle
		{
			get { return _limitsHorAxisTitle; }
		}

		public VerticalAxisTitle LimitsVerticalAxisTitle
		{
			get { return _limitsVertAxisTitle; }
		}

		public double CurvesChartWidth
		{
			get { return _chart.Width; }
			set { _chart.Width = value; }
		}

		public double CurvesChartHeight
		{
			get { return _chart.Height; }
			set { _chart.Height = value; }
		}

		public double LimitsChartWidth
		{
			get { return _limits.Width; }
			set { _limits.Width = value; }
		}

		public double LimitsChartHeight
		{
			get { return _limits.Height; }
			set { _limits.Height = value; }
		}

		/// <summary>
		/// Get/Set the selected curve criterion.
		/// NOTE: If set it uses the combobox index value.
		/// </summary>
		public int SelectedCriterion
		{
			get { return cmbCriterion.SelectedIndex; }
			set { cmbCriterion.SelectedIndex = value; }
		}

		/// <summary>
		/// The measurement name is shown when the panel is not docked. It is to replace the toolbar when shown horizontal and when vertical to offset the panels to the right.
		/// It must also be shown to refresh when the measurement name changes when loading another screening.
		/// </summary>
		public string MeasurementName
		{
			get { return lblMeasurement.Text; }
			set { lblMeasurement.Text = value; }
		}

		//this is used to populate the type dropdown. Also used to pass the seectionstring between the module and panel
		public void SetCurveTypes(List<CriteriaEntryLookup> curveAttributes, int selection)
		{
			cmbType.ItemsSource = curveAttributes;
			cmbType.SelectedIndex = selection;
		}

		public void SetCriterionEntries(List<CriteriaEntryLookup> criterionEntries)
		{
			cmbCriterion.ItemsSource = criterionEntries;
			if (criterionEntries.Count > 0)
			{
				cmbCriterion.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Gets the selected item of the curve type combobox.
		/// </summary>
		/// <returns></returns>
		public CriteriaEntryLookup GetSelectedCurveType()
		{
			return (CriteriaEntryLookup)cmbType.SelectedItem;
		}

		/// <summary>
		/// Gets the selected item of the selection criterion combobox, or its first item if none is selected.
		/// </summary>
		/// <returns></returns>
		public CriteriaEntryLookup GetSelectedCurveCriterion()
		{
			CriteriaEntryLookup curveCriterion = (CriteriaEntryLookup)cmbCriterion.SelectedItem;
			if ((cmbCriterion.SelectedItem == null) && (cmbCriterion.Items.Count > 0))
				curveCriterion = (CriteriaEntryLookup)cmbCriterion.Items[0];
			return curveCriterion;
		}

		public bool IsSurveyChecked()
		{
			bool? survey = rbSurvey.IsChecked;
			return (survey.HasValue && (bool)survey);
		}

		public bool IsEvaluationChecked()
		{
			return !IsSurveyChecked();
		}

		public void SetSurveyMode(bool isSurveyMode)
		{
			rbSurvey.IsChecked = isSurveyMode;
			rbEvaluation.IsChecked = !isSurveyMode;

			SetCriterionVisibility(!isSurveyMode);
		}

		/// <summary>
		/// Allow the survey/evaluation selection.  Used for Auto Sizing.
		/// </summary>
		/// <param name="isEnabled"></param>
		public void EnableSurveySelection(bool isEnabled)
		{
			rbSurvey.IsEnabled = isEnabled;
		}

		public void SelectCurveType(int index)
		{
			cmbType.SelectedIndex = index;
		}

		public bool GetUseTangency()
		{
			return chkUseTangency.IsChecked.Value;
		}

		public bool UseTangency
		{
			get { return chkUseTangency.IsChecked.Value; }
			set { chkUseTangency.IsChecked = value; }
		}

		public void ShowTangencyControl(bool isVisible)
		{
			Visibility visibility = (isVisible) ? Visibility.Visible : Visibility.Hidden;
			chkUseTangency.Visibility = visibility;
		}

		public void SetCriterionVisibility(bool isVisible)
		{
			Visibility visibility = (isVisible) ? Visibility.Visible : Visibility.Hidden;
			lblCriterion.Visibility = visibility;
			cmbCriterion.Visibility = visibility;
		}

		/// <summary>
		/// Clears the detail from the results select by rating panel.
		/// </summary>
		public void ClearResultDetail()
		{
			lblResultDetail.Text = string.Empty;
		}

		/// <summary>
		/// Gets results detail
		/// </summary>
		/// <returns>string of detail info</returns>
		public string GetResultDetail()
		{
			return lblResultDetail.Text;
		}

		/// <summary>
		/// Append the passed in entry to the result detail information area.
		/// </summary>
		/// <param name="entry"></param>
		public void AppendResultDetail(string entry)
		{
			lblResultDetail.Text += entry;
		}

		/// <summary>
		/// Gets/Sets the title of the matched curve label.
		/// </summary>
		public string CurveTitle
		{
			get { return lblMatchedCurve.Text; }
			set { lblMatchedCurve.Text = value; }
		}

		public string CurveName
		{
			get { return txtMatchedCurve.Text; }
			set { txtMatchedCurve.Text = value; }
		}

		/// <summary>
		/// This will sizufy all the elements on the curve and limits chart to the current view size.
		/// </summary>
		public void FitToView()
		{
			_chart.FitToView();
			_limits.FitToView();
		}

		/// <summary>
		/// Show or hide the grid on the curve or limits chart.  Depending on which tab the user has selected.
		/// </summary>
		/// <param name="isVisible"></param>
		public void SetGridLineVisibility(bool isVisible)
		{
			if (tpCurves.IsSelected)
			{
				CurveGridVisibility = isVisible;
			}
			else if (tpLimits.IsSelected)
			{
				LimitsGridVisibility = isVisible;
			}
		}

		/// <summary>
		/// Pops up a dialog to set the range for this axis.
		/// </summary>
		public void SetVerticalAxisRange()
		{
			if (tpCurves.IsSelected)
			{
				SetAxisRange(_chart, _chartGraphs, MainChartVerticalAxis);
			}
			else if (tpLimits.IsSelected)
			{
				SetAxisRange(_limits, _limitsGraphs, MainLimitsVerticalAxis);
			}
		}

		public void SetHorizontalEditMode(bool allowEdit)
		{
			if (tpCurves.IsSelected)
			{
				SetHorizontalEditMode(_chartHorAxisTitle, allowEdit);
			}
			else if (tpLimits.IsSelected)
			{
				SetHorizontalEditMode(_limitsHorAxisTitle, allowEdit);
			}
		}

		public void SetVerticalEditMode(bool allowEdit)
		{
			if (tpCurves.IsSelected)
			{
				SetVerticalEditMode(_chartVertAxisTitle, allowEdit);
			}
			else if (tpLimits.IsSelected)
			{
				SetVerticalEditMode(_limitsVertAxisTitle, allowEdit);
			}
		}

		public AxisPropertyStorage GetAxisTitleContent(bool isHorizontal)
		{
			bool usingCurveChart = tpCurves.IsSelected;
			AxisPropertyStorage axisProps = null;

			if (isHorizontal)
			{
				axisProps = (usingCurveChart) ? new AxisPropertyStorage((DependencyObject)_chartHorAxisTitle.Content) : new AxisPropertyStorage((DependencyObject)_limitsHorAxisTitle.Content);
			}
			else
			{
				axisProps = (usingCurveChart) ? new AxisPropertyStorage((DependencyObject)_chartVertAxisTitle.Content) : new AxisPropertyStorage((DependencyObject)_limitsVertAxisTitle.Content); 
			}

			return axisProps;
		}

		public DependencyObject GetHorizontalAxisTitleContent()
		{
			return (!tpCurves.IsSelected) ? (DependencyObject)_limitsHorAxisTitle.Content : (DependencyObject)_chartHorAxisTitle.Content;
		}
		
		public GeneralAxis GetHorizontalAxis()
		{
			return (!tpCurves.IsSelected) ? _limits.MainHorizontalAxis : _chart.MainHorizontalAxis;
		}

		public DependencyObject GetVerticalAxisTitleContent()
		{
			return (!tpCurves.IsSelected) ? (DependencyObject)_limitsVertAxisTitle.Content : (DependencyObject)_chartVertAxisTitle.Content;
		}

		public GeneralAxis GetVerticalAxis()
		{
			return (!tpCurves.IsSelected) ? _limits.MainVerticalAxis : _chart.MainVerticalAxis;
		}

		#region Curve Chart

		public void MakeChartAxes(string horizontalTitle, string verticalTitle, double defaultAxisFontSize)
		{
			ContentControl[] axisTitles = MakeAxes(_chart, horizontalTitle, verticalTitle, defaultAxisFontSize);
			_chartHorAxisTitle = (HorizontalAxisTitle)axisTitles[0];
			_chartVertAxisTitle = (VerticalAxisTitle)axisTitles[1];
		}

		public void ClearChartSeries()
		{
			foreach (GraphStorage storage in _chartGraphs)
			{
				if (storage.Graph is IPlotterElement)
				{
					_chart.Children.Remove((IPlotterElement)storage.Graph);
				}
				else if (storage.Graph is LineAndMarker<ElementMarkerPointsGraph>)
				{
					LineAndMarker<ElementMarkerPointsGraph> lm = (LineAndMarker<ElementMarkerPointsGraph>)storage.Graph;
					_chart.Children.Remove(lm.LineGraph);
					_chart.Children.Remove(lm.MarkerGraph);
				}
			}

			// Remove the labels
			{
				List<ViewportHostPanel> panelList = new List<ViewportHostPanel>();

				foreach (var element in _chart.Children)
				{
					if (element is ViewportHostPanel)
					{
						panelList.Add((ViewportHostPanel)element);
					}
				}

				foreach (var panel in panelList)
				{
					_chart.Children.Remove(panel);
				}

				_chartGraphs.Clear();
			}
		}

		/// <summary>
		/// Add a line graph with the given data to the curve chart.
		/// </summary>
		/// <param name="seriesName"></param>
		/// <param name="seriesColor"></param>
		/// <param name="lineWidth"></param>
		/// <param name="pointList"></param>
		public void AddChartSeries(string seriesName, Color seriesColor, double lineWidth, List<Point> pointList)
		{
			AddSeries(_chart, _chartGraphs, seriesName, seriesColor, lineWidth, pointList);
		}

		/// <summary>
		/// Add points on a line with the given data to show Curve Control Points on the Curve Chart.
		/// </summary>
		/// <param name="seriesName"></param>
		/// <param name="seriesColor"></param>
		/// <param name="lineWidth"></param>
		/// <param name="pointList"></param>
		public void AddChartMarkerSeries(string seriesName, Color seriesColor, double lineWidth, List<Point> pointList)
		{
			AddMarkerSeries(_chart, _chartGraphs, seriesName, seriesColor, lineWidth, pointList);
		}

		/// <summary>
		/// Sets the curve chart's view port.
		/// </summary>
		/// <param name="xMin"></param>
		/// <param name="yMin"></param>
		/// <param name="Width"></param>
		/// <param name="Height"></param>
		public void SetChartVisible(double xMin, double yMin, double Width, double Height)
		{
			var dataRect = new DataRect(xMin, yMin, Width, Height);
			SetChartVisible(dataRect);
		}

		/// <summary>
		/// Sets the curve chart's view port.
		/// </summary>
		/// <param name="rect"></param>
		public void SetChartVisible(DataRect rect)
		{
			_chart.Visible = rect;
		}

		/// <summary>
		/// Sets the constraict of the curve chart.
		/// </summary>
		/// <param name="constraint"></param>
		public void SetChartConstraints(ViewportConstraint constraint)
		{
			_chart.Viewport.Constraints.Clear();
			_chart.Viewport.Constraints.Add(constraint);
		}

		public GeneralAxis MainChartHorizontalAxis
		{
			get { return _chart.MainHorizontalAxis; }
			set { _chart.MainHorizontalAxis = value; }
		}

		public GeneralAxis MainChartVerticalAxis
		{
			get { return _chart.MainVerticalAxis; }
			set { _chart.MainVerticalAxis = value; }
		}
		#endregion //Curve Chart

		#region Values Tab

		/// <summary>
		/// Fills the curve and user listviews with column information.
		/// </summary>
		/// <param name="userValuesColumns"></param>
		/// <param name="curveValuesColumns"></param>
		public void SetValuesTableColumns(List<TableColumnDefinition> userValuesColumns, List<TableColumnDefinition> curveValuesColumns)
		{
			UpdateTableColumn(lvUserValues, userValuesColumns);
			UpdateTableColumn(lvCurveValues, curveValuesColumns);
		}

		/// <summary>
		/// Populates the user and curve listviews with row information.
		/// </summary>
		/// <param name="userRowData"></param>
		/// <param name="curveRowList"></param>
		public void SetValuesTableData(List<ValuesRowInfo> userRowData, List<ValuesRowInfo> curveRowList)
		{
			lvUserValues.ItemsSource = userRowData;
			lvCurveValues.ItemsSource = curveRowList;
		}
		#endregion // Values Tab

		#region Limits Tab

		public void SetLimitsMessage(string message)
		{
			TextBlock limitsText = new TextBlock()
			{
				Text = message,
				TextWrapping = TextWrapping.Wrap,
				FontWeight = FontWeights.Black,
				FontSize = 15,
				Margin = new Thickness(10)
			};
			tpLimits.Content = limitsText;
		}

		public void AddLimitsChart()
		{
			tpLimits.Content = _limits;
		}

		public void MakeLimitsAxes(string horizontalTitle, string VerticalTitle, double defaultAxisFontSize)
		{
			ContentControl[] axisTitles = MakeAxes(_limits, horizontalTitle, VerticalTitle, defaultAxisFontSize);
			_limitsHorAxisTitle = (HorizontalAxisTitle)axisTitles[0];
			_limitsVertAxisTitle = (VerticalAxisTitle)axisTitles[1];
		}

		public void ClearLimitsTab()
		{
			foreach (GraphStorage storage in _limitsGraphs)
			{
				if (storage.Graph is IPlotterElement)
				{
					_limits.Children.Remove((IPlotterElement)storage.Graph);
				}
				else if (storage.Graph is LineAndMarker<ElementMarkerPointsGraph>)
				{
					LineAndMarker<ElementMarkerPointsGraph> lm = (LineAndMarker<ElementMarkerPointsGraph>)storage.Graph;
					_limits.Children.Remove(lm.LineGraph);
					_limits.Children.Remove(lm.MarkerGraph);
				}
			}

			// Remove the labels
			{
				List<ViewportHostPanel> panelList = new List<ViewportHostPanel>();

				foreach (var element in _limits.Children)
				{
					if (element is ViewportHostPanel)
					{
						panelList.Add((ViewportHostPanel)element);
					}
				}

				foreach (var panel in panelList)
				{
					_limits.Children.Remove(panel);
				}

				_limitsGraphs.Clear();
			}

			// Turn off Limits chart
			this.tpLimits.Content = null;
		}

		/// <summary>
		/// Add a line graph with the given data to the limits chart.
		/// </summary>
		/// <param name="seriesName"></param>
		/// <param name="seriesColor"></param>
		/// <param name="lineWidth"></param>
		/// <param name="pointList"></param>
		public void AddLimitsSeries(string seriesName, Color seriesColor, double lineWidth, List<Point> pointList)
		{
			AddSeries(_limits, _limitsGraphs, seriesName, seriesColor, lineWidth, pointList);
		}

		/// <summary>
		/// Add points on a line with the given data to show Curve Control Points on the Limits Chart.
		/// </summary>
		/// <param name="seriesName"></param>
		/// <param name="seriesColor"></param>
		/// <param name="lineWidth"></param>
		/// <param name="pointList"></param>
		public void AddLimitsMarkerSeries(string seriesName, Color seriesColor, double lineWidth, List<Point> pointList)
		{
			AddMarkerSeries(_limits, _limitsGraphs, seriesName, seriesColor, lineWidth, pointList);
		}

		/// <summary>
		/// Sets the limits chart's view port.
		/// </summary>
		/// <param name="xMin"></param>
		/// <param name="yMin"></param>
		/// <param name="Width"></param>
		/// <param name="Height"></param>
		public void SetLimitsVisible(double xMin, double yMin, double Width, double Height)
		{
			var dataRect = new DataRect(xMin, yMin, Width, Height);
			SetLimitsVisible(dataRect);
		}

		/// <summary>
		/// Sets the limits chart's view port.
		/// </summary>
		/// <param name="rect"></param>
		public void SetLimitsVisible(DataRect rect)
		{
			_limits.Visible = rect;
		}

		/// <summary>
		/// Sets the constraict of the limits chart.
		/// </summary>
		/// <param name="constraint"></param>
		public void SetLimitsConstraints(ViewportConstraint constraint)
		{
			_limits.Viewport.Constraints.Clear();
			_limits.Viewport.Constraints.Add(constraint);
		}

		public GeneralAxis MainLimitsHorizontalAxis
		{
			get { return _limits.MainHorizontalAxis; }
			set { _limits.MainHorizontalAxis = value; }
		}

		public GeneralAxis MainLimitsVerticalAxis
		{
			get { return _limits.MainVerticalAxis; }
			set { _limits.MainVerticalAxis = value; }
		}

		#endregion //Limits Tab

		#region Screen Shot
		/// <summary>
		/// Create a bitmapSource that represents the current screen.
		/// </summary>
		/// <returns></returns>
		public BitmapSource CreateJpegScreenshot()
		{
			Size screenshotSize = this.RenderSize;
			screenshotSize.Height -= _toolbarTray.ActualHeight;

			Rect r = new Rect(screenshotSize);

			Point p = r.TopLeft;
			Point p2 = r.BottomRight;

			Int32Rect rect = new Rect(p, p2).ToInt32Rect();

			return (tpCurves.IsSelected) ? _chart.CreateScreenshot(rect) : _limits.CreateScreenshot(rect);
		}
		#endregion

		/// <summary>
		/// Used for auto sizing to resize the panels
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		public void ResetSize(double width, double height)
		{
			base.Width = width;
			base.Height = height;

			_limits.Width = Double.NaN;
			_limits.Height = Double.NaN;
			_chart.Width = Double.NaN;
			_chart.Height = Double.NaN;
		}

		/// <summary>
		/// Save the curve chart image to the given path and file name.
		/// </summary>
		/// <param name="imagePath"></param>
		public void SaveScreenShotToFile(string imagePath)
		{
			SaveCurvesScreenShotToFile(imagePath);
		}

		/// <summary>
		/// Save the curve chart to the given path and file name.
		/// </summary>
		/// <param name="imagePath"></param>
		public void SaveCurvesScreenShotToFile(string imagePath)
		{
			SaveScreenShotToFile(_chart, tpCurves, imagePath);
		}

		/// <summary>
		/// Save the limits chart to the given path and file name.
		/// </summary>
		/// <param name="imagePath"></param>
		public void SaveLimitsScreenShotToFile(string imagePath)
		{
			SaveScreenShotToFile(_limits, tpLimits, imagePath);
		}

		#endregion //Public Methods

		#region Private Methods

		private void SetListViewItemStyle(ListView lv)
		{
			var style = new Style();

			style.Setters.Add(new Setter(Control.ForegroundProperty, new System.Windows.Data.Binding("RowColor")));
			style.Setters.Add(new Setter(ListViewItem.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));

			lv.ItemContainerStyle = style;
		}

		private void UpdateTableColumn(ListView lv, List<TableColumnDefinition> columns)
		{
			GridView gridView = new GridView() { AllowsColumnReorder = false };

			for (int i = 0; i < columns.Count; i++)
			{
				var column = columns[i];
				var gridColumn = column.MakeGridViewColumn(i);
				((System.ComponentModel.INotifyPropertyChanged)gridColumn).PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CriteriaCurvesPanel_PropertyChanged);
				gridView.Columns.Add(gridColumn);
			}
			lv.View = gridView;
		}

		private ContentControl[] MakeAxes(ChartPlotter plotter, string horizontalTitle, string verticalTitle, double defaultAxisFontSize)
		{
			// Create Horizontal Axis and Title
			HorizontalAxis hax = new HorizontalAxis() { Placement = AxisPlacement.Bottom };
			plotter.MainHorizontalAxis = hax;
			TextBlock hAxisText = new TextBlock()
			{
				Text = horizontalTitle,
				Foreground = hax.Foreground,
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				FontSize = defaultAxisFontSize
			};
			HorizontalAxisTitle horAxisTitle = new HorizontalAxisTitle()
			{
				Content = hAxisText
			};
			plotter.Children.Add(horAxisTitle);


			// Create Vertical Axis and Title
			VerticalAxis vax = new VerticalAxis() { Placement = AxisPlacement.Left };
			plotter.MainVerticalAxis = vax;
			TextBlock vAxisText = new TextBlock()
			{
				Text = verticalTitle,
				Foreground = vax.Foreground,
				HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
				FontSize = defaultAxisFontSize
			};
			VerticalAxisTitle verAxisTitle = new VerticalAxisTitle()
			{
				Content = vAxisText
			};
			plotter.Children.Add(verAxisTitle);
			return new ContentControl[] { horAxisTitle, verAxisTitle };
		}

		private static void SetAxisRange(ChartPlotter chart, List<GraphStorage> graphs, GeneralAxis axis)
		{
			ChartPlotter plotter = (ChartPlotter)axis.Plotter;
			DataRect visible = plotter.Viewport.Visible;

			Point vmin = visible.XMinYMin;
			Point vmax = visible.XMaxYMax;

			double yMin = vmin.Y;
			double yMax = vmax.Y;

			SetAxisRangeDialog dlg = new SetAxisRangeDialog();
			dlg.IsDateTime = false;
			dlg.Loaded += new RoutedEventHandler((d, e) =>
				{
					dlg.StartingValue = Math.Min(yMin, yMax);
					dlg.EndingValue = Math.Max(yMin, yMax);
				});

			if (dlg.ShowDialog() == true)
			{
				double startingVal = dlg.StartingValue;
				double endingVal = dlg.EndingValue;

				yMin = Math.Min(startingVal, endingVal);
				yMax = Math.Max(startingVal, endingVal);

				vmin = new Point(vmin.X, yMin);
				vmax = new Point(vmax.X, yMax);

				visible = new DataRect(vmin, vmax);

				plotter.Viewport.Visible = visible;

				chart.Viewport.Constraints.Clear();
				chart.Viewport.Constraints.Add(new FixedXYConstraint() { ConstraintsRect = visible });
			}
		}

		private void SetHorizontalEditMode(HorizontalAxisTitle horAxisTitle, bool allowEdit)
		{
			if (horAxisTitle != null)
			{
				var newContent = SetAxisContent((DependencyObject)horAxisTitle.Content, allowEdit);

				if (newContent != null)
				{
					horAxisTitle.Content = newContent;
				}
			}

			if (!allowEdit)
			{
				SetButtonState(ToolbarButton.XAxisTitle, true);
			}
		}

		private void SetVerticalEditMode(VerticalAxisTitle verAxisTitle, bool allowEdit)
		{
			if (verAxisTitle != null)
			{
				var newContent = SetAxisContent((DependencyObject)verAxisTitle.Content, allowEdit);

				if (newContent != null)
				{
					verAxisTitle.Content = newContent;
				}
			}

			if (!allowEdit)
			{
				SetButtonState(ToolbarButton.YAxisTitle, true);
			}
		}

		private void SetButtonState(ToolbarButton toolbarButton, bool newState)
		{
			foreach (var item in _toolbar.Items)
			{
				var btn = item as Button;
				if (btn != null)
				{
					var tag = btn.Tag as ToolbarButtonCurrentState;
					if (tag.Button == toolbarButton)
					{
						tag.CurrentStateIsNormal = newState;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Toggles between textbox and textblock for axis titles.  
		/// NOTE: It will create a new DependencyObject of the opposite type of the passed in DependencyObject.
		/// </summary>
		/// <param name="content">textbox or textblock</param>
		/// <returns>if content is a textbox a textblock will be returned or if content is a textblock a textbox will be returned</returns>
		private DependencyObject SetAxisContent(DependencyObject content, bool allowEdit)
		{
			DependencyObject newPanel = null;
			if ((!allowEdit) && (content is TextBox))
			{
				newPanel = new TextBlock();
			}
			else if ((allowEdit) && (content is TextBlock))
			{
				TextBox tb = new TextBox();
				newPanel = tb;
				tb.Loaded += new RoutedEventHandler((d, e) =>
				{
					DependencyObject scope = FocusManager.GetFocusScope(this);
					FocusManager.SetFocusedElement(scope, tb);
					Keyboard.Focus(tb);
					tb.CaretIndex = tb.Text.Length;
					Rect r = tb.GetRectFromCharacterIndex(tb.CaretIndex);
					tb.ScrollToHorizontalOffset(r.Right);
					tb.PreviewKeyUp += new KeyEventHandler(tb_PreviewKeyUp);
				});
			}

			if (newPanel != null)
			{
				AxisPropertyStorage properties = new AxisPropertyStorage(content);
				properties.PopulateObject(newPanel);
			}

			return newPanel;
		}

		/// <summary>
		/// Add a line graph to the given plotter.  Add the graph and graph data to the given list.
		/// </summary>
		/// <param name="plotter"></param>
		/// <param name="graphs"></param>
		/// <param name="seriesName"></param>
		/// <param name="seriesColor"></param>
		/// <param name="lineWidth"></param>
		/// <param name="pointList"></param>
		private static void AddSeries(ChartPlotter plotter, List<GraphStorage> graphs, string seriesName, Color seriesColor, double lineWidth, List<Point> pointList)
		{
			var storage = new GraphStorage();
			storage.Name = seriesName;
			storage.Color = seriesColor;

			storage.Data = new EnumerableDataSource<Point>(pointList);
			storage.Data.SetXMapping(_xs => _xs.X);
			storage.Data.SetYMapping(_ys => _ys.Y);

			var graph = plotter.AddLineGraph(storage.Data, seriesColor, lineWidth, seriesName);
			storage.Graph = graph;

			// Add a label with the series name at the end of the curve
			if (pointList.Count > 0)
			{
				Point p = pointList[pointList.Count - 1];
				AddLabelToGraph(plotter, seriesName, new Point(p.X + 0.5, p.Y), seriesColor, 60);
			}
			graphs.Add(storage);
		}

		private static void AddMarkerSeries(ChartPlotter plotter, List<GraphStorage> graphs, string seriesName, Color seriesColor, double lineWidth, List<Point> pointList)
		{
			var storage = new GraphStorage();
			storage.Name = seriesName;
			storage.Color = seriesColor;

			storage.Data = new EnumerableDataSource<Point>(pointList);
			storage.Data.SetXMapping(_xs => _xs.X);
			storage.Data.SetYMapping(_ys => _ys.Y);

			Brush markerBrush = new SolidColorBrush(seriesColor);
			var graph = plotter.AddLineGraph(storage.Data, new Pen(markerBrush, lineWidth), new CircleElementPointMarker { Size = 10.0, Brush = markerBrush, Fill = markerBrush } as ElementPointMarker, new PenDescription(seriesName));
			storage.Graph = graph;
			graphs.Add(storage);
		}

		/// <summary>
		/// Add a label to the given plotter.
		/// </summary>
		/// <param name="plotter"></param>
		/// <param name="title"></param>
		/// <param name="position"></param>
		/// <param name="color"></param>
		/// <param name="maxWidth"></param>
		private static void AddLabelToGraph(ChartPlotter plotter, string title, Point position, Color color, double maxWidth)
		{
			var tb = new TextBlock
			{
				Text = title,
				TextWrapping = TextWrapping.Wrap,
				Foreground = new SolidColorBrush(color),
				MaxWidth = 60
			};
			var vhp = new ViewportHostPanel();
			vhp.Children.Add(tb);
			ViewportPanel.SetX(tb, position.X);
			ViewportPanel.SetY(tb, position.Y);
			plotter.Children.Add(vhp);
		}

		/// <summary>
		/// Create a screen shot bitmap and save it to the given imagePath and file name.
		/// </summary>
		/// <param name="plotter"></param>
		/// <param name="parent"></param>
		/// <param name="imagePath"></param>
		private void SaveScreenShotToFile(ChartPlotter plotter, TabItem parent, string imagePath)
		{
			parent.Content = null;

			//Messed with every combo of measure/measure/arrange sequence for 
			//soooo long some of this may be unnecessary, but I finally got it to work.
			double width = Width;
			double height = Height;
			Size baseSize = new Size(width, height);

			// WORKAROUND: need to load the chartcontents into something that knows how to measure/arrange.
			// Plotterbase doesn't know how to do this, but UserControl and OutpuTracePanel do, so do this trick
			Grid g = new Grid();
			g.Children.Add(plotter);
			try
			{

			// finally set the size and call UpdateLayout
			// this seems to have been the needed

			plotter.Measure(new Size(width, height));
			plotter.Arrange(new Rect(0, 0, width, height));
			plotter.PerformLoad();
			plotter.UpdateLayout();
			plotter.InvalidateVisual();

			var rtb = new RenderTargetBitmap((int)baseSize.Width, (int)baseSize.Height, 96, 96, PixelFormats.Pbgra32);

			g.Measure(baseSize);
			g.Arrange(new Rect(0, 0, baseSize.Width, baseSize.Height));

			rtb.Render(g /*as rendered off panel it doesn't have the background*/);

			var jpg_encoder = new JpegBitmapEncoder();
			jpg_encoder.Frames.Add(BitmapFrame.Create(rtb));

			using (Stream outStream = File.Create(imagePath))
			{
				jpg_encoder.Save(outStream);
			}
			try
			{
				DMSFileSecurity.AddFileSecurityAllUsers(imagePath);
			}
			catch { }

			}
			finally
			{
				g.Children.Remove(plotter);
				parent.Content = plotter;
			}
		}
		#endregion

		#region Event Handlers

		private void cmbType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (this.OnCurveTypeChanged != null)
			{
				try
				{
					this.OnCurveTypeChanged(this);
				}
				catch { } // don't care
			}
		}

		private void useTangency_CheckedChanged(object sender, RoutedEventArgs e)
		{
			if (OnUseTangencyChanged != null)
			{
				try
				{
					OnUseTangencyChanged(this);
				}
				catch { } // don't care
			}
		}

		private void cmbCriterion_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (OnCurveCriterionChanged != null)
			{
				try
				{
					OnCurveCriterionChanged(this);
				}
				catch { } // don't care
			}
		}

		private void rb_Checked(object sender, RoutedEventArgs e)
		{
			if (OnCurveModeChanged != null)
			{
				try
				{
					OnCurveModeChanged(this);
				}
				catch { } // don't care
			}
			if (!rbSurvey.IsChecked.Value && cmbCriterion != null)
			{
				cmbCriterion.Focus();
				DependencyObject scope = FocusManager.GetFocusScope(this);
				FocusManager.SetFocusedElement(scope, cmbCriterion);
				System.Windows.Input.Keyboard.Focus(cmbCriterion);
			}
		}

		private void button_Click(object sender, RoutedEventArgs e)
		{
			var btn = (Button)sender;
			ToolbarButtonCurrentState tag = (ToolbarButtonCurrentState)btn.Tag;
			e.Handled = true; // this will disable the default handler
			ToolbarButtonManager.ToggleButtonState(tag, btn);

			if (this.OnToolbarBtnPressed != null)
			{
				try
				{
					this.OnToolbarBtnPressed(this, tag.MakeButtonPressedEventArgs());
				}
				catch { } // don't care
			}
		}

		void CriteriaCurvesPanel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "ActualWidth")
			{
				AlignableGridViewColumn changedColumn = (AlignableGridViewColumn)sender;

				int columnIndex = changedColumn.Ordinal;
				double newWidth = changedColumn.ActualWidth;

				var otherColumn = changedColumn == ((GridView)lvCurveValues.View).Columns[columnIndex] ? (AlignableGridViewColumn)((GridView)lvUserValues.View).Columns[columnIndex] : (AlignableGridViewColumn)((GridView)lvCurveValues.View).Columns[columnIndex];
				if (otherColumn.Width != newWidth)
				{
					otherColumn.Width = newWidth;
				}
			}
		}

		private void tcDataView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			_selectedTabPage = CriteriaCurvesPanelTabPage.Curves;

			if (tpValues.IsSelected)
			{
				_selectedTabPage = CriteriaCurvesPanelTabPage.Values;
			}
			else if (tpLimits.IsSelected)
			{
				_selectedTabPage = CriteriaCurvesPanelTabPage.Limits;
			}

			if (this.OnSelectedTabPageChanged != null)
			{
				try
				{
					this.OnSelectedTabPageChanged(this, _selectedTabPage);
				}
				catch { } // don't care
			}
		}

		private void tb_PreviewKeyUp(object sender, KeyEventArgs e)
		{
			if ((e.Key == Key.Return) || (e.Key == Key.Return))
			{
				SetVerticalEditMode(false);
				SetHorizontalEditMode(false);
			}
		}
		#endregion
	}
}
