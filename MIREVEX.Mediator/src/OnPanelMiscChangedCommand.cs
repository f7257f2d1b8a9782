/*
 * Message carrying a panel control as an untyped object; receivers must cast it.
 */
namespace MIREVEX.Mediator
{
    public class OnPanelMiscChangedCommand : CommandObject
    {
        public object PanelControl;

        public OnPanelMiscChangedCommand(object panelControl)
        {
            this.PanelControl = panelControl;
        }
    }
}
