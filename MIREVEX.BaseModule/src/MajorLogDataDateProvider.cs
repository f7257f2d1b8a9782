/*
 * Gives the chart's major time axis labels their date and time formats, chosen by how large the
 * time difference being labelled is. Each call reads the format from the application settings
 * again, so a changed setting is used for the next labels drawn without building a new provider.
 */
using Microsoft.Research.DynamicDataDisplay.Charts;
using ConfigProperties = MIREVEX.Config.Properties;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// A class that supplies the major axis date formats from the settings
    /// </summary>
    internal class MajorLogDataDateProvider : MajorDateTimeLabelProvider
    {
        protected override string GetDateFormat(DifferenceIn diff)
        {
            // Any DifferenceIn value not matched by a case below leaves result null, and that null
            // is returned to the caller unchanged.
            string result = null;
            switch (diff)
            {
                case DifferenceIn.Millisecond:
                    result = ConfigProperties.Settings.Default.LogChartMajorDifferenceInMillisecondFormat;
                    break;
                case DifferenceIn.Second:
                    result = ConfigProperties.Settings.Default.LogChartMajorDifferenceInSecondFormat;
                    break;
                case DifferenceIn.Minute:
                    result = ConfigProperties.Settings.Default.LogChartMajorDifferenceInMinuteFormat;
                    break;
                case DifferenceIn.Hour:
                    result = ConfigProperties.Settings.Default.LogChartMajorDifferenceInHourFormat;
                    break;
                case DifferenceIn.Day:
                    result = ConfigProperties.Settings.Default.LogChartMajorDifferenceInDayFormat;
                    break;
                case DifferenceIn.Month:
                    result = ConfigProperties.Settings.Default.LogChartMajorDifferenceInMonthFormat;
                    break;
                case DifferenceIn.Year:
                    result = ConfigProperties.Settings.Default.LogChartMajorDifferenceInYearFormat;
                    break;
            }
            return result;
        }
    }
}
