/*
 * Report type codes, with built-in types numbered 0 to 3 and user types from 10 upward.
 */
namespace MIREVEX.ReportManager
{
    public enum ReportTypeSelection
    {
        SessionReportDefault = 0,
        SessionReportSummary = 1,
        SessionReportPrintout = 2,
        SessionReportOSHA = 3,
        /// <summary>
        /// Values 4 to 9 are unassigned; the user entries run consecutively from 10 to 19.
        /// </summary>
        SessionReportUser1 = 10,
        SessionReportUser2 = 11,
        SessionReportUser3 = 12,
        SessionReportUser4 = 13,
        SessionReportUser5 = 14,
        SessionReportUser6 = 15,
        SessionReportUser7 = 16,
        SessionReportUser8 = 17,
        SessionReportUser9 = 18,
        SessionReportUserMax = 19
    }
}
