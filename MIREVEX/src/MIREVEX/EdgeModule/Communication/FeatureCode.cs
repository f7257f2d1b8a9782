using System.Collections.Generic;

namespace MIREVEX.EdgeModule.Communication
{
    /// <summary>
    /// List all the futures that the SLM can have. This is bit-field list. This is the index inside
    /// one of the 8 bits.
    /// </summary>
    public enum FeatureCode
    {
        /// <summary>
        /// Is the device has the data logging features
        /// </summary>
        DataLogging,
    }
}
