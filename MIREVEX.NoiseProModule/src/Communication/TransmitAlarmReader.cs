/*
 * Reinterprets the raw bytes of a DataDump as an Alarm struct; the constructor refuses any dump
 * whose DataSize is below 52.
 */
using System;


namespace MIREVEX.NoiseProModule.Communication
{
	public class TransmitAlarmReader
	{
		DataDump _dataDump;

		#region Properties
		unsafe public Alarm AlarmStruct
		{
			get{
				Alarm result;
				// Pinning stops the array from moving while its bytes are copied into result.
				fixed(byte *ptr = _dataDump.RawBytes)
					result = *(Alarm *)ptr;

				return result;
			}
		}
		#endregion
		
		#region Methods
		public TransmitAlarmReader(DataDump src)
		{
			if(src.DataSize < 52)
				throw new ArgumentOutOfRangeException( String.Format("The size of the data in src ({0}) is too small to represent Alarm information.",src.DataSize));

			this._dataDump = src;
		}
		#endregion
	}
}
