using System.Windows;

namespace MIREVEX.Controls
{
    /// <summary>
    /// A panel on a DynamicCanvas that can be dragged only from some of its area (e.g. its header).
    /// </summary>
    public interface IDraggablePanel
    {
        /// <summary>True when a drag may start at <paramref name="point"/> (relative to the panel).</summary>
        bool IsDraggableFromPoint(Point point);
    }
}
