namespace MIREVEX.CommonClasses.Enumerations
{
    /// <summary>
    /// Exchange rates of a dosimeter setting, valued in dB.
    /// </summary>
    public enum ExchangeRate
    {
        Exchange5 = 5
    }
}
