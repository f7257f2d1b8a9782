/*
 * Contract for building the list of panel descriptions for a given data layer and selection.
 */
using System.Collections.Generic;
using MIREVEX.BaseDAL;

namespace MIREVEX.BaseModule
{
	public interface IPanelCreator
	{
		List<PanelInformation> RetrievePanelList( BaseModuleDAL dal, Selection sel );
	}
}
