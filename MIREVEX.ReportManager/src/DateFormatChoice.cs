/*
 * Keeps a date format string and shows it applied to the current local time as a sample.
 */
using System;

namespace MIREVEX.ReportManager
{
    public class DateFormatChoice
    {
        public string FormatCode { get; private set; }

        public string CurrentDateExample
        {
            get
            {
                DateTime now = DateTime.Now;
                // Formats with the current culture; an invalid format string throws
                // FormatException.
                return now.ToString(FormatCode);
            }
        }

        public DateFormatChoice(string standardcode)
        {
            FormatCode = standardcode;
        }
    }
}
