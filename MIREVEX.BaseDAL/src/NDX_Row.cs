/*
 * Writes and reads one row as a run of column values in a binary stream. For each column,
 * WriteRowData writes an Int32 type code when the column is VARIANT, then a one-byte null marker,
 * then the value in that type's encoding, with a zero or empty placeholder standing in for null.
 * Reading needs SetReader first. LoadRowData then reads the marker and the column's Size bytes in
 * one go from the underlying stream into peekBuffer and converts them; strings and blobs read
 * their payload through the reader afterwards.
 */
using System;
using System.IO;
using System.Text;

namespace MIREVEX.BaseDAL
{
  public class NDX_Row
  {
    #region Private Data Members

    private const byte NULL_VALUE     = 255;
    private const byte NOT_NULL_VALUE = 0;

    protected Stream        _stream;
    protected IBinaryReader _reader;
    protected int           _rowPosition;

    /// <summary>
    /// Holds the null marker plus one value, so every column Size read into it must stay within
    /// MAX_BUFFER_SIZE.
    /// </summary>
    protected byte[] peekBuffer = new byte[MAX_BUFFER_SIZE + 1];

    public NDX_Row()
    {
    }

    #endregion Private Data Members

    #region Statics

    private static byte[] _nullBuffer    = {NULL_VALUE, NULL_VALUE };
    private static byte[] _notNullBuffer = {NULL_VALUE, NOT_NULL_VALUE };

    #endregion Statics

    #region Properties

    /// <summary>
    /// The marshalled size of the type that ACCUMULATOR maps to; peekBuffer is sized from it.
    /// </summary>
    private static readonly int MAX_BUFFER_SIZE = System.Runtime.InteropServices.Marshal.SizeOf(ALLELINDataTypeConverter.FindColumnType(ALLELIN_DataType.ACCUMULATOR));

    #endregion Properties

    #region Reading / Writing

    public string LoadString(IBinaryReader reader, int length)
    {
      return reader.LoadString(length);
    }

    public void WriteString(IBinaryWriter writer, string text)
    {
      writer.WriteString(text);
    }

