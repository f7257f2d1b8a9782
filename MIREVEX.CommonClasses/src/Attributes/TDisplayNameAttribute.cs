using System;
using System.ComponentModel;
using MIREVEX.Localizer;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A display name for a property that is given in the user's language.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public class TDisplayNameAttribute : DisplayNameAttribute
    {
        #region Constructors

        public TDisplayNameAttribute(string displayName)
            : base(displayName)
        {
        }

        #endregion

        #region Public Members

        public override string DisplayName
        {
            get { return MIREVEXLocalizer.TranslateString(DisplayNameValue); }
        }

        #endregion
    }
}
