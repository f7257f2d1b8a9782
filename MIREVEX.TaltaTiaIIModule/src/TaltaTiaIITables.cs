/*
 * Defines a typed data set that adds one calibration history table to the heat stress tables. The
 * table declares six columns in a fixed order, and each row property reads and writes its value by
 * position in the row's _data array. For that reason, the column order in the table's InitClass,
 * the indexes 0 to 5 in the row class and the order of values in AddtblQTIICalibrationHistoryRow
 * must all agree. Getters turn DBNull into a default value instead of failing.
 */
using System;
using System.Data;
using DMS.DataTables;
using MIREVEX.HeatStressFamilyModule;

namespace MIREVEX.TaltaTiaIIModule {
	[Serializable()]
	public class TaltaTiaIITables : HeatStressTables {
		private tblQTIICalibrationHistoryTable _tblQTIICalibrationHistory;
		public TaltaTiaIITables() {
			BeginInit();
			InitClass();
			EndInit();
		}

		private void InitClass() {
			DataSetName = "TaltaTiaIITables";
			Prefix = "";
			Namespace = "MIREVEX.TaltaTiaIIModule";
			EnforceConstraints = true;
			// The table is kept in a field and also added to Tables, so the property below and the
			// Tables collection refer to the same object.
			this._tblQTIICalibrationHistory = new tblQTIICalibrationHistoryTable();
			Tables.Add(_tblQTIICalibrationHistory);
		}
		
		public tblQTIICalibrationHistoryTable tblQTIICalibrationHistory {
			get {
				return this._tblQTIICalibrationHistory;
			}
		}
	
	public class tblQTIICalibrationHistoryTable : DMSTypedTableBase<tblQTIICalibrationHistoryRow> {
			private DMSDataColumn _CalibrationHistoryIDColumn;
			private DMSDataColumn _QS_SessionIDColumn;
			private DMSDataColumn _TemperatureColumn;
			private DMSDataColumn _CalibrationDateColumn;
			private DMSDataColumn _CalibratorSerialNumberColumn;
			private DMSDataColumn _IsVerificationColumn;
			/// <summary>
			/// The public constructor names the table and then builds its columns through
			/// InitClass.
			/// </summary>
			public tblQTIICalibrationHistoryTable() {
				TableName = "tblQTIICalibrationHistory";
				BeginInit();
				InitClass();
				EndInit();
			}

			/// <summary>
			/// Copies the table name, prefix and capacity, and copies case sensitivity, locale and
			/// namespace only when they differ from the data set's own; it does not call InitClass,
			/// so this constructor does not set the column fields.
			/// </summary>
			internal tblQTIICalibrationHistoryTable(DMSDataTable table) {
				TableName = table.TableName;
				if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
					CaseSensitive = table.CaseSensitive;
				}
				if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
					Locale = table.Locale;
				}
				if ((table.Namespace != table.DataSet.Namespace)) {
					Namespace = table.Namespace;
				}
				Prefix = table.Prefix;
				MinimumCapacity = table.MinimumCapacity;
			}

