/*
 * A history record holding one location name, which is its key, its display text and its sort
 * value. Sorting compares names ignoring case, and a null or empty name makes the record empty.
 */
using View = System.Collections.Generic.List<MIREVEX.BaseDAL.HistoryManager.BaseHistoryRecord>;
using NumberList = System.Collections.Specialized.ListDictionary;
using System.Resources;
using DMS.DataTables;
using MIREVEX.CommonClasses;
using MIREVEX.Localizer;

namespace MIREVEX.BaseDAL.HistoryManager
{
	public class LocationInfo : BaseHistoryRecord
	{
		private string _location = string.Empty;

		public const string LocationColumnName = "Location";

		protected override System.Type MyType
		{
			get
			{
				return typeof(LocationInfo);
			}
		}
		public LocationInfo()
			: this(string.Empty)
		{
		}
		/// <summary>
		/// The name is stored as given, with no check, even when it is null.
		/// </summary>
		public LocationInfo(string locationName)
		{
			_location = locationName;
		}

		#region Public Properties
		[EditorSettings("Location:", 0, 10, 6, 60, 200)]
		[TDisplayName("Location")]
		public string Location
		{
			get { return _location; }
			set
			{
				_location = value;
				// Reports the change under the column name that the managers use for both the
				// attribute and the table column.
				NotifyPropertyChanged(LocationColumnName);
			}
		}
		public override string KeyValue
		{
			get { return _location; }
		}
		public override bool IsEmpty
		{
			get
			{
				return string.IsNullOrEmpty(_location);
			}
		}
		#endregion

		public override string ToString()
		{
			return _location;
		}

		#region children
		protected override int ChildCompareTo(object obj)
		{
			LocationInfo info = (LocationInfo)obj;
			return string.Compare(_location, info._location, true);
		}
		#endregion
	}
}
