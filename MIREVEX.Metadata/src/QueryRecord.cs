/*
 * Holds one search condition as a FieldStorage plus an operator and a string value, and raises
 * PropertyChanged whenever Field, Operator or Value is assigned. The read-only DisplayName,
 * FieldName and FieldType read through to the current FieldStorage, so replacing Field changes
 * what they return without a change event of their own. Both constructors set Operator and Value
 * through their setters.
 */
namespace MIREVEX.Metadata
{
    using MIREVEX.CommonClasses;
    using System.ComponentModel;

    public class QueryRecord : INotifyPropertyChanged
    {
        public const string FieldPropertyName = "Field";
        private FieldStorage _field = new FieldStorage();
        private QueryOperation _operator;
        private string _value = string.Empty;
        public const string OperatorNamePropertyName = "Operator";
        public const string ValueNamePropertyName = "Value";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The default condition has an empty field, STRING type, EQ and an empty value.
        /// </summary>
        public QueryRecord() : this(string.Empty, string.Empty, BaseDAL.ALLELIN_DataType.STRING, QueryOperation.EQ, string.Empty)
        {
        }

        public QueryRecord(string fieldName, string displayName, BaseDAL.ALLELIN_DataType fieldType, QueryOperation op, string val)
        {
            // The data type is boxed into Tag, and FieldType unboxes it from there.
            this._field = new FieldStorage { FieldName = fieldName, DisplayName = displayName, Tag = fieldType };
            this.Operator = op;
            this.Value = val;
        }

        protected void NotifyPropertyChanged(string property)
        {
            // With no subscribers, as during construction, the notification does nothing.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        public override string ToString()
        {
            // The field's internal name is used here, not its display name, and the operator shows
            // as its EnumHelper description.
            return string.Format("{0} {1} {2}", this.FieldName, EnumHelper.GetDescription(this.Operator), this.Value);
        }

        [FilteredString, TDisplayName("Name"), DisplayWidth(150.0)]
        public FieldStorage Field
        {
            get
            {
                return this._field;
            }
            set
            {
                this._field = value;
                // The literal matches FieldPropertyName, so listeners can compare against that
                // constant.
                this.NotifyPropertyChanged("Field");
            }
        }

        [NotShown]
        public string DisplayName
        {
            get
            {
                return this._field.DisplayName;
            }
        }

        [NotShown]
        public string FieldName
        {
            get
            {
                return this._field.FieldName;
            }
        }

        [NotShown]
        public BaseDAL.ALLELIN_DataType FieldType
        {
            get
            {
                // The cast throws if Tag is null or holds anything other than a ALLELIN_DataType.
                return (BaseDAL.ALLELIN_DataType) this._field.Tag;
            }
        }

        [DisplayWidth(60.0), TDisplayName("Operator")]
        public QueryOperation Operator
        {
            get
            {
                return this._operator;
            }
            set
            {
                this._operator = value;
                this.NotifyPropertyChanged("Operator");
            }
        }

        [DisplayWidth(100.0), TDisplayName("Value")]
        public string Value
        {
            get
            {
                return this._value;
            }
            set
            {
                this._value = value;
                this.NotifyPropertyChanged("Value");
            }
        }

        /// <summary>
        /// Always null, so a query record never reports a parent.
        /// </summary>
        [NotShown]
        public object Parent
        {
            get
            {
                return null;
            }
        }

        [NotShown]
        public string FamilyName
        {
            get
            {
                return null;
            }
        }
    }
}
