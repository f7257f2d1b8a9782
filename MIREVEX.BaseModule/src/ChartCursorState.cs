/*
 * Names the four cursor modes a chart can be in; the default value is Normal.
 */
namespace MIREVEX.BaseModule
{
	public enum ChartCursorState
	{
		Normal,
		Pan,
		Selection,
		Zoom
	}
}
