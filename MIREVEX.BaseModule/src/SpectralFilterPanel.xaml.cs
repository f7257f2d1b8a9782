/*
 * Hosts a DynamicDataDisplay column chart inside a draggable, headed panel, with an index control
 * below it for stepping through recording time. Callers configure the plotter through pass-through
 * members such as axes, transform, visible rectangle, constraints and marker template. They give
 * the chart data by replacing the DataContext, and they drive the index control through its time
 * range and events. ForceChartLoad and SaveScreenShotToFile lay out the plotter by hand at an
 * explicit size, so Width and Height should first be set through this class. ResetSize instead
 * hands the plotter's sizing back to WPF layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MIREVEX.Controls;
using Microsoft.Research.DynamicDataDisplay;

using Microsoft.Win32;
using System.IO;
using System.Windows.Media.Imaging;
using MIREVEX.BaseModule.Interfaces;

using System.Windows.Interop;
using MIREVEX.CommonClasses;

using System.Windows.Media.Effects;
using System.Windows.Threading;



using System.Windows.Ink;
using System.Windows.Controls.Primitives;


namespace MIREVEX.BaseModule
{
    /// <summary>
    /// Interaction logic for SpectralFilterPanel.xaml
    /// </summary>
    public partial class SpectralFilterPanel : UserControl, IDraggablePanel, IPanelControl, ICaptureScreenshot
    {


        public UserControl Control 
        { get { return this; } } 
 
        public SpectralFilterPanel() 
        {
            InitializeComponent();
            Background = new LinearGradientBrush(Colors.LightYellow, Colors.White, 45);
            
       }

        #region IDraggablePanel
        /// <summary>
        /// The panel can be dragged only by its header, so clicks on the chart or the index control
        /// stay with those controls.
        /// </summary>
        public bool IsDraggableFromPoint(Point point)
        {
            return _panel.IsPointInHeader(point);
        }
        #endregion IDraggablePanel



        #region IPanelContron
        public string HeaderText { get { return _panel.Header.ToString(); } set { _panel.Header = value; } }
        public string FamilyType { get { return _panel.FamilyType; } set { _panel.FamilyType = value; } }

        /// <summary>
        /// These hide the base properties with new, so the plotter is resized only when the call
        /// goes through a SpectralFilterPanel reference. A call through a UserControl reference
        /// sets only the panel's own size.
        /// </summary>
        public new double Width { get { return base.Width; } set { base.Width = value; _plotter.Width = value; } } 
        public new double Height { get { return base.Height; } set { base.Height = value; _plotter.Height = value; } }
 		
	    public Microsoft.Research.DynamicDataDisplay.Charts.Axes.GeneralAxis MainHorizontalAxis
        { get { return _plotter.MainHorizontalAxis; } set { _plotter.MainHorizontalAxis = value; } }

        public Microsoft.Research.DynamicDataDisplay.Charts.Axes.GeneralAxis MainVerticalAxis
        { get { return _plotter.MainVerticalAxis; } set { _plotter.MainVerticalAxis = value; } }
        
        #region index control events

        /// <summary>
        /// Handlers attach straight to the index control, so they are raised by it and not by this
        /// panel.
        /// </summary>
        public event IndexControl.IndexTimeEventHandler OnGoIndexTime
        {
            add { _indexControl.OnGoIndexTime  += value; }
            remove { _indexControl.OnGoIndexTime -= value;}
        }
        #endregion index control events

        public void AddChildren(IPlotterElement[] contentControl)
        {
            foreach( var co in contentControl)
                _plotter.Children.Add(co);
        }

        public void AddChild(IPlotterElement ipe)
        {
            _plotter.Children.Add(ipe);
        }

        public void FitToView()
        {
            _plotter.Viewport.FitToView();
        }


        /// <summary>
        /// seriesName is ignored. The list becomes the DataContext, which the ColumnChart picks up
        /// through ItemsSource="{Binding}". List&lt;double&gt; sends no change notices, so pass a
        /// new list to redraw.
        /// </summary>
        public void SetSeries(string seriesName, List<double> y)
        {
             this.DataContext = y;
        }

        /// <summary>
        /// Assigns rather than adds, so each call replaces the previous transform, just as
        /// SetTransform does.
        /// </summary>
        public void AddTransform(DataTransform transform)
        {
            _plotter.DataTransform = transform;
        }

        /// <summary>
        /// Example: (0, 0, 100, 50) shows x from 0 to 100 and y from 0 to 50.
        /// </summary>
        public void SetVisible(double xMin, double yMin, double Width, double Height)
        {
            var rect = new DataRect(xMin,yMin,Width,Height);
            SetVisible(rect);
        }

        public void SetVisible(DataRect rect)
        {
            _plotter.Visible = rect;
        }

        /// <summary>
        /// Replaces the constraint set by an earlier call, so refreshes do not pile them up.
        /// </summary>
        public void SetConstraints(Microsoft.Research.DynamicDataDisplay.ViewportConstraints.ViewportConstraint constraint)
        {
            _plotter.Viewport.Constraints.Clear();
            _plotter.Viewport.Constraints.Add(constraint);
        }

        /// <summary>
        /// A key missing from Resources makes the cast yield null, and Seal then throws a
        /// NullReferenceException. Sealing freezes the template before the chart uses it.
        /// </summary>
        public void SetDataTemplate(string templateName)
        {
            var dataTemplate = (DataTemplate)Resources[templateName];
            dataTemplate.Seal();

            chart.MarkerTemplate = dataTemplate;
        }

        public void SetTransform(DataTransform transform)
        {
            _plotter.DataTransform = transform;
        }
        public void SetIndexControlTag(object tag)
        {
            _indexControl.Tag = tag;
        }

        public void ResetIndexControl(DateTime startTime, DateTime endTime, int maxIndex)
        {
            _indexControl.StartTime = startTime;
            _indexControl.EndTime = endTime;
            _indexControl.MaxIndex = maxIndex;
        }

        public void StopProcessing()
        {
            _indexControl.StopProcessing();
        }

        /// <summary>
        /// Lays out and loads the plotter synchronously at its explicit size, so that it is drawn
        /// without waiting for normal layout.
        /// </summary>
        public void ForceChartLoad()
        {
            Size _size = new Size(_plotter.Width, _plotter.Height);
            Rect _rect = new Rect(new Point(0, 0), _size);
            _plotter.Measure(_size);
            _plotter.Arrange(_rect);
            _plotter.PerformLoad();
            _plotter.UpdateLayout();
            _plotter.InvalidateVisual();
            // The empty Background-priority call returns only after the dispatcher has handled the
            // queued layout and render work of higher priority.
            Dispatcher.Invoke(new Action(delegate() { }), DispatcherPriority.Background);

            
        }
        #endregion IPanelControl

        #region ICaptureScreenshot

        /// <summary>
        /// Returns the plotter's bitmap in memory; no JPEG encoding happens here.
        /// </summary>
        public BitmapSource CreateJpegScreenshot()
        {
            return _plotter.CreateScreenshot();
        }

        public void SaveScreenShotToFile(string imagePath)
        {
            //normal can't just measure / arrange a child and have it
            //render properly - TopMostDataRect seems to be zeroed out
            //need to remove control from parent and add it to a grid (no 
            //size constraints) then measure/arrange, render then back in parent
            //slower with a file write (necessary) - my guess is the file write
            //kit necessary to force a full render
            _controlParent.Children.Remove(_plotter);
            Grid _grid = new Grid();
            try
            {
            // These are the panel's Width and Height and set the bitmap's pixel size, so they must
            // be positive numbers. At 96 dpi one pixel equals one WPF unit, so 400 by 300 gives a
            // 400 by 300 image.
            double width = Width;
            double height = Height;
            Size _size = new Size(width, height);
            _grid.Children.Add(_plotter);
            _plotter.Measure(new Size(width, height));
            _plotter.Arrange(new Rect(0, 0, width, height));
            _plotter.PerformLoad();
            _plotter.UpdateLayout();
            _plotter.InvalidateVisual();
            RenderTargetBitmap rtb = new RenderTargetBitmap((int)_size.Width, (int)_size.Height,
      96,                // Horizontal resolution - 96 dpi
      96,                // Vertical resolution - 96 dpi
      PixelFormats.Pbgra32);   // Default pixel format for WPF
            // The grid is measured and arranged as well, so that the rendered visual has a real
            // size.
            _grid.Measure(_size);
            _grid.Arrange(new Rect(0, 0, _size.Width, _size.Height));

            rtb.Render(_grid);

            var encoder = new JpegBitmapEncoder();

            encoder.Frames.Add(BitmapFrame.Create(rtb));

            // File.Create overwrites any existing file at imagePath.
            using (var stream = File.Create(imagePath))
            {
                encoder.Save(stream);
            }


            //here for test purposes make sure we can can our captured pic
            try {
                // Failures are swallowed, and the image is still kept with its default
                // permissions.
                MIREVEX.CommonClasses.DMSFileSecurity.AddFileSecurityAllUsers(imagePath);
            }
            catch { }
            }
            finally
            {
            // A WPF element can have only one parent, so the plotter must leave the grid before it
            // goes back into _controlParent.
            _grid.Children.Remove(_plotter);
            //put back
            _controlParent.Children.Add(_plotter);
            }
        }
        #endregion ICaptureScreenshot

        /// <summary>
        /// Sets the base sizes directly and skips the Width and Height setters. NaN lets the
        /// plotter size itself to fill its parent. ForceChartLoad then measures with these NaN
        /// sizes, so give the plotter explicit sizes before calling it.
        /// </summary>
        public void ResetSize(double width, double height)
        {
            base.Width = width;
            base.Height = height;
            _plotter.Width = double.NaN;
            _plotter.Height = double.NaN;


        }
    }
}
