namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The meter mode an SLMConfig2Object holds.
    /// </summary>
    public enum MeterMode : byte
    {
        Slm = 0,
        NoiseOctave = 1,
        OctaveOnly = 2
    }
}
