/*
 * A history record with a numeric manufacturer ID and a name. The name alone is the key, the
 * display text and the sort value, and it is compared ignoring case. Both setters report changes
 * under the column names shared with the managers.
 */
using View = System.Collections.Generic.List<MIREVEX.BaseDAL.HistoryManager.BaseHistoryRecord>;
using NumberList = System.Collections.Specialized.ListDictionary;
using System.Resources;
using DMS.DataTables;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;

namespace MIREVEX.BaseDAL.HistoryManager
{
	public class ManufacturerInfo : BaseHistoryRecord
	{
		private int _manufacturerID;
		private string _manufacturerName = string.Empty;

		public const string ManufacturerIDColumnName = "ManufacturerID";
		public const string ManufacturerNameColumnName = "ManufacturerName";

		protected override System.Type MyType
		{
			get
			{
				return typeof(ManufacturerInfo);
			}
		}
		/// <summary>
		/// Starts with ID 0; ManufacturerHistoryManager.MakeNewEntry sets -1 instead.
		/// </summary>
		public ManufacturerInfo()
			: this(0, string.Empty)
		{
		}
		public ManufacturerInfo(int manufacturerID, string manufacturerName)
		{
			_manufacturerID = manufacturerID;
			_manufacturerName = manufacturerName;
		}

		#region Public Properties
		public int ManufacturerID
		{
			get { return _manufacturerID; }
			set
			{
				_manufacturerID = value;
				NotifyPropertyChanged(ManufacturerIDColumnName);
			}
		}
		[EditorSettings("Name:", 0, 10, 6, 60, 200)]
		[TDisplayName("Manufacturer Name")]
		public string ManufacturerName
		{
			get { return _manufacturerName; }
			set
			{
				_manufacturerName = value;
				NotifyPropertyChanged(ManufacturerNameColumnName);
			}
		}
		public override string KeyValue
		{
			get { return _manufacturerName; }
		}
		public override bool IsEmpty
		{
			get
			{
				// A record is empty only when both fields are unset: an ID of 0 or below and a
				// null or empty name. So a row with ID 5 and no name is not empty.
				return _manufacturerID <= 0 && string.IsNullOrEmpty(_manufacturerName);
			}
		}
		#endregion

		public override string ToString()
		{
			return _manufacturerName;
		}

		#region children
		protected override int ChildCompareTo(object obj)
		{
			ManufacturerInfo info = (ManufacturerInfo)obj;
			return string.Compare(_manufacturerName, info._manufacturerName, true);
		}
		#endregion



	}
}
