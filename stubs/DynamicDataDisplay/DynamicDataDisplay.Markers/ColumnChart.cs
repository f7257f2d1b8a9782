// Stand-in for the markers assembly of the third-party chart library DynamicDataDisplay (see MarkerChart.cs): the
// column chart of the spectral filter panel. Its items are values, one column each: a marker whose template sets no X
// stands in the column of its item's position (the n-th item centred on n + 0.5).
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay.Charts.Markers
{
    public class ColumnChart : MarkerChart
    {
        protected override void PrepareMarker(FrameworkElement marker, int index)
        {
            if (marker.ReadLocalValue(ViewportPanel.XProperty) == DependencyProperty.UnsetValue)
            {
                ViewportPanel.SetX(marker, index + 0.5);
            }
        }
    }
}
