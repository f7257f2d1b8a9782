using System.Windows;
using MIREVEX.BaseModule;

namespace MIREVEX.QPanelManager
{
  /// <summary>
  /// Event args for when a panel is selected.
  /// </summary>
  public class PanelSelectedEventArgs : RoutedEventArgs
  {
    public PanelSelectedEventArgs(PanelInformation panel)
    {
      Panel = panel;
    }

    /// <summary>
    /// Panel that was selected.
    /// </summary>
    public PanelInformation Panel { get; set; }
  }
}
