namespace MIREVEX.EdgeModule.Communication
{
    /// <summary>
    /// This enumeration defines the different Edge models 
    /// </summary>
    public enum EdgeModelTypes
    {
        /// <summary>
        /// The defice is unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// An Edge 3
        /// </summary>
        Eg3,
        /// <summary>
        /// An Edge 4
        /// </summary>
        Eg4,
        /// <summary>
        /// An Edge 5
        /// </summary>
        Eg5,
        /// <summary>
        /// An Edge 5a
        /// </summary>
        Eg5a
    };
}
