// Stand-in for the markers assembly of the third-party chart library DynamicDataDisplay (see MarkerChart.cs): the
// bar chart of the bar chart panels and the sound curve editor.
using Microsoft.Research.DynamicDataDisplay.Charts.Markers;

namespace DynamicDataDisplay.Markers
{
    public class BarChart : MarkerChart
    {
    }
}
