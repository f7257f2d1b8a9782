/*
 * Gives history records by-name access to their public properties through one static cache, shared
 * by all subclasses, that maps each type to its properties by name. SetProperties must run for a
 * record's runtime type before GetField or SetField is used. Reads turn values into strings, and
 * writes hand the string straight to the setter. Subclasses supply ordering through
 * ChildCompareTo.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

namespace MIREVEX.BaseDAL.HistoryManager
{
    public abstract class BaseHistoryRecord : IComparable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

       
        #region HistoryRecord utilities

        public abstract string KeyValue{ get; }
        public abstract bool IsEmpty { get; }
        abstract protected Type MyType { get; }
        //For memoization of PropertyInfo reflection; reduce some overhead.
        static Dictionary<Type, Dictionary<string, PropertyInfo>> _properties = new Dictionary<Type, Dictionary<string, PropertyInfo>>();

        /// <summary>
        /// Returns an empty string both when no property has that name and when its value is null,
        /// so callers cannot tell the two apart.
        /// </summary>
        public string GetField(string fieldName)
        {
            PropertyInfo pi = FindProperty(fieldName);
            if(!(pi == null))
            {
                object value = pi.GetValue(this, null);
                return value == null ? string.Empty : value.ToString();
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Unknown or null names are ignored; the property must accept a string, or reflection's
        /// SetValue throws.
        /// </summary>
        public void SetField(string fieldName, string val)
        {
            PropertyInfo pi = FindProperty(fieldName);
            if( pi != null)
                pi.SetValue(this, val, null);
        }

        /// <summary>
        /// Set the proprty list based on the type.
        /// </summary>
        /// <param name="type">Type.</param>
        public static void SetProperties(Type type)
        {
            Dictionary<string, PropertyInfo> Properties = null;

            // Types that are already cached are left as they are, so repeated calls do nothing.
            _properties.TryGetValue(type, out Properties);

            if (Properties == null)
            {
                Properties = new Dictionary<string, PropertyInfo>();
                PropertyInfo[] pi = type.GetProperties();
                foreach (PropertyInfo p in pi)
                    Properties.Add(p.Name, p);

                _properties.Add(type, Properties);
            }
        }

        private PropertyInfo FindProperty(string fieldName)
        {

            // Throws KeyNotFoundException if SetProperties was never called for this record's
            // runtime type.
            Dictionary<string, PropertyInfo> Properties = _properties[GetType()];
            PropertyInfo pi = null;
            if (fieldName != null)
                Properties.TryGetValue(fieldName, out pi);
            return pi;
        }
        #endregion

        #region INotifyPropertyChanged Members
        protected void NotifyPropertyChanged(string property)
        {
            // With no subscribers, raising the event is skipped.
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this,new PropertyChangedEventArgs(property));
            }
        }
        #endregion

        #region IComparable Members

        public int CompareTo(object obj)
        {
            return ChildCompareTo(obj);
        }
        #endregion

        #region IComparable Members
        abstract protected int ChildCompareTo(object obj);
        #endregion
    }
}
