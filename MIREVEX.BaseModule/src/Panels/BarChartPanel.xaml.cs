/*
 * Hosts a DynamicDataDisplay plotter as a bar chart inside a draggable panel with a header and a
 * toolbar, for a module that drives it through the panel and toolbar interfaces. Callers put the
 * data in through SetData, which replaces the DataContext, and shape the view with transforms,
 * visible rectangles, constraints and marker templates. Axis titles switch between a read-only
 * TextBlock and an editable TextBox. Pressing Return, or a toolbar button reset, swaps them back.
 * Toolbar clicks toggle the button's stored state and then raise OnToolbarButtonPressed.
 * Screenshots either copy the plotter's rendered area or re-render it off-screen into a JPEG file.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;
using MIREVEX.Controls;
using MIREVEX.BaseModule.Interfaces;
using Microsoft.Research.DynamicDataDisplay;
using System.Windows.Markup;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Xml.Linq;
using System.IO;
using Microsoft.Research.DynamicDataDisplay.ViewportConstraints;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using MIREVEX.Document;
using System.Windows.Media.Imaging;

namespace MIREVEX.BaseModule.Panels
{
    public partial class BarChartPanel : UserControl, IDraggablePanel, IToolbarSupported, IPanelControl, ICaptureScreenshot
    {
        /// <summary>
        /// Backing delegate for the custom event accessors below; it stays null until a handler
        /// subscribes, which is why button_Click checks it before invoking.
        /// </summary>
        private OnToolbarButtonPressedDelegate _onToolbarButtonPressed;

        static BarChartPanel()
        {
            // Creates and discards one ColorSelector the first time this type is used, so that
            // constructor's work happens before any BarChartPanel exists.
            new ColorSelector();
        }

        public event OnToolbarButtonPressedDelegate OnToolbarButtonPressed //events handlers
        {
            add { _onToolbarButtonPressed += value; }
            remove { _onToolbarButtonPressed -= value; }
        }

        LabelManager _labelManager;
        HorizontalAxisTitle _horAxisTitle;
        VerticalAxisTitle _verAxisTitle;


        public BarChartPanel()
        {
            InitializeComponent(); 

            // Must follow InitializeComponent, because _plotter is the XAML-named element created
            // there and would still be null before it.
            _labelManager = new LabelManager(_plotter);   

            Background = new LinearGradientBrush(Colors.LightYellow, Colors.White, 45);
        }

        #region IDraggablePanel members

        public bool IsDraggableFromPoint(Point point)
        {
            return _panel.IsPointInHeader(point);
        }
        #endregion

        #region IToolbarSupported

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

        #region IPanelControl

        public Cursor CurrentCursor
        {
            get
            {
                return Cursor;
            }
            set
            {
                Cursor = value;
            }
        }

        public string HeaderText
        {
            get
            {
                return _panel.Header.ToString();
            }
            set
            {
                _panel.Header = value;
            }
        }

        public string FamilyType
        {
            get { return _panel.FamilyType; }
            set { _panel.FamilyType = value; }
        }

        /// <summary>
        /// Declared with new, so it hides rather than overrides: only calls made through a
        /// BarChartPanel reference also resize _plotter, while a FrameworkElement reference changes
        /// only the base size.
        /// </summary>
        public new double Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;

                _plotter.Width = value;
            }
        }
        public new double Height
        {
            get
            {
                return base.Height;
            }
            set
            {
                base.Height = value;

                _plotter.Height = value;
            }
        }
        #endregion

        #region IPan(old)

        public HorizontalAxisTitle HorizontalAxisTitle
        {
            get
            {
                return _horAxisTitle;
            }
            set
            {
                _horAxisTitle = value;
            }
        }

        public VerticalAxisTitle VerticalAxisTitle
        {
            get
            {
                return _verAxisTitle;
            }
            set
            {
                _verAxisTitle = value;
            }
        }

        public GeneralAxis MainHorizontalAxis
        {
            get
            {
                return _plotter.MainHorizontalAxis;
            }
            set
            {
                _plotter.MainHorizontalAxis = value;
            }
        }

        public GeneralAxis MainVerticalAxis
        {
            get
            {
                return _plotter.MainVerticalAxis;
            }
            set
            {
                _plotter.MainVerticalAxis = value;
            }
        }

        /// <summary>
        /// Turning the grid off uses Hidden, not Collapsed, so the grid keeps its layout space; the
        /// setter writes only when the value actually changes.
        /// </summary>
        public bool GridVisibility
        {
            get
            {
                return _plotter.AxisGrid.Visibility == System.Windows.Visibility.Visible;
            }
            set
            {
                if (GridVisibility != value)
                {
                    _plotter.AxisGrid.Visibility = value ? System.Windows.Visibility.Visible :
                        System.Windows.Visibility.Hidden;
                }
            }
        }

        public double ChartWidth
        {
            get { return _plotter.Width; }
            set
            {
                // The chained assignment runs the hiding Width setter first, which already sets
                // _plotter.Width, then sets it again; ChartWidth = 400 leaves both panel and
                // plotter at 400.
                _plotter.Width = Width = value;
            }
        }

        public double ChartHeight
        {
            get { return _plotter.Height; }
            set
            {
                _plotter.Height = Height = value;
            }
        }

        /// <summary>
        /// Returns the label manager's own list, so changes a caller makes to it act on the managed
        /// labels directly.
        /// </summary>
        public List<MessageWindow> Labels
        {
            get { return _labelManager.Labels; }
        }

        public SolidColorBrush PlotterBackground
        {
            get
            {
                // The cast throws InvalidCastException if the plotter's background is any brush
                // other than a SolidColorBrush, such as a gradient.
                return (SolidColorBrush)_plotter.Background;
            }
            set
            {
                _plotter.Background = value;
            }
        }

        public void AddChildren(params IPlotterElement[] contentControl)
        {
            foreach (IPlotterElement ipe in contentControl)
            {
                _plotter.Children.Add(ipe);
            }
        }

        public void AddChild(IPlotterElement ipe)
        {
            _plotter.Children.Add(ipe);
        }

        public void FitToView()
        {
            _plotter.FitToView();
        }

        public void SetData(string seriesName, List<BarChartSegment> data)
        {
            // Invoking an empty action at Background priority blocks until queued dispatcher work
            // of higher priority, such as layout and rendering, has run, and only then replaces
            // the DataContext.
            Dispatcher.Invoke(new Action(() => { }), DispatcherPriority.Background);
            DataContext = data;
        }

        public List<BarChartSegment> GetData()
        {
            // Returns null when no data has been set, and throws if the DataContext holds
            // something other than this list type.
            return (List<BarChartSegment>)DataContext;
        }

        public void AddTransform(DataTransform transform)
        {
            _plotter.DataTransform = transform;
        }

        public void SetVisible(double xMin, double yMin, double Width, double Height)
        {
            // For example, (0, 0, 10, 5) shows x from 0 to 10 and y from 0 to 5 in data
            // coordinates.
            DataRect visible = new DataRect(xMin, yMin, Width, Height);
            SetVisible(visible);
        }

        public void SetVisible(DataRect rect)
        {
            _plotter.Visible = rect;
        }

        public void SetConstraints(ViewportConstraint constraint)
        {
            // Clearing first keeps exactly one constraint on the viewport, so each call replaces
            // the previous one instead of stacking.
            _plotter.Viewport.Constraints.Clear();
            _plotter.Viewport.Constraints.Add(constraint);
        }

        public void SetDataTemplate(string templateName)
        {
            // templateName must be a key in this control's own resources that holds a
            // DataTemplate; the template is sealed before it is assigned as the chart's marker
            // template.
            var itemTemplate = (DataTemplate)(Resources[templateName]);
            itemTemplate.Seal();
            chart.MarkerTemplate = itemTemplate;
        }

        public void SetTransform(DataTransform transform)
        {
            _plotter.DataTransform = transform;
        }

        public void ForceChartLoad()
        {
            // Lays the plotter out at its explicit Width and Height, so it can be loaded and drawn
            // even when it is not yet shown; the final empty Invoke lets pending layout and render
            // work run before returning.
            Size panelSize = new Size(_plotter.Width, _plotter.Height);
            Rect rect = new Rect(new Point(0, 0), panelSize);
            _plotter.Measure(panelSize);
            _plotter.Arrange(rect);
            _plotter.PerformLoad();
            _plotter.UpdateLayout();
            _plotter.InvalidateVisual();
            this.Dispatcher.Invoke(
                new Action(() => { }), DispatcherPriority.Background);
        }

        public void SetHorizontalEditMode(bool allowEdit)
        {
            if (_horAxisTitle != null)
            {
                // A null result means the title is already in the requested mode, so the existing
                // content is kept.
                DependencyObject newContent = SetAxisContent((DependencyObject)_horAxisTitle.Content, allowEdit);

                if (newContent != null) _horAxisTitle.Content = newContent;
            }


            if (!allowEdit)
            {
                // Leaving edit mode also sets the X-axis title toolbar button back to its normal
                // state.
                SetButtonState(ToolbarButton.XAxisTitle, true);
            }
        }

        public void SetVerticalEditMode(bool allowEdit)
        {
            if (_verAxisTitle != null)
            {
                DependencyObject newContent = SetAxisContent((DependencyObject)_verAxisTitle.Content, allowEdit);
                if (newContent != null) _verAxisTitle.Content = newContent;
            }

            if (!allowEdit)
            {
                SetButtonState(ToolbarButton.YAxisTitle, true);
            }
        }

        public void AddLabel(string text)
        {
            _labelManager.AddLabel(text);
        }

        public void AddLabel(string text, double top, double left)
        {
            _labelManager.AddLabel(text, top, left);
        }

        public void AddLabel(MessageWindow label)
        {
            _labelManager.AddLabel(label);
        }

        public void SetVerticalAxisTitle(string title)
        {
            ((TextBlock)VerticalAxisTitle.Content).Text = title;
        }

        public BitmapSource CreateJpegScreenshot()
        {
            Size size = RenderSize;
            // Leaves out the toolbar strip: for a 600x400 render size with a 30-pixel toolbar, the
            // captured area is 600x370 from the top-left corner.
            size.Height = size.Height - _toolbarTray.ActualHeight;
            Rect rect = new Rect(size);
            var locationContentDisp = rect.TopLeft;
            var locationToDisplayT = rect.BottomRight;
            var rec = new Rect(locationContentDisp, locationToDisplayT);
            return _plotter.CreateScreenshot(rec.ToInt32Rect());

        }

        public void SaveScreenShotToFile(string imagePath)
        {
            // A visual can have only one parent, so the plotter is detached and laid out inside a
            // temporary off-screen grid at the panel's size, rendered at 96 dpi and saved as JPEG.
            _controlParent.Children.Remove(_plotter);
            double width = Width;
            double height = Height;

            Size panelSize = new Size(width, height);
            Grid chartGrid = new Grid();
            try
            {
            chartGrid.Children.Add(_plotter);
            _plotter.Measure(new Size(width, height));
            _plotter.Arrange(new Rect(0, 0, width, height));
            _plotter.PerformLoad();
            _plotter.UpdateLayout();
            _plotter.InvalidateVisual();
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)panelSize.Width, (int)panelSize.Height, 96, 96, PixelFormats.Pbgra32);
            chartGrid.Measure(panelSize);
            chartGrid.Arrange(new Rect(0, 0, panelSize.Width, panelSize.Height));
            bmp.Render(chartGrid);

            JpegBitmapEncoder enc = new JpegBitmapEncoder();
            enc.Frames.Add(BitmapFrame.Create(bmp));

            using (Stream stm = File.Create(imagePath))
            {
                enc.Save(stm);
            }

            try
            {
                // Failing to widen the file's permissions is ignored, and the JPEG that was
                // already written stays in place.
                DMSFileSecurity.AddFileSecurityAllUsers(imagePath);
            }
            catch { }
            }
            finally
            {
            // Runs even if rendering or writing fails; Children.Add appends, so the plotter comes
            // back as the last child of its parent.
            chartGrid.Children.Remove(_plotter);
            _controlParent.Children.Add(_plotter);
            }
        }


        /// <summary>
        /// Writes the base sizes directly, bypassing the hiding setters, and sets the plotter to
        /// NaN so it sizes automatically inside the panel.
        /// </summary>
        public void ResetSize(double width, double height)
        {
            base.Width = width;
            base.Height = height;
            _plotter.Width = double.NaN;
            _plotter.Height = double.NaN;
        }
        #endregion

        #region Private members

        /// <summary>
        /// Scans the toolbar for the first Button whose Tag names the given button and stops there;
        /// items that are not Buttons are skipped.
        /// </summary>
        private void SetButtonState(ToolbarButton toolbarButton, bool newState)
        {
            foreach (var o in _toolbar.Items)
            {
                var bt = o as Button;
                if (bt != null)
                {
                    var ts = bt.Tag as ToolbarButtonCurrentState;
                    if (ts.Button == toolbarButton)
                    {
                        ts.CurrentStateIsNormal = newState;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new element only when the mode actually changes: TextBox to TextBlock when
        /// editing ends, TextBlock to TextBox when it starts, otherwise null. AxisPropertyStorage
        /// is built from the old content and fills in the new one.
        /// </summary>
        private DependencyObject SetAxisContent(DependencyObject content, bool allowEdit)
        {
            var retObj = default(DependencyObject);
            if (!allowEdit && content is TextBox)
            {
                retObj = new TextBlock();
            }
            if (allowEdit && content is TextBlock)
            {
                var tb = new TextBox();
                retObj = tb;
                // Waits for Loaded because focus and caret geometry need the box to be in the
                // tree; it then places the caret at the end, scrolls it into view and starts
                // listening for Return.
                tb.Loaded += (d, e) =>
                {
                    var scope = FocusManager.GetFocusScope(this);
                    FocusManager.SetFocusedElement(scope, tb);
                    Keyboard.Focus(tb);
                    tb.CaretIndex = tb.Text.Length;
                    var r = tb.GetRectFromCharacterIndex(tb.CaretIndex);
                    tb.ScrollToHorizontalOffset(r.Right);
                    tb.PreviewKeyUp += new System.Windows.Input.KeyEventHandler(tb_PreviewKeyUp);
                };
            }

            if (retObj != null)
            {
                var storage = new AxisPropertyStorage(content);
                storage.PopulateObject(retObj);
            }

            return retObj;
        }

        private void tb_PreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Return ends editing on both axes; each call swaps content only where the title
            // currently holds a TextBox, and also resets that axis's toolbar button.
            if (e.Key == System.Windows.Input.Key.Return || e.Key == System.Windows.Input.Key.Return)
            {
                SetVerticalEditMode(false);
                SetHorizontalEditMode(false);
            }
        }
        #endregion

        #region Toolbar members

        private void button_Click(object sender, RoutedEventArgs e)
        {
            var b = (Button)sender;
            var toolbarButton = (ToolbarButtonCurrentState)b.Tag;
            // Marked handled so the click does not bubble further; the button's state is toggled
            // before subscribers are told, so they see the new state.
            e.Handled = true;
            // Toggle button if needed
            ToolbarButtonManager.ToggleButtonState(toolbarButton, b); //toggle button state
            // Call event handler
            if (_onToolbarButtonPressed != null)
            {

                try
                {
                    // Exceptions thrown by subscribers are caught here, so a failing handler does
                    // not propagate out of the toolbar click.
                    _onToolbarButtonPressed(this, toolbarButton.MakeButtonPressedEventArgs());
                }
                catch { }  //Exception In Client Method
            }
        }
        #endregion

    }
}
