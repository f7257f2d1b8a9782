/*
 * Writes inline strings as an Int32 byte count plus UTF-8 bytes, the layout
 * NDXBinaryReader.LoadInlineString reads, and hands WriteString to the NDX_DataReader.
 */
using System.IO;
using System.Text;

namespace MIREVEX.BaseDAL
{
  /// <summary>
  /// minor wrapper for BinaryWriter.
  /// </summary>
  public class NDXBinaryWriter : BinaryWriter, IBinaryWriter
  {
    NDX_DataReader _reader;

    public NDXBinaryWriter(Stream stream, NDX_DataReader dataReader)
      : base(stream)
    {
      _reader = dataReader;
    }

    public void WriteString(string text)
    {
      _reader.WriteString(text);
    }

    public void WriteInlineString(string text)
    {
      byte[] data = Encoding.UTF8.GetBytes(@text);
      this.Write(data.Length);
      this.Write(data);
    }
  }
}
