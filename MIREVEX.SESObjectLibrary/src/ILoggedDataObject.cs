namespace MIREVEX.SESObjectLibrary
{
    /// <summary>
    /// A block of logged samples. The parsers keep these apart from the other records: each goes, as
    /// its raw bytes, into the log store of its study, and LoggedDataCollection reads them back.
    /// </summary>
    public interface ILoggedDataObject
    {
        int StudyTag { get; }

        /// <summary>
        /// The type code the block is stored under.
        /// </summary>
        int ObjectType { get; }

        ushort[] Data { get; }

        /// <summary>
        /// The number of logged quantities per record.
        /// </summary>
        int PacketSize { get; }

        /// <summary>
        /// The block's sequence number, counting 0 to 255 and round again.
        /// </summary>
        byte StreamOffset { get; }

        /// <summary>
        /// True when the block carries the sequence number that position expects; position then moves
        /// on to the next one, whatever the result.
        /// </summary>
        bool ValidateStreamPosition(ref uint position);
    }
}
