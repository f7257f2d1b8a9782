// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): where an axis or axis title
// stands: Left of the central area (vertical) or at its Bottom (horizontal).
namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public enum AxisPlacement
    {
        Left,
        Bottom
    }
}
