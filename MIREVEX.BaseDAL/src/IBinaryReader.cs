/*
 * Abstracts the binary reads that file loaders use: signed and unsigned integers of each width,
 * booleans, byte blocks, two string forms with and without a length, and the underlying stream.
 * The interface is disposable.
 */
using System.IO;

namespace MIREVEX.BaseDAL
{
    /// <summary>
    /// Interface for binary file reader
    /// </summary>
    public interface IBinaryReader : System.IDisposable
    {
        void Close();
        Stream BaseStream { get; }

        bool ReadBoolean();

        short ReadInt16();

        ushort ReadUInt16();

        int ReadInt32();

        uint ReadUInt32();

        long ReadInt64();

        ulong ReadUInt64();

        byte[] ReadBytes(int count);

        /// <summary>
        /// Fills part of a buffer that the caller supplies and returns an int, whereas ReadBytes
        /// returns its own array.
        /// </summary>
        int Read(byte[] buffer, int offset, int count);

        string LoadString();

        string LoadString(int length);

        string LoadInlineString();

        string LoadInlineString(int len);
    }
}
