/*
 * Internal contract for panels that expose a settable header text and family type.
 */
namespace MIREVEX.BaseModule.Interfaces
{
	internal interface IPanelControl
	{
		string HeaderText { get; set; }
		string FamilyType { get; set; }
	}
}
