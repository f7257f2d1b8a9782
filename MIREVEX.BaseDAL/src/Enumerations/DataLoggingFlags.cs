namespace MIREVEX.BaseDAL.Enumerations
{
    /// <summary>
    /// The logged data flags
    /// </summary>
    public enum DataLoggingFlags
    {
        DLF_DATA_NONE = 0x0,
        DLF_DATA_ERASED = 0x1,
        DLF_OVERLOAD = 0x2,
        DLF_OVERRANGE = 0x4,
        DLF_UNDERRANGE = 0x8
    }
}
