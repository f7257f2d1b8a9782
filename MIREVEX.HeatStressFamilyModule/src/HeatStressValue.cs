/*
 * The summary of one heat-stress measurement over a session: maximum and minimum with their times,
 * and the average, in stored units. A value that was never found keeps the instruments' invalid
 * value, so that it is not stored.
 */
using System;

namespace MIREVEX.HeatStressFamilyModule
{
    public class HeatStressValue
    {
        /// <summary>
        /// The instruments' invalid value.
        /// </summary>
        public const int InvalidValue = 64536;

        public int Max = InvalidValue;
        public DateTime MaxTime;
        public int Min = InvalidValue;
        public DateTime MinTime;
        public int Average = InvalidValue;

        public HeatStressValue()
        {
        }

        /// <summary>
        /// A value of which only the maximum and its time are known.
        /// </summary>
        public HeatStressValue(int max, DateTime maxTime)
        {
            Max = max;
            MaxTime = maxTime;
        }
    }
}
