/*
 * The heat-stress family's typed data set: the common tables of BaseTables plus the heat parameters
 * of a session, the heat summaries of a session and of a study, and the logged heat measurements.
 * Each table adds its columns in a fixed order, its Add...Row method takes the values in that order,
 * and its row class reads them back by the same positions, turning DBNull into a default.
 */
namespace MIREVEX.HeatStressFamilyModule {
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public class HeatStressTables : global::MIREVEX.BaseModule.BaseTables {
        
        /// <summary>
        /// The four heat tables are created once in InitClass and never reassigned afterward; the
        /// typed properties below hand out these same instances.
        /// </summary>
        private tblSessionHeatParametersTable _tblSessionHeatParameters;
        
        /// <summary>
        /// Session summary values, keyed by session, meter and measurement ID.
        /// </summary>
        private tblSessionHeatSummaryTable _tblSessionHeatSummary;
        
        /// <summary>
        /// Same layout as the session summary but keyed by a study ID, so study and session
        /// summaries stay in separate tables.
        /// </summary>
        private tblStudyHeatSummaryTable _tblStudyHeatSummary;
        
        /// <summary>
        /// Links integer log-measurement IDs to a measurement, a meter and a study; it holds no
        /// logged readings itself.
        /// </summary>
        private tblLoggedHeatMeasurementsTable _tblLoggedHeatMeasurements;
        
        /// <summary>
        /// InitClass runs between BeginInit and EndInit, so every heat table and its columns exist
        /// by the time the constructor returns.
        /// </summary>
        public HeatStressTables() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }
        
        /// <summary>
        /// Each table is stored in its field before it is added to Tables, so the typed properties
        /// and the Tables collection refer to the same objects.
        /// </summary>
        private void InitClass() {
            this.DataSetName = "HeatStressTables";
            this.Prefix = "";
            this.Namespace = "MIREVEX.HeatStressFamilyModule";
            this.EnforceConstraints = true;
            this._tblSessionHeatParameters = new tblSessionHeatParametersTable();
            Tables.Add(this._tblSessionHeatParameters);
            this._tblSessionHeatSummary = new tblSessionHeatSummaryTable();
            Tables.Add(this._tblSessionHeatSummary);
            this._tblStudyHeatSummary = new tblStudyHeatSummaryTable();
            Tables.Add(this._tblStudyHeatSummary);
            this._tblLoggedHeatMeasurements = new tblLoggedHeatMeasurementsTable();
            Tables.Add(this._tblLoggedHeatMeasurements);
        }
        
        /// <summary>
        /// Never null after construction, because InitClass assigns the field and no other code
        /// replaces it.
        /// </summary>
        public tblSessionHeatParametersTable tblSessionHeatParameters {
            get {
                return this._tblSessionHeatParameters;
            }
        }
        
        public tblSessionHeatSummaryTable tblSessionHeatSummary {
            get {
                return this._tblSessionHeatSummary;
            }
        }
        
        public tblStudyHeatSummaryTable tblStudyHeatSummary {
            get {
                return this._tblStudyHeatSummary;
            }
        }
        
        public tblLoggedHeatMeasurementsTable tblLoggedHeatMeasurements {
            get {
                return this._tblLoggedHeatMeasurements;
            }
        }
        
        #region tblSessionHeatParametersTable
        
        /// <summary>
        /// Typed table of session parameter values: each row pairs a session, a parameter ID and a
        /// meter number with a value whose column is typed object, so a parameter can hold any kind
        /// of value.
        /// </summary>
        public class tblSessionHeatParametersTable : global::DMS.DataTables.DMSTypedTableBase<tblSessionHeatParametersRow> {
            
            /// <summary>
            /// The column fields are assigned only in InitClass; the public properties with the
            /// same names return them.
            /// </summary>
            private global::DMS.DataTables.DMSDataColumn _QS_SessionIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _ParameterIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _ParameterValueColumn;
            
