/*
 * Alignment options numbered from 1, so the default value 0 names no member.
 */
namespace MIREVEX.ReportManager
{
    public enum Justification
    {
        Left = 1,
        Right,
        Center
    }
}
