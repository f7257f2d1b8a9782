namespace MIREVEX.CommonClasses.Enumerations
{
    /// <summary>
    /// How a report is made: One from the panels laid out (or a report of all meters), Two from a report template
    /// (or a report of a single meter).
    /// </summary>
    public enum ReportTypeOption
    {
        One,
        Two
    }
}
