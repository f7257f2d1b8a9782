/*
 * Gives the chart's minor time axis labels their formats, chosen by how large the time difference
 * being labelled is. The constructor reads the settings once into seven fields, and GetDateFormat
 * only returns those fields, so settings changed later apply only to providers built afterwards.
 * With advanced axis management on, each difference gets its own configured format; with it off,
 * all seven are built from the general time and date formats.
 */
using System;
using Microsoft.Research.DynamicDataDisplay.Charts;
using ConfigProperties = MIREVEX.Config.Properties;

namespace MIREVEX.BaseModule
{
    /// <summary>
    /// A class that supplies the minor axis date formats from the settings
    /// </summary>
    internal class MinorLogDataDateProvider : DateTimeLabelProvider
    {
        /// <summary>
        /// One cached format per DifferenceIn value, written only by UpdateFormatFields.
        /// </summary>
        private string _logChartMinorDifferenceInYearFormat;
        private string _logChartMinorDifferenceInMonthFormat;
        private string _logChartMinorDifferenceInDayFormat;
        private string _logChartMinorDifferenceInHourFormat;
        private string _logChartMinorDifferenceInMinuteFormat;
        private string _logChartMinorDifferenceInSecondFormat;
        private string _logChartMinorDifferenceInMillisecondFormat;

        public MinorLogDataDateProvider()
        {
            UpdateFormatFields();
        }

        private void UpdateFormatFields()
        {
            // The advanced setting decides between the seven dedicated minor formats and formats
            // derived from the shared time and date settings.
            bool advancedLogDataChatAxisManagement = Convert.ToBoolean(ConfigProperties.Settings.Default.AdvanceLogDataChartAxisManagement);

            if (advancedLogDataChatAxisManagement)
            {
                _logChartMinorDifferenceInYearFormat = ConfigProperties.Settings.Default.LogChartMinorDifferenceInYearFormat;
                _logChartMinorDifferenceInMonthFormat = ConfigProperties.Settings.Default.LogChartMinorDifferenceInMonthFormat;
                _logChartMinorDifferenceInDayFormat = ConfigProperties.Settings.Default.LogChartMinorDifferenceInDayFormat;
                _logChartMinorDifferenceInHourFormat = ConfigProperties.Settings.Default.LogChartMinorDifferenceInHourFormat;
                _logChartMinorDifferenceInMinuteFormat = ConfigProperties.Settings.Default.LogChartMinorDifferenceInMinuteFormat;
                _logChartMinorDifferenceInSecondFormat = ConfigProperties.Settings.Default.LogChartMinorDifferenceInSecondFormat;
                _logChartMinorDifferenceInMillisecondFormat = ConfigProperties.Settings.Default.LogChartMinorDifferenceInMillisecondFormat;

            }
            else
            {
                // Year, month and day spans show only the date; the shorter spans below show the
                // time on one line and the date under it, split by the newline.
                _logChartMinorDifferenceInYearFormat = ConfigProperties.Settings.Default.LogChartDateFormat;
                _logChartMinorDifferenceInMonthFormat = ConfigProperties.Settings.Default.LogChartDateFormat;
                _logChartMinorDifferenceInDayFormat = ConfigProperties.Settings.Default.LogChartDateFormat;
                _logChartMinorDifferenceInHourFormat = ConfigProperties.Settings.Default.LogChartTimeFormat + "\n" + ConfigProperties.Settings.Default.LogChartDateFormat;
                _logChartMinorDifferenceInMinuteFormat = ConfigProperties.Settings.Default.LogChartTimeFormat + "\n" + ConfigProperties.Settings.Default.LogChartDateFormat;
                // Seconds are added to the configured time format here, and seconds with
                // milliseconds on the next line; for a time format "HH:mm" and a date format
                // "dd/MM", this gives "HH:mm:ss", a newline, then "dd/MM".
                _logChartMinorDifferenceInSecondFormat = UpdateTimeEntry(ConfigProperties.Settings.Default.LogChartTimeFormat, ":ss") + "\n" + ConfigProperties.Settings.Default.LogChartDateFormat;
                _logChartMinorDifferenceInMillisecondFormat = UpdateTimeEntry(ConfigProperties.Settings.Default.LogChartTimeFormat, ":ss.fff") + "\n" + ConfigProperties.Settings.Default.LogChartDateFormat;
            }
        }

        /// <summary>
        /// Inserts added before the " tt" AM/PM designator when it is present, or else appends it:
        /// "h:mm tt" with ":ss.fff" gives "h:mm:ss.fff tt", and "HH:mm" gives "HH:mm:ss.fff". Every
        /// " tt" in format gets the text, and format must not be null because Contains is called on
        /// it.
        /// </summary>
        private string UpdateTimeEntry(string format, string added)
        {
            // update the format string to add option i.e. ss, ss.fff...
            string result = format.Contains(" tt") ?
              format.Replace(" tt", added + " tt") :
              format + added;
            return result;
        }

        protected override string GetDateFormat(DifferenceIn diff)
        {
            // Differences not matched by a case below return null, just as in the major provider.
            string result = null;
            switch (diff)
            {
                case DifferenceIn.Millisecond:
                    result = _logChartMinorDifferenceInMillisecondFormat;
                    break;
                case DifferenceIn.Second:
                    result = _logChartMinorDifferenceInSecondFormat;
                    break;
                case DifferenceIn.Minute:
                    result = _logChartMinorDifferenceInMinuteFormat;
                    break;
                case DifferenceIn.Hour:
                    result = _logChartMinorDifferenceInHourFormat;
                    break;
                case DifferenceIn.Day:
                    result = _logChartMinorDifferenceInDayFormat;
                    break;
                case DifferenceIn.Month:
                    result = _logChartMinorDifferenceInMonthFormat;
                    break;
                case DifferenceIn.Year:
                    result = _logChartMinorDifferenceInYearFormat;
                    break;
            }
            return result;
        }
    }
}
