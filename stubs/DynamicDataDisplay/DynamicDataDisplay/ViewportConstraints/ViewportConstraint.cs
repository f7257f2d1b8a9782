// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): a rule on the visible rectangle
// of a viewport. Each rectangle proposed for Viewport2D.Visible passes through the viewport's constraints, which
// may return another one.
namespace Microsoft.Research.DynamicDataDisplay.ViewportConstraints
{
    public abstract class ViewportConstraint
    {
        public abstract DataRect Apply(DataRect previousDataRect, DataRect proposedDataRect, Viewport2D viewport);
    }
}
