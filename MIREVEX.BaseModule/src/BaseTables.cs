/*
 * Sets up an in-memory data set of thirteen typed tables and their typed rows on top of the DMS
 * data-table base classes. Constructing BaseTables creates each table once, adds it to the base
 * Tables collection in a fixed order and keeps a typed field for it, so the typed property and the
 * collection entry are the same object. Each table class creates its columns in a fixed order. Its
 * row class reads and writes the row's _data slots by those same positions and turns DBNull into a
 * type default on read. Callers add rows through each table's Add method, which fills columns by
 * position, and use the IsNull and SetNull pairs to tell a stored null from a real zero or empty
 * value.
 */
namespace MIREVEX.BaseModule {
    using System;
    using DMS.DataTables;
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public class BaseTables : DMSDataSet {
        
        /// <summary>
        /// Each table field below is assigned once, in InitClass, and after that is only read
        /// through its matching property. The field, the property and the entry in the base Tables
        /// collection therefore always refer to the same table object.
        /// </summary>
        private tblParametersTable _tblParameters;
        
        /// <summary>
        /// The measurements table is the second table added, so it sits at position 1 in the Tables
        /// collection.
        /// </summary>
        private tblMeasurementsTable _tblMeasurements;
        
        /// <summary>
        /// The filters table is added third, at position 2 in the Tables collection.
        /// </summary>
        private tblFiltersTable _tblFilters;
        
        /// <summary>
        /// The devices table is added at position 3. Unlike most tables here, its first column is a
        /// string rather than an integer ID.
        /// </summary>
        private tblDevicesTable _tblDevices;

        /// <summary>
        /// The calibrators table is added at position 4. Its column layout matches the devices
        /// table, but it is a separate class with its own row type.
        /// </summary>
        private tblCalibratorsTable _tblCalibrators;

        /// <summary>
        /// The device model types table is at position 5. Its DeviceModelTypeID column has the same
        /// name as a devices column, but no relation between the two is declared in this file.
        /// </summary>
        private tblDeviceModelTypesTable _tblDeviceModelTypes;

        /// <summary>
        /// The calibrator model types table is at position 6. Its ID column is named
        /// CalibrationModelTypeID while the calibrators table uses CalibratorModelTypeID, so code
        /// matching the two must pair columns with different names.
        /// </summary>
        private tblCalibratorModelTypesTable _tblCalibratorModelTypes; 
		
        /// <summary>
        /// The feature code table is at position 7; each of its rows pairs a QS_SessionID Guid with
        /// a long code.
        /// </summary>
        private tblFeatureCodeTable _tblFeatureCode;
        
        /// <summary>
        /// The manufacturers table is at position 8 in the Tables collection.
        /// </summary>
        private tblManufacturersTable _tblManufacturers;
        
        /// <summary>
        /// The logged data table is at position 9; it is the only table with a long column besides
        /// the feature code table.
        /// </summary>
        private tblLoggedDataTable _tblLoggedData;
        
        /// <summary>
        /// The sessions table is at position 10. Its QS_SessionID column name also appears in the
        /// feature code and studies tables, though nothing here links them.
        /// </summary>
        private tblSessionsTable _tblSessions;
        
        /// <summary>
        /// The studies table is at position 11; it carries two Guid columns, QS_StudyID and
        /// QS_SessionID.
        /// </summary>
        private tblStudiesTable _tblStudies;
        
        /// <summary>
        /// The units table is added last, at position 12. Its ID column is named UnitID while the
        /// parameter and measurement tables use UnitsID.
        /// </summary>
        private tblUnitsTable _tblUnits;
        		
        /// <summary>
        /// Calls InitClass between BeginInit and EndInit, so the whole schema is built inside a
        /// single begin/end bracket. Nothing in this class adds rows, so a new BaseTables holds all
        /// thirteen tables with no rows.
        /// </summary>
        public BaseTables() {
            this.BeginInit();
            this.InitClass();
            this.EndInit();
        }
        		
        /// <summary>
        /// Sets the data set's identity, turns constraint checking on, then creates each typed
        /// table and adds it to base.Tables. The add order fixes each table's position in that
        /// collection: tblParameters is 0 and tblUnits is 12. Any code that indexes Tables by
        /// number depends on this order.
        /// </summary>
        private void InitClass() {
            // DataSetName and Namespace are plain strings, and Prefix is left empty. The namespace
            // value repeats the C# namespace of this class.
            DataSetName = "BaseTables";
            Prefix = "";
            Namespace = "MIREVEX.BaseModule";
            // EnforceConstraints is switched on, but InitClass declares no key, unique rule or
            // relation among the tables. Whatever gets checked comes only from the base classes
            // and the column definitions.
            this.EnforceConstraints = true;
            // Each table is constructed before it is added, and its constructor runs its own
            // InitClass. Every table therefore enters the collection with its full column set
            // already in place.
            this._tblParameters = new tblParametersTable();
			base.Tables.Add(this._tblParameters);
            this._tblMeasurements = new tblMeasurementsTable();
			base.Tables.Add(this._tblMeasurements);
            this._tblFilters = new tblFiltersTable();
			base.Tables.Add(this._tblFilters);
            this._tblDevices = new tblDevicesTable();
			base.Tables.Add(this._tblDevices);
            this._tblCalibrators = new tblCalibratorsTable();
			base.Tables.Add(this._tblCalibrators);
            this._tblDeviceModelTypes = new tblDeviceModelTypesTable();
			base.Tables.Add(this._tblDeviceModelTypes);
            this._tblCalibratorModelTypes = new tblCalibratorModelTypesTable();
			base.Tables.Add(this._tblCalibratorModelTypes);
			this._tblFeatureCode = new tblFeatureCodeTable();
			base.Tables.Add(this._tblFeatureCode);
            this._tblManufacturers = new tblManufacturersTable();
			base.Tables.Add(this._tblManufacturers);
            // Logged data, sessions, studies and units follow. Inserting a new table anywhere but
            // the end would shift the collection position of every table after it.
            this._tblLoggedData = new tblLoggedDataTable();
			base.Tables.Add(this._tblLoggedData);
            this._tblSessions = new tblSessionsTable();
			base.Tables.Add(this._tblSessions);
            this._tblStudies = new tblStudiesTable();
			base.Tables.Add(this._tblStudies);
            this._tblUnits = new tblUnitsTable();
			base.Tables.Add(this._tblUnits);
		}

        /// <summary>
        /// The thirteen table properties are read-only and return the fields InitClass filled.
        /// Since the only constructor runs InitClass, none of them returns null once the
        /// constructor has finished.
        /// </summary>
        public tblParametersTable tblParameters
        {
            get {
                return this._tblParameters;
            }
        }
        
        public tblMeasurementsTable tblMeasurements
        {
            get {
                return this._tblMeasurements;
            }
        }
        
        public tblFiltersTable tblFilters
        {
            get {
                return this._tblFilters;
            }
        }
        
        public tblDevicesTable tblDevices
        {
            get {
                return this._tblDevices;
            }
        }

        public tblCalibratorsTable tblCalibrators
        {
            get {
                return this._tblCalibrators;
            }
        }

        public tblDeviceModelTypesTable tblDeviceModelTypes
        {
            get {
                return this._tblDeviceModelTypes;
            }
        }

        public tblCalibratorModelTypesTable tblCalibratorModelTypes
        {
            get {
                return this._tblCalibratorModelTypes;
            }
        }

		/// <summary>
		/// Returns the feature code table, the one at collection position 7.
		/// </summary>
		public tblFeatureCodeTable tblFeatureCode {
			get {
				return this._tblFeatureCode;
			}
		}
        
        public tblManufacturersTable tblManufacturers
        {
            get {
                return this._tblManufacturers;
            }
        }
        
        public tblLoggedDataTable tblLoggedData
        {
            get {
                return this._tblLoggedData;
            }
        }
        
        public tblSessionsTable tblSessions
        {
            get {
                return this._tblSessions;
            }
        }
        
        public tblStudiesTable tblStudies
        {
            get {
                return this._tblStudies;
            }
        }
        
        /// <summary>
        /// Returns the units table, the last one added. This class does not check that UnitsID
        /// values in other tables exist here.
        /// </summary>
        public tblUnitsTable tblUnits
        {
            get {
                return this._tblUnits;
            }
        }
		
		/// <summary>
		///Represents the strongly named DataTable class.
		///</summary>
		public class tblParametersTable : DMS.DataTables.DMSTypedTableBase<tblParametersRow> {
            
			/// <summary>
			/// InitClass creates the columns in this order: ParameterID, ParameterName,
			/// ParameterNameLocale, UnitsID, IsSystemParameter, Description, LookupTable. That
			/// order gives them positions 0 to 6, which tblParametersRow indexes directly.
			/// </summary>
			private DMSDataColumn _ParameterIDColumn;
            
            private DMSDataColumn _ParameterNameColumn;
            
            private DMSDataColumn _ParameterNameLocaleColumn;
            
            private DMSDataColumn _UnitsIDColumn;

            private DMSDataColumn _IsSystemParameterColumn;

            private DMSDataColumn _DescriptionColumn;

            private DMSDataColumn _LookupTableColumn;
			
			/// <summary>
			/// Sets the table name tblParameters first, then runs InitClass between BeginInit and
			/// EndInit, so the columns are added to a table that already has its name.
			/// </summary>
			public tblParametersTable() {
				this.TableName = "tblParameters";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
			}
            
			/// <summary>
			/// Takes its settings from an existing DMSDataTable. TableName, Prefix and
			/// MinimumCapacity are always copied; CaseSensitive, Locale and Namespace are copied
			/// only where the source differs from its own data set. InitClass is not called, so the
			/// typed column fields stay unset and the column properties return null on a table made
			/// this way.
			/// </summary>
			internal tblParametersTable(DMSDataTable table) {
				this.TableName = table.TableName;
                // Reads table.DataSet directly, so the source table must belong to a data set. A
                // source whose DataSet is null makes this line throw NullReferenceException.
                if ((table.CaseSensitive != table.DataSet.CaseSensitive)) {
                    this.CaseSensitive = table.CaseSensitive;
                }
                // Locales are compared by their ToString names, so two culture objects that report
                // the same name count as equal and Locale is left untouched.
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
            /// Creates the seven columns and adds each to base.Columns right after creating it, so
            /// the add order is the column order. Every DMSDataColumn gets a name, a CLR type, null
            /// as its third argument and Element mapping. Moving or inserting a column here shifts
            /// the positions that the row getters and AddtblParametersRow depend on.
            /// </summary>
            private void InitClass() {
                this._ParameterIDColumn = new DMSDataColumn("ParameterID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._ParameterIDColumn);
                this._ParameterNameColumn = new DMSDataColumn("ParameterName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._ParameterNameColumn);
                this._ParameterNameLocaleColumn = new DMSDataColumn("ParameterNameLocale", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._ParameterNameLocaleColumn);
                this._UnitsIDColumn = new DMSDataColumn("UnitsID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._UnitsIDColumn);
                // IsSystemParameter is the only bool column in the whole data set; its row getter
                // turns DBNull into false.
                this._IsSystemParameterColumn = new DMSDataColumn("IsSystemParameter", typeof(bool), null, DMSMappingType.Element);
                base.Columns.Add(this._IsSystemParameterColumn);
                this._DescriptionColumn = new DMSDataColumn("Description", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._DescriptionColumn);
                this._LookupTableColumn = new DMSDataColumn("LookupTable", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._LookupTableColumn);
            }
            
			/// <summary>
			/// Tells the base table which row class it holds, here tblParametersRow.
			/// </summary>
			protected override Type GetRowType() {
				return typeof(tblParametersRow);
			}
			
            /// <summary>
            /// Builds a typed row from a DMSDataRowBuilder. AddtblParametersRow casts the result of
            /// NewRow to tblParametersRow, and that cast holds for rows this override creates.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
				return new tblParametersRow(builder);
			}
			
			/// <summary>
			/// Typed indexer over Rows. Valid indexes run from 0 to Count minus 1, and the cast to
			/// tblParametersRow holds for rows this table built.
			/// </summary>
			public tblParametersRow this[int index] {
				get {
					return ((tblParametersRow)(this.Rows[index]));
				}
			}
			
			/// <summary>
			/// Returns Rows.Count; it is 0 on a new table, since nothing in this class adds rows by
			/// itself.
			/// </summary>
			public int Count {
				get {
					return this.Rows.Count;
				}
			}
            
            /// <summary>
            /// Creates a row, fills all seven columns at once from the arguments and appends it.
            /// ItemArray is filled by position, so the array order must match InitClass.
            /// ParameterName and ParameterNameLocale are both strings: swapping those arguments
            /// compiles but stores each value in the other's column. The int and bool parameters
            /// cannot take null, so to leave one null, add the row and then call the matching
            /// Set...Null method.
            /// </summary>
            public tblParametersRow AddtblParametersRow(int ParameterID, string ParameterName, string ParameterNameLocale, int UnitsID, bool IsSystemParameter, string Description, string LookupTable) {
                tblParametersRow rowtblParametersRow = ((tblParametersRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {ParameterID, ParameterName, ParameterNameLocale, UnitsID, IsSystemParameter, Description, LookupTable};
                rowtblParametersRow.ItemArray = columnValuesArray;
                // The row is appended only after its values are set, so it enters Rows already
                // filled. The same row object is returned so the caller can change it further.
                this.Rows.Add(rowtblParametersRow);
                return rowtblParametersRow;
            }
            
            /// <summary>
            /// Returns the column object itself, not a row value. These properties return the
            /// fields set in InitClass, so they give null on a table built by the internal
            /// constructor.
            /// </summary>
            public DMSDataColumn ParameterID {
                get {
                    return this._ParameterIDColumn;
                }
            }
            
            public DMSDataColumn ParameterName {
                get {
                    return this._ParameterNameColumn;
                }
            }
            
            public DMSDataColumn ParameterNameLocale {
                get {
                    return this._ParameterNameLocaleColumn;
                }
            }
            
            public DMSDataColumn UnitsID {
                get {
                    return this._UnitsIDColumn;
                }
            }

            public DMSDataColumn IsSystemParameter {
                get {
                    return this._IsSystemParameterColumn;
                }
            }

            public DMSDataColumn Description {
                get {
                    return this._DescriptionColumn;
                }
            }

            /// <summary>
            /// Returns the LookupTable column, the last one, at position 6.
            /// </summary>
            public DMSDataColumn LookupTable {
                get {
                    return this._LookupTableColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblMeasurementsTable : DMS.DataTables.DMSTypedTableBase<tblMeasurementsRow> {
            
            /// <summary>
            /// Column positions: MeasurementID 0, MeasurementName 1, MeasurementNameLocale 2,
            /// UnitsID 3, Description 4. tblMeasurementsRow reads _data by these numbers.
            /// </summary>
            private DMSDataColumn _MeasurementIDColumn;
            
            private DMSDataColumn _MeasurementNameColumn;
            
            private DMSDataColumn _MeasurementNameLocaleColumn;
            
            private DMSDataColumn _UnitsIDColumn;
            
            private DMSDataColumn _DescriptionColumn;
            
            /// <summary>
            /// Sets the name tblMeasurements, then builds the columns inside the begin/end init
            /// bracket, the same sequence every table class here follows.
            /// </summary>
            public tblMeasurementsTable() {
                this.TableName = "tblMeasurements";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Takes the name, prefix and minimum capacity from the source table, plus any case
            /// sensitivity, locale or namespace that differs from the source's data set. The source
            /// must belong to a data set because table.DataSet is dereferenced. No columns are
            /// built here.
            /// </summary>
            internal tblMeasurementsTable(DMSDataTable table) {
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
            /// Builds five columns, two int and three string, each added right after it is created
            /// so the positions stay fixed.
            /// </summary>
            private void InitClass() {
                this._MeasurementIDColumn = new DMSDataColumn("MeasurementID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._MeasurementIDColumn);
                this._MeasurementNameColumn = new DMSDataColumn("MeasurementName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._MeasurementNameColumn);
                this._MeasurementNameLocaleColumn = new DMSDataColumn("MeasurementNameLocale", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._MeasurementNameLocaleColumn);
                this._UnitsIDColumn = new DMSDataColumn("UnitsID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._UnitsIDColumn);
                this._DescriptionColumn = new DMSDataColumn("Description", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._DescriptionColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblMeasurementsRow);
            }
            
            /// <summary>
            /// Builds a tblMeasurementsRow from the builder, so the rows that AddtblMeasurementsRow
            /// gets from NewRow are the typed rows it casts to.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblMeasurementsRow(builder);
            }
            
            /// <summary>
            /// Returns the row at a position from 0 to Count minus 1, already cast to the typed
            /// row.
            /// </summary>
            public tblMeasurementsRow this[int index] {
                get {
                    return ((tblMeasurementsRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Fills a new row by position in InitClass order and appends it. For example,
            /// AddtblMeasurementsRow(3, name, localeName, 2, text) stores 3 at position 0 and 2 at
            /// position 3. To make an int column null, call SetMeasurementIDNull or SetUnitsIDNull
            /// after adding.
            /// </summary>
            public tblMeasurementsRow AddtblMeasurementsRow(int MeasurementID, string MeasurementName, string MeasurementNameLocale, int UnitsID, string Description) {
                tblMeasurementsRow rowtblMeasurementsRow = ((tblMeasurementsRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {MeasurementID, MeasurementName, MeasurementNameLocale, UnitsID, Description};
                rowtblMeasurementsRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblMeasurementsRow);
                return rowtblMeasurementsRow;
            }
            
            public DMSDataColumn MeasurementID {
                get {
                    return this._MeasurementIDColumn;
                }
            }
            
            public DMSDataColumn MeasurementName {
                get {
                    return this._MeasurementNameColumn;
                }
            }
            
            public DMSDataColumn MeasurementNameLocale {
                get {
                    return this._MeasurementNameLocaleColumn;
                }
            }
            
            /// <summary>
            /// This UnitsID column has the same name and int type as the UnitsID column of
            /// tblParameters, but each table owns a separate column object.
            /// </summary>
            public DMSDataColumn UnitsID {
                get {
                    return this._UnitsIDColumn;
                }
            }
            
            public DMSDataColumn Description {
                get {
                    return this._DescriptionColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblFiltersTable : DMS.DataTables.DMSTypedTableBase<tblFiltersRow> {
            
            /// <summary>
            /// Three columns: FilterID at position 0, FilterName at 1 and FilterNameLocale at 2.
            /// </summary>
            private DMSDataColumn _FilterIDColumn;
            
            private DMSDataColumn _FilterNameColumn;
            
            private DMSDataColumn _FilterNameLocaleColumn;
            
            /// <summary>
            /// Names the table tblFilters and builds its columns inside the begin/end init bracket.
            /// </summary>
            public tblFiltersTable() {
                this.TableName = "tblFilters";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Takes settings from an existing table like the other internal constructors. The
            /// source's DataSet is dereferenced, so it must not be null, and the column fields stay
            /// unset.
            /// </summary>
            internal tblFiltersTable(DMSDataTable table) {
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
            /// One int ID and two strings, added in the order the row class indexes them.
            /// </summary>
            private void InitClass() {
                this._FilterIDColumn = new DMSDataColumn("FilterID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._FilterIDColumn);
                this._FilterNameColumn = new DMSDataColumn("FilterName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._FilterNameColumn);
                this._FilterNameLocaleColumn = new DMSDataColumn("FilterNameLocale", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._FilterNameLocaleColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblFiltersRow);
            }
            
            /// <summary>
            /// Provides the typed row that the cast in AddtblFiltersRow needs.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblFiltersRow(builder);
            }
            
            public tblFiltersRow this[int index] {
                get {
                    return ((tblFiltersRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Builds a three-value array in column order and assigns it to ItemArray before the
            /// row is added. FilterName and FilterNameLocale are both strings, so the compiler does
            /// not check their order.
            /// </summary>
            public tblFiltersRow AddtblFiltersRow(int FilterID, string FilterName, string FilterNameLocale) {
                tblFiltersRow rowtblFiltersRow = ((tblFiltersRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {FilterID, FilterName, FilterNameLocale};
                rowtblFiltersRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblFiltersRow);
                return rowtblFiltersRow;
            }
            
            public DMSDataColumn FilterID {
                get {
                    return this._FilterIDColumn;
                }
            }
            
            public DMSDataColumn FilterName {
                get {
                    return this._FilterNameColumn;
                }
            }
            
            public DMSDataColumn FilterNameLocale {
                get {
                    return this._FilterNameLocaleColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblDevicesTable : DMS.DataTables.DMSTypedTableBase<tblDevicesRow> {
            
            /// <summary>
            /// Column positions: DeviceName 0, SerialNumber 1, DeviceModelTypeID 2, FirmwareRev 3.
            /// No ID column comes first, so the row class finds the int at position 2 rather than
            /// 0.
            /// </summary>
            private DMSDataColumn _DeviceNameColumn;

            private DMSDataColumn _SerialNumberColumn;

            private DMSDataColumn _DeviceModelTypeIDColumn;
            
            private DMSDataColumn _FirmwareRevColumn;
            
            /// <summary>
            /// Names the table tblDevices, then builds its four columns inside the init bracket.
            /// </summary>
            public tblDevicesTable() {
                this.TableName = "tblDevices";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Copies the name, prefix and minimum capacity, plus whichever of case sensitivity,
            /// locale and namespace differ from the source's data set. The source must belong to a
            /// data set.
            /// </summary>
            internal tblDevicesTable(DMSDataTable table) {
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
            /// Three string columns and one int, in the order the row properties index them;
            /// DeviceModelTypeID is the only int.
            /// </summary>
            private void InitClass() {
                this._DeviceNameColumn = new DMSDataColumn("DeviceName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._DeviceNameColumn);
                this._SerialNumberColumn = new DMSDataColumn("SerialNumber", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._SerialNumberColumn);
                this._DeviceModelTypeIDColumn = new DMSDataColumn("DeviceModelTypeID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._DeviceModelTypeIDColumn);
                this._FirmwareRevColumn = new DMSDataColumn("FirmwareRev", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._FirmwareRevColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblDevicesRow);
            }
            
            /// <summary>
            /// Returns a tblDevicesRow, which AddtblDevicesRow relies on when it casts the result
            /// of NewRow.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblDevicesRow(builder);
            }
            
            public tblDevicesRow this[int index] {
                get {
                    return ((tblDevicesRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Appends a device row filled from the arguments in column order. DeviceName,
            /// SerialNumber and FirmwareRev are all strings, so a wrong argument order compiles and
            /// would store, for example, a serial number in the name column.
            /// </summary>
            public tblDevicesRow AddtblDevicesRow(string DeviceName, string SerialNumber, int DeviceModelTypeID, string FirmwareRev) {
                tblDevicesRow rowtblDevicesRow = ((tblDevicesRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {DeviceName, SerialNumber, DeviceModelTypeID, FirmwareRev};
                rowtblDevicesRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblDevicesRow);
                return rowtblDevicesRow;
            }
            
            public DMSDataColumn DeviceName {
                get {
                    return this._DeviceNameColumn;
                }
            }
            
            public DMSDataColumn SerialNumber {
                get {
                    return this._SerialNumberColumn;
                }
            }
            
            /// <summary>
            /// Returns the model type column, which holds plain ints with no declared link to
            /// tblDeviceModelTypes.
            /// </summary>
            public DMSDataColumn DeviceModelTypeID {
                get {
                    return this._DeviceModelTypeIDColumn;
                }
            }
            
            public DMSDataColumn FirmwareRev {
                get {
                    return this._FirmwareRevColumn;
                }
            }
        }

		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblCalibratorsTable : DMS.DataTables.DMSTypedTableBase<tblCalibratorsRow> {
            
            /// <summary>
            /// Same layout as tblDevicesTable under different names: CalibratorName 0, SerialNumber
            /// 1, CalibratorModelTypeID 2, FirmwareRev 3. The two tables are separate classes, so a
            /// row of one cannot be cast to the row type of the other.
            /// </summary>
            private DMSDataColumn _CalibratorNameColumn;

            private DMSDataColumn _SerialNumberColumn;

            private DMSDataColumn _CalibratorModelTypeIDColumn;
            
            private DMSDataColumn _FirmwareRevColumn;
            
            /// <summary>
            /// Names the table tblCalibrators and builds its columns inside the init bracket.
            /// </summary>
            public tblCalibratorsTable() {
                this.TableName = "tblCalibrators";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Works like the other internal constructors: name, prefix and capacity are always
            /// copied, case sensitivity, locale and namespace only when they differ. The source
            /// must belong to a data set.
            /// </summary>
            internal tblCalibratorsTable(DMSDataTable table) {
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
            /// Creates and adds the columns one at a time, so positions 0 to 3 match the row class.
            /// </summary>
            private void InitClass() {
                this._CalibratorNameColumn = new DMSDataColumn("CalibratorName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._CalibratorNameColumn);
                this._SerialNumberColumn = new DMSDataColumn("SerialNumber", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._SerialNumberColumn);
                this._CalibratorModelTypeIDColumn = new DMSDataColumn("CalibratorModelTypeID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._CalibratorModelTypeIDColumn);
                this._FirmwareRevColumn = new DMSDataColumn("FirmwareRev", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._FirmwareRevColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblCalibratorsRow);
            }
            
            /// <summary>
            /// Creates tblCalibratorsRow instances for NewRow, whose result AddtblCalibratorsRow
            /// casts.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblCalibratorsRow(builder);
            }
            
            public tblCalibratorsRow this[int index] {
                get {
                    return ((tblCalibratorsRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Fills and appends a calibrator row in the order name, serial number, model type ID,
            /// firmware revision. Three of the four arguments are strings, so only their position
            /// decides where each lands.
            /// </summary>
            public tblCalibratorsRow AddtblCalibratorsRow(string CalibratorName, string SerialNumber, int CalibratorModelTypeID, string FirmwareRev) {
                tblCalibratorsRow rowtblCalibratorsRow = ((tblCalibratorsRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {CalibratorName, SerialNumber, CalibratorModelTypeID, FirmwareRev};
                rowtblCalibratorsRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblCalibratorsRow);
                return rowtblCalibratorsRow;
            }
            
            public DMSDataColumn CalibratorName {
                get {
                    return this._CalibratorNameColumn;
                }
            }
            
            public DMSDataColumn SerialNumber {
                get {
                    return this._SerialNumberColumn;
                }
            }
            
            /// <summary>
            /// This column is named CalibratorModelTypeID, while tblCalibratorModelTypes names its
            /// ID column CalibrationModelTypeID. A lookup between the two tables must use both
            /// names.
            /// </summary>
            public DMSDataColumn CalibratorModelTypeID {
                get {
                    return this._CalibratorModelTypeIDColumn;
                }
            }
            
            public DMSDataColumn FirmwareRev {
                get {
                    return this._FirmwareRevColumn;
                }
            }
        }
		
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblDeviceModelTypesTable : DMS.DataTables.DMSTypedTableBase<tblDeviceModelTypesRow> {
            
            /// <summary>
            /// Column positions: DeviceModelTypeID 0, ModelName 1, DeviceFamilyID 2, ManufacturerID
            /// 3, and the part number string at 4.
            /// </summary>
            private DMSDataColumn _DeviceModelTypeIDColumn;
            
            private DMSDataColumn _ModelNameColumn;
            
            private DMSDataColumn _DeviceFamilyIDColumn;
            
            private DMSDataColumn _ManufacturerIDColumn;
            
            private DMSDataColumn _QuestPartNumberColumn;
            
            /// <summary>
            /// Names the table tblDeviceModelTypes and builds its five columns inside the init
            /// bracket.
            /// </summary>
            public tblDeviceModelTypesTable() {
                this.TableName = "tblDeviceModelTypes";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Copies table settings from the source as the other internal constructors do. The
            /// source must belong to a data set, and no columns are created.
            /// </summary>
            internal tblDeviceModelTypesTable(DMSDataTable table) {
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
            /// Three int columns and two strings. ManufacturerID is at position 3 here but at
            /// position 2 in tblCalibratorModelTypes, so the two row classes cannot share index
            /// numbers.
            /// </summary>
            private void InitClass() {
                this._DeviceModelTypeIDColumn = new DMSDataColumn("DeviceModelTypeID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._DeviceModelTypeIDColumn);
                this._ModelNameColumn = new DMSDataColumn("ModelName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._ModelNameColumn);
                this._DeviceFamilyIDColumn = new DMSDataColumn("DeviceFamilyID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._DeviceFamilyIDColumn);
                this._ManufacturerIDColumn = new DMSDataColumn("ManufacturerID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._ManufacturerIDColumn);
                this._QuestPartNumberColumn = new DMSDataColumn("QuestPartNumber", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._QuestPartNumberColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblDeviceModelTypesRow);
            }
            
            /// <summary>
            /// Creates tblDeviceModelTypesRow instances, so the cast in AddtblDeviceModelTypesRow
            /// holds.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblDeviceModelTypesRow(builder);
            }
            
            public tblDeviceModelTypesRow this[int index] {
                get {
                    return ((tblDeviceModelTypesRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Appends a model type row. DeviceModelTypeID, DeviceFamilyID and ManufacturerID are
            /// all ints and can be swapped without a compile error. The array order decides where
            /// each lands; ManufacturerID always goes to position 3.
            /// </summary>
            public tblDeviceModelTypesRow AddtblDeviceModelTypesRow(int DeviceModelTypeID, string ModelName, int DeviceFamilyID, int ManufacturerID, string QuestPartNumber) {
                tblDeviceModelTypesRow rowtblDeviceModelTypesRow = ((tblDeviceModelTypesRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {DeviceModelTypeID, ModelName, DeviceFamilyID, ManufacturerID, QuestPartNumber};
                rowtblDeviceModelTypesRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblDeviceModelTypesRow);
                return rowtblDeviceModelTypesRow;
            }
            
            public DMSDataColumn DeviceModelTypeID {
                get {
                    return this._DeviceModelTypeIDColumn;
                }
            }
            
            public DMSDataColumn ModelName {
                get {
                    return this._ModelNameColumn;
                }
            }
            
            public DMSDataColumn DeviceFamilyID {
                get {
                    return this._DeviceFamilyIDColumn;
                }
            }
            
            /// <summary>
            /// Returns the ManufacturerID column; its values are not checked against
            /// tblManufacturers.
            /// </summary>
            public DMSDataColumn ManufacturerID {
                get {
                    return this._ManufacturerIDColumn;
                }
            }
            
            public DMSDataColumn QuestPartNumber {
                get {
                    return this._QuestPartNumberColumn;
                }
            }
			
        }

        /// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblCalibratorModelTypesTable : DMS.DataTables.DMSTypedTableBase<tblCalibratorModelTypesRow> 
        {

            /// <summary>
            /// Column positions: CalibrationModelTypeID 0, ModelName 1, ManufacturerID 2, and the
            /// part number string at 3. There is no family ID column, unlike tblDeviceModelTypes,
            /// so each later column sits one position earlier than there.
            /// </summary>
            private DMSDataColumn _CalibrationModelTypeIDColumn;

            private DMSDataColumn _ModelNameColumn;

            private DMSDataColumn _ManufacturerIDColumn;

            private DMSDataColumn _QuestPartNumberColumn;

            /// <summary>
            /// Names the table tblCalibratorModelTypes, then builds its four columns inside the
            /// init bracket.
            /// </summary>
            public tblCalibratorModelTypesTable() 
            {
                this.TableName = "tblCalibratorModelTypes";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }

            /// <summary>
            /// Copies name, prefix and capacity always, and case sensitivity, locale and namespace
            /// only when they differ. The source's DataSet must not be null.
            /// </summary>
            internal tblCalibratorModelTypesTable(DMSDataTable table) 
            {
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
            /// Adds two int columns and two string columns, in the order the row class indexes
            /// them.
            /// </summary>
            private void InitClass() 
            {
                this._CalibrationModelTypeIDColumn = new DMSDataColumn("CalibrationModelTypeID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._CalibrationModelTypeIDColumn);
                this._ModelNameColumn = new DMSDataColumn("ModelName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._ModelNameColumn);
                this._ManufacturerIDColumn = new DMSDataColumn("ManufacturerID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._ManufacturerIDColumn);
                this._QuestPartNumberColumn = new DMSDataColumn("QuestPartNumber", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._QuestPartNumberColumn);
            }

            protected override Type GetRowType() 
            {
                return typeof(tblCalibratorModelTypesRow);
            }

            /// <summary>
            /// Creates the typed row that AddtblCalibratorModelTypesRow casts NewRow's result to.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) 
            {
                return new tblCalibratorModelTypesRow(builder);
            }

            public tblCalibratorModelTypesRow this[int index] 
            {
                get {
                    return ((tblCalibratorModelTypesRow)(this.Rows[index]));
                }
            }

            public int Count 
            {
                get {
                    return this.Rows.Count;
                }
            }

            /// <summary>
            /// Appends a calibrator model row. CalibrationModelTypeID and ManufacturerID are both
            /// ints, so only their position in the array fixes their order.
            /// </summary>
            public tblCalibratorModelTypesRow AddtblCalibratorModelTypesRow(int CalibrationModelTypeID, string ModelName, int ManufacturerID, string QuestPartNumber) 
            {
                tblCalibratorModelTypesRow rowtblCalibratorModelTypesRow = ((tblCalibratorModelTypesRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {CalibrationModelTypeID, ModelName, ManufacturerID, QuestPartNumber};
                rowtblCalibratorModelTypesRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblCalibratorModelTypesRow);
                return rowtblCalibratorModelTypesRow;
            }

            /// <summary>
            /// Returns the column named CalibrationModelTypeID, matching the name string used in
            /// InitClass.
            /// </summary>
            public DMSDataColumn CalibrationModelTypeID
            {
                get {
                    return this._CalibrationModelTypeIDColumn;
                }
            }

            public DMSDataColumn ModelName {
                get {
                    return this._ModelNameColumn;
                }
            }

            public DMSDataColumn ManufacturerID {
                get {
                    return this._ManufacturerIDColumn;
                }
            }

            public DMSDataColumn QuestPartNumber {
                get {
                    return this._QuestPartNumberColumn;
                }
            }

        }

		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblFeatureCodeTable : DMS.DataTables.DMSTypedTableBase<tblFeatureCodeRow> {
            
            /// <summary>
            /// Two columns: QS_SessionID, a Guid at position 0, and FeatureCode, a long at position
            /// 1.
            /// </summary>
            private DMSDataColumn _QS_SessionIDColumn;
            
            private DMSDataColumn _FeatureCodeColumn;
            
            /// <summary>
            /// Names the table tblFeatureCode and builds both columns inside the init bracket.
            /// </summary>
            public tblFeatureCodeTable() {
                this.TableName = "tblFeatureCode";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Takes settings from a source table that must belong to a data set; no columns are
            /// created here.
            /// </summary>
            internal tblFeatureCodeTable(DMSDataTable table) {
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
            /// FeatureCode is typed long, not int. The row getter therefore unboxes a long, and the
            /// value must be stored as a long for that cast to succeed.
            /// </summary>
            private void InitClass() {
                this._QS_SessionIDColumn = new DMSDataColumn("QS_SessionID", typeof(System.Guid), null, DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._FeatureCodeColumn = new DMSDataColumn("FeatureCode", typeof(long), null, DMSMappingType.Element);
                base.Columns.Add(this._FeatureCodeColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblFeatureCodeRow);
            }
            
            /// <summary>
            /// Creates the typed row used by AddtblFeatureCodeRow.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblFeatureCodeRow(builder);
            }
            
            public tblFeatureCodeRow this[int index] {
                get {
                    return ((tblFeatureCodeRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Appends a row pairing a session Guid with a long code. An int argument passed here
            /// is widened to long before it is boxed, so the stored object matches the row getter's
            /// long unboxing.
            /// </summary>
            public tblFeatureCodeRow AddtblFeatureCodeRow(System.Guid QS_SessionID, long FeatureCode) {
                tblFeatureCodeRow rowtblFeatureCodeRow = ((tblFeatureCodeRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {QS_SessionID, FeatureCode};
                rowtblFeatureCodeRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblFeatureCodeRow);
                return rowtblFeatureCodeRow;
            }
            
            public DMSDataColumn QS_SessionID {
                get {
                    return this._QS_SessionIDColumn;
                }
            }
            
            public DMSDataColumn FeatureCode {
                get {
                    return this._FeatureCodeColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblManufacturersTable : DMS.DataTables.DMSTypedTableBase<tblManufacturersRow> {
            
            /// <summary>
            /// Two columns: ManufacturerID at position 0 and ManufacturerName at 1.
            /// </summary>
            private DMSDataColumn _ManufacturerIDColumn;
            
            private DMSDataColumn _ManufacturerNameColumn;
            
            /// <summary>
            /// Names the table tblManufacturers and builds both columns inside the init bracket.
            /// </summary>
            public tblManufacturersTable() {
                this.TableName = "tblManufacturers";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Copies settings from a source table that must belong to a data set. The column
            /// fields stay unset.
            /// </summary>
            internal tblManufacturersTable(DMSDataTable table) {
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
            /// Adds the int ID column first and the name second, matching the row class's positions
            /// 0 and 1.
            /// </summary>
            private void InitClass() {
                this._ManufacturerIDColumn = new DMSDataColumn("ManufacturerID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._ManufacturerIDColumn);
                this._ManufacturerNameColumn = new DMSDataColumn("ManufacturerName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._ManufacturerNameColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblManufacturersRow);
            }
            
            /// <summary>
            /// Creates tblManufacturersRow instances for NewRow.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblManufacturersRow(builder);
            }
            
            public tblManufacturersRow this[int index] {
                get {
                    return ((tblManufacturersRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Appends a manufacturer row from an int ID and a name. This method does not look for
            /// an existing row with the same ID, so two rows may share one.
            /// </summary>
            public tblManufacturersRow AddtblManufacturersRow(int ManufacturerID, string ManufacturerName) {
                tblManufacturersRow rowtblManufacturersRow = ((tblManufacturersRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {ManufacturerID, ManufacturerName};
                rowtblManufacturersRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblManufacturersRow);
                return rowtblManufacturersRow;
            }
            
            public DMSDataColumn ManufacturerID {
                get {
                    return this._ManufacturerIDColumn;
                }
            }
            
            public DMSDataColumn ManufacturerName {
                get {
                    return this._ManufacturerNameColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblLoggedDataTable : DMS.DataTables.DMSTypedTableBase<tblLoggedDataRow> {
            
            /// <summary>
            /// Six columns: QS_LogMeasurementID 0, SampleCount 1, Scale 2, Digits 3 and LogDataType
            /// 4, all int, then LogDataPosition 5, the only long.
            /// </summary>
            private DMSDataColumn _QS_LogMeasurementIDColumn;
            
            private DMSDataColumn _SampleCountColumn;
            
            private DMSDataColumn _ScaleColumn;
            
            private DMSDataColumn _DigitsColumn;
            
            private DMSDataColumn _LogDataTypeColumn;
            
            private DMSDataColumn _LogDataPositionColumn;
            
            /// <summary>
            /// Names the table tblLoggedData and builds its six columns inside the init bracket.
            /// </summary>
            public tblLoggedDataTable() {
                this.TableName = "tblLoggedData";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Copies settings from a source table that must belong to a data set; no columns are
            /// created.
            /// </summary>
            internal tblLoggedDataTable(DMSDataTable table) {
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
            /// Five int columns followed by a long one. Because the first five share a type, the
            /// row class tells them apart only by position.
            /// </summary>
            private void InitClass() {
                this._QS_LogMeasurementIDColumn = new DMSDataColumn("QS_LogMeasurementID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._QS_LogMeasurementIDColumn);
                this._SampleCountColumn = new DMSDataColumn("SampleCount", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._SampleCountColumn);
                this._ScaleColumn = new DMSDataColumn("Scale", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._ScaleColumn);
                this._DigitsColumn = new DMSDataColumn("Digits", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._DigitsColumn);
                this._LogDataTypeColumn = new DMSDataColumn("LogDataType", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._LogDataTypeColumn);
                this._LogDataPositionColumn = new DMSDataColumn("LogDataPosition", typeof(long), null, DMSMappingType.Element);
                base.Columns.Add(this._LogDataPositionColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblLoggedDataRow);
            }
            
            /// <summary>
            /// Creates tblLoggedDataRow instances, so the cast in AddtblLoggedDataRow holds.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblLoggedDataRow(builder);
            }
            
            public tblLoggedDataRow this[int index] {
                get {
                    return ((tblLoggedDataRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Appends a logged data row. Five of the six parameters are int, so swapping a pair
            /// such as Scale and Digits compiles without warning. LogDataPosition takes a long; an
            /// int argument is widened before boxing, which matches the long unboxing in the row
            /// getter.
            /// </summary>
            public tblLoggedDataRow AddtblLoggedDataRow(int QS_LogMeasurementID, int SampleCount, int Scale, int Digits, int LogDataType, long LogDataPosition) {
                tblLoggedDataRow rowtblLoggedDataRow = ((tblLoggedDataRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {QS_LogMeasurementID, SampleCount, Scale, Digits, LogDataType, LogDataPosition};
                rowtblLoggedDataRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblLoggedDataRow);
                return rowtblLoggedDataRow;
            }
            
            public DMSDataColumn QS_LogMeasurementID {
                get {
                    return this._QS_LogMeasurementIDColumn;
                }
            }
            
            public DMSDataColumn SampleCount {
                get {
                    return this._SampleCountColumn;
                }
            }
            
            public DMSDataColumn Scale {
                get {
                    return this._ScaleColumn;
                }
            }
            
            public DMSDataColumn Digits {
                get {
                    return this._DigitsColumn;
                }
            }
            
            public DMSDataColumn LogDataType {
                get {
                    return this._LogDataTypeColumn;
                }
            }
            
            /// <summary>
            /// Returns the LogDataPosition column, which holds long values unlike the int columns
            /// before it.
            /// </summary>
            public DMSDataColumn LogDataPosition {
                get {
                    return this._LogDataPositionColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblSessionsTable : DMS.DataTables.DMSTypedTableBase<tblSessionsRow> {
            
            /// <summary>
            /// Thirteen columns: QS_SessionID 0, DeviceSerialNumber 1, StartTime 2 and StopTime 3,
            /// then nine strings from Comments at 4 to Description at 12. tblSessionsRow reads
            /// _data with exactly these numbers.
            /// </summary>
            private DMSDataColumn _QS_SessionIDColumn;
            
            private DMSDataColumn _DeviceSerialNumberColumn;
            
            private DMSDataColumn _StartTimeColumn;
            
            private DMSDataColumn _StopTimeColumn;
            
            private DMSDataColumn _CommentsColumn;
            
            private DMSDataColumn _NameColumn;
            
            private DMSDataColumn _FirstNameColumn;
            
            private DMSDataColumn _MiddleNameColumn;
            
            private DMSDataColumn _LastNameColumn;
            
            private DMSDataColumn _UserIDColumn;
            
            private DMSDataColumn _CompanyNameColumn;
            
            private DMSDataColumn _LocationColumn;

            private DMSDataColumn _DescriptionColumn;
            
            /// <summary>
            /// Names the table tblSessions and builds all thirteen columns inside the init bracket.
            /// </summary>
            public tblSessionsTable() {
                this.TableName = "tblSessions";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Copies settings from a source table that must belong to a data set. The column
            /// fields stay unset, so the column properties return null on this instance.
            /// </summary>
            internal tblSessionsTable(DMSDataTable table) {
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
            /// Adds a Guid, a string, two DateTime columns and nine more strings, in the order the
            /// row properties index them. Both DateTime columns read back as DateTime.MinValue when
            /// null.
            /// </summary>
            private void InitClass() {
                this._QS_SessionIDColumn = new DMSDataColumn("QS_SessionID", typeof(System.Guid), null, DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._DeviceSerialNumberColumn = new DMSDataColumn("DeviceSerialNumber", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._DeviceSerialNumberColumn);
                this._StartTimeColumn = new DMSDataColumn("StartTime", typeof(System.DateTime), null, DMSMappingType.Element);
                base.Columns.Add(this._StartTimeColumn);
                this._StopTimeColumn = new DMSDataColumn("StopTime", typeof(System.DateTime), null, DMSMappingType.Element);
                base.Columns.Add(this._StopTimeColumn);
                this._CommentsColumn = new DMSDataColumn("Comments", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._CommentsColumn);
                this._NameColumn = new DMSDataColumn("Name", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._NameColumn);
                this._FirstNameColumn = new DMSDataColumn("FirstName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._FirstNameColumn);
                this._MiddleNameColumn = new DMSDataColumn("MiddleName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._MiddleNameColumn);
                this._LastNameColumn = new DMSDataColumn("LastName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._LastNameColumn);
                this._UserIDColumn = new DMSDataColumn("UserID", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._UserIDColumn);
                this._CompanyNameColumn = new DMSDataColumn("CompanyName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._CompanyNameColumn);
                this._LocationColumn = new DMSDataColumn("Location", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._LocationColumn);
                this._DescriptionColumn = new DMSDataColumn("Description", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._DescriptionColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblSessionsRow);
            }
            
            /// <summary>
            /// Creates tblSessionsRow instances for NewRow.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblSessionsRow(builder);
            }
            
            public tblSessionsRow this[int index] {
                get {
                    return ((tblSessionsRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Appends a session row from thirteen arguments in column order. Eleven of them are
            /// strings, so the compiler cannot catch a swap such as FirstName with LastName; the
            /// array must stay aligned with InitClass. StartTime and StopTime cannot take null, so
            /// to leave either unset, call SetStartTimeNull or SetStopTimeNull after adding.
            /// </summary>
            public tblSessionsRow AddtblSessionsRow(System.Guid QS_SessionID, string DeviceSerialNumber, System.DateTime StartTime, System.DateTime StopTime, string Comments, string Name, string FirstName, string MiddleName, string LastName, string UserID, string CompanyName, string Location, string Description) {
                tblSessionsRow rowtblSessionsRow = ((tblSessionsRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_SessionID,
                        DeviceSerialNumber,
                        StartTime,
                        StopTime,
                        Comments,
                        Name,
                        FirstName,
                        MiddleName,
                        LastName,
                        UserID,
                        CompanyName,
                        Location,
                        Description};
                // ItemArray receives the whole array in one assignment before the row is appended
                // to Rows.
                rowtblSessionsRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblSessionsRow);
                return rowtblSessionsRow;
            }
            
            public DMSDataColumn QS_SessionID {
                get {
                    return this._QS_SessionIDColumn;
                }
            }
            
            public DMSDataColumn DeviceSerialNumber {
                get {
                    return this._DeviceSerialNumberColumn;
                }
            }
            
            /// <summary>
            /// Returns the StartTime column; StopTime comes right after it, at position 3.
            /// </summary>
            public DMSDataColumn StartTime {
                get {
                    return this._StartTimeColumn;
                }
            }
            
            public DMSDataColumn StopTime {
                get {
                    return this._StopTimeColumn;
                }
            }
            
            public DMSDataColumn Comments {
                get {
                    return this._CommentsColumn;
                }
            }
            
            public DMSDataColumn Name {
                get {
                    return this._NameColumn;
                }
            }
            
            public DMSDataColumn FirstName {
                get {
                    return this._FirstNameColumn;
                }
            }
            
            public DMSDataColumn MiddleName {
                get {
                    return this._MiddleNameColumn;
                }
            }
            
            public DMSDataColumn LastName {
                get {
                    return this._LastNameColumn;
                }
            }
            
            public DMSDataColumn UserID {
                get {
                    return this._UserIDColumn;
                }
            }
            
            public DMSDataColumn CompanyName {
                get {
                    return this._CompanyNameColumn;
                }
            }
            
            public DMSDataColumn Location {
                get {
                    return this._LocationColumn;
                }
            }
            
            public DMSDataColumn Description {
                get {
                    return this._DescriptionColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblStudiesTable : DMS.DataTables.DMSTypedTableBase<tblStudiesRow> {
            
            /// <summary>
            /// Twelve columns: QS_StudyID 0, Name 1, ProfileID 2, FirstName 3, MiddleName 4,
            /// LastName 5, UserID 6, Location 7, QS_SessionID 8, StartTickCount 9, StopTickCount
            /// 10, Comments 11.
            /// </summary>
            private DMSDataColumn _QS_StudyIDColumn;
            
            private DMSDataColumn _NameColumn;
            
            private DMSDataColumn _ProfileIDColumn;
            
            private DMSDataColumn _FirstNameColumn;
            
            private DMSDataColumn _MiddleNameColumn;
            
            private DMSDataColumn _LastNameColumn;
            
            private DMSDataColumn _UserIDColumn;
            
            private DMSDataColumn _LocationColumn;
            
            private DMSDataColumn _QS_SessionIDColumn;
            
            private DMSDataColumn _StartTickCountColumn;
            
            private DMSDataColumn _StopTickCountColumn;
            
            private DMSDataColumn _CommentsColumn;
            
            /// <summary>
            /// Names the table tblStudies and builds its twelve columns inside the init bracket.
            /// </summary>
            public tblStudiesTable() {
                this.TableName = "tblStudies";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Copies settings from a source table that must belong to a data set; no columns are
            /// created here.
            /// </summary>
            internal tblStudiesTable(DMSDataTable table) {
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
            /// Two Guid columns, three int columns and seven strings. QS_StudyID and QS_SessionID
            /// are both Guids, so the row class tells them apart only by positions 0 and 8.
            /// </summary>
            private void InitClass() {
                this._QS_StudyIDColumn = new DMSDataColumn("QS_StudyID", typeof(System.Guid), null, DMSMappingType.Element);
                base.Columns.Add(this._QS_StudyIDColumn);
                this._NameColumn = new DMSDataColumn("Name", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._NameColumn);
                this._ProfileIDColumn = new DMSDataColumn("ProfileID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._ProfileIDColumn);
                this._FirstNameColumn = new DMSDataColumn("FirstName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._FirstNameColumn);
                this._MiddleNameColumn = new DMSDataColumn("MiddleName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._MiddleNameColumn);
                this._LastNameColumn = new DMSDataColumn("LastName", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._LastNameColumn);
                this._UserIDColumn = new DMSDataColumn("UserID", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._UserIDColumn);
                this._LocationColumn = new DMSDataColumn("Location", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._LocationColumn);
                this._QS_SessionIDColumn = new DMSDataColumn("QS_SessionID", typeof(System.Guid), null, DMSMappingType.Element);
                base.Columns.Add(this._QS_SessionIDColumn);
                this._StartTickCountColumn = new DMSDataColumn("StartTickCount", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._StartTickCountColumn);
                this._StopTickCountColumn = new DMSDataColumn("StopTickCount", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._StopTickCountColumn);
                this._CommentsColumn = new DMSDataColumn("Comments", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._CommentsColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblStudiesRow);
            }
            
            /// <summary>
            /// Creates the typed row that AddtblStudiesRow casts NewRow's result to.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblStudiesRow(builder);
            }
            
            public tblStudiesRow this[int index] {
                get {
                    return ((tblStudiesRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Appends a study row; the arguments must follow the array and InitClass order.
            /// Same-typed neighbours such as StartTickCount and StopTickCount, or the two Guids,
            /// can be swapped without a compile error.
            /// </summary>
            public tblStudiesRow AddtblStudiesRow(System.Guid QS_StudyID, string Name, int ProfileID, string FirstName, string MiddleName, string LastName, string UserID, string Location, System.Guid QS_SessionID, int StartTickCount, int StopTickCount, string Comments) {
                tblStudiesRow rowtblStudiesRow = ((tblStudiesRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {
                        QS_StudyID,
                        Name,
                        ProfileID,
                        FirstName,
                        MiddleName,
                        LastName,
                        UserID,
                        Location,
                        QS_SessionID,
                        StartTickCount,
                        StopTickCount,
                        Comments};
                rowtblStudiesRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblStudiesRow);
                return rowtblStudiesRow;
            }
            
            public DMSDataColumn QS_StudyID {
                get {
                    return this._QS_StudyIDColumn;
                }
            }
            
            public DMSDataColumn Name {
                get {
                    return this._NameColumn;
                }
            }
            
            public DMSDataColumn ProfileID {
                get {
                    return this._ProfileIDColumn;
                }
            }
            
            public DMSDataColumn FirstName {
                get {
                    return this._FirstNameColumn;
                }
            }
            
            public DMSDataColumn MiddleName {
                get {
                    return this._MiddleNameColumn;
                }
            }
            
            public DMSDataColumn LastName {
                get {
                    return this._LastNameColumn;
                }
            }
            
            public DMSDataColumn UserID {
                get {
                    return this._UserIDColumn;
                }
            }
            
            public DMSDataColumn Location {
                get {
                    return this._LocationColumn;
                }
            }
            
            /// <summary>
            /// Returns the study's QS_SessionID column, which has the same name and Guid type as
            /// the sessions table's first column; no relation between them is declared.
            /// </summary>
            public DMSDataColumn QS_SessionID {
                get {
                    return this._QS_SessionIDColumn;
                }
            }
            
            public DMSDataColumn StartTickCount {
                get {
                    return this._StartTickCountColumn;
                }
            }
            
            public DMSDataColumn StopTickCount {
                get {
                    return this._StopTickCountColumn;
                }
            }
            
            public DMSDataColumn Comments {
                get {
                    return this._CommentsColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents the strongly named DataTable class.
        ///</summary>
        public class tblUnitsTable : DMS.DataTables.DMSTypedTableBase<tblUnitsRow> {
            
            /// <summary>
            /// Three columns: UnitID 0, Units 1, Description 2.
            /// </summary>
            private DMSDataColumn _UnitIDColumn;
            
            private DMSDataColumn _UnitsColumn;
            
            private DMSDataColumn _DescriptionColumn;
            
            /// <summary>
            /// Names the table tblUnits and builds its three columns inside the init bracket.
            /// </summary>
            public tblUnitsTable() {
                this.TableName = "tblUnits";
                this.BeginInit();
                this.InitClass();
                this.EndInit();
            }
            
            /// <summary>
            /// Copies settings from a source table that must belong to a data set; the column
            /// fields stay unset.
            /// </summary>
            internal tblUnitsTable(DMSDataTable table) {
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
            /// One int column and two strings, added in the order tblUnitsRow indexes them.
            /// </summary>
            private void InitClass() {
                this._UnitIDColumn = new DMSDataColumn("UnitID", typeof(int), null, DMSMappingType.Element);
                base.Columns.Add(this._UnitIDColumn);
                this._UnitsColumn = new DMSDataColumn("Units", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._UnitsColumn);
                this._DescriptionColumn = new DMSDataColumn("Description", typeof(string), null, DMSMappingType.Element);
                base.Columns.Add(this._DescriptionColumn);
            }
            
            protected override Type GetRowType() {
                return typeof(tblUnitsRow);
            }
            
            /// <summary>
            /// Creates tblUnitsRow instances for NewRow.
            /// </summary>
            protected override DMSDataRow NewRowFromBuilder(DMSDataRowBuilder builder) {
                return new tblUnitsRow(builder);
            }
            
            public tblUnitsRow this[int index] {
                get {
                    return ((tblUnitsRow)(this.Rows[index]));
                }
            }
            
            public int Count {
                get {
                    return this.Rows.Count;
                }
            }
            
            /// <summary>
            /// Appends a unit row from an ID, a units string and a description. Units and
            /// Description are both strings, so only their position decides where each lands.
            /// </summary>
            public tblUnitsRow AddtblUnitsRow(int UnitID, string Units, string Description) {
                tblUnitsRow rowtblUnitsRow = ((tblUnitsRow)(this.NewRow()));
                object[] columnValuesArray = new object[] {UnitID, Units, Description};
                rowtblUnitsRow.ItemArray = columnValuesArray;
                this.Rows.Add(rowtblUnitsRow);
                return rowtblUnitsRow;
            }
            
            public DMSDataColumn UnitID {
                get {
                    return this._UnitIDColumn;
                }
            }
            
            public DMSDataColumn Units {
                get {
                    return this._UnitsColumn;
                }
            }
            
            public DMSDataColumn Description {
                get {
                    return this._DescriptionColumn;
                }
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblParametersRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning table, set once in the constructor from the base row's
            /// Table.
            /// </summary>
            private tblParametersTable _tblParameters;
            
            /// <summary>
            /// Runs the base constructor, then casts Table to tblParametersTable. A row built for
            /// any other table type would fail that cast with InvalidCastException.
            /// </summary>
            internal tblParametersRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblParameters = ((tblParametersTable)(this.Table));
            }
            
            /// <summary>
            /// Reads position 0 of _data. DBNull reads as 0, so a null ID and a stored 0 look the
            /// same here; IsParameterIDNull tells them apart. Only DBNull is replaced: a plain null
            /// in the slot reaches the unboxing cast to int, which throws NullReferenceException,
            /// while IsParameterIDNull counts both as null.
            /// </summary>
            public int ParameterID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                // Boxes the int and writes it straight into the slot, so a later read unboxes
                // exactly the type that was written.
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1. DBNull reads as string.Empty, so an empty name and a null one look alike
            /// unless IsParameterNameNull is checked. A plain null in the slot passes the string
            /// cast and comes back as null.
            /// </summary>
            public string ParameterName {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                // A null string assigned here is stored as plain null, not DBNull. The getter then
                // returns null, and IsParameterNameNull still reports true.
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2; nulls are handled the same way as ParameterName.
            /// </summary>
            public string ParameterNameLocale {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[2] = value;
                }
            }
            
            /// <summary>
            /// Position 3; DBNull reads as 0. For example, after SetUnitsIDNull this property
            /// returns 0 while IsUnitsIDNull returns true.
            /// </summary>
            public int UnitsID {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[3] = value;
                }
            }

            /// <summary>
            /// Position 4, the only bool in the row. DBNull reads as false, so a null flag and a
            /// false flag both read false unless IsIsSystemParameterNull is checked.
            /// </summary>
            public bool IsSystemParameter {
                get {
                    object value = this._data[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = false;
                    }
                    return (bool)value;
                }
                set {
                    this._data[4] = value;
                }
            }

            /// <summary>
            /// Position 5; DBNull reads as string.Empty.
            /// </summary>
            public string Description {
                get {
                    object value = this._data[5];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[5] = value;
                }
            }

            /// <summary>
            /// Position 6, the last column; DBNull reads as string.Empty.
            /// </summary>
            public string LookupTable {
                get {
                    object value = this._data[6];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[6] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0 for either a plain null or DBNull, a wider test than the getter
            /// makes.
            /// </summary>
            public bool IsParameterIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Stores DBNull rather than a plain null, so the ParameterID getter afterwards returns
            /// 0 instead of throwing.
            /// </summary>
            public void SetParameterIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsParameterNameNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetParameterNameNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsParameterNameLocaleNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetParameterNameLocaleNull() {
                this._data[2] = global::System.DBNull.Value;
            }
            
            public bool IsUnitsIDNull() {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetUnitsIDNull() {
                this._data[3] = global::System.DBNull.Value;
            }

            /// <summary>
            /// The doubled Is in this name comes from joining the Is prefix to the column name
            /// IsSystemParameter; it tests position 4.
            /// </summary>
            public bool IsIsSystemParameterNull() {
                object value = this._data[4];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            public void SetIsSystemParameterNull() {
                this._data[4] = global::System.DBNull.Value;
            }

            public bool IsDescriptionNull() {
                object value = this._data[5];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            public void SetDescriptionNull() {
                this._data[5] = global::System.DBNull.Value;
            }

            public bool IsLookupTableNull() {
                object value = this._data[6];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            /// <summary>
            /// After this call, LookupTable reads as string.Empty and IsLookupTableNull returns
            /// true.
            /// </summary>
            public void SetLookupTableNull() {
                this._data[6] = global::System.DBNull.Value;
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblMeasurementsRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning measurements table, taken from the base row's Table.
            /// </summary>
            private tblMeasurementsTable _tblMeasurements;
            
            /// <summary>
            /// The cast to tblMeasurementsTable throws InvalidCastException if the builder made
            /// this row for another table type.
            /// </summary>
            internal tblMeasurementsRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblMeasurements = ((tblMeasurementsTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0; DBNull reads as 0. Use IsMeasurementIDNull to tell a missing ID from an
            /// ID of 0.
            /// </summary>
            public int MeasurementID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as string.Empty, and a plain null passes through as null.
            /// </summary>
            public string MeasurementName {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2; nulls are handled like MeasurementName.
            /// </summary>
            public string MeasurementNameLocale {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[2] = value;
                }
            }
            
            /// <summary>
            /// Position 3. For example, a row added with UnitsID 5 reads 5, and after
            /// SetUnitsIDNull it reads 0.
            /// </summary>
            public int UnitsID {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[3] = value;
                }
            }
            
            /// <summary>
            /// Position 4, the last column; DBNull reads as string.Empty.
            /// </summary>
            public string Description {
                get {
                    object value = this._data[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[4] = value;
                }
            }
            
            /// <summary>
            /// Counts both a plain null and DBNull at position 0 as null.
            /// </summary>
            public bool IsMeasurementIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull, so the int getter keeps working and returns 0.
            /// </summary>
            public void SetMeasurementIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsMeasurementNameNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetMeasurementNameNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsMeasurementNameLocaleNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetMeasurementNameLocaleNull() {
                this._data[2] = global::System.DBNull.Value;
            }
            
            public bool IsUnitsIDNull() {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetUnitsIDNull() {
                this._data[3] = global::System.DBNull.Value;
            }
            
            public bool IsDescriptionNull() {
                object value = this._data[4];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetDescriptionNull() {
                this._data[4] = global::System.DBNull.Value;
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblFiltersRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning filters table.
            /// </summary>
            private tblFiltersTable _tblFilters;
            
            /// <summary>
            /// Casts the base row's Table to tblFiltersTable; the builder must come from that table
            /// type.
            /// </summary>
            internal tblFiltersRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblFilters = ((tblFiltersTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0; DBNull reads as 0. A plain null would fail the unboxing cast, so call
            /// IsFilterIDNull when the slot's content is uncertain.
            /// </summary>
            public int FilterID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string FilterName {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2; DBNull reads as string.Empty.
            /// </summary>
            public string FilterNameLocale {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[2] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0, treating a plain null and DBNull alike.
            /// </summary>
            public bool IsFilterIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetFilterIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsFilterNameNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetFilterNameNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsFilterNameLocaleNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 2; FilterNameLocale then reads as string.Empty.
            /// </summary>
            public void SetFilterNameLocaleNull() {
                this._data[2] = global::System.DBNull.Value;
            }   
        }

		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblDevicesRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning devices table.
            /// </summary>
            private tblDevicesTable _tblDevices;
            
            /// <summary>
            /// Casts Table to tblDevicesTable; this throws if the row was built for another table.
            /// </summary>
            internal tblDevicesRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblDevices = ((tblDevicesTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0 holds a string here, not an ID; DBNull reads as string.Empty.
            /// </summary>
            public string DeviceName {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string SerialNumber {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2, the only int. DBNull reads as 0, so a device with no model type reads
            /// the same as one with model type 0 unless IsDeviceModelTypeIDNull is checked.
            /// </summary>
            public int DeviceModelTypeID {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[2] = value;
                }
            }

            /// <summary>
            /// Position 3; DBNull reads as string.Empty.
            /// </summary>
            public string FirmwareRev {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[3] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0, treating a plain null and DBNull alike.
            /// </summary>
            public bool IsDeviceNameNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetDeviceNameNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsSerialNumberNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetSerialNumberNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsDeviceModelTypeIDNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 2, so DeviceModelTypeID reads 0 afterwards.
            /// </summary>
            public void SetDeviceModelTypeIDNull() {
                this._data[2] = global::System.DBNull.Value;
            }
            
            public bool IsFirmwareRevNull() {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetFirmwareRevNull() {
                this._data[3] = global::System.DBNull.Value;
            }
        }

        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblCalibratorsRow : DMS.DataTables.DMSDataRow 
        {

            /// <summary>
            /// Typed reference to the owning calibrators table.
            /// </summary>
            private tblCalibratorsTable _tblCalibrators;

            /// <summary>
            /// Casts Table to tblCalibratorsTable. A devices row cannot stand in here even though
            /// the layouts match.
            /// </summary>
            internal tblCalibratorsRow(DMSDataRowBuilder builder) :
                base(builder) 
            {
                this._tblCalibrators = ((tblCalibratorsTable)(this.Table));
            }

            /// <summary>
            /// Position 0; DBNull reads as string.Empty.
            /// </summary>
            public string CalibratorName 
            {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[0] = value;
                }
            }

            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string SerialNumber 
            {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }

            /// <summary>
            /// Position 2; DBNull reads as 0. The getter unboxes an int, so the slot must hold an
            /// int or DBNull.
            /// </summary>
            public int CalibratorModelTypeID 
            {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[2] = value;
                }
            }

            /// <summary>
            /// Position 3; DBNull reads as string.Empty.
            /// </summary>
            public string FirmwareRev {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[3] = value;
                }
            }

            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsCalibratorNameNull() 
            {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            public void SetCalibratorNameNull() 
            {
                this._data[0] = global::System.DBNull.Value;
            }

            public bool IsSerialNumberNull() 
            {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            public void SetSerialNumberNull() 
            {
                this._data[1] = global::System.DBNull.Value;
            }

            public bool IsCalibratorModelTypeIDNull() 
            {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            /// <summary>
            /// Writes DBNull into position 2, so CalibratorModelTypeID reads 0 afterwards.
            /// </summary>
            public void SetCalibratorModelTypeIDNull() 
            {
                this._data[2] = global::System.DBNull.Value;
            }

            public bool IsFirmwareRevNull() 
            {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            public void SetFirmwareRevNull() 
            {
                this._data[3] = global::System.DBNull.Value;
            }
        }

		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblDeviceModelTypesRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning device model types table.
            /// </summary>
            private tblDeviceModelTypesTable _tblDeviceModelTypes;
            
            /// <summary>
            /// Casts Table to tblDeviceModelTypesTable; this throws InvalidCastException for any
            /// other table type.
            /// </summary>
            internal tblDeviceModelTypesRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblDeviceModelTypes = ((tblDeviceModelTypesTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0; DBNull reads as 0.
            /// </summary>
            public int DeviceModelTypeID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string ModelName {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2; DBNull reads as 0. No other table in this data set has a DeviceFamilyID
            /// column.
            /// </summary>
            public int DeviceFamilyID {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[2] = value;
                }
            }
            
            /// <summary>
            /// Position 3 here, not position 2 as in tblCalibratorModelTypesRow; DBNull reads as 0.
            /// </summary>
            public int ManufacturerID {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[3] = value;
                }
            }
            
            /// <summary>
            /// Position 4; DBNull reads as string.Empty.
            /// </summary>
            public string QuestPartNumber {
                get {
                    object value = this._data[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[4] = value;
                }
            }

            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsDeviceModelTypeIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetDeviceModelTypeIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsModelNameNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetModelNameNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsDeviceFamilyIDNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetDeviceFamilyIDNull() {
                this._data[2] = global::System.DBNull.Value;
            }
            
            public bool IsManufacturerIDNull() {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetManufacturerIDNull() {
                this._data[3] = global::System.DBNull.Value;
            }
            
            public bool IsQuestPartNumberNull() {
                object value = this._data[4];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 4; the part number then reads as string.Empty.
            /// </summary>
            public void SetQuestPartNumberNull() {
                this._data[4] = global::System.DBNull.Value;
            }
        }
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblCalibratorModelTypesRow : DMS.DataTables.DMSDataRow 
        {

            /// <summary>
            /// Typed reference to the owning calibrator model types table.
            /// </summary>
            private tblCalibratorModelTypesTable _tblCalibratorModelTypes;

            /// <summary>
            /// Casts Table to tblCalibratorModelTypesTable; the builder must belong to that table
            /// type.
            /// </summary>
            internal tblCalibratorModelTypesRow(DMSDataRowBuilder builder) :
                    base(builder) 
            {
                this._tblCalibratorModelTypes = ((tblCalibratorModelTypesTable)(this.Table));
            }

            /// <summary>
            /// Position 0, named CalibrationModelTypeID to match the table column; DBNull reads as
            /// 0.
            /// </summary>
            public int CalibrationModelTypeID 
            {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[0] = value;
                }
            }

            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string ModelName 
            {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }

            /// <summary>
            /// Position 2, one earlier than in tblDeviceModelTypesRow because this table has no
            /// family column; DBNull reads as 0.
            /// </summary>
            public int ManufacturerID 
            {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[2] = value;
                }
            }

            /// <summary>
            /// Position 3; DBNull reads as string.Empty.
            /// </summary>
            public string QuestPartNumber 
            {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[3] = value;
                }
            }

            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsCalibrationModelTypeIDNull() 
            {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            public void SetCalibrationModelTypeIDNull() 
            {
                this._data[0] = global::System.DBNull.Value;
            }

            public bool IsModelNameNull() 
            {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            public void SetModelNameNull() 
            {
                this._data[1] = global::System.DBNull.Value;
            }

            public bool IsManufacturerIDNull() 
            {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            public void SetManufacturerIDNull() 
            {
                this._data[2] = global::System.DBNull.Value;
            }

            public bool IsQuestPartNumberNull() 
            {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }

            /// <summary>
            /// Writes DBNull into position 3.
            /// </summary>
            public void SetQuestPartNumberNull() 
            {
                this._data[3] = global::System.DBNull.Value;
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblFeatureCodeRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning feature code table.
            /// </summary>
            private tblFeatureCodeTable _tblFeatureCode;
            
            /// <summary>
            /// Casts Table to tblFeatureCodeTable; this throws if the builder came from another
            /// table type.
            /// </summary>
            internal tblFeatureCodeRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblFeatureCode = ((tblFeatureCodeTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0. DBNull reads as Guid.Empty, so IsQS_SessionIDNull is the only way to
            /// tell a null session from a stored Guid.Empty.
            /// </summary>
            public System.Guid QS_SessionID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = System.Guid.Empty;
                    }
                    return (System.Guid)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1. The default is written as ((long)(0)) because unboxing requires the
            /// exact boxed type: a boxed int 0 would make the (long) cast throw
            /// InvalidCastException.
            /// </summary>
            public long FeatureCode {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = ((long)(0));
                    }
                    return (long)value;
                }
                // Boxes a long, matching the getter's unboxing.
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsQS_SessionIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetQS_SessionIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsFeatureCodeNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull, so FeatureCode reads as zero afterwards.
            /// </summary>
            public void SetFeatureCodeNull() {
                this._data[1] = global::System.DBNull.Value;
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblManufacturersRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning manufacturers table.
            /// </summary>
            private tblManufacturersTable _tblManufacturers;
            
            /// <summary>
            /// Casts Table to tblManufacturersTable; this throws InvalidCastException for any other
            /// table type.
            /// </summary>
            internal tblManufacturersRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblManufacturers = ((tblManufacturersTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0; DBNull reads as 0.
            /// </summary>
            public int ManufacturerID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string ManufacturerName {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsManufacturerIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetManufacturerIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsManufacturerNameNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull, so ManufacturerName reads as string.Empty afterwards.
            /// </summary>
            public void SetManufacturerNameNull() {
                this._data[1] = global::System.DBNull.Value;
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblLoggedDataRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning logged data table.
            /// </summary>
            private tblLoggedDataTable _tblLoggedData;
            
            /// <summary>
            /// Casts Table to tblLoggedDataTable; the builder must come from that table type.
            /// </summary>
            internal tblLoggedDataRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblLoggedData = ((tblLoggedDataTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0; DBNull reads as 0.
            /// </summary>
            public int QS_LogMeasurementID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as 0, so a null count and a count of zero look the same
            /// unless IsSampleCountNull is checked.
            /// </summary>
            public int SampleCount {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2; DBNull reads as 0.
            /// </summary>
            public int Scale {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[2] = value;
                }
            }
            
            /// <summary>
            /// Position 3; DBNull reads as 0.
            /// </summary>
            public int Digits {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[3] = value;
                }
            }
            
            /// <summary>
            /// Position 4; DBNull reads as 0.
            /// </summary>
            public int LogDataType {
                get {
                    object value = this._data[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[4] = value;
                }
            }
            
            /// <summary>
            /// Position 5, a long. DBNull becomes a boxed long zero so the (long) unboxing
            /// succeeds; a boxed int there would throw InvalidCastException.
            /// </summary>
            public long LogDataPosition {
                get {
                    object value = this._data[5];
                    if ((value == global::System.DBNull.Value)) {
                        value = ((long)(0));
                    }
                    return (long)value;
                }
                set {
                    this._data[5] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsQS_LogMeasurementIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetQS_LogMeasurementIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsSampleCountNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetSampleCountNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsScaleNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetScaleNull() {
                this._data[2] = global::System.DBNull.Value;
            }
            
            public bool IsDigitsNull() {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetDigitsNull() {
                this._data[3] = global::System.DBNull.Value;
            }
            
            public bool IsLogDataTypeNull() {
                object value = this._data[4];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetLogDataTypeNull() {
                this._data[4] = global::System.DBNull.Value;
            }
            
            public bool IsLogDataPositionNull() {
                object value = this._data[5];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 5, so LogDataPosition reads as zero afterwards.
            /// </summary>
            public void SetLogDataPositionNull() {
                this._data[5] = global::System.DBNull.Value;
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblSessionsRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning sessions table.
            /// </summary>
            private tblSessionsTable _tblSessions;
            
            /// <summary>
            /// Casts Table to tblSessionsTable; this throws if the row was built for another table.
            /// </summary>
            internal tblSessionsRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblSessions = ((tblSessionsTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0; DBNull reads as Guid.Empty. IsQS_SessionIDNull separates a null from a
            /// stored Guid.Empty.
            /// </summary>
            public System.Guid QS_SessionID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = System.Guid.Empty;
                    }
                    return (System.Guid)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string DeviceSerialNumber {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2; DBNull reads as DateTime.MinValue. Subtracting a null StartTime from a
            /// real StopTime therefore gives a span reaching back to DateTime.MinValue, so check
            /// IsStartTimeNull before computing a duration.
            /// </summary>
            public System.DateTime StartTime {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = System.DateTime.MinValue;
                    }
                    return (System.DateTime)value;
                }
                set {
                    this._data[2] = value;
                }
            }
            
            /// <summary>
            /// Position 3; DBNull reads as DateTime.MinValue, so a session with no stop time
            /// compares earlier than any session with a real stop time.
            /// </summary>
            public System.DateTime StopTime {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = System.DateTime.MinValue;
                    }
                    return (System.DateTime)value;
                }
                set {
                    this._data[3] = value;
                }
            }
            
            /// <summary>
            /// Position 4; DBNull reads as string.Empty.
            /// </summary>
            public string Comments {
                get {
                    object value = this._data[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[4] = value;
                }
            }
            
            /// <summary>
            /// Position 5; DBNull reads as string.Empty.
            /// </summary>
            public string Name {
                get {
                    object value = this._data[5];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[5] = value;
                }
            }
            
            /// <summary>
            /// Position 6; DBNull reads as string.Empty.
            /// </summary>
            public string FirstName {
                get {
                    object value = this._data[6];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[6] = value;
                }
            }
            
            /// <summary>
            /// Position 7; DBNull reads as string.Empty.
            /// </summary>
            public string MiddleName {
                get {
                    object value = this._data[7];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[7] = value;
                }
            }
            
            /// <summary>
            /// Position 8; DBNull reads as string.Empty.
            /// </summary>
            public string LastName {
                get {
                    object value = this._data[8];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[8] = value;
                }
            }
            
            /// <summary>
            /// Position 9; a string, although tblStudies has a separate UserID column of its own.
            /// </summary>
            public string UserID {
                get {
                    object value = this._data[9];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[9] = value;
                }
            }
            
            /// <summary>
            /// Position 10; tblSessions is the only table with a CompanyName column.
            /// </summary>
            public string CompanyName {
                get {
                    object value = this._data[10];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[10] = value;
                }
            }
            
            /// <summary>
            /// Position 11; DBNull reads as string.Empty.
            /// </summary>
            public string Location {
                get {
                    object value = this._data[11];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[11] = value;
                }
            }
            
            /// <summary>
            /// Position 12, the last column; DBNull reads as string.Empty.
            /// </summary>
            public string Description {
                get {
                    object value = this._data[12];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[12] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsQS_SessionIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetQS_SessionIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsDeviceSerialNumberNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetDeviceSerialNumberNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsStartTimeNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 2, so StartTime reads as DateTime.MinValue afterwards.
            /// </summary>
            public void SetStartTimeNull() {
                this._data[2] = global::System.DBNull.Value;
            }
            
            public bool IsStopTimeNull() {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 3, so StopTime reads as DateTime.MinValue afterwards.
            /// </summary>
            public void SetStopTimeNull() {
                this._data[3] = global::System.DBNull.Value;
            }
            
            public bool IsCommentsNull() {
                object value = this._data[4];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetCommentsNull() {
                this._data[4] = global::System.DBNull.Value;
            }
            
            public bool IsNameNull() {
                object value = this._data[5];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetNameNull() {
                this._data[5] = global::System.DBNull.Value;
            }
            
            public bool IsFirstNameNull() {
                object value = this._data[6];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetFirstNameNull() {
                this._data[6] = global::System.DBNull.Value;
            }
            
            public bool IsMiddleNameNull() {
                object value = this._data[7];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetMiddleNameNull() {
                this._data[7] = global::System.DBNull.Value;
            }
            
            public bool IsLastNameNull() {
                object value = this._data[8];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetLastNameNull() {
                this._data[8] = global::System.DBNull.Value;
            }
            
            public bool IsUserIDNull() {
                object value = this._data[9];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetUserIDNull() {
                this._data[9] = global::System.DBNull.Value;
            }
            
            public bool IsCompanyNameNull() {
                object value = this._data[10];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetCompanyNameNull() {
                this._data[10] = global::System.DBNull.Value;
            }
            
            public bool IsLocationNull() {
                object value = this._data[11];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetLocationNull() {
                this._data[11] = global::System.DBNull.Value;
            }
            
            public bool IsDescriptionNull() {
                object value = this._data[12];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 12, so Description reads as string.Empty afterwards.
            /// </summary>
            public void SetDescriptionNull() {
                this._data[12] = global::System.DBNull.Value;
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblStudiesRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning studies table.
            /// </summary>
            private tblStudiesTable _tblStudies;
            
            /// <summary>
            /// Casts Table to tblStudiesTable; this throws InvalidCastException for any other table
            /// type.
            /// </summary>
            internal tblStudiesRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblStudies = ((tblStudiesTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0; DBNull reads as Guid.Empty.
            /// </summary>
            public System.Guid QS_StudyID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = System.Guid.Empty;
                    }
                    return (System.Guid)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string Name {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2; DBNull reads as 0.
            /// </summary>
            public int ProfileID {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[2] = value;
                }
            }
            
            /// <summary>
            /// Position 3; DBNull reads as string.Empty.
            /// </summary>
            public string FirstName {
                get {
                    object value = this._data[3];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[3] = value;
                }
            }
            
            /// <summary>
            /// Position 4; DBNull reads as string.Empty.
            /// </summary>
            public string MiddleName {
                get {
                    object value = this._data[4];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[4] = value;
                }
            }
            
            /// <summary>
            /// Position 5; DBNull reads as string.Empty.
            /// </summary>
            public string LastName {
                get {
                    object value = this._data[5];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[5] = value;
                }
            }
            
            /// <summary>
            /// Position 6; DBNull reads as string.Empty.
            /// </summary>
            public string UserID {
                get {
                    object value = this._data[6];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[6] = value;
                }
            }
            
            /// <summary>
            /// Position 7; DBNull reads as string.Empty.
            /// </summary>
            public string Location {
                get {
                    object value = this._data[7];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[7] = value;
                }
            }
            
            /// <summary>
            /// Position 8 holds the row's second Guid; DBNull reads as Guid.Empty, the same default
            /// as QS_StudyID.
            /// </summary>
            public System.Guid QS_SessionID {
                get {
                    object value = this._data[8];
                    if ((value == global::System.DBNull.Value)) {
                        value = System.Guid.Empty;
                    }
                    return (System.Guid)value;
                }
                set {
                    this._data[8] = value;
                }
            }
            
            /// <summary>
            /// Position 9; DBNull reads as 0. For example, StartTickCount 1000 and StopTickCount
            /// 1500 give a difference of 500. If StartTickCount is null it reads 0, and the same
            /// subtraction gives 1500.
            /// </summary>
            public int StartTickCount {
                get {
                    object value = this._data[9];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[9] = value;
                }
            }
            
            /// <summary>
            /// Position 10; DBNull reads as 0.
            /// </summary>
            public int StopTickCount {
                get {
                    object value = this._data[10];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[10] = value;
                }
            }
            
            /// <summary>
            /// Position 11, the last column; DBNull reads as string.Empty.
            /// </summary>
            public string Comments {
                get {
                    object value = this._data[11];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[11] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsQS_StudyIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetQS_StudyIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsNameNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetNameNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsProfileIDNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetProfileIDNull() {
                this._data[2] = global::System.DBNull.Value;
            }
            
            public bool IsFirstNameNull() {
                object value = this._data[3];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetFirstNameNull() {
                this._data[3] = global::System.DBNull.Value;
            }
            
            public bool IsMiddleNameNull() {
                object value = this._data[4];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetMiddleNameNull() {
                this._data[4] = global::System.DBNull.Value;
            }
            
            public bool IsLastNameNull() {
                object value = this._data[5];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetLastNameNull() {
                this._data[5] = global::System.DBNull.Value;
            }
            
            public bool IsUserIDNull() {
                object value = this._data[6];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetUserIDNull() {
                this._data[6] = global::System.DBNull.Value;
            }
            
            public bool IsLocationNull() {
                object value = this._data[7];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetLocationNull() {
                this._data[7] = global::System.DBNull.Value;
            }
            
            /// <summary>
            /// Tests position 8, the session Guid, for a plain null or DBNull.
            /// </summary>
            public bool IsQS_SessionIDNull() {
                object value = this._data[8];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetQS_SessionIDNull() {
                this._data[8] = global::System.DBNull.Value;
            }
            
            /// <summary>
            /// Tests position 9; check this before subtracting tick counts.
            /// </summary>
            public bool IsStartTickCountNull() {
                object value = this._data[9];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetStartTickCountNull() {
                this._data[9] = global::System.DBNull.Value;
            }
            
            public bool IsStopTickCountNull() {
                object value = this._data[10];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 10, so StopTickCount reads 0 afterwards.
            /// </summary>
            public void SetStopTickCountNull() {
                this._data[10] = global::System.DBNull.Value;
            }
            
            public bool IsCommentsNull() {
                object value = this._data[11];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetCommentsNull() {
                this._data[11] = global::System.DBNull.Value;
            }
        }
        
		/// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public class tblUnitsRow : DMS.DataTables.DMSDataRow {
            
            /// <summary>
            /// Typed reference to the owning units table.
            /// </summary>
            private tblUnitsTable _tblUnits;
            
            /// <summary>
            /// Casts Table to tblUnitsTable; the builder must come from that table type.
            /// </summary>
            internal tblUnitsRow(DMSDataRowBuilder builder) : 
                    base(builder) {
                this._tblUnits = ((tblUnitsTable)(this.Table));
            }
            
            /// <summary>
            /// Position 0; DBNull reads as 0.
            /// </summary>
            public int UnitID {
                get {
                    object value = this._data[0];
                    if ((value == global::System.DBNull.Value)) {
                        value = 0;
                    }
                    return (int)value;
                }
                set {
                    this._data[0] = value;
                }
            }
            
            /// <summary>
            /// Position 1; DBNull reads as string.Empty.
            /// </summary>
            public string Units {
                get {
                    object value = this._data[1];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[1] = value;
                }
            }
            
            /// <summary>
            /// Position 2; DBNull reads as string.Empty.
            /// </summary>
            public string Description {
                get {
                    object value = this._data[2];
                    if ((value == global::System.DBNull.Value)) {
                        value = string.Empty;
                    }
                    return (string)value;
                }
                set {
                    this._data[2] = value;
                }
            }
            
            /// <summary>
            /// Tests position 0 for a plain null or DBNull.
            /// </summary>
            public bool IsUnitIDNull() {
                object value = this._data[0];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetUnitIDNull() {
                this._data[0] = global::System.DBNull.Value;
            }
            
            public bool IsUnitsNull() {
                object value = this._data[1];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            public void SetUnitsNull() {
                this._data[1] = global::System.DBNull.Value;
            }
            
            public bool IsDescriptionNull() {
                object value = this._data[2];
                return ((value == null) || (value == global::System.DBNull.Value));
            }
            
            /// <summary>
            /// Writes DBNull into position 2, so Description reads as string.Empty afterwards.
            /// </summary>
            public void SetDescriptionNull() {
                this._data[2] = global::System.DBNull.Value;
            }
        }
    }
}
