/*
 * Heat index and humidex by temperature and relative humidity, in hundredths of a degree, for the
 * converters that compute them from the logged dry bulb and humidity. The heat index is indexed by
 * whole degrees Farenheit and percent from its minimums (the regression of the US National Weather
 * Service, given in degrees Centigrade), the humidex by whole degrees Centigrade and percent (the
 * Canadian formula, from the vapour pressure of the air).
 */
using System;

namespace MIREVEX.HeatStressFamilyModule
{
    public class HeatLookupTables
    {
        public int MinHeatIndexTemp = 80;
        public int MaxHeatIndexTemp = 120;
        public int MinHeatIndexRelativeHumidity = 40;
        public int MinHumidexTemp = 20;
        public int MaxHumidexTemp = 45;
        public int MinHumidexRelativeHumidity = 0;

        public int[,] HeatIndex;
        public int[,] Humidex;

        public HeatLookupTables()
        {
            HeatIndex = new int[MaxHeatIndexTemp - MinHeatIndexTemp + 1, 100 - MinHeatIndexRelativeHumidity + 1];
            for (int t = MinHeatIndexTemp; t <= MaxHeatIndexTemp; t++)
            {
                for (int rh = MinHeatIndexRelativeHumidity; rh <= 100; rh++)
                {
                    double hi = -42.379 + 2.04901523 * t + 10.14333127 * rh - 0.22475541 * t * rh - 0.00683783 * t * t
                                - 0.05481717 * rh * rh + 0.00122874 * t * t * rh + 0.00085282 * t * rh * rh
                                - 0.00000199 * t * t * rh * rh;
                    HeatIndex[t - MinHeatIndexTemp, rh - MinHeatIndexRelativeHumidity] = (int)Math.Round((hi - 32.0) * 5.0 / 9.0 * 100.0);
                }
            }

            Humidex = new int[MaxHumidexTemp - MinHumidexTemp + 1, 100 - MinHumidexRelativeHumidity + 1];
            for (int t = MinHumidexTemp; t <= MaxHumidexTemp; t++)
            {
                for (int rh = MinHumidexRelativeHumidity; rh <= 100; rh++)
                {
                    double vapourPressure = 6.112 * Math.Pow(10.0, 7.5 * t / (237.7 + t)) * rh / 100.0;
                    double humidex = t + 0.5555 * (vapourPressure - 10.0);
                    Humidex[t - MinHumidexTemp, rh - MinHumidexRelativeHumidity] = (int)Math.Round(humidex * 100.0);
                }
            }
        }
    }
}
