/*
 * The session parameters that the heat-stress converters store, by the parameter IDs that the
 * parameter tables and the general data panel name them with.
 */
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.HeatStressFamilyModule
{
    public enum HeatStressParameters
    {
        LoggingIntervalSec = ParameterIDs.LogRate,
        TypeOfHeatMeasure = ParameterIDs.HeatIndexOn,
        WindSpeedLogging = ParameterIDs.AirVelocitySensorInstalled
    }
}
