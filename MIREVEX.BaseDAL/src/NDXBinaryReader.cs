/*
 * Reads strings in two ways. Inline strings are an Int32 byte count plus UTF-8 bytes taken from
 * this stream, while LoadString reads only the count here and asks the NDX_DataReader for the
 * text. Static helpers copy between streams and files in 4096-byte chunks.
 */
using System;
using System.IO;
using System.Text;

namespace MIREVEX.BaseDAL
{
  /// <summary>
  /// minor wrapper for BinaryReader.
  /// </summary>
  public class NDXBinaryReader : BinaryReader, IBinaryReader
  {
    NDX_DataReader _reader;

    public NDXBinaryReader(Stream stream, NDX_DataReader dataReader )
      : base(stream)
    {
      _reader = dataReader;
    }

    public string LoadString()
    {
      int length = this.ReadInt32();

      return _reader.LoadString(length);
    }

    public string LoadInlineString()
    {
      int length = this.ReadInt32();

      string text = LoadInlineString(length);
      return text;
    }

    public string LoadString(int length)
    {
      return _reader.LoadString(length);
    }

    public string LoadInlineString(int length)
    {
      byte[] data = this.ReadBytes(length);
      string text = Encoding.UTF8.GetString(data, 0, length);
      return text;
    }

    public static void CopyStreamToStream(Stream inputStream, Stream outputStream, long length)
    {
      byte[] buffer = new byte[4096L];

      // Stops after length bytes or when the input returns nothing more, so a shorter input copies
      // just what it has. A length of 10000 copies 4096, 4096 and then 1808 bytes.
      while (length > 0)
      {
        int retLength = (int) Math.Min(length, 4096L);
        retLength = inputStream.Read(buffer, 0, retLength);
        if (retLength <= 0)
          break;
        outputStream.Write(buffer, 0, retLength);
        length -= retLength;
      }
    }

    public static void CopyFileToStream(string fileName, Stream outputStream)
    {
      using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
      {
        long length = fileStream.Length;
        CopyStreamToStream(fileStream, outputStream, length);
      }
    }

    public static void CopyStreamToFile(Stream inputStream, string fileName, int length)
    {
      // FileMode.Create overwrites any existing file of that name.
      using (FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
      {
        CopyStreamToStream(inputStream, fileStream, length);
      }
    }
  }
}
