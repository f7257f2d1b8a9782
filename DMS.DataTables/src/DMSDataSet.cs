using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace DMS.DataTables
{
    /// <summary>
    /// An in-memory set of tables, in the manner of System.Data.DataSet. The typed data sets of the
    /// modules derive from it and add their typed tables in their constructors.
    /// </summary>
    public class DMSDataSet
    {
        #region Constructors

        public DMSDataSet()
        {
            DataSetName = "NewDataSet";
            Prefix = string.Empty;
            Namespace = string.Empty;
            Locale = CultureInfo.CurrentCulture;
            Tables = new DMSDataTableCollection(this);
        }

        #endregion

        #region Public Members

        public DMSDataTableCollection Tables { get; private set; }

        public string DataSetName { get; set; }

        public string Prefix { get; set; }

        public string Namespace { get; set; }

        public bool EnforceConstraints { get; set; }

        public bool CaseSensitive { get; set; }

        public CultureInfo Locale { get; set; }

        /// <summary>
        /// Begin and end of building the set's schema; nothing is checked or deferred meanwhile.
        /// Each level of a typed set builds its own tables between the two, so EndInit hands on to
        /// <see cref="AfterInitialized"/> only once every typed table of the set exists.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (typeof(DMSDataTable).IsAssignableFrom(property.PropertyType) &&
                    property.GetIndexParameters().Length == 0 && property.GetValue(this, null) == null)
                {
                    return;
                }
            }
            AfterInitialized();
        }

        /// <summary>
        /// A plain set holding a copy (<see cref="DMSDataTable.Copy"/>) of each table, in order.
        /// </summary>
        public DMSDataSet Copy()
        {
            DMSDataSet copy = new DMSDataSet();
            copy.DataSetName = DataSetName;
            copy.Prefix = Prefix;
            copy.Namespace = Namespace;
            copy.EnforceConstraints = EnforceConstraints;
            copy.CaseSensitive = CaseSensitive;
            copy.Locale = Locale;
            foreach (DMSDataTable table in Tables)
            {
                copy.Tables.Add(table.Copy());
            }
            return copy;
        }

        /// <summary>
        /// Removes the rows of every table; the tables and their columns stay.
        /// </summary>
        public void Clear()
        {
            foreach (DMSDataTable table in Tables)
            {
                table.Clear();
            }
        }

        /// <summary>
        /// Adds the rows of each table of <paramref name="source"/> to this set's first table of
        /// the same name, as rows of that table's own type; values go to the columns of the same
        /// name. Tables that this set lacks are skipped.
        /// </summary>
        public void PopulateFrom(DMSDataSet source)
        {
            foreach (DMSDataTable sourceTable in source.Tables)
            {
                DMSDataTable table = Tables[sourceTable.TableName];
                if (table == null)
                {
                    continue;
                }
                foreach (DMSDataRow sourceRow in sourceTable.Rows)
                {
                    DMSDataRow row = table.NewRow();
                    foreach (DMSDataColumn column in sourceTable.Columns)
                    {
                        int ordinal = table.Columns.IndexOf(column.ColumnName);
                        if (ordinal >= 0)
                        {
                            row[ordinal] = sourceRow[column.Ordinal];
                        }
                    }
                    table.Rows.Add(row);
                }
            }
        }

        /// <summary>
        /// Adds the tables of a DataSet XML document (as System.Data writes it with its schema
        /// inline, so the columns keep their types) with their rows.
        /// </summary>
        public void ReadXml(Stream stream)
        {
            using (DataSet dataSet = new DataSet())
            {
                dataSet.ReadXml(stream, XmlReadMode.Auto);
                foreach (DataTable dataTable in dataSet.Tables)
                {
                    DMSDataTable table = new DMSDataTable(dataTable.TableName);
                    foreach (DataColumn dataColumn in dataTable.Columns)
                    {
                        table.Columns.Add(dataColumn.ColumnName, dataColumn.DataType);
                    }
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        table.Rows.Add(dataRow.ItemArray);
                    }
                    Tables.Add(table);
                }
            }
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Called by EndInit once the set's typed tables are all built.
        /// </summary>
        protected virtual void AfterInitialized()
        {
        }

        #endregion
    }
}
