// Stand-in for the EVM module (environmental monitors), which is not among MIREVEX's parts: the module manager asks it how an
// EVM measurement of an old table export (.Q3F) is scaled. With no EVM module there is no list of EVM measurements, so every
// measurement keeps the scale factor and digits the caller starts from (the value as stored); no module opens EVM sessions.
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.EVMModule
{
    public static class EVMHelper
    {
        public static void FindMeasurementInfo(MeasurementIDs measID, ref int scaleFactor, ref int sigDigits)
        {
        }
    }
}
