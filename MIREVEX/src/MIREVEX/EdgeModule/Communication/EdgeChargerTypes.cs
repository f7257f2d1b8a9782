using System;

namespace MIREVEX.EdgeModule.Communication
{
    /// <summary>
    /// This enumeration defines the different EdgeCharger models
    /// </summary>
    public enum EdgeChargerTypes
    {
        /// <summary>
        /// Unknown Device
        /// </summary>
        UnknownDevice,
        /// <summary>
        /// Single bay Edge Charger
        /// </summary>
        EdgeChargerSingleBay,// This has to be a 2^N number
        /// <summary>
        /// Five bay Edge Charger
        /// </summary>
        EdgeChargerFiveBay  ,// This has to be a 2^N number
        /// <summary>
        /// This is a marker used for finding the end of the list
        /// </summary>
        EdgeChargerLast,
    }
}
