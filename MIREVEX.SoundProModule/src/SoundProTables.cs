/*
 * Holds four typed tables, each keyed by a study Guid, for reverberation decay curves, background
 * noise levels, speech intelligibility transfer data and stored study sound curves. The data set
 * constructor builds every table, and each table's own InitClass adds its columns in a fixed
 * order. Each typed row reads and writes its values by position in the row's object array. That
 * means three things must always agree: the column order in InitClass, the value array built in
 * each Add...Row method, and the slot indexes used by the row properties. Row getters turn a
 * database null into the type's default, and the paired Is...Null and Set...Null methods are how
 * callers detect or store a null.
 */
namespace MIREVEX.SoundProModule {
    
    
    /// <summary>
    ///Represents a strong-typed in-memory cache of data.
    ///</summary>
    public class SoundProTables : MIREVEX.AcousticFamilyModule.AcousticTables {
        
        /// <summary>
        /// Each table field is assigned only in InitClass, and the same instance is added to
        /// Tables. The typed property and the Tables collection therefore always refer to one
        /// object.
        /// </summary>
        private tblReverbDecayCurveTable _tblReverbDecayCurve;
        
        private tblSpeechIntelligibilityBackgroundNoiseTable _tblSpeechIntelligibilityBackgroundNoise;
        
        private tblSpeechIntelligibilityTransferFunctionTable _tblSpeechIntelligibilityTransferFunction;

        private tblStudySoundCurveTable _tblStudySoundCurve;

        /// <summary>
        /// InitClass runs between BeginInit and EndInit, so the name, namespace, constraint setting
        /// and all four tables are in place before the constructor returns.
        /// </summary>
        public SoundProTables() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }

        /// <summary>
        /// Sets the data set's identity first and then creates the four tables. The order of the
        /// Tables.Add calls decides each table's position in Tables.
        /// </summary>
        private void InitClass() {
            this.DataSetName = "SoundProTables";
            this.Prefix = "";
            this.Namespace = "MIREVEX.SoundProModule";
            // Constraint checking is switched on for the whole data set before any table is added.
            this.EnforceConstraints = true;
            this._tblReverbDecayCurve = new tblReverbDecayCurveTable();
            // Adding the table to the base collection is what makes it part of the data set; the
            // field alone only keeps a typed reference to it.
            base.Tables.Add(this._tblReverbDecayCurve);

            this._tblSpeechIntelligibilityBackgroundNoise = new tblSpeechIntelligibilityBackgroundNoiseTable();
            base.Tables.Add(this._tblSpeechIntelligibilityBackgroundNoise);

            this._tblSpeechIntelligibilityTransferFunction = new tblSpeechIntelligibilityTransferFunctionTable();
            base.Tables.Add(this._tblSpeechIntelligibilityTransferFunction);

            this._tblStudySoundCurve = new tblStudySoundCurveTable();
            base.Tables.Add(this._tblStudySoundCurve);
        }

        /// <summary>
        /// Returns the instance made in InitClass. Nothing in this class reassigns the field
        /// afterwards.
        /// </summary>
        public tblReverbDecayCurveTable tblReverbDecayCurve {
            get {
                return this._tblReverbDecayCurve;
            }
        }

        public tblSpeechIntelligibilityBackgroundNoiseTable tblSpeechIntelligibilityBackgroundNoise {
            get {
                return this._tblSpeechIntelligibilityBackgroundNoise;
            }
        }

        public tblSpeechIntelligibilityTransferFunctionTable tblSpeechIntelligibilityTransferFunction {
            get {
                return this._tblSpeechIntelligibilityTransferFunction;
            }
        }

