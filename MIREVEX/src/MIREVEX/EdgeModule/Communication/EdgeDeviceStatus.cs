namespace MIREVEX.EdgeModule.Communication
{
    /// <summary>
    /// This enumeration is used to specify the status of an edge device
    /// </summary>
    public enum EdgeDeviceStatus
    {
        /// <summary>
        /// The device is empty (for the case of an Edge Charger)
        /// </summary>
        Empty, // Used for an empty position in the Edge Charger
        /// <summary>
        /// The device is ready
        /// </summary>
        Ready, // The device is Ready to do recordings
        /// <summary>
        /// The device is busy
        /// </summary>
        NotReady,// The device is busy
        /// <summary>
        /// The device is in error
        /// </summary>
        Error, // The device is in error.
        /// <summary>
        /// The device's battery is low
        /// </summary>
        BatteryLow,
    }
}
