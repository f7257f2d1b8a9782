/*
 * Formats a timestamp as a label: time only (HH:mm:ss) when spansDays is false, and the culture's
 * general date and time pattern when true; Coordinate is left for callers to set.
 */
using System;

namespace MIREVEX.SoundProModule
{
    public class TimeNameStorage
    {
        public string Text
        {
            get; 
            set;
        }
        public double Coordinate
        {
            get;
            set;
        }

        public TimeNameStorage(DateTime date, bool spansDays)
        {
            if (!spansDays)
            {
                Text = date.ToString("HH:mm:ss");
            }
            else
            {
                Text = date.ToString("G");
            }
        }

    }
}
