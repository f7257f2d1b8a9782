/*
 * One logged record of a heat-stress monitor, in stored units: for each of the three sensor bars
 * whether it is valid and its readings, the WBGT values of the bars and of their ISO average (index
 * 3), and the wind speed.
 */
using System;

namespace MIREVEX.HeatStressFamilyModule
{
    public class HeatStressLogValue
    {
        public DateTime TimeStamp;
        public bool[] SensorValid = new bool[3];
        public int[] WetBulb = new int[3];
        public int[] DryBulb = new int[3];
        public int[] Globe = new int[3];
        public int[] Humidity = new int[3];
        public int[] HeatIndex = new int[3];
        public int[] WBGTIn = new int[4];
        public int[] WBGTOut = new int[4];
        public int[] WBGTCustom = new int[4];
        public int WindSpeed;
    }
}
