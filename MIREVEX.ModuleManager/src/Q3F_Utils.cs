/*
 * Reads the binary pieces of a Q3F data file: a fixed 512-byte header, plus index and column
 * descriptions built from length-prefixed UTF-8 strings, fixed-width integers and booleans, all
 * read through an IBinaryReader. Index and column descriptions are read in stream order by their
 * Load methods, which share Q3F_Utils.LoadString for every string. Q3F_Header.LoadHeader also
 * copies the file's format version into the static Q3F_Row.Version, a single value shared by the
 * whole process rather than held per file.
 */
using System;
using System.Text;

using MIREVEX.BaseDAL;

namespace MIREVEX.ModuleManager
{

  //=============================================================================================
  // Utility functions [Q3F builder and BASE Data Module Version]
  //---------------------------------------------------------------------------------------------
  //
  internal class Q3F_Utils
  {
    /// <summary>
    /// Reads a 4-byte length prefix and then that many bytes as a UTF-8 string; a prefix of 0 gives
    /// an empty string.
    /// </summary>
    internal static String LoadString(IBinaryReader reader)
    {
      int len = reader.ReadInt32();
      return LoadString(reader, len);
    }

    internal static String LoadString(IBinaryReader reader, int len)
    {
      System.IO.Stream stream = reader.BaseStream;
      // Rejects a negative length, or one longer than the bytes left in the stream, so a damaged
      // prefix fails with InvalidDataException before any bytes are read; for example, a length of
      // 10 with 6 bytes left throws.
      if (len < 0 || len > stream.Length - stream.Position)
        throw new System.IO.InvalidDataException(string.Format("Invalid string length {0} in data file.", len));

      byte[] ba = reader.ReadBytes(len);
      return Encoding.UTF8.GetString(ba, 0, ba.Length);
    }
  }





  //=============================================================================================
  // Internal Header Structure Class
  //---------------------------------------------------------------------------------------------
  //
  internal class Q3F_Header
  {
    private const long HEADER_POSITION = 0;
    /// <summary>
    /// The header always takes the first 512 bytes of the file; the fields decoded below fill only
    /// the start of it.
    /// </summary>
    private const int HEADER_SIZE = 512;


    public static readonly int VERSION_1 = 0x00000100; // 1st version of the file format.
    public static readonly int VERSION = 0x00000101; 
    private static readonly int MAGIC_NUMBER = 0x0BADBEEF;

    public int Version = -1;
    public DateTime BackupDate = DateTime.MinValue;
    public String CultureName = String.Empty;
    public int MagicNumber = -1;
    public int SchemaVersion = -1;
    public int SessionID;
    public int DeviceFamilyID = -1;
    public int TableCount;

    public Q3F_Header()
    {
    }


    public int HeaderSize { get { return HEADER_SIZE; } }



    /// <summary>
    /// True only when the magic number matches and the version is one of the two accepted values,
    /// 0x100 or 0x101; LoadHeader sets MagicNumber to -1 on any read failure, so a broken header
    /// reports false.
    /// </summary>
    public bool IsValid
    {
      get
      {
        return
          MagicNumber == MAGIC_NUMBER &&
          Version >= VERSION_1 && Version <= VERSION;
      }
    }


    public void LoadHeader(IBinaryReader reader)
    {
      // A null reader leaves every field at its default, so IsValid stays false.
      if (reader == null)
        return;

      byte[] ba = new byte[HEADER_SIZE];
      try
      {
        reader.BaseStream.Seek(HEADER_POSITION, System.IO.SeekOrigin.Begin);
        // The whole header is read into one buffer and then decoded at increasing offsets: magic
        // 0, version 4, backup date as ticks 8, schema version 16, session 20, device family 24,
        // table count 28, culture-name length 32, and the ASCII culture name from offset 36.
        reader.Read(ba, 0, HEADER_SIZE);

        int dataPos = 0;

        MagicNumber = BitConverter.ToInt32(ba, dataPos);
        dataPos += System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32));

