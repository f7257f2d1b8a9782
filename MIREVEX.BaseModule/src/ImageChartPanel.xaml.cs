/*
 * A chart panel that shows an image over the chart's data area, placed on the data rectangle it
 * is given (the spectral chart's bands across and times down), and the image's colour legend
 * beside it. Like the bar chart panel it has a toolbar, axis titles that can be edited in place,
 * labels and screenshots. Moving the mouse over the chart asks OnFormatDataPoint for the lines of
 * the tooltip at that data point. LowRange and HighRange hold the dB range of the colours (-100
 * meaning "from the data"), Storage whatever the panel's creator keeps with it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MIREVEX.BaseModule.Interfaces;
using MIREVEX.Controls;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using Microsoft.Research.DynamicDataDisplay.ViewportConstraints;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Gives the tooltip lines for a data point of the chart.
    /// </summary>
    public delegate string[] FormatDataPointDelegate(IToolbarSupported panel, Point dataPoint);

    public partial class ImageChartPanel : UserControl, IDraggablePanel, IToolbarSupported, IPanelControl, ICaptureScreenshot
    {
        /// <summary>
        /// The bitmap sits in the plotter's viewport panel, so the plotter's data transform moves
        /// and stretches it as the visible area changes. SetImageSource stores the data rectangle
        /// in _imageBounds, which both SetRanges and the mouse-move hit test read. Axis titles
        /// exist only after the first SetAxisTitles call, and the edit-mode setters do nothing
        /// before then. SaveScreenShotToFile lays out the plotter itself before rendering. Toolbar
        /// clicks toggle the clicked button's state and then pass it on through
        /// OnToolbarButtonPressed.
        /// </summary>
        private readonly LabelManager _labelManager;
        /// <summary>
        /// Stretch.Fill lets the bitmap take the viewport width and height given in SetImageSource,
        /// even when its pixel shape differs from the data rectangle's.
        /// </summary>
        private readonly Image _image = new Image { Stretch = Stretch.Fill };
        private HorizontalAxisTitle _horAxisTitle;
        private VerticalAxisTitle _verAxisTitle;
        /// <summary>
        /// Holds a default DataRect until SetImageSource runs, and SetRanges and the tooltip hit
        /// test use that value as it is.
        /// </summary>
        private DataRect _imageBounds;

        public event OnToolbarButtonPressedDelegate OnToolbarButtonPressed;
        public event FormatDataPointDelegate OnFormatDataPoint;

        public ImageChartPanel()
        {
            InitializeComponent();
            _labelManager = new LabelManager(_plotter);
            _plotter.ViewportPanel.Children.Add(_image);
            LowRange = -100.0;
            HighRange = -100.0;
            Background = new LinearGradientBrush(Colors.LightYellow, Colors.White, 45);
        }

        #region Properties

        public double LowRange { get; set; }

        public double HighRange { get; set; }

        public object Storage { get; set; }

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

        public Cursor CurrentCursor
        {
            get { return Cursor; }
            set { Cursor = value; }
        }

        public HorizontalAxisTitle HorizontalAxisTitle
        {
            get { return _horAxisTitle; }
        }

        public VerticalAxisTitle VerticalAxisTitle
        {
            get { return _verAxisTitle; }
        }

        public GeneralAxis MainHorizontalAxis
        {
            get { return _plotter.MainHorizontalAxis; }
        }

        public GeneralAxis MainVerticalAxis
        {
            get { return _plotter.MainVerticalAxis; }
        }

        public DataRect VisibleRectangle
        {
            get { return _plotter.Visible; }
        }

        public double ChartWidth
        {
            get { return _plotter.Width; }
            // Sets the control's own Width as well, so the panel and the chart inside it stay the
            // same width.
            set { _plotter.Width = Width = value; }
        }

        public double ChartHeight
        {
            get { return _plotter.Height; }
            set { _plotter.Height = Height = value; }
        }

        public List<MessageWindow> Labels
        {
            get { return _labelManager.Labels; }
        }

        #endregion

        #region Chart

        /// <summary>
        /// Shows the image over the data rectangle bounds.
        /// </summary>
        public void SetImageSource(BitmapSource bitmap, DataRect bounds)
        {
            _imageBounds = bounds;
            _image.Source = bitmap;
            // X takes the rectangle's horizontal centre, while Y takes YMin itself. For example,
            // XMin 20 with Width 100 gives X 70.
            ViewportPanel.SetX(_image, bounds.XMin + bounds.Width / 2);
            ViewportPanel.SetY(_image, bounds.YMin);
            ViewportPanel.SetViewportWidth(_image, bounds.Width);
            ViewportPanel.SetViewportHeight(_image, bounds.Height);
        }

        public void SetLegendSource(BitmapSource bitmap)
        {
            _legend.Source = bitmap;
        }

        public void SetConstraints(ViewportConstraint constraint)
        {
            // Clearing first leaves only the given constraint, so repeated calls replace the
            // constraint instead of piling them up.
            _plotter.Viewport.Constraints.Clear();
            _plotter.Viewport.Constraints.Add(constraint);
        }

        public void SetVisible(double xMin, double yMin, double width, double height)
        {
            _plotter.Visible = new DataRect(xMin, yMin, width, height);
        }

        /// <summary>
        /// Shows the whole image again.
        /// </summary>
        public void SetRanges()
        {
            // Calling this before SetImageSource shows the default rectangle held in _imageBounds.
            _plotter.Visible = _imageBounds;
        }

        public void SetAxisTitles(string verticalTitle, double verticalTitleRotation, string horizontalTitle, double horizontalTitleRotation)
        {
            // Both titles are created together on the first call, so checking one is enough. Each
            // later call puts in a fresh TextBlock, which leaves a title that was in edit mode
            // read-only again.
            if (_verAxisTitle == null)
            {
                _verAxisTitle = new VerticalAxisTitle();
                _horAxisTitle = new HorizontalAxisTitle();
                _plotter.Children.Add(_verAxisTitle);
                _plotter.Children.Add(_horAxisTitle);
            }
            _verAxisTitle.Content = new TextBlock { Text = verticalTitle, LayoutTransform = new RotateTransform(verticalTitleRotation) };
            _horAxisTitle.Content = new TextBlock { Text = horizontalTitle, LayoutTransform = new RotateTransform(horizontalTitleRotation) };
        }

        public void SetHorizontalEditMode(bool allowEdit)
        {
            if (_horAxisTitle != null)
            {
                // SetAxisContent gives null when the title already has the requested kind of
                // content, and the title is then left as it is.
                DependencyObject newContent = SetAxisContent((DependencyObject)_horAxisTitle.Content, allowEdit);
                if (newContent != null) _horAxisTitle.Content = newContent;
            }
        }

        public void SetVerticalEditMode(bool allowEdit)
        {
            if (_verAxisTitle != null)
            {
                DependencyObject newContent = SetAxisContent((DependencyObject)_verAxisTitle.Content, allowEdit);
                if (newContent != null) _verAxisTitle.Content = newContent;
            }
        }

        public void AddLabel(string text)
        {
            _labelManager.AddLabel(text);
        }

        public void AddLabel(MessageWindow label)
        {
            _labelManager.AddLabel(label);
        }

        public void HideTooltip()
        {
            _tooltip.IsOpen = false;
        }

        public void ForceChartLoad()
        {
            // Measures and arranges the plotter by hand at its own Width and Height before
            // PerformLoad, so the chart gets a size without waiting for a normal layout pass.
            Size size = new Size(_plotter.Width, _plotter.Height);
            _plotter.Measure(size);
            _plotter.Arrange(new Rect(size));
            _plotter.PerformLoad();
            _plotter.UpdateLayout();
        }

        public BitmapSource CreateJpegScreenshot()
        {
            Size size = RenderSize;
            // Leaves out the toolbar tray's height. For example, a render height of 400 with a
            // 30-high tray gives a 370-high shot.
            size.Height = size.Height - _toolbarTray.ActualHeight;
            return _plotter.CreateScreenshot(new Rect(size).ToInt32Rect());
        }

        /// <summary>
        /// Draws the chart at the panel's size into a JPEG file (for reports).
        /// </summary>
        public void SaveScreenShotToFile(string imagePath)
        {
            // Uses the panel's Width and Height, not its render size. The layout pass before
            // Render makes the 96 dpi bitmap, one pixel per device-independent unit, match that
            // size.
            Size size = new Size(Width, Height);
            _plotter.Measure(size);
            _plotter.Arrange(new Rect(size));
            _plotter.UpdateLayout();
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(_plotter);
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bmp));
            using (System.IO.Stream stream = System.IO.File.Create(imagePath))
            {
                encoder.Save(stream);
            }
        }

        public void ResetSize(double width, double height)
        {
            Width = width;
            Height = height;
            // NaN puts the plotter back to automatic size, so it follows the panel's new size
            // instead of earlier ChartWidth or ChartHeight values.
            _plotter.Width = double.NaN;
            _plotter.Height = double.NaN;
        }

        #endregion

        #region IDraggablePanel, IToolbarSupported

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

        #endregion

        #region Private members

        private void Plotter_MouseMove(object sender, MouseEventArgs e)
        {
            // With no handler or no image, the method returns before touching the tooltip, so an
            // open tooltip stays as it was.
            if (OnFormatDataPoint == null || _image.Source == null)
            {
                return;
            }
            // The position relative to the central grid, the data area, is turned into data
            // coordinates. The bounds test is inclusive: with XMin 0 and Width 10, X 10 is inside
            // and 10.1 is outside.
            Point dataPoint = e.GetPosition(_plotter.CentralGrid).ScreenToData(_plotter.Viewport.Transform);
            string[] lines = (dataPoint.X >= _imageBounds.XMin && dataPoint.X <= _imageBounds.XMin + _imageBounds.Width && dataPoint.Y >= _imageBounds.YMin && dataPoint.Y <= _imageBounds.YMin + _imageBounds.Height) ? OnFormatDataPoint(this, dataPoint) : new string[0];
            _tooltip.Content = string.Join("\n", lines);
            // Outside the image, or when the handler returns no lines, the tooltip closes.
            _tooltip.IsOpen = lines.Length > 0;
        }

        private void Plotter_MouseLeave(object sender, MouseEventArgs e)
        {
            HideTooltip();
        }

        /// <summary>
        /// Swaps read-only TextBlock content for an editable TextBox or back, depending on
        /// allowEdit. AxisPropertyStorage copies the old element's settings into the new one. Any
        /// other combination gives null.
        /// </summary>
        private DependencyObject SetAxisContent(DependencyObject content, bool allowEdit)
        {
            DependencyObject retObj = null;
            if (!allowEdit && content is TextBox)
            {
                retObj = new TextBlock();
            }
            if (allowEdit && content is TextBlock)
            {
                retObj = new TextBox();
            }
            if (retObj != null)
            {
                new AxisPropertyStorage(content).PopulateObject(retObj);
            }
            return retObj;
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            Button b = (Button)sender;
            // Each toolbar button's Tag must hold its ToolbarButtonCurrentState. Setting Handled
            // stops the click from reaching the panel's parents.
            ToolbarButtonCurrentState toolbarButton = (ToolbarButtonCurrentState)b.Tag;
            e.Handled = true;
            // The state is toggled before the event is raised, so handlers receive arguments built
            // from the new state.
            ToolbarButtonManager.ToggleButtonState(toolbarButton, b);
            if (OnToolbarButtonPressed != null)
            {
                OnToolbarButtonPressed(this, toolbarButton.MakeButtonPressedEventArgs());
            }
        }

        #endregion
    }
}
