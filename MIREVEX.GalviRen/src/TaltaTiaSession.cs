/*
 * The header of a session in the memory of a heat-stress monitor, read with
 * TaltaTiaHelper.CopyBytesToStructure: the session's number, start and stop, logging interval, which
 * sensor bars and extra readings it logged (SensorBarStatus), the addresses of the next session and of
 * its logged records, and each reading's maximum with its time. Each log record holds an HSLog for
 * every valid bar, then an HSInt when the wind sensor was logged.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.GalviRen
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public class TaltaTiaSession
    {
        public ushort SessionID;
        public HSTime StartTime;
        public HSTime StopTime;
        public HSWord LoggingIntervalSeconds;
        public byte SensorBars;
        public HSAddress AddressNextSession;
        public HSAddress AddressStartLoggedData;
        public HSAddress AddressEndLoggedData;

        public HSValue ValueWetBulb1;
        public HSValue ValueWetBulb2;
        public HSValue ValueWetBulb3;
        public HSValue ValueDryBulb1;
        public HSValue ValueDryBulb2;
        public HSValue ValueDryBulb3;
        public HSValue ValueGlobe1;
        public HSValue ValueGlobe2;
        public HSValue ValueGlobe3;
        public HSValue ValueWBGTIn1;
        public HSValue ValueWBGTIn2;
        public HSValue ValueWBGTIn3;
        public HSValue ValueWBGTInISO;
        public HSValue ValueWBGTOut1;
        public HSValue ValueWBGTOut2;
        public HSValue ValueWBGTOut3;
        public HSValue ValueWBGTOutISO;
        public HSValue ValueWBGTCustom1;
        public HSValue ValueWBGTCustom2;
        public HSValue ValueWBGTCustom3;
        public HSValue ValueWBGTCustomISO;
        public HSValue ValueHumidity1;
        public HSValue ValueHumidity2;
        public HSValue ValueHumidity3;
        public HSValue ValueHeatIndex1;
        public HSValue ValueHeatIndex2;
        public HSValue ValueHeatIndex3;
        public HSValue ValueWindSpeed;

        /// <summary>
        /// True when the bar (0 to 2) was logged.
        /// </summary>
        public bool IsSensorBarValid(int bar)
        {
            return (SensorBars & (1 << bar)) != 0;
        }

        /// <summary>
        /// True when the heat index was computed (else the humidex).
        /// </summary>
        public bool IsHeatIndex()
        {
            return (SensorBars & (int)SensorBarStatus.HeatIndex) != 0;
        }

        public bool IsWindSpeedValid()
        {
            return (SensorBars & (int)SensorBarStatus.WindSensor) != 0;
        }
    }
}