        public tblStudySoundCurveTable tblStudySoundCurve {
            get {
                return this._tblStudySoundCurve;
            }
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblReverbDecayCurveTable : DMS.DataTables.DMSTypedTableBase<tblReverbDecayCurveRow> {
            
            /// <summary>
            /// The column fields are filled only by InitClass. The column properties at the end of
            /// the class expose them.
            /// </summary>
            private DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private DMS.DataTables.DMSDataColumn _SamplingFreqColumn;
            
            private DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            private DMS.DataTables.DMSDataColumn _RegressionEndColumn;
            
            private DMS.DataTables.DMSDataColumn _EditedRegressionEndColumn;

            private DMS.DataTables.DMSDataColumn _InUseColumn;

            private DMS.DataTables.DMSDataColumn _EditedInUseColumn;

            private DMS.DataTables.DMSDataColumn _CurveColumn;

            /// <summary>
            /// TableName is set before InitClass, so the table already has its name when its
            /// columns are added.
            /// </summary>
            public tblReverbDecayCurveTable() {
                this.TableName = "tblReverbDecayCurve";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Takes settings from an existing table. CaseSensitive, Locale and Namespace are
            /// copied only when the source table differs from its data set, so a value the source
            /// merely inherits is not fixed on this table. Prefix and MinimumCapacity are always
            /// copied.
            /// </summary>
            internal tblReverbDecayCurveTable(DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                // Locales are compared through their ToString text rather than as objects. Two
                // separate instances with the same text therefore count as equal and are not
                // copied.
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }

            /// <summary>
            /// Columns are added in the order the row class reads them by position: QS_StudyID 0,
            /// SamplingFreq 1, FilterID 2, RegressionEnd 3, EditedRegressionEnd 4, InUse 5,
            /// EditedInUse 6, Curve 7. Inserting or moving a column here also means changing the
            /// row's slot indexes and the array in AddtblReverbDecayCurveRow.
            /// </summary>
            private void InitClass() {
                this._QS_StudyIDColumn = new DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(System.Guid), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._QS_StudyIDColumn);

                this._SamplingFreqColumn = new DMS.DataTables.DMSDataColumn("SamplingFreq", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._SamplingFreqColumn);

                this._FilterIDColumn = new DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._FilterIDColumn);

                this._RegressionEndColumn = new DMS.DataTables.DMSDataColumn("RegressionEnd", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._RegressionEndColumn);

                this._EditedRegressionEndColumn = new DMS.DataTables.DMSDataColumn("EditedRegressionEnd", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._EditedRegressionEndColumn);

                // InUse and EditedInUse are the only boolean columns in the data set. A missing
                // value in either reads back as false.
                this._InUseColumn = new DMS.DataTables.DMSDataColumn("InUse", typeof(bool), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._InUseColumn);

                this._EditedInUseColumn = new DMS.DataTables.DMSDataColumn("EditedInUse", typeof(bool), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._EditedInUseColumn);

                // Curve is kept as a raw byte array in the last slot, 7.
                this._CurveColumn = new DMS.DataTables.DMSDataColumn("Curve", typeof(byte[]), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._CurveColumn);
            }
            
            /// <summary>
            /// Tells the base table which typed row class its rows belong to.
            /// </summary>
            protected override System.Type GetRowType() {
                return typeof(tblReverbDecayCurveRow);
            }
            
            /// <summary>
            /// Builds every new row as a tblReverbDecayCurveRow. The cast of NewRow's result in
            /// AddtblReverbDecayCurveRow depends on rows being created this way.
            /// </summary>
            protected override DMS.DataTables.DMSDataRow NewRowFromBuilder(DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblReverbDecayCurveRow(builder);
            }

            /// <summary>
            /// Passes the index straight to Rows and casts the result to the typed row; Rows
            /// decides what an invalid index does.
            /// </summary>
            public tblReverbDecayCurveRow this[int index] {
                get {
                    return (tblReverbDecayCurveRow)this.Rows[index];
                }
            }

            /// <summary>
            /// Counts every row currently in Rows.
            /// </summary>
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Creates a row, fills all eight slots at once through ItemArray, adds it to Rows and
            /// returns it so the caller can keep using it. The array order must match InitClass:
            /// for example, RegressionEnd lands in slot 3 and Curve in slot 7, which are the slots
            /// the RegressionEnd and Curve properties read.
            /// </summary>
            public tblReverbDecayCurveRow AddtblReverbDecayCurveRow(System.Guid QS_StudyID, int SamplingFreq, int FilterID, int RegressionEnd, int EditedRegressionEnd, bool InUse, bool EditedInUse, byte[] Curve) {
                tblReverbDecayCurveRow rowtblReverbDecayCurveRow = ((tblReverbDecayCurveRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        SamplingFreq,
                        FilterID,
                        RegressionEnd,
                        EditedRegressionEnd,
                        InUse,
                        EditedInUse,
                        Curve};
                // The values are set before Rows.Add, so the row already holds every column when
                // it joins the table.
                rowtblReverbDecayCurveRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblReverbDecayCurveRow);
                return rowtblReverbDecayCurveRow;
            }
            
            /// <summary>
            /// The column properties return the column objects made in InitClass. Use them where a
            /// column, rather than a row value, is needed.
            /// </summary>
            public DMS.DataTables.DMSDataColumn QS_StudyID {
                get {
                    return this._QS_StudyIDColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn SamplingFreq {
                get {
                    return this._SamplingFreqColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn FilterID {
                get {
                    return this._FilterIDColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn RegressionEnd {
                get {
                    return this._RegressionEndColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn EditedRegressionEnd {
                get {
                    return this._EditedRegressionEndColumn;
                }
            }

            public DMS.DataTables.DMSDataColumn InUse {
                get {
                    return this._InUseColumn;
                }
            }

            public DMS.DataTables.DMSDataColumn EditedInUse {
                get {
                    return this._EditedInUseColumn;
                }
            }

            public DMS.DataTables.DMSDataColumn Curve {
                get {
                    return this._CurveColumn;
                }
            }
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblSpeechIntelligibilityBackgroundNoiseTable : DMS.DataTables.DMSTypedTableBase<tblSpeechIntelligibilityBackgroundNoiseRow> {
            
            /// <summary>
            /// Column references for this table, assigned once in InitClass in slot order.
            /// </summary>
            private DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private DMS.DataTables.DMSDataColumn _MeterColumn;
            
            private DMS.DataTables.DMSDataColumn _FilterIDColumn;
            
            private DMS.DataTables.DMSDataColumn _LevelColumn;

            private DMS.DataTables.DMSDataColumn _WeightingIDColumn;

            /// <summary>
            /// Names the table and then builds its five columns inside the BeginInit/EndInit
            /// bracket.
            /// </summary>
            public tblSpeechIntelligibilityBackgroundNoiseTable() {
                this.TableName = "tblSpeechIntelligibilityBackgroundNoise";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Copies table settings from an existing table. Case sensitivity, locale and namespace
            /// are copied only when they differ from the source's data set; prefix and minimum
            /// capacity are always copied.
            /// </summary>
            internal tblSpeechIntelligibilityBackgroundNoiseTable(DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                // The comparison uses the locales' text form, so equal cultures held in different
                // objects are not treated as a difference.
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }

            /// <summary>
            /// Slot order that tblSpeechIntelligibilityBackgroundNoiseRow relies on: QS_StudyID 0,
            /// Meter 1, FilterID 2, Level 3, WeightingID 4. All columns after the study ID are
            /// ints.
            /// </summary>
            private void InitClass() {
                this._QS_StudyIDColumn = new DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(System.Guid), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._QS_StudyIDColumn);

                this._MeterColumn = new DMS.DataTables.DMSDataColumn("Meter", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._MeterColumn);

                this._FilterIDColumn = new DMS.DataTables.DMSDataColumn("FilterID", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._FilterIDColumn);

                this._LevelColumn = new DMS.DataTables.DMSDataColumn("Level", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._LevelColumn);

                this._WeightingIDColumn = new DMS.DataTables.DMSDataColumn("WeightingID", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._WeightingIDColumn);
            }
            
            /// <summary>
            /// Reports tblSpeechIntelligibilityBackgroundNoiseRow as this table's row type.
            /// </summary>
            protected override System.Type GetRowType() {
                return typeof(tblSpeechIntelligibilityBackgroundNoiseRow);
            }
            
            /// <summary>
            /// Makes every new row the typed background noise row, which the Add method's cast
            /// expects.
            /// </summary>
            protected override DMS.DataTables.DMSDataRow NewRowFromBuilder(DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSpeechIntelligibilityBackgroundNoiseRow(builder);
            }

            /// <summary>
            /// Typed view of Rows by position; no cast to the typed row is needed at the call site.
            /// </summary>
            public tblSpeechIntelligibilityBackgroundNoiseRow this[int index] {
                get {
                    return (tblSpeechIntelligibilityBackgroundNoiseRow)this.Rows[index];
                }
            }

            /// <summary>
            /// Counts the rows currently in Rows.
            /// </summary>
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Fills a new row in column order and adds it. For example, passing Meter 2, FilterID
            /// 5, Level 40 and WeightingID 1 gives an ItemArray of {id, 2, 5, 40, 1}, so the Level
            /// property later reads 40 from slot 3.
            /// </summary>
            public tblSpeechIntelligibilityBackgroundNoiseRow AddtblSpeechIntelligibilityBackgroundNoiseRow(System.Guid QS_StudyID, int Meter, int FilterID, int Level, int WeightingID) {
                tblSpeechIntelligibilityBackgroundNoiseRow rowtblSpeechIntelligibilityBackgroundNoiseRow = ((tblSpeechIntelligibilityBackgroundNoiseRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        Meter,
                        FilterID,
                        Level,
                        WeightingID};
                // The whole row is filled before it is added to Rows.
                rowtblSpeechIntelligibilityBackgroundNoiseRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblSpeechIntelligibilityBackgroundNoiseRow);
                return rowtblSpeechIntelligibilityBackgroundNoiseRow;
            }
            
            /// <summary>
            /// Exposes the column objects created in InitClass, one property per column.
            /// </summary>
            public DMS.DataTables.DMSDataColumn QS_StudyID {
                get {
                    return this._QS_StudyIDColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn Meter {
                get {
                    return this._MeterColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn FilterID {
                get {
                    return this._FilterIDColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn Level {
                get {
                    return this._LevelColumn;
                }
            }

            public DMS.DataTables.DMSDataColumn WeightingID {
                get {
                    return this._WeightingIDColumn;
                }
            }
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblSpeechIntelligibilityTransferFunctionTable : DMS.DataTables.DMSTypedTableBase<tblSpeechIntelligibilityTransferFunctionRow> {
            
            /// <summary>
            /// Column references for this table, assigned in InitClass in the same order as the row
            /// slots.
            /// </summary>
            private DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;
            
            private DMS.DataTables.DMSDataColumn _SpeechIntelligibilityMethodIDColumn;
            
            private DMS.DataTables.DMSDataColumn _DataColumn;

            private DMS.DataTables.DMSDataColumn _QCFlagsColumn;

            /// <summary>
            /// Names the table and builds its four columns between BeginInit and EndInit.
            /// </summary>
            public tblSpeechIntelligibilityTransferFunctionTable() {
                this.TableName = "tblSpeechIntelligibilityTransferFunction";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Builds a table from an existing one's settings, copying case sensitivity, locale and
            /// namespace only where the source overrides its data set.
            /// </summary>
            internal tblSpeechIntelligibilityTransferFunctionTable(DMS.DataTables.DMSDataTable table) {
                this.TableName = table.TableName;
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                if ((table.Locale.ToString() != table.DataSet.Locale.ToString())) {
                    // Locales are compared as text, so separate but equal locale objects count as
                    // the same.
                    this.Locale = table.Locale;
                }
                if ((table.Namespace != table.DataSet.Namespace)) {
                    this.Namespace = table.Namespace;
                }
                this.Prefix = table.Prefix;
                this.MinimumCapacity = table.MinimumCapacity;
            }

            /// <summary>
            /// Slot order used by tblSpeechIntelligibilityTransferFunctionRow: QS_StudyID 0,
            /// SpeechIntelligibilityMethodID 1, Data 2, QCFlags 3. Reordering these columns means
            /// changing the row indexes and AddtblSpeechIntelligibilityTransferFunctionRow
            /// together.
            /// </summary>
            private void InitClass() {
                this._QS_StudyIDColumn = new DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(System.Guid), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._QS_StudyIDColumn);

                this._SpeechIntelligibilityMethodIDColumn = new DMS.DataTables.DMSDataColumn("SpeechIntelligibilityMethodID", typeof(int), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._SpeechIntelligibilityMethodIDColumn);

                this._DataColumn = new DMS.DataTables.DMSDataColumn("Data", typeof(byte[]), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._DataColumn);

                // QCFlags is a short column, the only 16-bit number in the data set, and the row
                // reads it back with a cast to short.
                this._QCFlagsColumn = new DMS.DataTables.DMSDataColumn("QCFlags", typeof(short), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._QCFlagsColumn);
            }
            
            /// <summary>
            /// Reports tblSpeechIntelligibilityTransferFunctionRow as the row type.
            /// </summary>
            protected override System.Type GetRowType() {
                return typeof(tblSpeechIntelligibilityTransferFunctionRow);
            }
            
            /// <summary>
            /// Creates every new row as the typed transfer function row that the Add method casts
            /// to.
            /// </summary>
            protected override DMS.DataTables.DMSDataRow NewRowFromBuilder(DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblSpeechIntelligibilityTransferFunctionRow(builder);
            }

            /// <summary>
            /// Gets the row at the given position in Rows, already cast to the typed row.
            /// </summary>
            public tblSpeechIntelligibilityTransferFunctionRow this[int index] {
                get {
                    return (tblSpeechIntelligibilityTransferFunctionRow)this.Rows[index];
                }
            }

            /// <summary>
            /// Counts the rows currently in Rows.
            /// </summary>
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Adds one row whose four values follow the column order. For example, method ID 3
            /// with a byte array and QCFlags 0 becomes {id, 3, bytes, 0}, and the
            /// SpeechIntelligibilityMethodID property then reads 3 from slot 1.
            /// </summary>
            public tblSpeechIntelligibilityTransferFunctionRow AddtblSpeechIntelligibilityTransferFunctionRow(System.Guid QS_StudyID, int SpeechIntelligibilityMethodID, byte[] Data, short QCFlags) {
                tblSpeechIntelligibilityTransferFunctionRow rowtblSpeechIntelligibilityTransferFunctionRow = ((tblSpeechIntelligibilityTransferFunctionRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        SpeechIntelligibilityMethodID,
                        Data,
                        QCFlags};
                // All four slots are set in one step through ItemArray before the row is added.
                rowtblSpeechIntelligibilityTransferFunctionRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblSpeechIntelligibilityTransferFunctionRow);
                return rowtblSpeechIntelligibilityTransferFunctionRow;
            }
            
            /// <summary>
            /// The column properties return the column objects created in InitClass.
            /// </summary>
            public DMS.DataTables.DMSDataColumn QS_StudyID {
                get {
                    return this._QS_StudyIDColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn SpeechIntelligibilityMethodID {
                get {
                    return this._SpeechIntelligibilityMethodIDColumn;
                }
            }
            
            public DMS.DataTables.DMSDataColumn Data {
                get {
                    return this._DataColumn;
                }
            }

            public DMS.DataTables.DMSDataColumn QCFlags {
                get {
                    return this._QCFlagsColumn;
                }
            }
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblStudySoundCurveTable : DMS.DataTables.DMSTypedTableBase<tblStudySoundCurveRow> {
            /// <summary>
            /// Only two columns: the study ID and a byte array of curve data.
            /// </summary>
            private DMS.DataTables.DMSDataColumn _QS_StudyIDColumn;

            private DMS.DataTables.DMSDataColumn _DataColumn;

            /// <summary>
            /// Names the table and builds its two columns between BeginInit and EndInit.
            /// </summary>
            public tblStudySoundCurveTable() {
                this.TableName = "tblStudySoundCurve";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Copies an existing table's settings. Case sensitivity, locale and namespace are
            /// taken only when they differ from the source's data set.
            /// </summary>
            internal tblStudySoundCurveTable(DMS.DataTables.DMSDataTable table) {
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

            /// <summary>
            /// Slot 0 is QS_StudyID and slot 1 is Data, matching the indexes used by
            /// tblStudySoundCurveRow.
            /// </summary>
            private void InitClass() {
                this._QS_StudyIDColumn = new DMS.DataTables.DMSDataColumn("QS_StudyID", typeof(System.Guid), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._QS_StudyIDColumn);

                this._DataColumn = new DMS.DataTables.DMSDataColumn("Data", typeof(byte[]), null, DMS.DataTables.DMSMappingType.Attribute);
                base.Columns.Add(this._DataColumn);
            }

            /// <summary>
            /// Reports tblStudySoundCurveRow as this table's row type.
            /// </summary>
            protected override System.Type GetRowType() {
                return typeof(tblStudySoundCurveRow);
            }

            /// <summary>
            /// Builds each new row as tblStudySoundCurveRow, the type AddtblStudySoundCurveRow
            /// casts NewRow's result to.
            /// </summary>
            protected override DMS.DataTables.DMSDataRow NewRowFromBuilder(DMS.DataTables.DMSDataRowBuilder builder) {
                return new tblStudySoundCurveRow(builder);
            }

            /// <summary>
            /// Gets the row at the given position, already cast to tblStudySoundCurveRow.
            /// </summary>
            public tblStudySoundCurveRow this[int index] {
                get {
                    return (tblStudySoundCurveRow)this.Rows[index];
                }
            }

            /// <summary>
            /// Counts the rows currently in Rows.
            /// </summary>
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Creates a row holding {QS_StudyID, Data} in that order, adds it to Rows and returns
            /// it. The Data property then reads the same array back from slot 1.
            /// </summary>
            public tblStudySoundCurveRow AddtblStudySoundCurveRow(System.Guid QS_StudyID, byte[] Data) {
                tblStudySoundCurveRow rowtblStudySoundCurveRow = ((tblStudySoundCurveRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        Data};
                rowtblStudySoundCurveRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblStudySoundCurveRow);
                return rowtblStudySoundCurveRow;
            }

            /// <summary>
            /// The column properties return the two column objects created in InitClass.
            /// </summary>
            public DMS.DataTables.DMSDataColumn QS_StudyID {
                get {
                    return this._QS_StudyIDColumn;
                }
            }

            public DMS.DataTables.DMSDataColumn Data {
                get {
                    return this._DataColumn;
                }
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblReverbDecayCurveRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Reference to the owning table as its typed class, set once when the row is built.
            /// </summary>
            private tblReverbDecayCurveTable _tblReverbDecayCurve;
            
            internal tblReverbDecayCurveRow(DMS.DataTables.DMSDataRowBuilder builder) 
                    : base(builder) {
                // Table is cast to the typed table, so this row expects to belong to a
                // tblReverbDecayCurveTable.
                this._tblReverbDecayCurve = ((tblReverbDecayCurveTable)(this.Table));
            }

            /// <summary>
            /// Reads slot 0 of the row's object array. A DBNull there reads as Guid.Empty, so
            /// IsQS_StudyIDNull is the way to tell a missing ID from a stored Guid.Empty.
            /// </summary>
            public System.Guid QS_StudyID {
                get {
                    object value = ((object[])this._data)[0];
                    if ((value == System.DBNull.Value)) {
                        value = System.Guid.Empty;
                    }
                    return ((System.Guid)(value));
                }
                // Writes the boxed value straight into slot 0, the same slot the getter reads.
                set {
                    ((object[])this._data)[0] = value;
                }
            }
            
            /// <summary>
            /// A DBNull in slot 1 reads as 0. For example, after SetSamplingFreqNull this property
            /// returns 0 while IsSamplingFreqNull returns true.
            /// </summary>
            public int SamplingFreq {
                get {
                    object value = ((object[])this._data)[1];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[1] = value;
                }
            }
            
            /// <summary>
            /// Slot 2; a DBNull reads as 0, the same as a stored 0.
            /// </summary>
            public int FilterID {
                get {
                    object value = ((object[])this._data)[2];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[2] = value;
                }
            }
            
            /// <summary>
            /// Slot 3, the same slot AddtblReverbDecayCurveRow fills with its RegressionEnd
            /// argument; a DBNull reads as 0.
            /// </summary>
            public int RegressionEnd {
                get {
                    object value = ((object[])this._data)[3];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[3] = value;
                }
            }
            
            /// <summary>
            /// Slot 4 holds the edited value kept beside RegressionEnd in slot 3; a DBNull reads as
            /// 0.
            /// </summary>
            public int EditedRegressionEnd {
                get {
                    object value = ((object[])this._data)[4];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[4] = value;
                }
            }

            /// <summary>
            /// Slot 5; a DBNull reads as false, the same as a stored false, so use IsInUseNull to
            /// tell them apart.
            /// </summary>
            public bool InUse {
                get {
                    object value = ((object[])this._data)[5];
                    if ((value == System.DBNull.Value)) {
                        value = false;
                    }
                    return ((bool)(value));
                }
                set {
                    ((object[])this._data)[5] = value;
                }
            }

            /// <summary>
            /// Slot 6 is kept apart from InUse in slot 5; a DBNull here also reads as false.
            /// </summary>
            public bool EditedInUse {
                get {
                    object value = ((object[])this._data)[6];
                    if ((value == System.DBNull.Value)) {
                        value = false;
                    }
                    return ((bool)(value));
                }
                set {
                    ((object[])this._data)[6] = value;
                }
            }

            /// <summary>
            /// Slot 7 is read without substituting any default for a null, so IsCurveNull is how to
            /// test for a missing curve before reading it.
            /// </summary>
            public byte[] Curve {
                get {
                    object value = ((object[])this._data)[7];
                    if ((value == System.DBNull.Value)) {
                        value = System.DBNull.Value;
                    }
                    return ((byte[])(value));
                }
                set {
                    ((object[])this._data)[7] = value;
                }
            }

            /// <summary>
            /// Counts both a C# null and DBNull in slot 0 as null.
            /// </summary>
            public bool IsQS_StudyIDNull() {
                object value = ((object[])this._data)[0];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }

            /// <summary>
            /// Stores DBNull, not a C# null, so the QS_StudyID getter then returns Guid.Empty.
            /// </summary>
            public void SetQS_StudyIDNull() {
                ((object[])this._data)[0] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts both a C# null and DBNull in slot 1 as null.
            /// </summary>
            public bool IsSamplingFreqNull() {
                object value = ((object[])this._data)[1];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// After this call, SamplingFreq reads 0 and IsSamplingFreqNull returns true.
            /// </summary>
            public void SetSamplingFreqNull() {
                ((object[])this._data)[1] = System.DBNull.Value;
            }
            
            /// <summary>
            /// Counts both a C# null and DBNull in slot 2 as null.
            /// </summary>
            public bool IsFilterIDNull() {
                object value = ((object[])this._data)[2];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Marks slot 2 as DBNull; FilterID then reads as 0.
            /// </summary>
            public void SetFilterIDNull() {
                ((object[])this._data)[2] = System.DBNull.Value;
            }
            
            /// <summary>
            /// Counts a C# null or DBNull in slot 3 as null; this is the only way to tell a missing
            /// RegressionEnd from 0.
            /// </summary>
            public bool IsRegressionEndNull() {
                object value = ((object[])this._data)[3];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Marks slot 3 as DBNull; RegressionEnd then reads as 0.
            /// </summary>
            public void SetRegressionEndNull() {
                ((object[])this._data)[3] = System.DBNull.Value;
            }
            
            /// <summary>
            /// Counts a C# null or DBNull in slot 4 as null.
            /// </summary>
            public bool IsEditedRegressionEndNull() {
                object value = ((object[])this._data)[4];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Marks slot 4 as DBNull without touching RegressionEnd in slot 3.
            /// </summary>
            public void SetEditedRegressionEndNull() {
                ((object[])this._data)[4] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 5 as null; the InUse getter would report false in
            /// both cases.
            /// </summary>
            public bool IsInUseNull() {
                object value = ((object[])this._data)[5];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Marks slot 5 as DBNull; InUse then reads false.
            /// </summary>
            public void SetInUseNull() {
                ((object[])this._data)[5] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 6 as null.
            /// </summary>
            public bool IsEditedInUseNull() {
                object value = ((object[])this._data)[6];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Marks slot 6 as DBNull, leaving InUse in slot 5 unchanged.
            /// </summary>
            public void SetEditedInUseNull() {
                ((object[])this._data)[6] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 7 as null; test this before reading Curve.
            /// </summary>
            public bool IsCurveNull() {
                object value = ((object[])this._data)[7];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }

            /// <summary>
            /// Stores DBNull in slot 7 to mark the curve as absent.
            /// </summary>
            public void SetCurveNull() {
                ((object[])this._data)[7] = System.DBNull.Value;
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblSpeechIntelligibilityBackgroundNoiseRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Reference to the owning table as its typed class, taken from Table when the row is
            /// built.
            /// </summary>
            private tblSpeechIntelligibilityBackgroundNoiseTable _tblSpeechIntelligibilityBackgroundNoise;
            
            internal tblSpeechIntelligibilityBackgroundNoiseRow(DMS.DataTables.DMSDataRowBuilder builder) 
                    : base(builder) {
                this._tblSpeechIntelligibilityBackgroundNoise = ((tblSpeechIntelligibilityBackgroundNoiseTable)(this.Table));
            }

            /// <summary>
            /// Slot 0; a DBNull reads as Guid.Empty, and IsQS_StudyIDNull separates that from a
            /// stored Guid.Empty.
            /// </summary>
            public System.Guid QS_StudyID {
                get {
                    object value = ((object[])this._data)[0];
                    if ((value == System.DBNull.Value)) {
                        value = System.Guid.Empty;
                    }
                    return ((System.Guid)(value));
                }
                // Writes the boxed Guid straight into slot 0.
                set {
                    ((object[])this._data)[0] = value;
                }
            }
            
            /// <summary>
            /// Slot 1; a DBNull reads as 0, so a missing Meter and a stored 0 look the same here.
            /// </summary>
            public int Meter {
                get {
                    object value = ((object[])this._data)[1];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[1] = value;
                }
            }
            
            /// <summary>
            /// Slot 2; a DBNull reads as 0.
            /// </summary>
            public int FilterID {
                get {
                    object value = ((object[])this._data)[2];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[2] = value;
                }
            }
            
            /// <summary>
            /// Slot 3; a DBNull reads as 0. For example, a row built with Level 40 reads 40, and
            /// after SetLevelNull it reads 0.
            /// </summary>
            public int Level {
                get {
                    object value = ((object[])this._data)[3];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[3] = value;
                }
            }

            /// <summary>
            /// Slot 4, the last column; a DBNull reads as 0.
            /// </summary>
            public int WeightingID {
                get {
                    object value = ((object[])this._data)[4];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[4] = value;
                }
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 0 as null.
            /// </summary>
            public bool IsQS_StudyIDNull() {
                object value = ((object[])this._data)[0];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }

            /// <summary>
            /// Stores DBNull in slot 0; the getter then returns Guid.Empty.
            /// </summary>
            public void SetQS_StudyIDNull() {
                ((object[])this._data)[0] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 1 as null.
            /// </summary>
            public bool IsMeterNull() {
                object value = ((object[])this._data)[1];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Stores DBNull in slot 1; Meter then reads 0.
            /// </summary>
            public void SetMeterNull() {
                ((object[])this._data)[1] = System.DBNull.Value;
            }
            
            /// <summary>
            /// Counts a C# null or DBNull in slot 2 as null.
            /// </summary>
            public bool IsFilterIDNull() {
                object value = ((object[])this._data)[2];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Stores DBNull in slot 2; FilterID then reads 0.
            /// </summary>
            public void SetFilterIDNull() {
                ((object[])this._data)[2] = System.DBNull.Value;
            }
            
            /// <summary>
            /// Counts a C# null or DBNull in slot 3 as null; this is the only way to tell a missing
            /// Level from a stored 0.
            /// </summary>
            public bool IsLevelNull() {
                object value = ((object[])this._data)[3];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }

            /// <summary>
            /// Stores DBNull in slot 3; Level then reads 0.
            /// </summary>
            public void SetLevelNull() {
                ((object[])this._data)[3] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 4 as null.
            /// </summary>
            public bool IsWeightingIDNull() {
                object value = ((object[])this._data)[4];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Stores DBNull in slot 4; WeightingID then reads 0.
            /// </summary>
            public void SetWeightingIDNull() {
                ((object[])this._data)[4] = System.DBNull.Value;
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblSpeechIntelligibilityTransferFunctionRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Reference to the owning table as its typed class, set once in the constructor.
            /// </summary>
            private tblSpeechIntelligibilityTransferFunctionTable _tblSpeechIntelligibilityTransferFunction;
            
            internal tblSpeechIntelligibilityTransferFunctionRow(DMS.DataTables.DMSDataRowBuilder builder) 
                    : base(builder) {
                this._tblSpeechIntelligibilityTransferFunction = ((tblSpeechIntelligibilityTransferFunctionTable)(this.Table));
            }

            /// <summary>
            /// Slot 0; a DBNull reads as Guid.Empty.
            /// </summary>
            public System.Guid QS_StudyID {
                get {
                    object value = ((object[])this._data)[0];
                    if ((value == System.DBNull.Value)) {
                        value = System.Guid.Empty;
                    }
                    return ((System.Guid)(value));
                }
                set {
                    ((object[])this._data)[0] = value;
                }
            }
            
            /// <summary>
            /// Slot 1; a DBNull reads as 0, so check IsSpeechIntelligibilityMethodIDNull to tell a
            /// missing method ID from 0.
            /// </summary>
            public int SpeechIntelligibilityMethodID {
                get {
                    object value = ((object[])this._data)[1];
                    if ((value == System.DBNull.Value)) {
                        value = 0;
                    }
                    return ((int)(value));
                }
                set {
                    ((object[])this._data)[1] = value;
                }
            }
            
            /// <summary>
            /// Slot 2 is read without substituting any default for a null; test IsDataNull before
            /// reading.
            /// </summary>
            public byte[] Data {
                get {
                    object value = ((object[])this._data)[2];
                    if ((value == System.DBNull.Value)) {
                        value = System.DBNull.Value;
                    }
                    return ((byte[])(value));
                }
                set {
                    ((object[])this._data)[2] = value;
                }
            }

            /// <summary>
            /// Slot 3 is read as a short, with no default substituted for a null; test
            /// IsQCFlagsNull before reading.
            /// </summary>
            public short QCFlags {
                get {
                    object value = ((object[])this._data)[3];
                    if ((value == System.DBNull.Value)) {
                        value = System.DBNull.Value;
                    }
                    return ((short)(value));
                }
                // Writes the boxed short into slot 3, matching the short type the getter casts to.
                set {
                    ((object[])this._data)[3] = value;
                }
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 0 as null.
            /// </summary>
            public bool IsQS_StudyIDNull() {
                object value = ((object[])this._data)[0];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }

            /// <summary>
            /// Stores DBNull in slot 0; QS_StudyID then reads Guid.Empty.
            /// </summary>
            public void SetQS_StudyIDNull() {
                ((object[])this._data)[0] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 1 as null.
            /// </summary>
            public bool IsSpeechIntelligibilityMethodIDNull() {
                object value = ((object[])this._data)[1];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Stores DBNull in slot 1; the method ID then reads 0.
            /// </summary>
            public void SetSpeechIntelligibilityMethodIDNull() {
                ((object[])this._data)[1] = System.DBNull.Value;
            }
            
            /// <summary>
            /// Counts a C# null or DBNull in slot 2 as null.
            /// </summary>
            public bool IsDataNull() {
                object value = ((object[])this._data)[2];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }
            
            /// <summary>
            /// Stores DBNull in slot 2 to mark the data as absent.
            /// </summary>
            public void SetDataNull() {
                ((object[])this._data)[2] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 3 as null.
            /// </summary>
            public bool IsQCFlagsNull() {
                object value = ((object[])this._data)[3];
                return ((value == null) 
                            || (value == System.DBNull.Value));
            }

            /// <summary>
            /// Stores DBNull in slot 3 to mark the flags as absent.
            /// </summary>
            public void SetQCFlagsNull() {
                ((object[])this._data)[3] = System.DBNull.Value;
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblStudySoundCurveRow : DMS.DataTables.DMSDataRow {
            /// <summary>
            /// Reference to the owning table as tblStudySoundCurveTable, taken from Table when the
            /// row is built.
            /// </summary>
            private tblStudySoundCurveTable _tblStudySoundCurve;
            internal tblStudySoundCurveRow(DMS.DataTables.DMSDataRowBuilder builder) : base(builder) {
                this._tblStudySoundCurve = ((tblStudySoundCurveTable)(this.Table));
            }

            /// <summary>
            /// Slot 0; a DBNull reads as Guid.Empty, and IsQS_StudyIDNull tells a missing ID apart.
            /// </summary>
            public System.Guid QS_StudyID {
                get {
                    object value = ((object[])this._data)[0];
                    if ((value == System.DBNull.Value)) {
                        value = System.Guid.Empty;
                    }
                    return ((System.Guid)(value));
                }
                set {
                    ((object[])this._data)[0] = value;
                }
            }

            /// <summary>
            /// Slot 1 is read without substituting any default for a null, so call IsDataNull first
            /// when the curve may be missing.
            /// </summary>
            public byte[] Data {
                get {
                    object value = ((object[])this._data)[1];
                    if ((value == System.DBNull.Value)) {
                        value = System.DBNull.Value;
                    }
                    return ((byte[])(value));
                }
                // Writes the array reference straight into slot 1.
                set {
                    ((object[])this._data)[1] = value;
                }
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 0 as null.
            /// </summary>
            public bool IsQS_StudyIDNull() {
                object value = ((object[])this._data)[0];
                return ((value == null) || (value == System.DBNull.Value));
            }

            /// <summary>
            /// Stores DBNull in slot 0; QS_StudyID then reads Guid.Empty.
            /// </summary>
            public void SetQS_StudyIDNull() {
                ((object[])this._data)[0] = System.DBNull.Value;
            }

            /// <summary>
            /// Counts a C# null or DBNull in slot 1 as null.
            /// </summary>
            public bool IsDataNull() {
                object value = ((object[])this._data)[1];
                return ((value == null) || (value == System.DBNull.Value));
            }

            /// <summary>
            /// Stores DBNull in slot 1 to mark the curve data as absent.
            /// </summary>
            public void SetDataNull() {
                ((object[])this._data)[1] = System.DBNull.Value;
            }
        }
    }
}
