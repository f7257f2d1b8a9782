#pragma warning disable 1591

namespace MIREVEX.AcousticFamilyModule {
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class AcousticTables : global::MIREVEX.BaseModule.BaseTables {
        
        private tblCalibrationHistoryTable _tblCalibrationHistory;
        
        private tblCertificationsTable _tblCertifications;
        
        private tblImpulseResponseCurveTable _tblImpulseResponseCurve;
        
        private tblLoggedAcousticMeasurementsTable _tblLoggedAcousticMeasurements;
        
        private tblSessionAccumulatorTable _tblSessionAccumulator;
        
        private tblSessionAcousticParametersTable _tblSessionAcousticParameters;
        
        private tblSessionExceedanceTable _tblSessionExceedance;
        
        private tblSessionStatisticsTable _tblSessionStatistics;
        
        private tblSessionAcousticSummaryTable _tblSessionAcousticSummary;
        
        private tblStudyAccumulatorTable _tblStudyAccumulator;
        
        private tblStudyExceedanceTable _tblStudyExceedance;
        
        private tblStudyAcousticMeasurementsTable _tblStudyAcousticMeasurements;
        
        private tblStudyAcousticSummaryTable _tblStudyAcousticSummary;
        
        private tblStudyStatisticsTable _tblStudyStatistics;
        
        public AcousticTables() {
            this.BeginInit();
            this.InitClass();
            this.InitValidations();
            this.EndInit();
        }
        
        private void InitClass() {
            this.DataSetName = "AcousticTables";
            this.Prefix = "";
            this.Namespace = "MIREVEX.AcousticFamilyModule";
            this.EnforceConstraints = true;
            this._tblCalibrationHistory = new tblCalibrationHistoryTable();
            Tables.Add(this._tblCalibrationHistory);
            this._tblCertifications = new tblCertificationsTable();
            Tables.Add(this._tblCertifications);
            this._tblImpulseResponseCurve = new tblImpulseResponseCurveTable();
            Tables.Add(this._tblImpulseResponseCurve);
            this._tblLoggedAcousticMeasurements = new tblLoggedAcousticMeasurementsTable();
            Tables.Add(this._tblLoggedAcousticMeasurements);
            this._tblSessionAccumulator = new tblSessionAccumulatorTable();
            Tables.Add(this._tblSessionAccumulator);
            this._tblSessionAcousticParameters = new tblSessionAcousticParametersTable();
            Tables.Add(this._tblSessionAcousticParameters);
            this._tblSessionExceedance = new tblSessionExceedanceTable();
            Tables.Add(this._tblSessionExceedance);
            this._tblSessionStatistics = new tblSessionStatisticsTable();
            Tables.Add(this._tblSessionStatistics);
            this._tblSessionAcousticSummary = new tblSessionAcousticSummaryTable();
            Tables.Add(this._tblSessionAcousticSummary);
            this._tblStudyAccumulator = new tblStudyAccumulatorTable();
            Tables.Add(this._tblStudyAccumulator);
            this._tblStudyExceedance = new tblStudyExceedanceTable();
            Tables.Add(this._tblStudyExceedance);
            this._tblStudyAcousticMeasurements = new tblStudyAcousticMeasurementsTable();
            Tables.Add(this._tblStudyAcousticMeasurements);
            this._tblStudyAcousticSummary = new tblStudyAcousticSummaryTable();
            Tables.Add(this._tblStudyAcousticSummary);
            this._tblStudyStatistics = new tblStudyStatisticsTable();
            Tables.Add(this._tblStudyStatistics);
        }
        
        public tblCalibrationHistoryTable tblCalibrationHistory {
            get {
                return this._tblCalibrationHistory;
            }
        }
        
        public tblCertificationsTable tblCertifications {
            get {
                return this._tblCertifications;
            }
        }
        
        public tblImpulseResponseCurveTable tblImpulseResponseCurve {
            get {
                return this._tblImpulseResponseCurve;
            }
        }
        
        public tblLoggedAcousticMeasurementsTable tblLoggedAcousticMeasurements {
            get {
                return this._tblLoggedAcousticMeasurements;
            }
        }
        
        public tblSessionAccumulatorTable tblSessionAccumulator {
            get {
                return this._tblSessionAccumulator;
            }
        }
        
        public tblSessionAcousticParametersTable tblSessionAcousticParameters {
            get {
                return this._tblSessionAcousticParameters;
            }
        }
        
        public tblSessionExceedanceTable tblSessionExceedance {
            get {
                return this._tblSessionExceedance;
            }
        }
        
        public tblSessionStatisticsTable tblSessionStatistics {
            get {
                return this._tblSessionStatistics;
            }
        }
        
        public tblSessionAcousticSummaryTable tblSessionAcousticSummary {
            get {
                return this._tblSessionAcousticSummary;
            }
        }
        
        public tblStudyAccumulatorTable tblStudyAccumulator {
            get {
                return this._tblStudyAccumulator;
            }
        }
        
        public tblStudyExceedanceTable tblStudyExceedance {
            get {
                return this._tblStudyExceedance;
            }
        }
        
        public tblStudyAcousticMeasurementsTable tblStudyAcousticMeasurements {
            get {
                return this._tblStudyAcousticMeasurements;
            }
        }
        
        public tblStudyAcousticSummaryTable tblStudyAcousticSummary {
            get {
                return this._tblStudyAcousticSummary;
            }
        }
        
        public tblStudyStatisticsTable tblStudyStatistics {
            get {
                return this._tblStudyStatistics;
            }
        }

        #region tblCalibrationHistoryTable
        
        public class tblCalibrationHistoryTable : global::DMS.DataTables.DMSTypedTableBase<tblCalibrationHistoryRow> {
            
            private global::DMS.DataTables.DMSDataColumn _CalibrationHistoryIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _QS_SessionIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;

            private global::DMS.DataTables.DMSDataColumn _MicrophoneColumn;
            
            private global::DMS.DataTables.DMSDataColumn _DeviationColumn;
            
            private global::DMS.DataTables.DMSDataColumn _RangeCeilingColumn;
            
            private global::DMS.DataTables.DMSDataColumn _CalibratorSerialNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _CalibratorFrequencyColumn;
            
            private global::DMS.DataTables.DMSDataColumn _CalibratorLevelColumn;
            
            private global::DMS.DataTables.DMSDataColumn _DateColumn;
            
            private global::DMS.DataTables.DMSDataColumn _IsVerificationColumn;

            public tblCalibrationHistoryTable() {
                this.TableName = "tblCalibrationHistory";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            internal tblCalibrationHistoryTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }

            private void InitClass() {
                this._CalibrationHistoryIDColumn = new global::DMS.DataTables.DMSDataColumn("CalibrationHistoryID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._CalibrationHistoryIDColumn);
                this._QS_SessionIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._MicrophoneColumn = new global::DMS.DataTables.DMSDataColumn("Microphone", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MicrophoneColumn);
                this._DeviationColumn = new global::DMS.DataTables.DMSDataColumn("Deviation", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._DeviationColumn);
                this._RangeCeilingColumn = new global::DMS.DataTables.DMSDataColumn("RangeCeiling", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._RangeCeilingColumn);
                this._CalibratorSerialNumberColumn = new global::DMS.DataTables.DMSDataColumn("CalibratorSerialNumber", typeof(string), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._CalibratorSerialNumberColumn);
                this._CalibratorFrequencyColumn = new global::DMS.DataTables.DMSDataColumn("CalibratorFrequency", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._CalibratorFrequencyColumn);
                this._CalibratorLevelColumn = new global::DMS.DataTables.DMSDataColumn("CalibratorLevel", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._CalibratorLevelColumn);
                this._DateColumn = new global::DMS.DataTables.DMSDataColumn("Date", typeof(global::System.DateTime), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._DateColumn);
                this._IsVerificationColumn = new global::DMS.DataTables.DMSDataColumn("IsVerification", typeof(bool), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._IsVerificationColumn);
            }

            protected override global::System.Type GetRowType() {
                return typeof(tblCalibrationHistoryRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblCalibrationHistoryRow(builder);
            }

            public tblCalibrationHistoryRow this[int index] {
                get {
                    return ((tblCalibrationHistoryRow)(Rows[index]));
                }
            }

            public int Count => Rows.Count;
            
            public tblCalibrationHistoryRow AddtblCalibrationHistoryRow(int CalibrationHistoryID, global::System.Guid QS_SessionID, int MeterNumber, int Microphone, int Deviation, int RangeCeiling, string CalibratorSerialNumber, int CalibratorFrequency, int CalibratorLevel, global::System.DateTime Date, bool IsVerification) {
                tblCalibrationHistoryRow row = ((tblCalibrationHistoryRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        CalibrationHistoryID,
                        QS_SessionID,
                        MeterNumber,
                        Microphone,
                        Deviation,
                        RangeCeiling,
                        CalibratorSerialNumber,
                        CalibratorFrequency,
                        CalibratorLevel,
                        Date,
                        IsVerification};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }

            public global::DMS.DataTables.DMSDataColumn CalibrationHistoryID => _CalibrationHistoryIDColumn;

            public global::DMS.DataTables.DMSDataColumn QS_SessionID => _QS_SessionIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn Microphone => _MicrophoneColumn;

            public global::DMS.DataTables.DMSDataColumn Deviation => _DeviationColumn;

            public global::DMS.DataTables.DMSDataColumn RangeCeiling => _RangeCeilingColumn;

            public global::DMS.DataTables.DMSDataColumn CalibratorSerialNumber => _CalibratorSerialNumberColumn;

            public global::DMS.DataTables.DMSDataColumn CalibratorFrequency => _CalibratorFrequencyColumn;

            public global::DMS.DataTables.DMSDataColumn CalibratorLevel => _CalibratorLevelColumn;

            public global::DMS.DataTables.DMSDataColumn Date => _DateColumn;

            public global::DMS.DataTables.DMSDataColumn IsVerification => _IsVerificationColumn;
        }
        #endregion
        
        #region tblCertificationsTable
        
        public class tblCertificationsTable : global::DMS.DataTables.DMSTypedTableBase<tblCertificationsRow> {
            
            private global::DMS.DataTables.DMSDataColumn _DeviceSerialNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _CertificationNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _CertificationDateColumn;
            
            private global::DMS.DataTables.DMSDataColumn _PerformedByColumn;
            
            public tblCertificationsTable() {
                this.TableName = "tblCertifications";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblCertificationsTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._DeviceSerialNumberColumn = new global::DMS.DataTables.DMSDataColumn("DeviceSerialNumber", typeof(string), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._DeviceSerialNumberColumn);
                this._CertificationNumberColumn = new global::DMS.DataTables.DMSDataColumn("CertificationNumber", typeof(string), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._CertificationNumberColumn);
                this._CertificationDateColumn = new global::DMS.DataTables.DMSDataColumn("CertificationDate", typeof(global::System.DateTime), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._CertificationDateColumn);
                this._PerformedByColumn = new global::DMS.DataTables.DMSDataColumn("PerformedBy", typeof(string), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._PerformedByColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblCertificationsRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblCertificationsRow(builder);
            }
            
            public tblCertificationsRow this[int index] {
                get {
                    return ((tblCertificationsRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;
            
            public tblCertificationsRow AddtblCertificationsRow(string DeviceSerialNumber, string CertificationNumber, global::System.DateTime CertificationDate, string PerformedBy) {
                tblCertificationsRow row = ((tblCertificationsRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        DeviceSerialNumber,
                        CertificationNumber,
                        CertificationDate,
                        PerformedBy};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn DeviceSerialNumber => _DeviceSerialNumberColumn;

            public global::DMS.DataTables.DMSDataColumn CertificationNumber => _CertificationNumberColumn;

            public global::DMS.DataTables.DMSDataColumn CertificationDate => _CertificationDateColumn;

            public global::DMS.DataTables.DMSDataColumn PerformedBy => _PerformedByColumn;
        }
        #endregion
        
        #region tblImpulseResponseCurveTable
        
        public class tblImpulseResponseCurveTable : global::DMS.DataTables.DMSTypedTableBase<tblImpulseResponseCurveRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _SamplingFreqColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _RegressionEndColumn;
            
            private global::DMS.DataTables.DMSDataColumn _EditedRegressionEndColumn;
            
            private global::DMS.DataTables.DMSDataColumn _CurveColumn;
            
            public tblImpulseResponseCurveTable() {
                this.TableName = "tblImpulseResponseCurve";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblImpulseResponseCurveTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
                this._SamplingFreqColumn = new global::DMS.DataTables.DMSDataColumn("SamplingFreq", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._SamplingFreqColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
                this._RegressionEndColumn = new global::DMS.DataTables.DMSDataColumn("RegressionEnd", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._RegressionEndColumn);
                this._EditedRegressionEndColumn = new global::DMS.DataTables.DMSDataColumn("EditedRegressionEnd", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._EditedRegressionEndColumn);
                this._CurveColumn = new global::DMS.DataTables.DMSDataColumn("Curve", typeof(byte[]), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._CurveColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblImpulseResponseCurveRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblImpulseResponseCurveRow(builder);
            }
            
            public tblImpulseResponseCurveRow this[int index] {
                get {
                    return ((tblImpulseResponseCurveRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;
            
            public tblImpulseResponseCurveRow AddtblImpulseResponseCurveRow(global::System.Guid QS_StudyID, int SamplingFreq, int FilterID, int RegressionEnd, int EditedRegressionEnd, byte[] Curve) {
                tblImpulseResponseCurveRow row = ((tblImpulseResponseCurveRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        SamplingFreq,
                        FilterID,
                        RegressionEnd,
                        EditedRegressionEnd,
                        Curve};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;

            public global::DMS.DataTables.DMSDataColumn SamplingFreq => _SamplingFreqColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;

            public global::DMS.DataTables.DMSDataColumn RegressionEnd => _RegressionEndColumn;

            public global::DMS.DataTables.DMSDataColumn EditedRegressionEnd => _EditedRegressionEndColumn;

            public global::DMS.DataTables.DMSDataColumn Curve => _CurveColumn;
            }
        #endregion
        
        #region tblLoggedAcousticMeasurementsTable
        
        public class tblLoggedAcousticMeasurementsTable : global::DMS.DataTables.DMSTypedTableBase<tblLoggedAcousticMeasurementsRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_LogMeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            public tblLoggedAcousticMeasurementsTable() {
                this.TableName = "tblLoggedAcousticMeasurements";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblLoggedAcousticMeasurementsTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_LogMeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_LogMeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_LogMeasurementIDColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblLoggedAcousticMeasurementsRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblLoggedAcousticMeasurementsRow(builder);
            }
            
            public tblLoggedAcousticMeasurementsRow this[int index] {
                get {
                    return ((tblLoggedAcousticMeasurementsRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblLoggedAcousticMeasurementsRow AddtblLoggedAcousticMeasurementsRow(int QS_LogMeasurementID, int MeasurementID, int MeterNumber, int FilterID, global::System.Guid QS_StudyID) {
                tblLoggedAcousticMeasurementsRow row = ((tblLoggedAcousticMeasurementsRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_LogMeasurementID,
                        MeasurementID,
                        MeterNumber,
                        FilterID,
                        QS_StudyID};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_LogMeasurementID => _QS_LogMeasurementIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;

            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;
        }
        #endregion
        
        #region tblSessionAccumulatorTable

        public class tblSessionAccumulatorTable : global::DMS.DataTables.DMSTypedTableBase<tblSessionAccumulatorRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_SessionIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _AccumulatorColumn;
            
            public tblSessionAccumulatorTable() {
                this.TableName = "tblSessionAccumulator";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblSessionAccumulatorTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_SessionIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
                this._AccumulatorColumn = new global::DMS.DataTables.DMSDataColumn("Accumulator", typeof(decimal), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._AccumulatorColumn);
            }

            protected override global::System.Type GetRowType() {
                return typeof(tblSessionAccumulatorRow);
            }

            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSessionAccumulatorRow(builder);
            }

            public tblSessionAccumulatorRow this[int index] {
                get {
                    return ((tblSessionAccumulatorRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblSessionAccumulatorRow AddtblSessionAccumulatorRow(global::System.Guid QS_SessionID, int MeterNumber, int MeasurementID, int FilterID, decimal Accumulator) {
                tblSessionAccumulatorRow row = ((tblSessionAccumulatorRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_SessionID,
                        MeterNumber,
                        MeasurementID,
                        FilterID,
                        Accumulator};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }

            public global::DMS.DataTables.DMSDataColumn QS_SessionID => _QS_SessionIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;

            public global::DMS.DataTables.DMSDataColumn Accumulator => _AccumulatorColumn;
        }
        #endregion
        
        #region tblSessionAcousticParametersTable
        
        public class tblSessionAcousticParametersTable : global::DMS.DataTables.DMSTypedTableBase<tblSessionAcousticParametersRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_SessionIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _ParameterIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _ParameterValueColumn;
            
            public tblSessionAcousticParametersTable() {
                this.TableName = "tblSessionAcousticParameters";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblSessionAcousticParametersTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_SessionIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._ParameterIDColumn = new global::DMS.DataTables.DMSDataColumn("ParameterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._ParameterIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._ParameterValueColumn = new global::DMS.DataTables.DMSDataColumn("ParameterValue", typeof(object), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._ParameterValueColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblSessionAcousticParametersRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSessionAcousticParametersRow(builder);
            }
            
            public tblSessionAcousticParametersRow this[int index] {
                get {
                    return ((tblSessionAcousticParametersRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblSessionAcousticParametersRow AddtblSessionAcousticParametersRow(global::System.Guid QS_SessionID, int ParameterID, int MeterNumber, object ParameterValue) {
                tblSessionAcousticParametersRow row = ((tblSessionAcousticParametersRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_SessionID,
                        ParameterID,
                        MeterNumber,
                        ParameterValue};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_SessionID => _QS_SessionIDColumn;

            public global::DMS.DataTables.DMSDataColumn ParameterID => _ParameterIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn ParameterValue => _ParameterValueColumn;
        }
        #endregion
        
        #region tblSessionExceedanceTable
        
        public class tblSessionExceedanceTable : global::DMS.DataTables.DMSTypedTableBase<tblSessionExceedanceRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_SessionIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _PercentValueColumn;
            
            private global::DMS.DataTables.DMSDataColumn _dBValueColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _ResponseIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;

            public tblSessionExceedanceTable() {
                this.TableName = "tblSessionExceedance";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            internal tblSessionExceedanceTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_SessionIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._PercentValueColumn = new global::DMS.DataTables.DMSDataColumn("PercentValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._PercentValueColumn);
                this._dBValueColumn = new global::DMS.DataTables.DMSDataColumn("dBValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._dBValueColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._ResponseIDColumn = new global::DMS.DataTables.DMSDataColumn("ResponseID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._ResponseIDColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
            }

            protected override global::System.Type GetRowType() {
                return typeof(tblSessionExceedanceRow);
            }

            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSessionExceedanceRow(builder);
            }

            public tblSessionExceedanceRow this[int index] {
                get {
                    return ((tblSessionExceedanceRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblSessionExceedanceRow AddtblSessionExceedanceRow(global::System.Guid QS_SessionID, int PercentValue, int dBValue, int MeterNumber, int ResponseID, int FilterID) {
                tblSessionExceedanceRow row = ((tblSessionExceedanceRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_SessionID,
                        PercentValue,
                        dBValue,
                        MeterNumber,
                        ResponseID,
                        FilterID};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }

            public global::DMS.DataTables.DMSDataColumn QS_SessionID => _QS_SessionIDColumn;

            public global::DMS.DataTables.DMSDataColumn PercentValue => _PercentValueColumn;

            public global::DMS.DataTables.DMSDataColumn dBValue => _dBValueColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn ResponseID => _ResponseIDColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;
        }
        #endregion
        
        #region tblSessionStatisticsTable
        
        public class tblSessionStatisticsTable : global::DMS.DataTables.DMSTypedTableBase<tblSessionStatisticsRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_SessionIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _dBValueColumn;
            
            private global::DMS.DataTables.DMSDataColumn _PercentValueColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _ResponseIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            public tblSessionStatisticsTable() {
                this.TableName = "tblSessionStatistics";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblSessionStatisticsTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_SessionIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._dBValueColumn = new global::DMS.DataTables.DMSDataColumn("dBValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._dBValueColumn);
                this._PercentValueColumn = new global::DMS.DataTables.DMSDataColumn("PercentValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._PercentValueColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._ResponseIDColumn = new global::DMS.DataTables.DMSDataColumn("ResponseID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._ResponseIDColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblSessionStatisticsRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSessionStatisticsRow(builder);
            }
            
            public tblSessionStatisticsRow this[int index] {
                get {
                    return ((tblSessionStatisticsRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;
            
            public tblSessionStatisticsRow AddtblSessionStatisticsRow(global::System.Guid QS_SessionID, int dBValue, int PercentValue, int MeterNumber, int ResponseID, int FilterID) {
                tblSessionStatisticsRow row = ((tblSessionStatisticsRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_SessionID,
                        dBValue,
                        PercentValue,
                        MeterNumber,
                        ResponseID,
                        FilterID};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_SessionID => _QS_SessionIDColumn;

            public global::DMS.DataTables.DMSDataColumn dBValue => _dBValueColumn;

            public global::DMS.DataTables.DMSDataColumn PercentValue => _PercentValueColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn ResponseID => _ResponseIDColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;
            }
        #endregion
        
        #region tblSessionAcousticSummaryTable
        
        public class tblSessionAcousticSummaryTable : global::DMS.DataTables.DMSTypedTableBase<tblSessionAcousticSummaryRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_SessionIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _SummaryValueColumn;
            
            public tblSessionAcousticSummaryTable() {
                this.TableName = "tblSessionAcousticSummary";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblSessionAcousticSummaryTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_SessionIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_SessionID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
                this._SummaryValueColumn = new global::DMS.DataTables.DMSDataColumn("SummaryValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._SummaryValueColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblSessionAcousticSummaryRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSessionAcousticSummaryRow(builder);
            }
            
            public tblSessionAcousticSummaryRow this[int index] {
                get {
                    return ((tblSessionAcousticSummaryRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblSessionAcousticSummaryRow AddtblSessionAcousticSummaryRow(global::System.Guid QS_SessionID, int MeterNumber, int MeasurementID, int FilterID, int SummaryValue) {
                tblSessionAcousticSummaryRow row = ((tblSessionAcousticSummaryRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_SessionID,
                        MeterNumber,
                        MeasurementID,
                        FilterID,
                        SummaryValue};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_SessionID => _QS_SessionIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;

            public global::DMS.DataTables.DMSDataColumn SummaryValue => _SummaryValueColumn;
        }
        #endregion
        
        #region tblStudyAccumulatorTable
        
        public class tblStudyAccumulatorTable : global::DMS.DataTables.DMSTypedTableBase<tblStudyAccumulatorRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _AccumulatorColumn;
            
            public tblStudyAccumulatorTable() {
                this.TableName = "tblStudyAccumulator";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblStudyAccumulatorTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
                this._AccumulatorColumn = new global::DMS.DataTables.DMSDataColumn("Accumulator", typeof(decimal), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._AccumulatorColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblStudyAccumulatorRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblStudyAccumulatorRow(builder);
            }
            
            public tblStudyAccumulatorRow this[int index] {
                get {
                    return ((tblStudyAccumulatorRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblStudyAccumulatorRow AddtblStudyAccumulatorRow(global::System.Guid QS_StudyID, int MeterNumber, int MeasurementID, int FilterID, decimal Accumulator) {
                tblStudyAccumulatorRow row = ((tblStudyAccumulatorRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        MeterNumber,
                        MeasurementID,
                        FilterID,
                        Accumulator};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;

            public global::DMS.DataTables.DMSDataColumn Accumulator => _AccumulatorColumn;
        }
        #endregion
        
        #region tblStudyExceedanceTable
        
        public class tblStudyExceedanceTable : global::DMS.DataTables.DMSTypedTableBase<tblStudyExceedanceRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _PercentValueColumn;
            
            private global::DMS.DataTables.DMSDataColumn _dBValueColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            public tblStudyExceedanceTable() {
                this.TableName = "tblStudyExceedance";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblStudyExceedanceTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
                this._PercentValueColumn = new global::DMS.DataTables.DMSDataColumn("PercentValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._PercentValueColumn);
                this._dBValueColumn = new global::DMS.DataTables.DMSDataColumn("dBValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._dBValueColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblStudyExceedanceRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblStudyExceedanceRow(builder);
            }
            
            public tblStudyExceedanceRow this[int index] {
                get {
                    return ((tblStudyExceedanceRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblStudyExceedanceRow AddtblStudyExceedanceRow(global::System.Guid QS_StudyID, int PercentValue, int dBValue, int MeterNumber, int FilterID) {
                tblStudyExceedanceRow row = ((tblStudyExceedanceRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        PercentValue,
                        dBValue,
                        MeterNumber,
                        FilterID};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;

            public global::DMS.DataTables.DMSDataColumn PercentValue => _PercentValueColumn;

            public global::DMS.DataTables.DMSDataColumn dBValue => _dBValueColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;
        }
        #endregion
        
        #region tblStudyAcousticMeasurementsTable
        
        public class tblStudyAcousticMeasurementsTable : global::DMS.DataTables.DMSTypedTableBase<tblStudyAcousticMeasurementsRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementValueColumn;
            
            public tblStudyAcousticMeasurementsTable() {
                this.TableName = "tblStudyAcousticMeasurements";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblStudyAcousticMeasurementsTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._MeasurementValueColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementValue", typeof(object), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementValueColumn);
            }

            protected override global::System.Type GetRowType() {
                return typeof(tblStudyAcousticMeasurementsRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblStudyAcousticMeasurementsRow(builder);
            }
            
            public tblStudyAcousticMeasurementsRow this[int index] {
                get {
                    return ((tblStudyAcousticMeasurementsRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblStudyAcousticMeasurementsRow AddtblStudyAcousticMeasurementsRow(global::System.Guid QS_StudyID, int MeasurementID, int MeterNumber, object MeasurementValue) {
                tblStudyAcousticMeasurementsRow row = ((tblStudyAcousticMeasurementsRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        MeasurementID,
                        MeterNumber,
                        MeasurementValue};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn MeasurementValue => _MeasurementValueColumn;
        }
        #endregion
        
        #region tblStudyAcousticSummaryTable
        
        public class tblStudyAcousticSummaryTable : global::DMS.DataTables.DMSTypedTableBase<tblStudyAcousticSummaryRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeasurementIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _SummaryValueColumn;
            
            public tblStudyAcousticSummaryTable() {
                this.TableName = "tblStudyAcousticSummary";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblStudyAcousticSummaryTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._MeasurementIDColumn = new global::DMS.DataTables.DMSDataColumn("MeasurementID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
                this._SummaryValueColumn = new global::DMS.DataTables.DMSDataColumn("SummaryValue", typeof(object), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._SummaryValueColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblStudyAcousticSummaryRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblStudyAcousticSummaryRow(builder);
            }
            
            public tblStudyAcousticSummaryRow this[int index] {
                get {
                    return ((tblStudyAcousticSummaryRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblStudyAcousticSummaryRow AddtblStudyAcousticSummaryRow(global::System.Guid QS_StudyID, int MeterNumber, int MeasurementID, int FilterID, object SummaryValue) {
                tblStudyAcousticSummaryRow row = ((tblStudyAcousticSummaryRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        MeterNumber,
                        MeasurementID,
                        FilterID,
                        SummaryValue};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn MeasurementID => _MeasurementIDColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;

            public global::DMS.DataTables.DMSDataColumn SummaryValue => _SummaryValueColumn;
        }
        #endregion
        
        #region tblStudyStatisticsTable
        
        public class tblStudyStatisticsTable : global::DMS.DataTables.DMSTypedTableBase<tblStudyStatisticsRow> {
            
            private global::DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private global::DMS.DataTables.DMSDataColumn _dBValueColumn;
            
            private global::DMS.DataTables.DMSDataColumn _PercentValueColumn;
            
            private global::DMS.DataTables.DMSDataColumn _MeterNumberColumn;
            
            private global::DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            public tblStudyStatisticsTable() {
                this.TableName = "tblStudyStatistics";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            internal tblStudyStatisticsTable(global::DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }
            
            private void InitClass() {
                this._QS_StudyIDColumn = new global::DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(global::System.Guid), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
                this._dBValueColumn = new global::DMS.DataTables.DMSDataColumn("dBValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._dBValueColumn);
                this._PercentValueColumn = new global::DMS.DataTables.DMSDataColumn("PercentValue", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._PercentValueColumn);
                this._MeterNumberColumn = new global::DMS.DataTables.DMSDataColumn("MeterNumber", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._MeterNumberColumn);
                this._FilterIDColumn = new global::DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, global::DMS.DataTables.DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
            }
            
            protected override global::System.Type GetRowType() {
                return typeof(tblStudyStatisticsRow);
            }
            
            protected override global::DMS.DataTables.DMSDataRow NewRowFromBuilder(global::DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblStudyStatisticsRow(builder);
            }
            
            public tblStudyStatisticsRow this[int index] {
                get {
                    return ((tblStudyStatisticsRow)(this.Rows[index]));
                }
            }

            public int Count => Rows.Count;

            public tblStudyStatisticsRow AddtblStudyStatisticsRow(global::System.Guid QS_StudyID, int dBValue, int PercentValue, int MeterNumber, int FilterID) {
                tblStudyStatisticsRow row = ((tblStudyStatisticsRow)(NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        dBValue,
                        PercentValue,
                        MeterNumber,
                        FilterID};
                row.ItemArray = columnValuesArray;
                Rows.Add(row);
                return row;
            }
            
            public global::DMS.DataTables.DMSDataColumn QS_StudyID => _QS_StudyIDColumn;

            public global::DMS.DataTables.DMSDataColumn dBValue => _dBValueColumn;

            public global::DMS.DataTables.DMSDataColumn PercentValue => _PercentValueColumn;

            public global::DMS.DataTables.DMSDataColumn MeterNumber => _MeterNumberColumn;

            public global::DMS.DataTables.DMSDataColumn FilterID => _FilterIDColumn;
            }
        #endregion
        
        #region tblCalibrationHistoryRow
        
        public class tblCalibrationHistoryRow : global::DMS.DataTables.DMSDataRow {
            
            private tblCalibrationHistoryTable _tblCalibrationHistory;

            internal tblCalibrationHistoryRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblCalibrationHistory = ((tblCalibrationHistoryTable)(this.Table));
            
            }

            public int CalibrationHistoryID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public global::System.Guid QS_SessionID {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int Microphone {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public int Deviation {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public int RangeCeiling {
                get {
                    object value = ((object[])_data)[5];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[5] = value;
                }
            }
            
            public string CalibratorSerialNumber {
                get {
                    object value = ((object[])_data)[6];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return ((string)(value));
                }
                set {
                    ((object[])_data)[6] = value;
                }
            }
            
            public int CalibratorFrequency {
                get {
                    object value = ((object[])_data)[7];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[7] = value;
                }
            }
            
            public int CalibratorLevel {
                get {
                    object value = ((object[])_data)[8];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[8] = value;
                }
            }
            
            public global::System.DateTime Date {
                get {
                    object value = ((object[])_data)[9];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.DateTime.MinValue;
                    }
                    return ((global::System.DateTime)(value));
                }
                set {
                    ((object[])_data)[9] = value;
                }
            }
            
            public bool IsVerification {
                get {
                    object value = ((object[])_data)[10];
                    if ((value == global::System.DBNull.Value)) {
                        value = false;
                    }
                    return ((bool)(value));
                }
                set {
                    ((object[])_data)[10] = value;
                }
            }

            public bool IsCalibrationHistoryIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }

            public void SetCalibrationHistoryIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }

            public bool IsQS_SessionIDNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }

            public void SetQS_SessionIDNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }

            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }

            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }

            public bool IsMicrophoneNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }

            public void SetMicrophoneNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }

            public bool IsDeviationNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }

            public void SetDeviationNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }

            public bool IsRangeCeilingNull() {
                object value = ((object[])_data)[5];
                return ((value == null) || (global::System.DBNull.Value == value));
            }

            public void SetRangeCeilingNull() {
                ((global::System.Object[])this._data)[5] = global::System.Convert.DBNull;
            }

            public bool IsCalibratorSerialNumberNull() {
                object value = ((object[])_data)[6];
                return ((value == null) || (global::System.DBNull.Value == value));
            }

            public void SetCalibratorSerialNumberNull() {
                ((global::System.Object[])this._data)[6] = global::System.Convert.DBNull;
            }

            public bool IsCalibratorFrequencyNull() {
                object value = ((object[])_data)[7];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetCalibratorFrequencyNull() {
                ((global::System.Object[])this._data)[7] = global::System.Convert.DBNull;
            }
            
            public bool IsCalibratorLevelNull() {
                object value = ((object[])_data)[8];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetCalibratorLevelNull() {
                ((global::System.Object[])this._data)[8] = global::System.Convert.DBNull;
            }
            
            public bool IsDateNull() {
                object value = ((object[])_data)[9];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetDateNull() {
                ((global::System.Object[])this._data)[9] = global::System.Convert.DBNull;
            }
            
            public bool IsIsVerificationNull() {
                object value = ((object[])_data)[10];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetIsVerificationNull() {
                ((global::System.Object[])this._data)[10] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblCertificationsRow
        
        public class tblCertificationsRow : global::DMS.DataTables.DMSDataRow {
            
            private tblCertificationsTable _tblCertifications;
            
            internal tblCertificationsRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblCertifications = ((tblCertificationsTable)(this.Table));
            }
            
            public string DeviceSerialNumber {
                get {
                    object value = ((object[])this._data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return ((string)(value));
                }
                set {
                    ((global::System.Object[])this._data)[0] = value;
                }
            }
            
            public string CertificationNumber {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return ((string)(value));
                }
                set {
                    ((object[])this._data)[1] = value;
                }
            }
            
            public global::System.DateTime CertificationDate {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.DateTime.MinValue;
                    }
                    return ((global::System.DateTime)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public string PerformedBy {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return ((string)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public bool IsDeviceSerialNumberNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetDeviceSerialNumberNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsCertificationNumberNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetCertificationNumberNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsCertificationDateNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetCertificationDateNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsPerformedByNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetPerformedByNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblImpulseResponseCurveRow
        
        public class tblImpulseResponseCurveRow : global::DMS.DataTables.DMSDataRow {
            
            private tblImpulseResponseCurveTable _tblImpulseResponseCurve;
            
            internal tblImpulseResponseCurveRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblImpulseResponseCurve = ((tblImpulseResponseCurveTable)(this.Table));
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public int SamplingFreq {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int RegressionEnd {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public int EditedRegressionEnd {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public byte[] Curve {
                get {
                    object value = ((object[])_data)[5];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.DBNull.Value;
                    }
                    return ((byte[])(value));
                }
                set {
                    ((object[])_data)[5] = value;
                }
            }
            
            public bool IsQS_StudyIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_StudyIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsSamplingFreqNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetSamplingFreqNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsRegressionEndNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetRegressionEndNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
            
            public bool IsEditedRegressionEndNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetEditedRegressionEndNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
            
            public bool IsCurveNull() {
                object value = ((object[])_data)[5];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetCurveNull() {
                ((global::System.Object[])this._data)[5] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblLoggedAcousticMeasurementsRow
        
        public class tblLoggedAcousticMeasurementsRow : global::DMS.DataTables.DMSDataRow {
            
            private tblLoggedAcousticMeasurementsTable _tblLoggedAcousticMeasurements;
            
            internal tblLoggedAcousticMeasurementsRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblLoggedAcousticMeasurements = ((tblLoggedAcousticMeasurementsTable)(this.Table));
            
            }
            
            public int QS_LogMeasurementID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public int MeasurementID {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public bool IsQS_LogMeasurementIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_LogMeasurementIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsMeasurementIDNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeasurementIDNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
            
            public bool IsQS_StudyIDNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_StudyIDNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblSessionAccumulatorRow
        
        public class tblSessionAccumulatorRow : global::DMS.DataTables.DMSDataRow {
            
            private tblSessionAccumulatorTable _tblSessionAccumulator;
            
            internal tblSessionAccumulatorRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblSessionAccumulator = ((tblSessionAccumulatorTable)(this.Table));
            
            }
            
            public global::System.Guid QS_SessionID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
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
                set {
                    ((object[])_data)[1] = value;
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
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public decimal Accumulator {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.DBNull.Value;
                    }
                    return ((decimal)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public bool IsQS_SessionIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_SessionIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsMeasurementIDNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeasurementIDNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }

            public bool IsAccumulatorNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetAccumulatorNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblSessionAcousticParametersRow
        
        public class tblSessionAcousticParametersRow : global::DMS.DataTables.DMSDataRow {
            
            private tblSessionAcousticParametersTable _tblSessionAcousticParameters;
            
            internal tblSessionAcousticParametersRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblSessionAcousticParameters = ((tblSessionAcousticParametersTable)(this.Table));
            
            }
            
            public global::System.Guid QS_SessionID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public int ParameterID {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public object ParameterValue {
                get {
                    return ((object[])_data)[3];
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public bool IsQS_SessionIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_SessionIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsParameterIDNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetParameterIDNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsParameterValueNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetParameterValueNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblSessionExceedanceRow
        
        public class tblSessionExceedanceRow : global::DMS.DataTables.DMSDataRow {
            
            private tblSessionExceedanceTable _tblSessionExceedance;
            
            internal tblSessionExceedanceRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblSessionExceedance = ((tblSessionExceedanceTable)(this.Table));
            
            }
            
            public global::System.Guid QS_SessionID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public int PercentValue {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int dBValue {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public int ResponseID {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[5];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[5] = value;
                }
            }
            
            public bool IsQS_SessionIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_SessionIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsPercentValueNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetPercentValueNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsdBValueNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetdBValueNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
            
            public bool IsResponseIDNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetResponseIDNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[5];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[5] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblSessionStatisticsRow
        
        public class tblSessionStatisticsRow : global::DMS.DataTables.DMSDataRow {
            
            private tblSessionStatisticsTable _tblSessionStatistics;
            
            internal tblSessionStatisticsRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblSessionStatistics = ((tblSessionStatisticsTable)(this.Table));
            }
            
            public global::System.Guid QS_SessionID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public int dBValue {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int PercentValue {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public int ResponseID {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[5];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[5] = value;
                }
            }

            public bool IsQS_SessionIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_SessionIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsdBValueNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetdBValueNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsPercentValueNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetPercentValueNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
            
            public bool IsResponseIDNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetResponseIDNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[5];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[5] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblSessionAcousticSummaryRow
        
        public class tblSessionAcousticSummaryRow : global::DMS.DataTables.DMSDataRow {
            
            private tblSessionAcousticSummaryTable _tblSessionAcousticSummary;
            
            internal tblSessionAcousticSummaryRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblSessionAcousticSummary = ((tblSessionAcousticSummaryTable)(this.Table));
            }
            
            public global::System.Guid QS_SessionID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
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
                set {
                    ((object[])_data)[1] = value;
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
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public int SummaryValue {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }

            public bool IsQS_SessionIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }

            public void SetQS_SessionIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }

            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsMeasurementIDNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeasurementIDNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
            
            public bool IsSummaryValueNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetSummaryValueNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblStudyAccumulatorRow
        
        public class tblStudyAccumulatorRow : global::DMS.DataTables.DMSDataRow {
            
            private tblStudyAccumulatorTable _tblStudyAccumulator;
            
            internal tblStudyAccumulatorRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblStudyAccumulator = ((tblStudyAccumulatorTable)(this.Table));
            
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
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
                set {
                    ((object[])_data)[1] = value;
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
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public decimal Accumulator {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.DBNull.Value;
                    }
                    return ((decimal)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public bool IsQS_StudyIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_StudyIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsMeasurementIDNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeasurementIDNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
            
            public bool IsAccumulatorNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetAccumulatorNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblStudyExceedanceRow
        
        public class tblStudyExceedanceRow : global::DMS.DataTables.DMSDataRow {
            
            private tblStudyExceedanceTable _tblStudyExceedance;
            
            internal tblStudyExceedanceRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblStudyExceedance = ((tblStudyExceedanceTable)(this.Table));
            
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public int PercentValue {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int dBValue {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public bool IsQS_StudyIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_StudyIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsPercentValueNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetPercentValueNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsdBValueNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetdBValueNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblStudyAcousticMeasurementsRow
        
        public class tblStudyAcousticMeasurementsRow : global::DMS.DataTables.DMSDataRow {
            
            private tblStudyAcousticMeasurementsTable _tblStudyAcousticMeasurements;
            
            internal tblStudyAcousticMeasurementsRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblStudyAcousticMeasurements = ((tblStudyAcousticMeasurementsTable)(this.Table));
            
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public int MeasurementID {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public object MeasurementValue {
                get {
                    return ((object[])_data)[3];
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public bool IsQS_StudyIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_StudyIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsMeasurementIDNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeasurementIDNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsMeasurementValueNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeasurementValueNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblStudyAcousticSummaryRow
        
        public class tblStudyAcousticSummaryRow : global::DMS.DataTables.DMSDataRow {
            
            private tblStudyAcousticSummaryTable _tblStudyAcousticSummary;
            
            internal tblStudyAcousticSummaryRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblStudyAcousticSummary = ((tblStudyAcousticSummaryTable)(this.Table));
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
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
                set {
                    ((object[])_data)[1] = value;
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
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public object SummaryValue {
                get {
                    return ((object[])_data)[4];
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public bool IsQS_StudyIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_StudyIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
            
            public bool IsMeasurementIDNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeasurementIDNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsFilterIDNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }
            
            public bool IsSummaryValueNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetSummaryValueNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
        }
        #endregion
        
        #region tblStudyStatisticsRow
        
        public class tblStudyStatisticsRow : global::DMS.DataTables.DMSDataRow {
            
            private tblStudyStatisticsTable _tblStudyStatistics;
            
            internal tblStudyStatisticsRow(global::DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblStudyStatistics = ((tblStudyStatisticsTable)(this.Table));
            
            }
            
            public global::System.Guid QS_StudyID {
                get {
                    object value = ((object[])_data)[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = global::System.Guid.Empty;
                    }
                    return ((global::System.Guid)(value));
                }
                set {
                    ((object[])_data)[0] = value;
                }
            }
            
            public int dBValue {
                get {
                    object value = ((object[])_data)[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[1] = value;
                }
            }
            
            public int PercentValue {
                get {
                    object value = ((object[])_data)[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[2] = value;
                }
            }
            
            public int MeterNumber {
                get {
                    object value = ((object[])_data)[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[3] = value;
                }
            }
            
            public int FilterID {
                get {
                    object value = ((object[])_data)[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])_data)[4] = value;
                }
            }
            
            public bool IsQS_StudyIDNull() {
                object value = ((object[])_data)[0];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetQS_StudyIDNull() {
                ((global::System.Object[])this._data)[0] = global::System.Convert.DBNull;
            }
            
            public bool IsdBValueNull() {
                object value = ((object[])_data)[1];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetdBValueNull() {
                ((global::System.Object[])this._data)[1] = global::System.Convert.DBNull;
            }
        
            public bool IsPercentValueNull() {
                object value = ((object[])_data)[2];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetPercentValueNull() {
                ((global::System.Object[])this._data)[2] = global::System.Convert.DBNull;
            }
            
            public bool IsMeterNumberNull() {
                object value = ((object[])_data)[3];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetMeterNumberNull() {
                ((global::System.Object[])this._data)[3] = global::System.Convert.DBNull;
            }

            public bool IsFilterIDNull() {
                object value = ((object[])_data)[4];
                return ((value == null) || (global::System.DBNull.Value == value));
            }
            
            public void SetFilterIDNull() {
                ((global::System.Object[])this._data)[4] = global::System.Convert.DBNull;
            }
        }
        #endregion
    }
}

#pragma warning restore 1591
