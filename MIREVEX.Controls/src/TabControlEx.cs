using System.Windows.Controls;

namespace MIREVEX.Controls
{
    /// <summary>
    /// The program's tab control.
    /// </summary>
    public class TabControlEx : TabControl
    {
    }
}
