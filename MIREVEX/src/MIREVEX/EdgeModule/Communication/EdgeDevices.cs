/*
 * A plain list of EdgeDevice entries; charger enumeration adds one entry for each listed bay.
 */
using System.Collections.Generic;

namespace MIREVEX.EdgeModule.Communication
{
    public class EdgeDevices : List<EdgeDevice>
    {
        public EdgeDevices()
            : base()
        { 

        }
    }
}
