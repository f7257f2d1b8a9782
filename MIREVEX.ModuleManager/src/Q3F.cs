namespace MIREVEX.ModuleManager
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.Runtime.InteropServices;
    using MIREVEX.BaseDAL;

    /// <summary>
    /// Handles loading of row data from .q3f files.
    /// .q3f files hold table structures and their corresponding rows
    /// </summary>
    public class Q3F_Row
    {
        #region Consts/Fields
        /// <summary>
        /// Indicates null field in the MIREVEX schema
        /// </summary>
        private const byte NULL_VALUE = 0xFF;
        private const byte NOT_NULL_VALUE = 0x00;

        protected Stream _stream;
        protected IBinaryReader _reader;
        protected int _rowPosition;

        private static readonly int MAX_BUFFER_SIZE = Marshal.SizeOf(ALLELINDataTypeConverter.FindColumnType(ALLELIN_DataType.ACCUMULATOR));
        private static byte[] NULL_BUFFER = new byte[] { NULL_VALUE, NULL_VALUE };
        private static byte[] NOT_NULL_BUFFER = new byte[] { NULL_VALUE, NOT_NULL_VALUE };

        public static int Version = -1;
        protected byte[] peekBuffer = new byte[MAX_BUFFER_SIZE];
        #endregion

        public string LoadString(IBinaryReader reader, int length)
        {
            return Q3F_Utils.LoadString(reader, length);
        }

        public void SetReader(IBinaryReader reader)
        {
            _reader = null;
            _stream = null;

            if (reader != null)
            {
                _reader = reader;
                _stream = reader.BaseStream;
                _rowPosition = 0;
            }
        }

        public void LoadRowData(Q3F_Column[] columns, object[] data)
        {
            int colCount = columns.Length;
            for (int j = 0; j < colCount; j++)
            {
                Q3F_Column curColumn = columns[j];
                ALLELIN_DataType type = curColumn.ColumnType;
                int len = curColumn.Size;

                if (type == ALLELIN_DataType.VARIANT)
                {
                    type = (ALLELIN_DataType)_reader.ReadInt32();
                    len = ALLELINDataTypeConverter.FindColumnSize(type);

                }

                data[j] = ReadValueWithNullChecking(type, len);
            }
        }

        protected object ReadValueWithNullChecking(ALLELIN_DataType type, int len)
        {
            //read the first byte
            int bytesRead = 0;
            _stream.Read(peekBuffer, 0, 1);
            bytesRead++;

            if (peekBuffer[0] == NULL_VALUE)
            {
                //if the version isn't past the first, and the type isn't binary, then strings
                //as a 1 returns the Null Value. If the type is binary, we'd always run into this problem.
                //Therefore, if the version is the original and the type is binary, we'll skip this because
                //we know it's not null
                if (Version > Q3F_Header.VERSION_1 || type != ALLELIN_DataType.BLOB)
                {
                    bytesRead = 0;
                    _stream.Read(peekBuffer, 0, 1);
                    if (peekBuffer[0] == NULL_VALUE)
                    {
                        return DBNull.Value;
                    }
                }
            }

            if (bytesRead < len)
            {
                _stream.Read(peekBuffer, bytesRead, len - bytesRead);
            }

            //load and return the value
            object value = ConvertBuffer(type, len);
            return value;
        }

        protected object ConvertBuffer(ALLELIN_DataType type, int len)
        {
            object value = null;
            switch (type)
            {
                case ALLELIN_DataType.INT8:
                    value = peekBuffer[0];
                    break;
                case ALLELIN_DataType.INT16:
                    value = BitConverter.ToInt16(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.UINT16:
                    value = BitConverter.ToUInt16(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.INT32:
                    value = BitConverter.ToInt32(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.UINT32:
                    value = BitConverter.ToUInt32(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.STREAM:
                    value = BitConverter.ToInt64(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.INT64:
                    value = BitConverter.ToInt64(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.UINT64:
                    value = BitConverter.ToUInt64(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.DOUBLE:
                    value = BitConverter.ToDouble(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.DATETIME:
                    value = new DateTime(BitConverter.ToInt64(peekBuffer, 0));
                    break;
                case ALLELIN_DataType.TIMESPAN:
                    value = new TimeSpan(BitConverter.ToInt64(peekBuffer, 0));
                    break;
                case ALLELIN_DataType.BOOLEAN:
                    value = BitConverter.ToBoolean(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.ACCUMULATOR:
                    value = MIREVEX.BaseDAL.DecimalTypeExtensions.ToDecimal(peekBuffer, 0);
                    break;
                case ALLELIN_DataType.GUID:
                    value = new Guid(peekBuffer);
                    break;
                case ALLELIN_DataType.STRING:
                    value = LoadString(_reader, BitConverter.ToInt32(peekBuffer, 0));
                    break;
                case ALLELIN_DataType.BLOB:
                    int byteLength = BitConverter.ToInt32(peekBuffer, 0);
                    value = _reader.ReadBytes(byteLength);
                    break;
                case ALLELIN_DataType.VARIANT:
                default:
                    throw new Exception("Unknown type found");
            }
            return value;
        }
    }

    public class Q3F_Table
    {
        public string TableName = string.Empty;
        /// <summary>
        /// Contains all columns for this table
        /// </summary>
        public Q3F_Column[] Columns;

        private Dictionary<string, int> _columnPos = new Dictionary<string, int>();

        public Dictionary<string, Q3F_Index> Indicies;

        /// <summary>
        /// Where the row data starts inside the q3f
        /// </summary>
        public long RowDataStart;

        /// <summary>
        /// The end of the table.
        /// </summary>
        public long TableEnd;

        /// <summary>
        /// The amount of rows in the original table
        /// </summary>
        public int RowCount;

        public void LoadColumns(IBinaryReader reader)
        {
            int columnCount = reader.ReadInt32();
            Columns = new Q3F_Column[columnCount];
            for (int i = 0; i < columnCount; i++)
            {
                Q3F_Column curColumn = new Q3F_Column();
                curColumn.LoadColumn(reader, i);
                Columns[i] = curColumn;
                _columnPos.Add(curColumn.ColumnName, i);
            }
        }

        public void LoadRowInfo(IBinaryReader reader)
        {
            RowCount = reader.ReadInt32();
            RowDataStart = 0;
            TableEnd = 0;
        }

        public void LoadIndicies(IBinaryReader reader)
        {
            int indexCount = reader.ReadInt32();
            Indicies = new Dictionary<string, Q3F_Index>();
            for (int i = 0; i < indexCount; i++)
            {
                Q3F_Index curIndex = new Q3F_Index();
                curIndex.LoadIndex(reader);
                Indicies.Add(curIndex.Name, curIndex);
            }
        }

        public string LoadString(IBinaryReader reader)
        {
            return Q3F_Utils.LoadString(reader);
        }

        /// <summary>
        /// Gets the position of a column by its name. If not found, it returns -1.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int ColumnPos(string name)
        {
            int pos = -1;
            if (!_columnPos.TryGetValue(name, out pos))
            {
                pos = -1;
            }
            return pos;
        }

        /// <summary>
        /// Puts a column at the given index and registers its name.
        /// </summary>
        /// <param name="column"></param>
        /// <param name="colIndex"></param>
        public void AddColumn(Q3F_Column column, int colIndex)
        {
            Columns[colIndex] = column;
            column.Index = colIndex;
            _columnPos.Add(column.ColumnName, colIndex);
        }

        /// <summary>
        /// Makes a data table schema object out of all of the columns
        /// </summary>
        /// <returns></returns>
        public DataTable MakeDataTable()
        {
            DataTable table = new DataTable();
            table.TableName = this.TableName;
            int colCount = Columns.Length;
            for (int i = 0; i < colCount; i++)
            {
                Q3F_Column column = Columns[i];
                DataColumn dataColumn = new DataColumn(column.ColumnName, column.SystemType);
                table.Columns.Add(dataColumn);
            }

            return table;
        }

        public override string ToString()
        {
            return TableName + " Rows: " + RowCount;
        }
    }
}
