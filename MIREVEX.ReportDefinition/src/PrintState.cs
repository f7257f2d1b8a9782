/*
 * Names the cell styles for a printed report: headers, alternating even and odd rows, a date
 * change marker and a rotated header.
 */
using MIREVEX;

namespace MIREVEX.ReportDefinition
{
    public enum PrintState
    {
        /// <summary>
        /// Zero, so a default PrintState is Unused.
        /// </summary>
        Unused = 0,

        headerLeftStyle = 1,
        headerRightStyle = 2,

        header1Style = 3,
        header2Style = 4,
        header3Style = 5,

        evenRowLeftStyle = 6,
        evenRowLeftPaddedStyle = 7,
        evenRowRightStyle = 8,

        evenRow1Style = 9,
        evenRow2Style = 10,
        evenRow3Style = 11,

        oddRowLeftStyle = 12,
        oddRowLeftPaddedStyle = 13,
        oddRowRightStyle = 14,

        oddRow1Style = 15,
        oddRow2Style = 16,
        oddRow3Style = 17,

        dateChangeMarkerStyle = 18,

        headerRotatedStyle = 19,
    }
}