			/// <summary>
			/// The order of Columns.Add fixes each column's index: 0 CalibrationHistoryID, 1
			/// QS_SessionID, 2 Temperature, 3 CalibrationDate, 4 CalibratorSerialNumber, 5
			/// IsVerification.
			/// </summary>
			private void InitClass() {
				this._CalibrationHistoryIDColumn = new DMSDataColumn("CalibrationHistoryID", typeof(int), null, DMSMappingType.Element);
				Columns.Add(this._CalibrationHistoryIDColumn);
				this._QS_SessionIDColumn = new DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, DMSMappingType.Element);
				Columns.Add(this._QS_SessionIDColumn);
				this._TemperatureColumn = new DMSDataColumn("Temperature", typeof(int), null, DMSMappingType.Element);
				Columns.Add(this._TemperatureColumn);
				this._CalibrationDateColumn = new DMSDataColumn("CalibrationDate", typeof(global::System.DateTime), null, DMSMappingType.Element);
				Columns.Add(this._CalibrationDateColumn);
				this._CalibratorSerialNumberColumn = new DMSDataColumn("CalibratorSerialNumber", typeof(string), null, DMSMappingType.Element);
				Columns.Add(this._CalibratorSerialNumberColumn);
				this._IsVerificationColumn = new DMSDataColumn("IsVerification", typeof(bool), null, DMSMappingType.Element);
				Columns.Add(this._IsVerificationColumn);
			}

			protected override global::System.Type GetRowType() {
				return typeof(tblQTIICalibrationHistoryRow);
			}
			/// <summary>
			/// Lets NewRow produce tblQTIICalibrationHistoryRow objects, which the indexer and the
			/// add method then cast to.
			/// </summary>
			protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
				return new tblQTIICalibrationHistoryRow(builder);
			}
			
			public tblQTIICalibrationHistoryRow this[int index] {
				get {
					return ((tblQTIICalibrationHistoryRow)(this.Rows[index]));
				}
			}
			public int Count { 
				get {
				    return Rows.Count;
				}
			}

			/// <summary>
			/// Values are placed in column order through ItemArray and the row is added at once; a
			/// Temperature of 37 goes to index 2, matching the Temperature column.
			/// </summary>
			public tblQTIICalibrationHistoryRow AddtblQTIICalibrationHistoryRow(int CalibrationHistoryID, System.Guid QS_SessionID, int Temperature, System.DateTime CalibrationDate, string CalibratorSerialNumber, bool IsVerification) {
				tblQTIICalibrationHistoryRow rowtblQTIICalibrationHistoryRow = ((tblQTIICalibrationHistoryRow)(this.NewRow()));
				object[] columnValuesArray = new object[] { CalibrationHistoryID, QS_SessionID, Temperature, CalibrationDate, CalibratorSerialNumber, IsVerification};
				rowtblQTIICalibrationHistoryRow.ItemArray = columnValuesArray;
				this.Rows.Add(rowtblQTIICalibrationHistoryRow);
				return rowtblQTIICalibrationHistoryRow;
			}

			public DMSDataColumn CalibrationHistoryID {
			    get {
			        return _CalibrationHistoryIDColumn;
			    }
			}
			
			public DMSDataColumn QS_SessionID {
			    get {
			        return _QS_SessionIDColumn;
			    }
			}
			
			public DMSDataColumn Temperature {
			    get {
			        return _TemperatureColumn;
			    }
			}
			
			public DMSDataColumn CalibrationDate {
			    get {
			        return _CalibrationDateColumn;
			    }
			}
			
			public DMSDataColumn CalibratorSerialNumber {
			    get {
			        return _CalibratorSerialNumberColumn;
			    }
			}
			
			public DMSDataColumn IsVerification {
			    get {
			        return _IsVerificationColumn;
			    }
			}
		}
	
	public class tblQTIICalibrationHistoryRow : DMSDataRow {
			private tblQTIICalibrationHistoryTable _tblQTIICalibrationHistory;
			internal tblQTIICalibrationHistoryRow(DMSDataRowBuilder builder) : 
					base(builder) {
				// The owning table is cached as the typed table when the row is built.
				_tblQTIICalibrationHistory = ((tblQTIICalibrationHistoryTable)(Table));
			}

			/// <summary>
			/// Index 0 matches CalibrationHistoryID; DBNull reads as 0, so use
			/// IsCalibrationHistoryIDNull to tell a stored 0 from no value.
			/// </summary>
			public int CalibrationHistoryID {
				get {
					object value = ((object[])_data)[0];
					if ((value == System.DBNull.Value)) {
						value = 0;
					}
					return ((int)(value));
				}
				set {
					((object[])_data)[0] = value;
				}
			}

			/// <summary>
			/// Index 1; DBNull reads as Guid.Empty.
			/// </summary>
			public global::System.Guid QS_SessionID {
				get {
					object value = ((object[])_data)[1];
					if ((value == System.DBNull.Value)) {
						value = global::System.Guid.Empty;
					}
					return ((global::System.Guid)(value));
				}
				set {
					((object[])_data)[1] = value;
				}
			}

			/// <summary>
			/// Index 2; DBNull reads as 0, the same as a stored zero.
			/// </summary>
			public int Temperature {
				get {
					object value = ((object[])_data)[2];
					if ((value == System.DBNull.Value)) {
						value = 0;
					}
					return ((int)(value));
				}
				set {
					((object[])_data)[2] = value;
				}
			}

			/// <summary>
			/// Index 3; DBNull reads as DateTime.MinValue.
			/// </summary>
			public System.DateTime CalibrationDate {
				get {
					object value = ((object[])_data)[3];
					if ((value == System.DBNull.Value)) {
						value = global::System.DateTime.MinValue;
					}
					return ((global::System.DateTime)(value));
				}
				set {
					((object[])_data)[3] = value;
				}
			}

			/// <summary>
			/// Index 4; DBNull reads as an empty string.
			/// </summary>
			public string CalibratorSerialNumber {
				get {
					object value = ((object[])_data)[4];
					if ((value == System.DBNull.Value)) {
						value = string.Empty;
					}
					return ((string)(value));
				}
				set {
					((object[])_data)[4] = value;
				}
			}

			/// <summary>
			/// Index 5; DBNull reads as false.
			/// </summary>
			public bool IsVerification {
				get {
					object value = ((object[])_data)[5];
					if ((value == System.DBNull.Value)) {
						value = false;
					}
					return ((bool)(value));
				}
				set {
					((object[])_data)[5] = value;
				}
			}

			/// <summary>
			/// The null tests accept both null and DBNull, while the Set...Null methods store
			/// DBNull, after which the getters return their defaults.
			/// </summary>
			public bool IsCalibrationHistoryIDNull() {
				object value = ((object[])_data)[0];
				return ((value == null) || (value == System.DBNull.Value));
			}
			public void SetCalibrationHistoryIDNull() {
				((object[])_data)[0] = System.DBNull.Value;
			}

			public bool IsQS_SessionIDNull() {
				object value = ((object[])_data)[1];
				return ((value == null) || (value == System.DBNull.Value));
			}
			public void SetQS_SessionIDNull() {
				((object[])_data)[1] = System.DBNull.Value;
			}

			public bool IsTemperatureNull() {
				object value = ((object[])_data)[2];
				return ((value == null) || (value == System.DBNull.Value));
			}
			public void SetTemperatureNull() {
				((object[])_data)[2] = System.DBNull.Value;
			}

			public bool IsCalibrationDateNull() {
				object value = ((object[])_data)[3];
				return ((value == null) || (value == System.DBNull.Value));
			}
			public void SetCalibrationDateNull() {
				((object[])_data)[3] = System.DBNull.Value;
			}

			public bool IsCalibratorSerialNumberNull() {
				object value = ((object[])_data)[4];
				return ((value == null) || (value == System.DBNull.Value));
			}
			public void SetCalibratorSerialNumberNull() {
				((object[])_data)[4] = System.DBNull.Value;
			}

			public bool IsIsVerificationNull() {
				object value = ((object[])_data)[5];
				return ((value == null) || (value == System.DBNull.Value));
			}
			public void SetIsVerificationNull() {
				((object[])_data)[5] = System.DBNull.Value;
			}
		}
	}
}
