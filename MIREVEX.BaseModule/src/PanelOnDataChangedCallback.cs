/*
 * Callback raised with a panel's information and a string naming what changed.
 */
namespace MIREVEX.BaseModule
{
	public delegate void PanelOnDataChangedCallback( PanelInformation panelInfo, string whatChanged );
}
