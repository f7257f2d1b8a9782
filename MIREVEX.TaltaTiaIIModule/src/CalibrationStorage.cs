/*
 * One calibration line of a TaltaTia II report: the calibration temperature (degrees Centigrade)
 * and its time.
 */
using System;

namespace MIREVEX.TaltaTiaIIModule
{
    public class CalibrationStorage
    {
        public double CalValue { get; set; }
        public DateTime CalTime { get; set; }
    }
}