    /// <summary>
    /// columns and data are matched by position, so data needs at least columns.Length entries.
    /// Each case unboxes obj to its exact type. A value whose runtime type differs from the column
    /// type, such as an int in an INT64 column, throws InvalidCastException.
    /// </summary>
    public void WriteRowData(IBinaryWriter indexWriter, NDX_Column[] columns, object[] data)
    {
      for (int ndx = 0; ndx < columns.Length; ++ndx)
      {
        NDX_Column col       = columns[ndx];
        object     obj       = data[ndx];
        Type       objType   = null;

        if(obj != null)
        {
          // objType is taken before the Ticks conversion. A DateTime in a VARIANT column therefore
          // still gets the DATETIME code, while its value is written as an Int64.
          objType = obj.GetType();

          // minor conversion to allow serialization
          if(objType == typeof(DateTime))
            obj = ((DateTime)obj).Ticks;
          else if(objType == typeof(TimeSpan))
            obj = ((TimeSpan)obj).Ticks;
        }

        ALLELIN_DataType type    = col.Type;
        bool         useVar  = type == ALLELIN_DataType.VARIANT;

        if (useVar == true)
        {
          // A null VARIANT is written as INT32 with value 0 and the null marker set.
          type = (obj == null || obj == System.DBNull.Value) ? ALLELIN_DataType.INT32 : ALLELINDataTypeConverter.ConvertTypeToDataType(objType);
          indexWriter.Write((Int32) type);
        }

        byte[]       converted = null;
        bool         isNull    = obj == System.DBNull.Value || obj == null;

        // The bool takes one byte, 1 for null, which ReadValueWithNullChecking tests.
        indexWriter.Write(isNull);

        switch(type)
        {
          case ALLELIN_DataType.INT8:
            if (isNull == true)
              obj = (byte) 0;
            
            indexWriter.Write((byte) obj);
            break;

          case ALLELIN_DataType.INT16:
            if (isNull == true)
              obj = (Int16) 0;

            converted = BitConverter.GetBytes((Int16)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.UINT16:
            if (isNull == true)
              obj = (UInt16) 0;

            converted = BitConverter.GetBytes((UInt16)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.INT32:
            if (isNull == true)
              obj = (Int32) 0;

            converted = BitConverter.GetBytes((Int32)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.UINT32:
            if (isNull == true)
              obj = (UInt32) 0;

            converted = BitConverter.GetBytes((UInt32)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.INT64:
            if (isNull == true)
              obj = (Int64) 0;
            
            converted = BitConverter.GetBytes((Int64)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.UINT64:
            if (isNull == true)
              obj = (UInt64) 0;

            converted = BitConverter.GetBytes((UInt64)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.DOUBLE:
            if (isNull == true)
              obj = (Double) 0;

            converted = BitConverter.GetBytes((Double)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.DATETIME:
            if (isNull == true)
              obj = (Int64) 0;

            converted = BitConverter.GetBytes((Int64)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.TIMESPAN:
            if (isNull == true)
            obj = (Int64)0;

            converted = BitConverter.GetBytes((Int64) obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.STRING:
            if (isNull == true)
              obj = String.Empty;

            // calc and write converted bytes
            converted = Encoding.UTF8.GetBytes((string)obj);
            // Goes through the writer's WriteString. Depending on the writer, the text is either
            // inlined with its length or handled by the writer's NDX_DataReader.
            WriteString(indexWriter, (string)obj);
            break;

          case ALLELIN_DataType.BOOLEAN:
            if (isNull == true)
              obj = false;

            // This is a single byte.
            converted = BitConverter.GetBytes((Boolean)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.ACCUMULATOR:
            if (isNull == true)
              obj = new decimal(0);

            converted = DecimalTypeExtensions.GetBytes((decimal)obj);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.GUID:
            if(isNull == true)
            obj = Guid.Empty;

            // This is always 16 bytes.
            converted = ((Guid)obj).ToByteArray();
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.BLOB:
            if (isNull == true)
              obj = new byte[0];

            converted = (byte[]) obj;
            // The length prefix comes first; it is the same Int32 that ConvertBuffer peeks before
            // fetching the bytes.
            indexWriter.Write(converted.Length);
            indexWriter.Write(converted);
            break;

          case ALLELIN_DataType.STREAM:
            if (isNull == true)
              obj = (Int64) (0);

            converted = BitConverter.GetBytes((Int64)obj);
            indexWriter.Write(converted);
            break;

          default:
            // By the time this throws, earlier columns and this column's type code and null marker
            // are already written.
            throw new System.Exception("Unknown type found");
        }
      }
    }
    #endregion Reading / Writing

    #region Data Caching

    /// <summary>
    /// A null reader detaches the row. Otherwise reads go both through the reader and directly to
    /// its BaseStream, which therefore share one position.
    /// </summary>
    public void SetReader(IBinaryReader reader)
    {
      _reader = null;
      _stream = null;

      if(reader != null)
      {
        _reader      = reader;
        _stream      = reader.BaseStream;
        _rowPosition = 0;
      }
    }

    /// <summary>
    /// For a VARIANT column, the type code is read first and the size comes from the converter
    /// instead of the column. data must hold at least columns.Length entries.
    /// </summary>
    public void LoadRowData(NDX_Column[] columns, object[] data)
    {
      int colCount = columns.Length;

      for(int ndx = 0; ndx < colCount; ++ndx)
      {
        NDX_Column cachedCol = columns[ndx];

        ALLELIN_DataType dataType   = cachedCol.ColumnType;
        int          dataLength = cachedCol.Size;

        if(dataType == ALLELIN_DataType.VARIANT)
        {
          dataType   = (ALLELIN_DataType) _reader.ReadInt32();
          dataLength = ALLELINDataTypeConverter.FindColumnSize(dataType);
        }

        data[ndx] = ReadValueWithNullChecking(dataType, dataLength);
      }
    }
    #endregion Data Caching

    #region Data Conversions

    private object ReadValueWithNullChecking(ALLELIN_DataType type, int len)
    {
      // Null values were written with placeholders of the same size, so reading len + 1 bytes
      // keeps the stream aligned even when the result is DBNull. A null blob was written with
      // length 0, so skipping its payload loses nothing.
      _stream.Read(peekBuffer, 0, len+1);

      bool isNull = peekBuffer[0] == 1;
      object converted = isNull ? System.DBNull.Value : ConvertBuffer(type, 1, len);

      return converted;
    }

    /// <summary>
    /// ReadValueWithNullChecking passes a start of 1 to skip the marker byte.
    /// </summary>
    protected object ConvertBuffer(ALLELIN_DataType type, int start, int len)
    {
      object obj = null;

      switch(type)
      {
        case ALLELIN_DataType.INT8:
          obj = peekBuffer[start];
          break;

        case ALLELIN_DataType.INT16:
          obj = BitConverter.ToInt16(peekBuffer, start);
          break;

        case ALLELIN_DataType.UINT16:
          obj = BitConverter.ToUInt16(peekBuffer, start);
          break;

        case ALLELIN_DataType.INT32:
          obj = BitConverter.ToInt32(peekBuffer, start);
          break;

        case ALLELIN_DataType.UINT32:
          obj = BitConverter.ToUInt32(peekBuffer, start);
          break;

        case ALLELIN_DataType.INT64:
          obj = BitConverter.ToInt64(peekBuffer, start);
          break;

        case ALLELIN_DataType.UINT64:
          obj = BitConverter.ToUInt64(peekBuffer, start);
          break;

        case ALLELIN_DataType.DOUBLE:
          obj = BitConverter.ToDouble(peekBuffer, start);
          break;

        case ALLELIN_DataType.DATETIME:
          // The Int64 is the tick count that WriteRowData stored.
          obj = new DateTime(BitConverter.ToInt64(peekBuffer, start));
          break;

        case ALLELIN_DataType.TIMESPAN:
          obj = new TimeSpan(BitConverter.ToInt64(peekBuffer, start));
          break;

        case ALLELIN_DataType.BOOLEAN:
          obj = BitConverter.ToBoolean(peekBuffer, start);
          break;

        case ALLELIN_DataType.ACCUMULATOR:
          obj = DecimalTypeExtensions.ToDecimal(peekBuffer, start);
          break;

        case ALLELIN_DataType.GUID:
          // new Guid(byte[]) needs exactly 16 bytes, so the size used for GUID must be 16.
          byte[] guidBuff = new byte[len];
          Buffer.BlockCopy(this.peekBuffer, start, guidBuff, 0, len);
          obj = new Guid(guidBuff);
          break;

        case ALLELIN_DataType.STRING:
          // The peeked bytes hold the Int32 length, so the size used for STRING must be at least
          // 4; the text itself is then read through the reader.
          len = BitConverter.ToInt32(peekBuffer, start);
          obj = LoadString(_reader, len);
          break;

        case ALLELIN_DataType.BLOB:
          int length = BitConverter.ToInt32(peekBuffer, start);
          // As with strings, the length is peeked and the bytes come through the reader.
          obj = _reader.ReadBytes((int) length);
          break;

        case ALLELIN_DataType.STREAM:
          // STREAM values come back as the raw Int64, not as a stream.
          obj = BitConverter.ToInt64(peekBuffer, start);
          break;

        default:
          throw new System.Exception("Unknown type found");
      }

      return obj;
    }
    #endregion Data Conversions

  }
}
