/*
 * Reads and writes the header of a logged-data block. The header holds record count, scale
 * exponent, significant digits, a one-byte data type and start tick (4 + 4 + 4 + 1 + 4 = 17
 * bytes). On load, two run-length lists follow, one for ticks and one for flags. Loading seeks to
 * a given offset, restores the stream position afterwards and returns the offset just past the
 * header. SaveHeader writes only the 17 fixed bytes, not the lists. ScaleFactor and its base-10
 * exponent are kept in step by their setters.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace MIREVEX.BaseDAL
{
	public class LogDataHeader
	{
		private double _scaleFactor;
		private int _scaleFactorExponent;
		public int RecordCount;
        public int SignificantDigits;
        public LoggingDataType LogDataType;
		public int StartTick;
		public int SizeofLogData;
		#region MetaData

		/// <summary>
		/// Both lists stay null until LoadLogDataHeaderInfo runs.
		/// </summary>
		private RLEList _ticks;
		private RLEList _flags;

		#endregion

		#region properties

		public RLEList Ticks
		{
			get { return _ticks; }
		}

		public RLEList Flags
		{
			get { return _flags; }
		}

		/// <summary>
		/// An exponent of -2 sets the factor to 0.01.
		/// </summary>
		public int ScaleFactorExponent
		{
			get { return _scaleFactorExponent;}
			set
			{
				_scaleFactorExponent = value;
				_scaleFactor = Math.Pow(10.0, _scaleFactorExponent);
			}
		}

		public double ScaleFactor
		{
			get { return _scaleFactor; }
			// The exponent is rounded log10: 1000 gives 3, while 0.05 keeps its value but records
			// -1.
			set
			{
				_scaleFactor = value;
				_scaleFactorExponent = Convert.ToInt32(Math.Log10(_scaleFactor));
			}
		}
		#endregion

		#region load data

		public long LoadLogDataHeaderInfo(BinaryReader reader, long startPosition)
		{
			Stream stream = reader.BaseStream;
			long initialStreamPosition = stream.Position;
			// Reads at startPosition, independent of where the caller left the stream.
			stream.Position = startPosition;
			RecordCount = reader.ReadInt32();
			ScaleFactorExponent = reader.ReadInt32();
			SignificantDigits = reader.ReadInt32();
			LogDataType = (LoggingDataType)reader.ReadByte();
			StartTick = reader.ReadInt32();
            SizeofLogData = SetLogDataSize(LogDataType);
			LoadLogStreamMetaData(reader);

            _ticks.ResetSum();
            _flags.ResetValue();
			long positionAtEnd = stream.Position;
			stream.Position = initialStreamPosition;
			return positionAtEnd;
		}

		public void SaveHeader(BinaryWriter _dataFileWriter)
		{
			_dataFileWriter.Write(RecordCount);
			_dataFileWriter.Write(ScaleFactorExponent);
			_dataFileWriter.Write(SignificantDigits);
			_dataFileWriter.Write((byte)LogDataType);
			_dataFileWriter.Write(StartTick);
		}

		private void LoadLogStreamMetaData(BinaryReader reader)
		{
			int tickCount = reader.ReadInt32();
			_ticks = new RLEList();
			for (int i = 0; i < tickCount; i++)
			{
				RLEEntry entry = RLEEntry.LoadFromReader(reader);
				_ticks.AddRecord(entry);
			}

			int flagCount = reader.ReadInt32();
			_flags = new RLEList();
			for (int i = 0; i < flagCount; i++)
			{
				RLEEntry flag = RLEEntry.LoadFromReader(reader);
				_flags.AddRecord(flag);
			}
		}

		/// <summary>
		/// Twice the element size: INT16 gives 4 and every other type 8.
		/// </summary>
		private int SetLogDataSize(LoggingDataType logDataType)
		{
			int size = logDataType == LoggingDataType.INT16 ?
				Marshal.SizeOf(typeof(Int16)) : Marshal.SizeOf(typeof(Int32));
            return size * 2;
		}
		#endregion
	}
}
