/*
 * Report style choices numbered 0 to 3, so Classic is the default value.
 */
namespace MIREVEX.ReportManager
{
    public enum ReportStyleSelection
    {
        Classic,
        Contemporary,
        Eco,
        Quest
    }
}
