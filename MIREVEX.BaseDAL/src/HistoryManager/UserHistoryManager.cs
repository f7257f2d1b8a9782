/*
 * Keeps one shared list of user records, each with an ID and first, middle and last name, and maps
 * it to an XML file and to the four columns of table tblUsers. UserRecord holds the fields and
 * raises a property-changed notice on each set. Its combined display name serves as the key, the
 * sort order and the duplicate check. UserHistoryManager is created once through GetManager, which
 * loads the table on first use. Its overrides build records from XML elements or data rows and
 * write them back in the same attribute and column order.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

using MIREVEX.Localizer;

using MIREVEX.CommonClasses;

using DMS.DataTables;

namespace MIREVEX.BaseDAL.HistoryManager
{
    public class UserRecord : BaseHistoryRecord
    {
        /// <summary>
        /// These constants are passed to NotifyPropertyChanged and make up DalMappingColumns.
        /// UserName is not one of the table columns; IsValidEntry uses it only to look up existing
        /// records.
        /// </summary>
        public const string FirstNameFieldName  = "FirstName";
        public const string MiddleNameFieldName = "MiddleName";
        public const string LastNameFieldName   = "LastName";
        public const string UserIDFieldName     = "UserID";
        public const string UserNameFieldName   = "UserName";

        protected override Type MyType
        {
            get { return typeof(UserRecord); }
        }

        /// <summary>
        /// All four fields start empty, so IsEmpty is true until a field is set.
        /// </summary>
        public UserRecord()
            : this(string.Empty, string.Empty, string.Empty, string.Empty)
        {
        }

        public UserRecord(string userId, string firstName, string middleName, string lastName)
        {
            _userID     = userId;
            _firstName  = firstName;
            _middleName = middleName;
            _lastName   = lastName;
        }

        [TDisplayName("First Name")]
        [EditorSettings("First:", (int)EditorSettingsHelper.EditorTypes.Text, 10, 6, 70, 120)]
        public string FirstName
        {
            get { return _firstName; }
            set
            { 
                _firstName = value;
                NotifyPropertyChanged(FirstNameFieldName);
            }
        }

        [EditorSettings("Middle:", (int)EditorSettingsHelper.EditorTypes.Text, 220, 6, 70, 120)]
        [TDisplayName("Middle Name")]
        public string MiddleName
        {
            get { return _middleName; }
            set 
            { 
                _middleName = value;
                NotifyPropertyChanged(MiddleNameFieldName);
            }
        }

        [TDisplayName("Last Name")]
        [EditorSettings("Last:", (int)EditorSettingsHelper.EditorTypes.Text, 420, 6, 70, 120)]
        public string LastName
        {
            get { return _lastName; }
            set
            { 
                _lastName = value;
                NotifyPropertyChanged(LastNameFieldName);
            }
        }

        [TDisplayName("User ID")]
        [EditorSettings("User ID:", (int)EditorSettingsHelper.EditorTypes.Numeric, 10, 6, 110, 120)]
        public string UserID
        {
            get { return _userID; }
            set
            { 
                _userID = value;
                NotifyPropertyChanged(UserIDFieldName);
            }
        }

        /// <summary>
        /// Joins FirstName with MiddleName and LastName, each prefixed by one space and skipped
        /// when empty. "Ann", "", "Lee" gives "Ann Lee", while an empty first name with last name
        /// "Lee" gives " Lee" with a leading space.
        /// </summary>
        public string UserName
        {
            get 
            {
                StringBuilder builder = new StringBuilder(FirstName);

                if (!string.IsNullOrEmpty(MiddleName))
                {
                    builder.Append(" " + MiddleName);
                }

                if (!string.IsNullOrEmpty(LastName))
                {
                    builder.Append(" " + LastName);
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// The display name is also the key, so two users with the same names but different IDs
        /// share one key.
        /// </summary>
        public override string KeyValue
        {
            get { return UserName; }
        }

        public override bool IsEmpty
        {
            get 
            {
                // A record counts as empty only when the ID and all three name parts are null or
                // empty.
                bool empty = string.IsNullOrEmpty(_userID) &&
                             string.IsNullOrEmpty(this._firstName) &&
                             string.IsNullOrEmpty(this._middleName) &&
                             string.IsNullOrEmpty(this._lastName);
                return empty;
            }
        }

        public override string ToString()
        {
            return UserName;
        }

        /// <summary>
        /// Sorts case-insensitively by display name. The cast throws InvalidCastException when obj
        /// is not a UserRecord.
        /// </summary>
        protected override int ChildCompareTo(object obj)
        {
            UserRecord other = (UserRecord)obj;
            return string.Compare(this.UserName, other.UserName, true);
        }

        private string _userID     = string.Empty;	    // Maps to UserID
        private string _firstName  = string.Empty;	        // Maps to FirstName
        private string _middleName = string.Empty;	    // Maps to MiddleName
        private string _lastName   = string.Empty;        // Maps to LastName
    }

    public class UserHistoryManager : BaseHistoryManager
    {
        public const string       UntranslatedTitle     = "Manage Users";
        public const string       UntranslatedEntryText = "Users";
        public const string       DalMappingTable       = "tblUsers";
        public static readonly string[] DalMappingColumns =
            new string[]  {UserRecord.UserIDFieldName,
                           UserRecord.FirstNameFieldName,
                           UserRecord.MiddleNameFieldName,
                           UserRecord.LastNameFieldName};

        private UserHistoryManager()
        {
        }

        /// <summary>
        /// Creation and LoadTable both run inside the lock, so a concurrent caller waits until
        /// loading finishes rather than getting a half-loaded manager. Every later call returns the
        /// same instance.
        /// </summary>
        public static UserHistoryManager GetManager()
        {
            lock (_syncRoot)
            {
                if (_instance == null)
                {
                    _instance = new UserHistoryManager();
                    _instance.LoadTable();
                }
            }
            return _instance;
        }

        #region BaseHistoryManager Overrides

        /// <summary>
        /// The path is the base class's _rootDirectory combined with UserHistory.xml.
        /// </summary>
        protected override string XMLFileName
        {
            get { return Path.Combine(_rootDirectory, _xmlFileName); }
        }

        protected override string ChildElementName
        {
            get { return _xmlRootPath; }
        }

        public override Type RecordType
        {
            get { return typeof(UserRecord); }
        }

        public override string DalTableName
        {
            get { return DalMappingTable; }
        }

        public override string[] DalColumnNames
        {
            get { return DalMappingColumns; }
        }

        public override bool ShowSearchPanel
        {
            get { return true; }
        }

        /// <summary>
        /// Title and entry text go through MIREVEXLocalizer.TranslateString on every read and are
        /// not cached.
        /// </summary>
        public override string Title
        {
            get { return MIREVEXLocalizer.TranslateString(UntranslatedTitle); }
        }

        public override string EntryText
        {
            get { return MIREVEXLocalizer.TranslateString(UntranslatedEntryText); }
        }

        public override void SetProperties()
        {
            BaseHistoryRecord.SetProperties(typeof(UserRecord));
        }

        /// <summary>
        /// This is the same key as KeyValue, the display name returned by ToString.
        /// </summary>
        protected override string GetKey(BaseHistoryRecord entry)
        {
            UserRecord row = (UserRecord)entry;

            return row.ToString();
        }

        /// <summary>
        /// An entry is accepted only when it is a UserRecord with a non-empty display name and
        /// FindRecord returns null for that name. A second user with the same full name is refused
        /// even if the ID differs.
        /// </summary>
        protected override bool IsValidEntry(BaseHistoryRecord entry)
        {
            UserRecord record = entry as UserRecord;
            bool valid = record != null &&
                         !string.IsNullOrEmpty(record.UserName) &&
                         FindRecord(UserRecord.UserNameFieldName, record.UserName) == null;
            return valid;
        }

        /// <summary>
        /// An empty string is passed as the fallback for each attribute, so every name part is
        /// filled even when the element lacks the attribute.
        /// </summary>
        protected override BaseHistoryRecord BuildEntry(XmlElement element)
        {
            UserRecord row = (UserRecord)MakeNewEntry();
            row.UserID     = LoadAttribute(element, UserIDAttributeName, string.Empty);
            row.FirstName  = LoadAttribute(element, FirstNameAttributeName, string.Empty);
            row.MiddleName = LoadAttribute(element, MiddleNameAttributeName, string.Empty);
            row.LastName   = LoadAttribute(element, LastNameAttributeName, string.Empty);
            return row;
        }

        /// <summary>
        /// Reads the same four fields from a data row. The cast to string throws if LoadRowValue
        /// returns a non-string value for a column.
        /// </summary>
        protected override BaseHistoryRecord MakeNewEntry(DMSDataRow row)
        {
            UserRecord entry = (UserRecord)MakeNewEntry();
            entry.UserID     = (string)LoadRowValue(row, UserIDAttributeName, string.Empty);
            entry.FirstName  = (string)LoadRowValue(row, FirstNameAttributeName, string.Empty);
            entry.MiddleName = (string)LoadRowValue(row, MiddleNameAttributeName, string.Empty);
            entry.LastName   = (string)LoadRowValue(row, LastNameAttributeName, string.Empty);
            return entry;
        }

        /// <summary>
        /// The array positions pair with DalMappingColumns by index, so reordering either side puts
        /// values in the wrong columns.
        /// </summary>
        public override object[] MakeDataRow(BaseHistoryRecord record)
        {
            UserRecord entry = (UserRecord)record;

            return new object[]{entry.UserID, // matches DalColumnNames array and the value must match the column type/must be non-null
                                entry.FirstName,
                                entry.MiddleName,
                                entry.LastName};
        }

        protected override BaseHistoryRecord MakeNewEntry()
        {
            UserRecord row = new UserRecord();
            return row;
        }

        /// <summary>
        /// Writes the same four attribute names that BuildEntry reads, so a record comes back
        /// unchanged after a save and reload.
        /// </summary>
        protected override void WriteEntryToXml(XmlWriter writer, BaseHistoryRecord entry)
        {
            UserRecord row = (UserRecord)entry;
            writer.WriteAttributeString(UserIDAttributeName, row.UserID);
            writer.WriteAttributeString(FirstNameAttributeName, row.FirstName);
            writer.WriteAttributeString(MiddleNameAttributeName, row.MiddleName);
            writer.WriteAttributeString(LastNameAttributeName, row.LastName);
        }

        protected override void UpdateWithDefaults()
        {
        }

        #endregion

        private const string _xmlFileName = "UserHistory.xml";
        private const string _xmlRootPath = "UserHistory";

        /// <summary>
        /// These attribute names equal the record's field-name constants, so XML attributes and
        /// table columns use the same names.
        /// </summary>
        private const string UserIDAttributeName     = "UserID";
        private const string FirstNameAttributeName  = "FirstName";
        private const string MiddleNameAttributeName = "MiddleName";
        private const string LastNameAttributeName   = "LastName";

        /// <summary>
        /// _syncRoot is the lock object for GetManager; _instance stays null until the first call.
        /// </summary>
        private static readonly object _syncRoot     = "SyncRoot";
        private static UserHistoryManager _instance  = null;
    }
}
