/*
 * Holds one log sample as four Int32 fields and sorts by TickCount alone. Serialize writes the
 * fields as 16 bytes in field order using the machine's byte order. Deserialize reads them back
 * from offsets 0, 4, 8 and 12, so the two agree only between machines with the same endianness.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DMS.DataTables;

namespace MIREVEX.BaseDAL
{
  public struct LogDataRecord : IComparable<LogDataRecord>
  {
    private static readonly int SizeofInt = System.Runtime.InteropServices.Marshal.SizeOf(typeof(System.Int32));
    
    public int TickCount;
    public int Flags;
    public int LogValue;
    public int EditedLogValue;

    public int CompareTo(LogDataRecord other)
    {
      int diff = TickCount - other.TickCount;
      if(diff > 0)
        return 1;
      if(diff < 0)
        return -1;
      return 0;
    }

    public byte[] Serialize()
    {
      List<byte> list = new List<byte>();
      list.AddRange(BitConverter.GetBytes(TickCount));
      list.AddRange(BitConverter.GetBytes(Flags));
      list.AddRange(BitConverter.GetBytes(LogValue));
      list.AddRange(BitConverter.GetBytes(EditedLogValue));
      return list.ToArray();
    }

    /// <summary>
    /// data must hold at least 16 bytes, otherwise BitConverter throws; bytes past the first 16 are
    /// ignored.
    /// </summary>
    public static LogDataRecord Deserialize(byte[] data)
    {
      LogDataRecord retval = new LogDataRecord();
      int count = 0;
      retval.TickCount     = BitConverter.ToInt32(data, count);           count += SizeofInt;
      retval.Flags         = BitConverter.ToInt32(data, count);           count += SizeofInt;
      retval.LogValue      = BitConverter.ToInt32(data, count);           count += SizeofInt;
      retval.EditedLogValue = BitConverter.ToInt32(data, count);          count += SizeofInt;

      return retval;
    }
  }

}
