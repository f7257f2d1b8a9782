using System.Windows.Controls;

namespace MIREVEX.Controls
{
    /// <summary>
    /// A toolbar-style button whose content is its image; TooltipText says what it does.
    /// </summary>
    public class ImageButton : Button
    {
        public string TooltipText
        {
            get { return ToolTip as string; }
            set { ToolTip = value; }
        }
    }
}
