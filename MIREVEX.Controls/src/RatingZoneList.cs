/*
 * A plain list of rating zones; the control draws them in list order.
 */
using System.Collections.Generic;

namespace MIREVEX.Controls
{
    public class RatingZoneList : List<RatingZone>
    {
        public RatingZoneList()
        {
        }
    }        
}
