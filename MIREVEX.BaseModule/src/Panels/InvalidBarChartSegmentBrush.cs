/*
 * Builds a tiled brush whose tile is a light grey square crossed by two black diagonals, as a
 * hatched fill for bar-chart segments. Each call returns a new brush with its own canvas.
 */
using MIREVEX.Localizer;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace MIREVEX.BaseModule.Panels
{
    internal static class InvalidBarChartSegmentBrush
    {
        internal static Brush GetInvalidSegmentBrush()
        {
            VisualBrush visualBrush = new VisualBrush();
            visualBrush.TileMode = TileMode.Tile;
            // Each tile is 10 by 10 device-independent units, whatever the size of the area it
            // fills.
            visualBrush.Viewport = new System.Windows.Rect(0, 0, 10, 10);
            visualBrush.ViewportUnits = BrushMappingMode.Absolute;
            // The 12 by 12 viewbox is larger than the 10 by 10 content. Each tile therefore shows
            // the square scaled by 10/12, about 8.3 units, with an empty strip to its right and
            // below.
            visualBrush.Viewbox = new System.Windows.Rect(0, 0, 12, 12);
            visualBrush.ViewboxUnits = BrushMappingMode.Absolute;

            Canvas canvas = new Canvas();
            
            Rectangle square = new Rectangle();
            square.Fill = Brushes.LightGray;
            square.Width = 10;
            square.Height = 10;
            canvas.Children.Add(square);

            Path path = new Path();
            path.Stroke = Brushes.Black;
            // This diagonal and the next one, from bottom-left to top-right, together draw an X
            // across the square.
            path.Data = Geometry.Parse("M 0 0 l 10 10");
            canvas.Children.Add(path);

            path = new Path();
            path.Stroke = Brushes.Black;
            path.Data = Geometry.Parse("M 0 10 l 10 -10");
            canvas.Children.Add(path);

            visualBrush.Visual = canvas;

            return visualBrush;
        }
    }
}
