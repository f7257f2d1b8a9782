/*
 * One sampled line of a TaltaTia II report: its time, the ear, mold and oral temperatures (degrees
 * Centigrade, TaltaTiaIIHelper.InvalidTemperature where missing) and the length of its alarm text (0:
 * no alarm).
 */
using System;

namespace MIREVEX.TaltaTiaIIModule
{
    public class DataRecord
    {
        public DateTime EventTime { get; set; }
        public double EarTemp { get; set; }
        public double MoldTemp { get; set; }
        public double OralTemp { get; set; }
        public int Alarm { get; set; }
    }
}
