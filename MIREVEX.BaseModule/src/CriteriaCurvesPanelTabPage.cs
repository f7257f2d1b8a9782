/*
 * Names the three tabs of the criteria curves panel: Curves, Values and Limits.
 */
namespace MIREVEX.BaseModule
{
	public enum CriteriaCurvesPanelTabPage
	{
		Curves,
		Values,
		Limits
	}
}
