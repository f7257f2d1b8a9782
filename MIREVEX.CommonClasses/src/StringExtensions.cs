using MIREVEX.Localizer;

namespace MIREVEX.CommonClasses
{
    public static class StringExtensions
    {
        #region Public Methods

        /// <summary>
        /// The text in the user's language (the text itself when there is no translation).
        /// </summary>
        public static string TranslateString(this string text)
        {
            return MIREVEXLocalizer.TranslateString(text);
        }

        #endregion
    }
}
