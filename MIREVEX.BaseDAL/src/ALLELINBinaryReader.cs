/*
 * Reads strings stored as an Int32 byte count followed by that many UTF-8 bytes. The parameterless
 * overloads read the count from the stream first; the overloads taking a length expect the caller
 * to have read it already.
 */
using System.IO;
using System.Text;

namespace MIREVEX.BaseDAL
{
  /// <summary>
  /// minor wrapper for BinaryReader.
  /// </summary>
  public class ALLELINBinaryReader : BinaryReader, IBinaryReader
  {
    public ALLELINBinaryReader(Stream input) : base (input)
    {}

    public string LoadString()
    {
      int length = this.ReadInt32();

      return LoadInlineString(length);
    }

    public string LoadInlineString()
    {
      int length = this.ReadInt32();

      return LoadInlineString(length);
    }

    public string LoadString(int len)
    {
      return LoadInlineString(len);
    }

    public string LoadInlineString(int len)
    {
      byte[] data = this.ReadBytes(len);
      string text = Encoding.UTF8.GetString(data, 0, len);
      return text;
    }
  }
}
