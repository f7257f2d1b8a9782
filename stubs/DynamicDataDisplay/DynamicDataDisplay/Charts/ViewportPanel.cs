// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): a panel over a plotter's central
// area that places its children at data coordinates. X and Y give a child's anchor point. Along an axis whose
// extent (ViewportWidth, ViewportHeight, in data units) is not set, the child keeps its own size and is centred on
// the anchor; along an axis whose extent is set, it spans that extent, centred on X horizontally and upwards from
// Y vertically (a bar of a bar chart: X = its column, Y = its base, ViewportHeight = its height).
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public class ViewportPanel : Panel, IViewportContent
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.RegisterAttached(
            "X", typeof(double), typeof(ViewportPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static readonly DependencyProperty YProperty = DependencyProperty.RegisterAttached(
            "Y", typeof(double), typeof(ViewportPanel), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.RegisterAttached(
            "ViewportWidth", typeof(double), typeof(ViewportPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.RegisterAttached(
            "ViewportHeight", typeof(double), typeof(ViewportPanel), new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        private Viewport2D _viewport;

        public static double GetX(UIElement element) { return (double)element.GetValue(XProperty); }
        public static void SetX(UIElement element, double value) { element.SetValue(XProperty, value); }
        public static double GetY(UIElement element) { return (double)element.GetValue(YProperty); }
        public static void SetY(UIElement element, double value) { element.SetValue(YProperty, value); }
        public static double GetViewportWidth(UIElement element) { return (double)element.GetValue(ViewportWidthProperty); }
        public static void SetViewportWidth(UIElement element, double value) { element.SetValue(ViewportWidthProperty, value); }
        public static double GetViewportHeight(UIElement element) { return (double)element.GetValue(ViewportHeightProperty); }
        public static void SetViewportHeight(UIElement element, double value) { element.SetValue(ViewportHeightProperty, value); }

        /// <summary>Places the children with this viewport's transform from now on, following its changes.</summary>
        internal void AttachViewport(Viewport2D viewport)
        {
            DetachViewport();
            _viewport = viewport;
            _viewport.PropertyChanged += OnViewportPropertyChanged;
            InvalidateMeasure();
        }

        internal void DetachViewport()
        {
            if (_viewport != null)
            {
                _viewport.PropertyChanged -= OnViewportPropertyChanged;
                _viewport = null;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                Slot slot = GetDataSlot(child);
                child.Measure(new Size(double.IsNaN(slot.Width) ? double.PositiveInfinity : slot.Width,
                    double.IsNaN(slot.Height) ? double.PositiveInfinity : slot.Height));
            }
            return new Size();
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement child in InternalChildren)
            {
                Slot slot = GetDataSlot(child);
                Size desired = child.DesiredSize;
                double width = double.IsNaN(slot.Width) ? desired.Width : slot.Width;
                double height = double.IsNaN(slot.Height) ? desired.Height : slot.Height;
                // slot.X and slot.Y are the screen point of the anchor (NaN when it has none).
                double left = double.IsNaN(slot.Width) ? slot.X - width / 2 : slot.X;
                double top = double.IsNaN(slot.Height) ? slot.Y - height / 2 : slot.Y;
                child.Arrange(double.IsNaN(left) || double.IsNaN(top) ? new Rect() : new Rect(left, top, width, height));
            }
            return finalSize;
        }

        DataRect? IViewportContent.GetContentBounds()
        {
            DataRect? bounds = null;
            foreach (UIElement child in InternalChildren)
            {
                double x = GetX(child);
                double y = GetY(child);
                if (double.IsNaN(x) || double.IsNaN(y))
                {
                    continue;
                }
                double width = GetViewportWidth(child);
                double height = GetViewportHeight(child);
                double xMin = double.IsNaN(width) ? x : x - width / 2;
                bounds = DataRect.Union(bounds, new DataRect(xMin, y, double.IsNaN(width) ? 0 : width, double.IsNaN(height) ? 0 : height));
            }
            return bounds;
        }

        /// <summary>
        /// The child's place on screen: where an extent is set, the rectangle it spans; where it is not, the anchor's
        /// screen coordinate with NaN as size.
        /// </summary>
        private Slot GetDataSlot(UIElement child)
        {
            Slot slot = new Slot { X = double.NaN, Y = double.NaN, Width = double.NaN, Height = double.NaN };
            if (_viewport == null)
            {
                return slot;
            }
            CoordinateTransform transform = _viewport.Transform;
            double x = GetX(child);
            double y = GetY(child);
            double width = GetViewportWidth(child);
            double height = GetViewportHeight(child);
            Point anchor = transform.DataToScreen(new Point(x, y));
            slot.X = anchor.X;
            slot.Y = anchor.Y;
            if (!double.IsNaN(width))
            {
                double left = transform.DataToScreen(new Point(x - width / 2, y)).X;
                double right = transform.DataToScreen(new Point(x + width / 2, y)).X;
                slot.X = Math.Min(left, right);
                slot.Width = Math.Abs(right - left);
            }
            if (!double.IsNaN(height))
            {
                double top = transform.DataToScreen(new Point(x, y + height)).Y;
                slot.Y = Math.Min(top, anchor.Y);
                slot.Height = Math.Abs(anchor.Y - top);
            }
            return slot;
        }

        private struct Slot
        {
            public double X;
            public double Y;
            public double Width;
            public double Height;
        }

        private void OnViewportPropertyChanged(object sender, ExtendedPropertyChangedEventArgs e)
        {
            InvalidateMeasure();
        }
    }
}