        Version = BitConverter.ToInt32(ba, dataPos);
        dataPos += System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32));

        long backupDate = BitConverter.ToInt64(ba, dataPos);
        dataPos += System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int64));
        // A DateTime built from ticks has unspecified kind, and ToLocalTime treats that as UTC
        // when it converts.
        BackupDate = new DateTime(backupDate).ToLocalTime();

        SchemaVersion = BitConverter.ToInt32(ba, dataPos);
        dataPos += System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32));

        SessionID = BitConverter.ToInt32(ba, dataPos);
        dataPos += System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32));

        DeviceFamilyID = BitConverter.ToInt32(ba, dataPos);
        dataPos += System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32));

        TableCount = BitConverter.ToInt32(ba, dataPos);
        dataPos += System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32));

        int strLen = BitConverter.ToInt32(ba, dataPos);
        dataPos += System.Runtime.InteropServices.Marshal.SizeOf(typeof(Int32));

        // The length read at offset 32 is not checked here; a value that runs past the 512-byte
        // buffer throws inside the try and is handled by the catch.
        CultureName = Encoding.ASCII.GetString(ba, dataPos, strLen);
      }
      catch
      {
        // Any failure while seeking or decoding marks the header invalid through MagicNumber;
        // fields decoded before the failure keep their values, and Q3F_Row.Version is not updated.
        MagicNumber = -1;
        return;
      }

      Q3F_Row.Version = this.Version;
    }
  }





  //=============================================================================================
  // Internal Index Structure Class
  //---------------------------------------------------------------------------------------------
  //
  public class Q3F_Index
  {
    public String Name = null;
    public String Keys = null;
    public String Description = null;
    public bool IsUnique;

    /// <summary>
    /// Returns a fresh, empty index; nothing is copied from this instance.
    /// </summary>
    public Q3F_Index BuildIndex()
    {
      return new Q3F_Index();
    }



    /// <summary>
    /// Fields are read in stream order: Name, Description, Keys, then a one-byte flag; reordering
    /// these lines would misread every later field.
    /// </summary>
    public void LoadIndex(IBinaryReader reader)
    {
      Name = Q3F_Utils.LoadString(reader);
      Description = Q3F_Utils.LoadString(reader);
      Keys = Q3F_Utils.LoadString(reader);
      IsUnique = reader.ReadBoolean();
    }
    

    public string LoadString(IBinaryReader reader)
    {
      return Q3F_Utils.LoadString(reader);
    }




  }





  //=============================================================================================
  // Internal Column Structure Class
  //---------------------------------------------------------------------------------------------
  //
  public class Q3F_Column
  {
    public String ColumnName = String.Empty;
    internal ALLELIN_DataType ColumnType;
    public int Size;
    public bool IsPrimary;
    public int Index;

    public Q3F_Column()
    {
    }

    /// <summary>
    /// Copies each field as it stands, without recomputing Size from the type.
    /// </summary>
    public Q3F_Column(Q3F_Column rhs)
    {
      ColumnName = rhs.ColumnName;
      ColumnType = rhs.ColumnType;
      Size = rhs.Size;
      IsPrimary = rhs.IsPrimary;
      Index = rhs.Index;
    }

    /// <summary>
    /// The .NET type is mapped to a data type, the ordinal becomes Index, Size is derived from the
    /// type, and IsPrimary stays false.
    /// </summary>
    public Q3F_Column(System.Data.DataColumn col)
    {
      ColumnName = col.ColumnName;
      ColumnType = ALLELINDataTypeConverter.ConvertTypeToDataType(col.DataType);
      Index = col.Ordinal;
      SetColumnSize();
    }

    /// <summary>
    /// Setting the type also resets Size to the size for that type, so Size follows every type
    /// change.
    /// </summary>
    public ALLELIN_DataType Type
    {
      get { return ColumnType; }
      set
      {
        ColumnType = value;
        SetColumnSize();
      }
    }

    public Type SystemType
    {
      get { return ALLELINDataTypeConverter.FindColumnType(ColumnType); }
    }

    /// <summary>
    /// The stored size is still read so the stream stays aligned for the next field, but Size ends
    /// as the value derived from the type; Index comes from the caller's position count, not from
    /// the file.
    /// </summary>
    public void LoadColumn(IBinaryReader reader, int columnIndex)
    {
      ColumnName = Q3F_Utils.LoadString(reader);
      Type = (ALLELIN_DataType)reader.ReadInt32();
      Size = reader.ReadInt32();
      IsPrimary = reader.ReadBoolean();
      Index = columnIndex;
      SetColumnSize();
    }


    public string LoadString(IBinaryReader reader)
    {
      return Q3F_Utils.LoadString(reader);
    }

    private void SetColumnSize()
    {
      Size = ALLELINDataTypeConverter.FindColumnSize(ColumnType);
    }


    public override string ToString()
    {
      return string.Format("{0}: {1}", ColumnName, ColumnType);
    }
  }
}
