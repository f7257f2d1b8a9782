/*
 * Where an instrument stands in a download, clear or clock run (shown by name in the lists).
 */
namespace MIREVEX.NoiseProModule
{
    public enum DeviceMgmtStatusType
    {
        Pending,
        Working,
        Successfull,
        Error
    }
}
