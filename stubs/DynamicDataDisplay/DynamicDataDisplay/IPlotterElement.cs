// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): what every element that is added
// to a plotter's Children implements.
namespace Microsoft.Research.DynamicDataDisplay
{
    public interface IPlotterElement
    {
        /// <summary>Called when the element is added to the plotter's Children; the element puts itself on screen.</summary>
        void OnPlotterAttached(Plotter plotter);

        /// <summary>Called when the element is removed from the plotter's Children; the element leaves the screen.</summary>
        void OnPlotterDetaching(Plotter plotter);

        /// <summary>The plotter the element is attached to, or null.</summary>
        Plotter Plotter { get; }
    }
}
