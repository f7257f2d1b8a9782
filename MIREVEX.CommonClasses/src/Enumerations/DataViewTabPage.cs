namespace MIREVEX.CommonClasses.Enumerations
{
    /// <summary>
    /// The page a Date, Time or Range data view opens on: analysis, or the basic report.
    /// </summary>
    public enum DataViewTabPage
    {
        DVTP_Analyze,
        DVTP_BasicReport
    }
}
