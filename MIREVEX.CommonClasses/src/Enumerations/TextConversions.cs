using System.Text.RegularExpressions;

namespace MIREVEX.CommonClasses.Enumerations
{
    /// <summary>
    /// Turns enumeration member names into text for display.
    /// </summary>
    public static class TextConversions
    {
        #region Public Members

        /// <summary>
        /// Puts a space before each word of a camel-cased name: "StudyIndex" gives "Study Index",
        /// "NDXFile" gives "NDX File".
        /// </summary>
        public static string ConvertCamelCasingToSpaces(string text)
        {
            return Regex.Replace(text, "(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
        }

        #endregion
    }
}
