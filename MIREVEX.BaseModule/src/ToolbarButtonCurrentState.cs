/*
 * Keeps the live state of one toolbar button: which of its two image and tooltip pairs is active,
 * and the WPF button and panel it was placed on.
 */
using System.Windows.Controls;

namespace MIREVEX.BaseModule
{
    public class ToolbarButtonCurrentState
    {
        public ToolbarButton Button;
        public bool CurrentStateIsNormal;
        public string NormalTooltip;
        public string AlternateTooltip;
        public Image NormalImage;
        public Image AlternateImage;
        public IToolbarSupported Panel;
        public Button Parent;

        /// <summary>
        /// Copies the flag by value, so the returned args keep the state as it was at this call,
        /// even if the button is toggled afterwards.
        /// </summary>
        public ToolbarButtonPressedEventArgs MakeButtonPressedEventArgs() 
        {
            ToolbarButtonPressedEventArgs tbpea = new ToolbarButtonPressedEventArgs()
            {
                Button = this.Button,
                CurrentStateIsNormal = this.CurrentStateIsNormal
            };
            return tbpea;
        }
    }
}