            public tblSessionHeatParametersTable() {
                this.TableName = "tblSessionHeatParameters";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Positions: QS_SessionID 0, ParameterID 1, MeterNumber 2, ParameterValue 3.
            /// </summary>
            private void InitClass() {
                this._QS_SessionIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._ParameterIDColumn = new global::DMS.DataTables.DMSDataColumn("ParameterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._ParameterIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                // Typed object, so any value is accepted; its row getter returns the stored object
                // without substituting a default.
                this._ParameterValueColumn = new global::DMS.DataTables.DMSDataColumn("ParameterValue", typeof(object), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._ParameterValueColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblSessionHeatParametersRow);
            }
            
            /// <summary>
            /// Builds the typed row. AddtblSessionHeatParametersRow casts NewRow() to this type, so
            /// the factory and that cast must name the same class.
            /// </summary>
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSessionHeatParametersRow(builder);
            }
            
            /// <summary>
            /// The cast holds because every row of this table is made by NewRowFromBuilder.
            /// </summary>
            public tblSessionHeatParametersRow this[int index] {
                get {
                    return ((tblSessionHeatParametersRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            /// <summary>
            /// ParameterID and MeterNumber are adjacent int arguments, so a swap still compiles but
            /// puts the values in the wrong columns; for example, (sid, 3, 1, 60) stores parameter
            /// 3 for meter 1 with the value 60.
            /// </summary>
            public tblSessionHeatParametersRow AddtblSessionHeatParametersRow(global::System.Guid QS_SessionID, int ParameterID, int MeterNumber, object ParameterValue) {
                tblSessionHeatParametersRow row = ((tblSessionHeatParametersRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_SessionID,
                        ParameterID,
                        MeterNumber,
                        ParameterValue};
                // The whole row is set at once from this array; element 0 lands in QS_SessionID,
                // and so on through element 3.
                row.ItemArray = columnValuesArray;
                // The row is added only after all four values are set, and it is returned so the
                // caller can use it.
                Rows.Add(row);
                return row;
            }
            
            /// <summary>
            /// These properties return column objects, not values; a value is read through the
            /// row-class property with the same name.
            /// </summary>
            public global::DMS.DataTables.DMSDataColumn QS_SessionID => _QS_SessionIDColumn;
            
            public global::DMS.DataTables.DMSDataColumn ParameterID => _ParameterIDColumn;
            
            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;
            
            public global::DMS.DataTables.DMSDataColumn ParameterValue => _ParameterValueColumn;
        }
        #endregion
        
        #region tblSessionHeatParametersRow
        
        /// <summary>
        /// Read-only typed view of one parameter row; each getter reads the row's backing array by
        /// position.
        /// </summary>
        public class tblSessionHeatParametersRow : global::DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Internal, so code outside this assembly gets rows only through the table, by NewRow
            /// or AddtblSessionHeatParametersRow.
            /// </summary>
            internal tblSessionHeatParametersRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
            }
            
            public global::System.Guid QS_SessionID {
                get {
                    // Element 0 of the backing array is QS_SessionID.
                    object value = ((object[])_data)[0];
                    // A DBNull session ID reads as Guid.Empty, so a missing ID can't be told apart
                    // from an empty Guid.
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    // Unboxing requires the stored object to be a Guid; any other type throws
                    // InvalidCastException.
                    return ((global::System.Guid)(value));
                }
            }
            
            public int ParameterID {
                get {
                    object value = ((object[])_data)[1];
                    // DBNull reads as 0, the same as a stored parameter ID of 0.
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    // The stored object must be a boxed int; a boxed long or short throws here
                    // instead of converting.
                    return ((int)(value));
                }
            }
            
            public int MeterNumber {
                get {
                    // MeterNumber sits at index 2 here, after ParameterID, whereas the summary
                    // tables put it at index 1.
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
            
            /// <summary>
            /// Unlike the other getters, this one applies no default: a DBNull comes back as
            /// DBNull.Value, and the caller must check for it.
            /// </summary>
            public object ParameterValue {
                get {
                    return ((object[])_data)[3];
                }
            }
        }
        #endregion
        
        #region tblSessionHeatSummaryTable
        
        /// <summary>
        /// Session summary table. Its SummaryValue column is int, and the Add method takes an int,
        /// so a summary has to be a whole number by the time it is stored.
        /// </summary>
        public class tblSessionHeatSummaryTable : global::DMS.DataTables.DMSTypedTableBase<tblSessionHeatSummaryRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_SessionIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _SummaryValueColumn;
            
            public tblSessionHeatSummaryTable() {
                this.TableName = "tblSessionHeatSummary";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Positions: QS_SessionID 0, MeterNumber 1, MeasurementID 2, SummaryValue 3.
            /// </summary>
            private void InitClass() {
                this._QS_SessionIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._SummaryValueColumn = new global::DMS.DataTables.DMSDataColumn("SummaryValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._SummaryValueColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblSessionHeatSummaryRow);
            }
            
            /// <summary>
            /// AddtblSessionHeatSummaryRow casts NewRow() to the type this returns, so the two must
            /// stay in step.
            /// </summary>
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSessionHeatSummaryRow(builder);
            }
            
            public tblSessionHeatSummaryRow this[int index] {
                get {
                    return ((tblSessionHeatSummaryRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            /// <summary>
            /// MeterNumber comes before MeasurementID. For example, (sid, 2, 14, 305) stores
            /// measurement 14 on meter 2 with the value 305, and swapping 2 and 14 would still
            /// compile.
            /// </summary>
            public tblSessionHeatSummaryRow AddtblSessionHeatSummaryRow(global::System.Guid QS_SessionID, int MeterNumber, int MeasurementID, int SummaryValue) {
                tblSessionHeatSummaryRow row = ((tblSessionHeatSummaryRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_SessionID,
                        MeterNumber,
                        MeasurementID,
                        SummaryValue};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            /// <summary>
            /// Returns the column object for the session key, not a value.
            /// </summary>
            public global::DMS.DataTables.DMSDataColumn QS_SessionID => _QS_SessionIDColumn;
            
            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;
            
            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;
            
            public global::DMS.DataTables.DMSDataColumn SummaryValue => _SummaryValueColumn;
        }
        #endregion
        
        #region tblSessionHeatSummaryRow
        
        /// <summary>
        /// Read-only typed row of the session summary; each getter replaces DBNull with a default
        /// before unboxing.
        /// </summary>
        public class tblSessionHeatSummaryRow : global::DMS.DataTables.DMSDataRow {
            
            internal tblSessionHeatSummaryRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
            }
            
            public global::System.Guid QS_SessionID {
                get {
                    // Index 0; a DBNull reads back as Guid.Empty.
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
            }
            
            public int MeterNumber {
                get {
                    // Index 1 in this table, not index 2 as in the parameters table.
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
            
            public int MeasurementID {
                get {
                    // Index 2; a DBNull reads as 0, the same as measurement ID 0.
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
            
            public int SummaryValue {
                get {
                    // A missing summary reads as 0, the same as a real zero, so this getter can't
                    // tell whether a value is absent.
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    // Requires a boxed int; any other numeric type throws InvalidCastException.
                    return ((int)(value));
                }
            }
        }
        #endregion
        
        #region tblStudyHeatSummaryTable
        
        /// <summary>
        /// Study-level counterpart of the session summary table, with QS_StudyID in place of
        /// QS_SessionID and the other columns in the same positions.
        /// </summary>
        public class tblStudyHeatSummaryTable : global::DMS.DataTables.DMSTypedTableBase<tblStudyHeatSummaryRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _SummaryValueColumn;
            
            public tblStudyHeatSummaryTable() {
                this.TableName = "tblStudyHeatSummary";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Positions: QS_StudyID 0, MeterNumber 1, MeasurementID 2, SummaryValue 3.
            /// </summary>
            private void InitClass() {
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._SummaryValueColumn = new global::DMS.DataTables.DMSDataColumn("SummaryValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._SummaryValueColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblStudyHeatSummaryRow);
            }
            
            /// <summary>
            /// AddtblStudyHeatSummaryRow casts NewRow() to this row type.
            /// </summary>
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblStudyHeatSummaryRow(builder);
            }
            
            public tblStudyHeatSummaryRow this[int index] {
                get {
                    return ((tblStudyHeatSummaryRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            /// <summary>
            /// Takes the same argument order as the session summary. For example, (studyId, 1, 7,
            /// 290) stores 290 for measurement 7 on meter 1.
            /// </summary>
            public tblStudyHeatSummaryRow AddtblStudyHeatSummaryRow(global::System.Guid QS_StudyID, int MeterNumber, int MeasurementID, int SummaryValue) {
                tblStudyHeatSummaryRow row = ((tblStudyHeatSummaryRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        MeterNumber,
                        MeasurementID,
                        SummaryValue};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            /// <summary>
            /// Returns the column object for the study key.
            /// </summary>
            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;
            
            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;
            
            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;
            
            public global::DMS.DataTables.DMSDataColumn SummaryValue => _SummaryValueColumn;
        }
        #endregion
        
        #region tblStudyHeatSummaryRow
        
        public class tblStudyHeatSummaryRow : global::DMS.DataTables.DMSDataRow {
            
            internal tblStudyHeatSummaryRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    // A DBNull study ID reads as Guid.Empty.
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
            
            public int MeasurementID {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
            
            public int SummaryValue {
                get {
                    // A DBNull summary reads as 0, the same as a stored 0.
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
        }
        #endregion
        
        #region tblLoggedHeatMeasurementsTable
        
        /// <summary>
        /// Its first column is an int log-measurement ID rather than a Guid, and the study Guid
        /// comes last.
        /// </summary>
        public class tblLoggedHeatMeasurementsTable : global::DMS.DataTables.DMSTypedTableBase<tblLoggedHeatMeasurementsRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_LogMeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            public tblLoggedHeatMeasurementsTable() {
                this.TableName = "tblLoggedHeatMeasurements";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Positions: QS_LogMeasurementID 0, MeasurementID 1, MeterNumber 2, QS_StudyID 3.
            /// MeasurementID comes before MeterNumber here, the reverse of the summary tables.
            /// </summary>
            private void InitClass() {
                this._QS_LogMeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_LogMeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_LogMeasurementIDColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblLoggedHeatMeasurementsRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblLoggedHeatMeasurementsRow(builder);
            }
            
            public tblLoggedHeatMeasurementsRow this[int index] {
                get {
                    return ((tblLoggedHeatMeasurementsRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            /// <summary>
            /// The first three arguments are all int, so any swap among them compiles. For example,
            /// (12, 4, 1, studyId) maps log ID 12 to measurement 4 on meter 1.
            /// </summary>
            public tblLoggedHeatMeasurementsRow AddtblLoggedHeatMeasurementsRow(int QS_LogMeasurementID, int MeasurementID, int MeterNumber, global::System.Guid QS_StudyID) {
                tblLoggedHeatMeasurementsRow row = ((tblLoggedHeatMeasurementsRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_LogMeasurementID,
                        MeasurementID,
                        MeterNumber,
                        QS_StudyID};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_LogMeasurementID => _QS_LogMeasurementIDColumn;
            
            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;
            
            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;
            
            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;
        }
        #endregion
        
        #region tblLoggedHeatMeasurementsRow
        
        /// <summary>
        /// Read-only typed row; its getters read indices 0 to 3 in the column order of this table.
        /// </summary>
        public class tblLoggedHeatMeasurementsRow : global::DMS.DataTables.DMSDataRow {
            
            internal tblLoggedHeatMeasurementsRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
            }
            
            public int QS_LogMeasurementID {
                get {
                    // A DBNull log-measurement ID reads as 0.
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
            
            public int MeasurementID {
                get {
                    // MeasurementID is at index 1 in this table.
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
            
            public int MeterNumber {
                get {
                    // MeterNumber is at index 2 in this table.
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    // The study ID is at index 3; a DBNull reads as Guid.Empty.
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
            }
        }
        #endregion
    }
}
