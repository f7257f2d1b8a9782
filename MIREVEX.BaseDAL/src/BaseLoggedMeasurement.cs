/*
 * Holds one logged filter measurement as fixed-size records in a LogDataStorage, which is created
 * fresh and opened for writing when the object is built. Subclasses define the record size, how a
 * record is read at the current storage position and how data is added. Callers then switch the
 * storage to reading, walk the records with GetNextRecord or jump to one with GetRecordAt, and end
 * with CleanUp.
 */
namespace MIREVEX.BaseDAL
{
	/// <summary>
	/// Data of a single monitored filter in logging mode
	/// </summary>
	public abstract class BaseLoggedMeasurement
	{
		public MIREVEX.BaseDAL.Enumerations.MeasurementIDs MeasurementID;
		public int Meter;
		public MIREVEX.BaseDAL.Enumerations.FilterIDs FilterID;
		/// <summary>
		/// Storage holding the data records of this measurement
		/// </summary>
		public LogDataStorage Storage;
		/// <summary>
		/// Counts the records GetNextRecord has returned since the last setup or Reset; GetRecordAt
		/// leaves it unchanged.
		/// </summary>
		protected int _count;

		// number of bytes per each measurement structure
		protected abstract int StorageSize { get; }


		public BaseLoggedMeasurement()
		{
			Storage = new LogDataStorage();
			Storage.MakeFreshAndOpenForWrite();
		}

		public int RecordCount
		{
			get { return Storage.RecordCount; }
		}
		public int SignificantDigits
		{
			get { return Storage.SignificantDigits; }
			set { Storage.SignificantDigits = value; }
		}
		public void SetupForRead()
		{
			Close();
		 	if (Storage != null)
			{
				Storage.OpenForRead();
			}
			_count = 0;
		}
		public void SetupForReadAndWrite()
		{
			Close(); 
			if (Storage != null)
			{
				Storage.OpenForReadAndWrite();
			}
			_count = 0;
		}
		public void Close()
		{
			if (Storage != null)
			{
				Storage.Close();
			}
		}
		public object GetNextRecord()
		{
			object result = null;
			if (_count < Storage.RecordCount)
			{
				result = GetRecordAtCurrentPos();
				++_count;
			}
			return result;
		}
		public void Reset()
		{
			if (Storage != null)
			{
				Storage.Position = 0;
			}
			_count = 0;
		}

		public object GetRecordAt(int index)
		{
			long offset = Storage.Position;
			// Byte offset of the record: for example, index 3 with a 24-byte StorageSize gives 72.
			long placeToGo = index * StorageSize;
			if (offset != placeToGo && Storage != null)
			{
				Storage.Position = placeToGo;
			}
			return GetRecordAtCurrentPos();
		}

		public void FinishUp()
		{
			Storage.FinishUp();
		}

		public void CleanUp()
		{
			Close();
			try
			{
				// A failure to delete the temporary file is ignored.
				System.IO.File.Delete(Storage.TempFileName);
			}
			catch
			{
			}
		}

		protected abstract object GetRecordAtCurrentPos();
		public abstract void AddLoggedData(object val);
	}
}
