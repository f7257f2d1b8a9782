namespace MIREVEX.BaseDAL
{
    /// <summary>
    /// The logging data type.
    /// </summary>
    public enum LoggingDataType
    {
        INT16 = 0,

        INT32
    }
}
