using System;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Marks a property that holds the key of a record of another list: the data table of that
    /// list, its key column, the column shown for the key and the title of the list's manager.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DalMappingAttribute : Attribute
    {
        #region Constructors

        public DalMappingAttribute(string tableName, string keyColumnName, string displayColumnName, string manageTitle)
        {
            TableName = tableName;
            KeyColumnName = keyColumnName;
            DisplayColumnName = displayColumnName;
            ManageTitle = manageTitle;
        }

        #endregion

        #region Public Members

        public string TableName { get; private set; }

        public string KeyColumnName { get; private set; }

        public string DisplayColumnName { get; private set; }

        public string ManageTitle { get; private set; }

        #endregion
    }
}
