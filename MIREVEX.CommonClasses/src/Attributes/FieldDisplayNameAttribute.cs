using System;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// The text shown for an enum member or field in place of its name (e.g. "&gt;=" for a query
    /// operator); EnumHelper.GetDescription reads it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class FieldDisplayNameAttribute : Attribute
    {
        #region Constructors

        public FieldDisplayNameAttribute(string displayName)
        {
            DisplayName = displayName;
        }

        #endregion

        #region Public Members

        public string DisplayName { get; private set; }

        #endregion
    }
}
