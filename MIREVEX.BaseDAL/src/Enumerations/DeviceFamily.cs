namespace MIREVEX.BaseDAL.Enumerations
{
    /// <summary>
    /// The device family.
    /// </summary>
    public enum DeviceFamily
    {
        None = 0,

        /// <summary>
        /// The acoustic.
        /// </summary>
        Acoustic,

        /// <summary>
        /// The i team.
        /// </summary>
        ITeam,

        /// <summary>
        /// The heat.
        /// </summary>
        Heat,

        /// <summary>
        /// The air quality.
        /// </summary>
        AirQuality,

        /// <summary>
        /// The other.
        /// </summary>
        Other,

        /// <summary>
        /// The vibration.
        /// </summary>
        Vibration
    }
}
