/*
 * Describes one table column: name, ALLELIN_DataType, byte size, primary-key flag and position.
 * Setting Type recalculates Size through ALLELINDataTypeConverter; writing the internal ColumnType
 * field does not. Serialize and Deserialize use name, type, size, flag and index in that order.
 * LoadColumn reads the same layout without the index and takes the index from its argument.
 */
using System;
using DMS.DataTables;

namespace MIREVEX.BaseDAL
{
  public class NDX_Column
  {
    public NDX_Column()
    {
    }

    /// <summary>
    /// Copies Size as stored instead of recalculating it.
    /// </summary>
    public NDX_Column(NDX_Column rhs)
    {
      ColumnName = rhs.ColumnName;
      ColumnType = rhs.ColumnType;
      Size       = rhs.Size;
      IsPrimary  = rhs.IsPrimary;
      Index      = rhs.Index;
    }

    /// <summary>
    /// IsPrimary stays false here.
    /// </summary>
    public NDX_Column(DMSDataColumn col)
    {
      ColumnName = col.ColumnName;
      ColumnType = ALLELINDataTypeConverter.ConvertTypeToDataType(col.DataType);
      Index = col.Ordinal;
      SetColumnSize();
    }

    internal ALLELIN_DataType ColumnType;
    public int           Size;
    public bool          IsPrimary;
    public int           Index;
    public string        ColumnName = String.Empty;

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


    #region Reader/Writer Functions

    public void LoadColumn(IBinaryReader reader, int columnIndex)
    {
      ColumnName = reader.LoadString();
      Type       = (ALLELIN_DataType) reader.ReadInt32();
      Size       = reader.ReadInt32();
      IsPrimary  = reader.ReadBoolean();
      Index      = columnIndex;

      // Recalculates Size from the type, so the size read from the stream is discarded.
      SetColumnSize();
    }

    public string LoadString(IBinaryReader reader)
    {
      return reader.LoadString();
    }

    public void WriteString(IBinaryWriter writer, string text)
    {
      writer.WriteString(text);
    }

    public static NDX_Column Deserialize(IBinaryReader reader)
    {
      NDX_Column col = new NDX_Column();
      col.ColumnName = col.LoadString(reader);
      col.Type       = (ALLELIN_DataType) reader.ReadInt32();
      // Unlike LoadColumn, the stored size is kept here, replacing the one the Type setter
      // computed.
      col.Size       = reader.ReadInt32();
      col.IsPrimary  = reader.ReadBoolean();
      col.Index      = reader.ReadInt32();

      return col;
    }

    public void Serialize(IBinaryWriter writer)
    {
      WriteString(writer, ColumnName);
      writer.Write((Int32) Type);
      writer.Write(Size);
      writer.Write(IsPrimary);
      writer.Write(Index);
    }

    #endregion

    #region Private Functions

    private void SetColumnSize()
    {
      Size = ALLELINDataTypeConverter.FindColumnSize(ColumnType);
    }

    #endregion

    public override string ToString()
    {
      return string.Format("{0}: {1}", ColumnName, ColumnType);
    }
  }
}
