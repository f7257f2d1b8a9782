/*
 * Passes which toolbar button was pressed and whether it was in its normal state.
 */
namespace MIREVEX.BaseModule
{
    public class ToolbarButtonPressedEventArgs
    {
        public ToolbarButton Button;
        public bool CurrentStateIsNormal;
    }

}
