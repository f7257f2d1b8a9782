/*
 * Writes strings as an Int32 byte count followed by the UTF-8 bytes, the layout
 * ALLELINBinaryReader reads back.
 */
using System.IO;
using System.Text;

namespace MIREVEX.BaseDAL
{
  /// <summary>
  /// minor wrapper for BinaryWriter.
  /// </summary>
  public class ALLELINBinaryWriter : BinaryWriter, IBinaryWriter
  {
    public ALLELINBinaryWriter(Stream output)
      : base(output)
    {
    }

    public void WriteString(string text)
    {
      WriteInlineString(text);
    }

    public void WriteInlineString(string text)
    {
      byte[] data = Encoding.UTF8.GetBytes(@text);
      // The count is in bytes, not characters: "é" writes a count of 2.
      this.Write(data.Length);
      this.Write(data);
    }
  }
}
