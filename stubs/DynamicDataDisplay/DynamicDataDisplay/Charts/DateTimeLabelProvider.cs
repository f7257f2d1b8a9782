// Stand-in for the third-party chart library DynamicDataDisplay (see Plotter.cs): labels of a time axis. The format
// of the labels depends on how far apart the ticks are (DifferenceIn): GetDateFormat gives it, and derived providers
// give their own formats. MajorDateTimeLabelProvider labels the second row of a time axis, which marks where the
// next larger unit (e.g. the day under hourly ticks) changes.
using System;

namespace Microsoft.Research.DynamicDataDisplay.Charts
{
    public enum DifferenceIn
    {
        Millisecond,
        Second,
        Minute,
        Hour,
        Day,
        Month,
        Year
    }

    public class DateTimeLabelProvider : LabelProviderBase<DateTime>
    {
        /// <summary>The format of labels for ticks that are diff apart; a null format gives the general date and time.</summary>
        protected virtual string GetDateFormat(DifferenceIn diff)
        {
            switch (diff)
            {
                case DifferenceIn.Year:
                    return "yyyy";
                case DifferenceIn.Month:
                    return "MMM yyyy";
                case DifferenceIn.Day:
                    return "d";
                case DifferenceIn.Hour:
                case DifferenceIn.Minute:
                    return "HH:mm";
                case DifferenceIn.Second:
                    return "HH:mm:ss";
                default:
                    return "HH:mm:ss.fff";
            }
        }

        internal override string GetText(DateTime[] ticks, int index)
        {
            return ticks[index].ToString(GetDateFormat(GetDifference(ticks)));
        }

        /// <summary>The unit of the distance between the first two ticks: ticks 6 hours apart give Hour.</summary>
        internal static DifferenceIn GetDifference(DateTime[] ticks)
        {
            TimeSpan step = ticks.Length > 1 ? ticks[1] - ticks[0] : TimeSpan.Zero;
            if (step >= TimeSpan.FromDays(365)) return DifferenceIn.Year;
            if (step >= TimeSpan.FromDays(28)) return DifferenceIn.Month;
            if (step >= TimeSpan.FromDays(1)) return DifferenceIn.Day;
            if (step >= TimeSpan.FromHours(1)) return DifferenceIn.Hour;
            if (step >= TimeSpan.FromMinutes(1)) return DifferenceIn.Minute;
            if (step >= TimeSpan.FromSeconds(1)) return DifferenceIn.Second;
            return DifferenceIn.Millisecond;
        }

        /// <summary>The time cut down to the start of its unit: 14:35 cut to Hour is 14:00.</summary>
        internal static DateTime Truncate(DateTime time, DifferenceIn unit)
        {
            switch (unit)
            {
                case DifferenceIn.Year:
                    return new DateTime(time.Year, 1, 1);
                case DifferenceIn.Month:
                    return new DateTime(time.Year, time.Month, 1);
                case DifferenceIn.Day:
                    return time.Date;
                case DifferenceIn.Hour:
                    return time.Date.AddHours(time.Hour);
                case DifferenceIn.Minute:
                    return time.Date.AddHours(time.Hour).AddMinutes(time.Minute);
                case DifferenceIn.Second:
                    return time.AddTicks(-(time.Ticks % TimeSpan.TicksPerSecond));
                default:
                    return time;
            }
        }
    }

    public class MajorDateTimeLabelProvider : DateTimeLabelProvider
    {
        /// <summary>The format of the second-row labels when the ticks are diff apart.</summary>
        protected override string GetDateFormat(DifferenceIn diff)
        {
            switch (diff)
            {
                case DifferenceIn.Year:
                case DifferenceIn.Month:
                    return "yyyy";
                case DifferenceIn.Day:
                    return "MMMM yyyy";
                default:
                    return "d";
            }
        }
    }

    /// <summary>Ticks at round times (a whole number of a step from 1 ms to 10 years) over the range.</summary>
    internal sealed class DateTimeTicksProvider : ITicksProvider<DateTime>
    {
        private static readonly TimeSpan[] Steps =
        {
            TimeSpan.FromMilliseconds(1), TimeSpan.FromMilliseconds(2), TimeSpan.FromMilliseconds(5),
            TimeSpan.FromMilliseconds(10), TimeSpan.FromMilliseconds(20), TimeSpan.FromMilliseconds(50),
            TimeSpan.FromMilliseconds(100), TimeSpan.FromMilliseconds(200), TimeSpan.FromMilliseconds(500),
            TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(10),
            TimeSpan.FromSeconds(15), TimeSpan.FromSeconds(30), TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(2),
            TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(10), TimeSpan.FromMinutes(15), TimeSpan.FromMinutes(30),
            TimeSpan.FromHours(1), TimeSpan.FromHours(2), TimeSpan.FromHours(3), TimeSpan.FromHours(6),
            TimeSpan.FromHours(12), TimeSpan.FromDays(1), TimeSpan.FromDays(2), TimeSpan.FromDays(7),
            TimeSpan.FromDays(14), TimeSpan.FromDays(30), TimeSpan.FromDays(91), TimeSpan.FromDays(182),
            TimeSpan.FromDays(365), TimeSpan.FromDays(730), TimeSpan.FromDays(1826), TimeSpan.FromDays(3652)
        };

        public DateTime[] GetTicks(DateTime min, DateTime max, int count)
        {
            if (max <= min)
            {
                return new[] { min };
            }
            long wanted = (max - min).Ticks / count;
            long step = Steps[Steps.Length - 1].Ticks;
            foreach (TimeSpan candidate in Steps)
            {
                if (candidate.Ticks >= wanted)
                {
                    step = candidate.Ticks;
                    break;
                }
            }
            long first = (min.Ticks + step - 1) / step;
            long last = max.Ticks / step;
            DateTime[] ticks = new DateTime[Math.Max(0, last - first + 1)];
            for (long i = first; i <= last; i++)
            {
                ticks[i - first] = new DateTime(i * step);
            }
            return ticks;
        }
    }
}
