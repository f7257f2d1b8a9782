namespace MIREVEX.BaseDAL
{
    /// <summary>
    /// NDX file content types
    /// </summary>
    public enum NDXFileType : byte
    {
        /// <summary>
        /// File contains only Raw Recording Data
        /// </summary>
        Recording = 0,

        /// <summary>
        /// File containsonly Metadata
        /// </summary>
        Metadata = 1,

        /// <summary>
        /// File contains both recording and Metadata
        /// </summary>
        Combined = 2
    };

    /// <summary>
    /// Database data types
    /// </summary>
    public enum ALLELIN_DataType
    {
        VARIANT = 0,
        INT8,
        INT16,
        INT32,
        INT64,
        DOUBLE,
        DATETIME,
        STRING,
        BOOLEAN,
        BLOB,
        STREAM,
        UINT16,
        UINT32,
        UINT64,
        TIMESPAN,
        ACCUMULATOR,
        GUID
    };
}
