namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// The preset sets of log chart date/time axis formats (US, military, European; one or two axis
    /// lines), offered in Preferences; NotSpecified picks none.
    /// </summary>
    public enum StandardLogChartDateFormats
    {
        NotSpecified,
        UsSingle,
        UsDual,
        MilitarySingle,
        MilitaryDual,
        EuropeanSingle,
        EuropeanDual
    }
}
