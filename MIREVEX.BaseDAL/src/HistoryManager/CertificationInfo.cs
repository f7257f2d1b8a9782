/*
 * Record of one device certification: serial number, date, certificate number and who performed
 * it. Each property setter stores the value and then raises NotifyPropertyChanged with the
 * matching column-name constant. The EditorSettings and TDisplayName attributes carry editor
 * labels and layout values. KeyValue combines serial and date, IsEmpty is true only when every
 * field is at its default, and ChildCompareTo orders records by date alone.
 */
using System;
using DMS.DataTables;

using MIREVEX.CommonClasses;

namespace MIREVEX.BaseDAL.HistoryManager
{
    /// <summary>
    /// Define an instance of the CertificationHistory type
    /// </summary>
    public class CertificationInfo : BaseHistoryRecord
    {
        #region data columns
        /// <summary>
        /// These strings are the names passed to NotifyPropertyChanged.
        /// </summary>
        public const string DeviceSerialNumberColumnName = "SerialNumber";
        public const string CertificationDateColumnName = "CertificationDate";
        public const string CertificationNumberColumnName = "CertificationNumber";
        public const string PerformedByColumnName = "PerformedBy";


        protected override Type MyType { get { return typeof(CertificationInfo); } }

        #endregion

        #region constructors

		/// <summary>
		/// Produces a record for which IsEmpty is true.
		/// </summary>
		public CertificationInfo() : this(string.Empty, DateTime.MinValue, string.Empty, string.Empty) { }

        /// <summary>
        /// Writes the fields directly, so construction raises no change notifications.
        /// </summary>
        public CertificationInfo(string serialNumber, DateTime certificationDate, string certificationNumber, string performedBy)
        {
            _deviceSerialNumber = serialNumber;
            _certificationDate = certificationDate;
            _certificationNumber = certificationNumber;
            _performedBy = performedBy;
        }

		#endregion

		#region data

		private string _deviceSerialNumber = string.Empty;
		private DateTime _certificationDate = DateTime.MinValue;
		private string _certificationNumber = string.Empty;
		private string _performedBy = string.Empty;

		#endregion
		#region properties

		[TDisplayName("Device Serial Number")]
		[EditorSettings("SN:", 0, 10, 6, 60, 120)]
        public string DeviceSerialNumber
        {
			get { return _deviceSerialNumber; }
			set
			{
				_deviceSerialNumber = value;
				NotifyPropertyChanged(DeviceSerialNumberColumnName);
			}
        }

		[TDisplayName("Certification Date")]
		[EditorSettings("Cert:", 0, 210, 6, 60, 120)]
        public DateTime CertificationDate
        {
			get { return _certificationDate; }
			set
			{
				_certificationDate = value;
				NotifyPropertyChanged(CertificationDateColumnName);
			}
        }

		[EditorSettings("Num:", 0, 400, 6, 60, 120)]
		[TDisplayName("Certification Number")]
        public string CertificationNumber
        {
			get { return _certificationNumber; }
			set
			{
				_certificationNumber = value;
				NotifyPropertyChanged(CertificationNumberColumnName);
			}
        }

		[EditorSettings("By:", 1, 10, 6, 60, 120)]
		[TDisplayName("Performed By")]
        public string PerformedBy
        {
			get { return _performedBy; }
			set
			{
				_performedBy = value;
				NotifyPropertyChanged(PerformedByColumnName);
			}
        }

        /// <summary>
        /// Joins the serial and date with "|". The date part uses the current culture's format, two
        /// records with the same serial and date share a key, and a null serial makes the ToString
        /// call throw.
        /// </summary>
        public override string KeyValue
        {
			get { return _deviceSerialNumber.ToString() + "|" + _certificationDate.ToString(); }
        }

		/// <summary>
		/// Requires all four fields to be default; a date of DateTime.MinValue counts as unset.
		/// </summary>
		public override bool IsEmpty
		{
			get
			{
				bool result = String.IsNullOrEmpty(_deviceSerialNumber) &&
					_certificationDate == DateTime.MinValue &&
					String.IsNullOrEmpty(_certificationNumber) &&
					String.IsNullOrEmpty(_performedBy);
				return result;
			}
		}

		#endregion
		#region methods
		/// <summary>
		/// Formats as number, then ": ", then date, then performer; the date uses the current
		/// culture's format.
		/// </summary>
		public override string ToString()
		{
			return _certificationNumber + ": " + _certificationDate + " " + _performedBy;
		}

		/// <summary>
		/// Compares by certification date only, so records with equal dates rank equal whatever
		/// their serials. An argument of any other type throws InvalidCastException.
		/// </summary>
		protected override int ChildCompareTo(object obj)
		{
			CertificationInfo other = (CertificationInfo)obj;
			int compareResult = DateTime.Compare(_certificationDate, other._certificationDate);
			return compareResult;
		}
		#endregion
	}
}
