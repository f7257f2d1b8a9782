/*
 * Abstracts the binary writes that file savers use: one Write overload per primitive width, byte
 * blocks, two string forms and the underlying stream. The interface is disposable.
 */
using System.IO;

namespace MIREVEX.BaseDAL
{
    /// <summary>
    /// Interface for binary file write operations
    /// </summary>
    public interface IBinaryWriter : System.IDisposable
    {
        void Close();
        Stream BaseStream { get; }

        void Write(bool data);

        void Write(byte data);

        void Write(short data);

        void Write(ushort data);

        void Write(int data);

        void Write(uint data);

        void Write(long data);

        void Write(ulong data);

        void Write(byte[] bytes);

        /// <summary>
        /// Writes count bytes of the array starting at offset, the same argument shape as the
        /// reader's Read.
        /// </summary>
        void Write(byte[] bytes, int offset, int count);

        void WriteString(string text);

        void WriteInlineString(string text);
    }
}
