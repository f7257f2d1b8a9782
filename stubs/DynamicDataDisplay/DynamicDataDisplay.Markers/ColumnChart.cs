// Stand-in for the markers assembly of the third-party chart library DynamicDataDisplay (see MarkerChart.cs): the
// column chart of the spectral filter panel.
namespace Microsoft.Research.DynamicDataDisplay.Charts.Markers
{
    public class ColumnChart : MarkerChart
    {
    }
}
