using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule
{
	/// <summary>
	/// Another class for storing basic information.  This class holds the Measurement ID and Filter ID, sometimes used for
	/// passing to panels.
	/// </summary>
	public class MeasurementStorage
	{
		/// <summary>
		/// The measurement ID.
		/// </summary>
		public MeasurementIDs MeasurmentID;
		/// <summary>
		/// The filter ID.
		/// </summary>
		public FilterIDs FilterID;
		/// <summary>
		/// The meter ID.
		/// </summary>
		public int MeterID;
		/// <summary>
		/// Initializes a new instance of the <see cref="MeasurementStorage"/> class.
		/// </summary>
		/// <param name="measurmentID">The measurement ID.</param>
		/// <param name="meterID">The meter ID.</param>
		public MeasurementStorage(MeasurementIDs measurmentID, int meterID)
			: this(measurmentID, (FilterIDs)0, meterID) {}
		/// <summary>
		/// Initializes a new instance of the <see cref="MeasurementStorage"/> class.
		/// </summary>
		/// <param name="measurmentID">The measurement ID.</param>
		/// <param name="filterID">The filter ID.</param>
		/// <param name="meterID">The meter ID.</param>
		public MeasurementStorage(MeasurementIDs measurmentID, FilterIDs filterID, int meterID)
		{
			MeasurmentID                     = measurmentID;
			FilterID                         = filterID;
			MeterID                          = meterID;
		}

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return string.Format("{0}|{1}|{2}", (int)MeasurmentID, (int)FilterID, MeterID);
		}
	}
}
