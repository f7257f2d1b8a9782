/*
 * Cover page choices numbered from 1, so the default value 0 names no member.
 */
namespace MIREVEX.ReportManager
{
    public enum SystemCoverPages
    {
        Conservative = 1,
        Contemporary,
        Quest
    }
}
