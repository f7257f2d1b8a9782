// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): draws the rectangle being dragged
// out for a box zoom (Border, in the adorned element's coordinates; nothing while it is null).
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    public class RectangleSelectionAdorner : Adorner
    {
        private static readonly Brush FillBrush = CreateFill();
        private static readonly Pen BorderPen = CreatePen();

        public RectangleSelectionAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        public Rect? Border { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (Border.HasValue)
            {
                drawingContext.DrawRectangle(FillBrush, BorderPen, Border.Value);
            }
        }

        private static Brush CreateFill()
        {
            Brush brush = new SolidColorBrush(Color.FromArgb(0x40, 0x1E, 0x90, 0xFF));
            brush.Freeze();
            return brush;
        }

        private static Pen CreatePen()
        {
            Pen pen = new Pen(Brushes.DodgerBlue, 1);
            pen.Freeze();
            return pen;
        }
    }
}
