namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// The instrument kind a MeterFeaturesObject reports in its Personality byte.
    /// </summary>
    public enum SLMPersonalities : byte
    {
        Edge = 1,
        EdgeNoise = 2,
        EdgeOctave = 3
    }
}
