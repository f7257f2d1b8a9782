// Stand-in for the third-party chart library DynamicDataDisplay, which no package registry serves. It holds only
// the types and members that MIREVEX calls, written from those calls. The data-to-screen transforms and the
// viewport constraints compute for real; drawing is plain WPF: a polyline per line graph, one element per item of a
// marker chart, tick marks and text labels on the axes.
//
// Plotter: the base of every chart. Its content is a grid with the vertical axes and titles on the left, the
// central area (CentralGrid) where the graphs are drawn, and the horizontal axes and titles below it. Elements added
// to Children are attached to the plotter and put themselves into one of those places.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Microsoft.Research.DynamicDataDisplay
{
    [ContentProperty("Children")]
    public abstract class Plotter : ContentControl
    {
        private readonly PlotterChildrenCollection _children;
        private readonly Grid _centralGrid = new Grid { Background = Brushes.Transparent, ClipToBounds = true };
        private readonly UndoProvider _undoProvider = new UndoProvider();

        protected Plotter()
        {
            Grid mainGrid = new Grid();
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            mainGrid.ColumnDefinitions.Add(new ColumnDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition());
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.SetBinding(Panel.BackgroundProperty, new Binding("Background") { Source = this });

            LeftPanel = new StackPanel { Orientation = Orientation.Horizontal };
            BottomPanel = new StackPanel { Orientation = Orientation.Vertical };
            Grid.SetColumn(_centralGrid, 1);
            Grid.SetColumn(BottomPanel, 1);
            Grid.SetRow(BottomPanel, 1);
            mainGrid.Children.Add(LeftPanel);
            mainGrid.Children.Add(_centralGrid);
            mainGrid.Children.Add(BottomPanel);

            Background = Brushes.White;
            Content = mainGrid;
            _children = new PlotterChildrenCollection(this);
        }

        /// <summary>The elements of the chart: graphs, axes, titles, labels, navigation.</summary>
        public PlotterChildrenCollection Children
        {
            get { return _children; }
        }

        /// <summary>The central area, where graphs are drawn; its size is the viewport's output.</summary>
        public Grid CentralGrid
        {
            get { return _centralGrid; }
        }

        /// <summary>Takes the changes of chart state that navigation makes.</summary>
        public UndoProvider UndoProvider
        {
            get { return _undoProvider; }
        }

        /// <summary>Left of the central area: vertical axes, their titles outermost.</summary>
        internal StackPanel LeftPanel { get; private set; }

        /// <summary>Below the central area: horizontal axes, their titles below them.</summary>
        internal StackPanel BottomPanel { get; private set; }

        /// <summary>An image of the whole plotter as it is rendered now.</summary>
        public BitmapSource CreateScreenshot()
        {
            int width = Math.Max(1, (int)Math.Ceiling(ActualWidth));
            int height = Math.Max(1, (int)Math.Ceiling(ActualHeight));
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext context = visual.RenderOpen())
            {
                context.DrawRectangle(new VisualBrush(this), null, new Rect(0, 0, width, height));
            }
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }

        /// <summary>An image of the part of the plotter in rect (pixels), cut to the plotter's size.</summary>
        public BitmapSource CreateScreenshot(Int32Rect rect)
        {
            BitmapSource full = CreateScreenshot();
            int x = Math.Max(0, Math.Min(rect.X, full.PixelWidth));
            int y = Math.Max(0, Math.Min(rect.Y, full.PixelHeight));
            int width = Math.Min(rect.Width, full.PixelWidth - x);
            int height = Math.Min(rect.Height, full.PixelHeight - y);
            if (width <= 0 || height <= 0)
            {
                return full;
            }
            return new CroppedBitmap(full, new Int32Rect(x, y, width, height));
        }

        /// <summary>
        /// The plotter's Children: adding an element attaches it to the plotter, removing it detaches it.
        /// </summary>
        public sealed class PlotterChildrenCollection : Collection<IPlotterElement>
        {
            private readonly Plotter _plotter;

            internal PlotterChildrenCollection(Plotter plotter)
            {
                _plotter = plotter;
            }

            protected override void InsertItem(int index, IPlotterElement item)
            {
                base.InsertItem(index, item);
                item.OnPlotterAttached(_plotter);
            }

            protected override void RemoveItem(int index)
            {
                this[index].OnPlotterDetaching(_plotter);
                base.RemoveItem(index);
            }

            protected override void ClearItems()
            {
                foreach (IPlotterElement item in this.ToList())
                {
                    item.OnPlotterDetaching(_plotter);
                }
                base.ClearItems();
            }
        }
    }
}
