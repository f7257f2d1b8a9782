using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using DMS.DataTables;

namespace MIREVEX.BaseDAL
{
    public class UpdateRecordTest
    {
        public object Value;
        public string ColName;

    }
    #region NDX_Table
    /// <summary>
    /// Type to store the definition of a data table in an index file
    /// </summary>
    public class NDX_Table
    {
        public NDX_Column[] Columns;
        private Dictionary<string, int> _columnPos = new Dictionary<string, int>();

        public long RowDataStart;
        public long TableEnd;
        public string TableName = String.Empty;
        public int RowCount;

        public void SetColumns(NDX_Column[] columnList)
        {
            Int32 count = columnList.Length;
            Columns = new NDX_Column[count];
            for (int index = 0; index < count; index++)
            {
                NDX_Column column = new NDX_Column(columnList[index]);
                AddColumn(column, index);
            }
        }
        public void SetColumns(DMSDataColumnCollection columnList)
        {
            Int32 count = columnList.Count;
            Columns = new NDX_Column[count];
            for (int index = 0; index < count; index++)
            {
                NDX_Column column = new NDX_Column(columnList[index]);
                AddColumn(column, index);
            }
        }

        /// <summary>
        /// Loads the column information from an index file
        /// </summary>
        /// <param name="reader">Reader for the index file</param>
        public void LoadColumns(IBinaryReader reader)
        {
            Int32 count = reader.ReadInt32();
            Columns = new NDX_Column[count];
            for (int index = 0; index < count; index++)
            {
                NDX_Column column = new NDX_Column();
                column.LoadColumn(reader, index);
                AddColumn(column, index);
            }
        }

        /// <summary>
        /// Loads the first block of the index with the row count from the associated data file
        /// </summary>
        /// <param name="reader">Reader for the index file</param>
        public void LoadRowInfo(IBinaryReader reader)
        {
            RowCount = reader.ReadInt32();
            RowDataStart = 0L;
            TableEnd = 0L;
        }

        public string LoadString(IBinaryReader reader)
        {
            return reader.LoadString();
        }

        public void WriteString(IBinaryWriter writer, string text)
        {
            writer.WriteString(text);
        }

        /// <summary>
        /// Deserializes the definition of a data table from the current position in the reader
        /// </summary>
        /// <param name="reader">Reader for the bindex file</param>
        /// <returns>The leaded NDX_Table</returns>
        public static NDX_Table Deserialize(IBinaryReader reader)
        {
            NDX_Table table = new NDX_Table();
            table.TableName = table.LoadString(reader);

            Int32 columnCount = reader.ReadInt32();

            table.RowCount = reader.ReadInt32();
            table.RowDataStart = reader.ReadInt64();
            table.TableEnd = reader.ReadInt64();

            table.Columns = new NDX_Column[columnCount];
            for (int index = 0; index < columnCount; index++)
            {
                NDX_Column column = NDX_Column.Deserialize(reader);
                table.AddColumn(column, index);
            }

            reader.BaseStream.Position = table.TableEnd;
            return table;
        }

        /// <summary>
        /// Serializes the definition of a data table to the current position in the writer
        /// </summary>
        /// <param name="writer">The writer</param>
        public void Serialize(IBinaryWriter writer)
        {
            WriteString(writer, this.TableName);
            writer.Write(Columns.Length);
            writer.Write(RowCount);
            writer.Write(RowDataStart);
            writer.Write(TableEnd);

            foreach (NDX_Column column in Columns)
            {
                column.Serialize(writer);
            }
        }

        /// <summary>
        /// Returns the index of a column giving its name
        /// </summary>
        /// <param name="name">Name of the column to search for</param>
        /// <returns>-1 if not found</returns>
        public Int32 ColumnPos(string name)
        {
            Int32 index = -1;
            if (!_columnPos.TryGetValue(name, out index))
            {
                index = -1;
            }
            return index;
        }

        /// <summary>
        /// Allows for more efficient adding of columns when constructing the table (avoids LINQ query built into internal sorting process)
        /// </summary>
        /// <param name="column">The column to be added</param>
        /// <param name="colIndex">The index of the column</param>
        public void AddColumn(NDX_Column column, Int32 colIndex)
        {
            Columns[colIndex] = column;
            column.Index = colIndex;
            _columnPos.Add(column.ColumnName, colIndex);
        }

        /// <summary>
        /// Builds a DataTable object from the contents of this index
        /// </summary>
        /// <returns></returns>
        public DMSDataTable MakeDataTable()
        {
            DMSDataTable table = new DMSDataTable();
            table.TableName = this.TableName;
            Int32 count = this.Columns.Length;
            for (int index = 0; index < count; index++)
            {
                NDX_Column ndxCol = Columns[index];
                DMSDataColumn col = new DMSDataColumn(ndxCol.ColumnName, ndxCol.SystemType);
                table.Columns.Add(col);
            }
            return table;
        }

        public override string ToString()
        {
            return this.TableName + " Rows: " + RowCount;
        }

    }
    #endregion
    #region AttachmentStorage
    /// <summary>
    /// Class used for maintaining info on how to save attachments in the records
    /// </summary>
    public class AttachmentStorage : IComparable<AttachmentStorage>
    {
        public string Name;
        public string FileType;
        public int Index;
        public int Size;
        public long FilePosition;

        public List<byte> ToBytes()
        {
            List<byte> bytes = new List<byte>();
            bytes.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(Name)));
            bytes.AddRange(Encoding.UTF8.GetBytes(Name));

            bytes.AddRange(BitConverter.GetBytes(Encoding.UTF8.GetByteCount(FileType)));
            bytes.AddRange(Encoding.UTF8.GetBytes(FileType));

            bytes.AddRange(BitConverter.GetBytes(Size));
            return bytes;
        }

        public void FromBytes(byte[] buffer, int index)
        {
            Index = index;
            Int32 size = Marshal.SizeOf(typeof(Int32));
            Int32 size64 = Marshal.SizeOf(typeof(Int64));
            Int32 byteOffset = 0;

            Int32 stringLen = BitConverter.ToInt32(buffer, byteOffset);
            byteOffset += size;
            Name = Encoding.UTF8.GetString(buffer, byteOffset, stringLen);
            byteOffset += stringLen;

            stringLen = BitConverter.ToInt32(buffer, byteOffset);
            byteOffset += size;
            FileType = Encoding.UTF8.GetString(buffer, byteOffset, stringLen);
            byteOffset += stringLen;

            Size = BitConverter.ToInt32(buffer, byteOffset);
            byteOffset += size;
        }

        #region IComparable<AttachmentStorage> Members

        public int CompareTo(AttachmentStorage other)
        {
            return String.Compare(Name, other.Name);
        }

        #endregion
    }
    #endregion
}
