using System.Globalization;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;

namespace MIREVEX.Controls
{
    /// <summary>
    /// Picks the name to show from a font's names in several languages.
    /// </summary>
    internal static class NameDictionaryHelper
    {
        /// <summary>
        /// The name in the user's language, else in English, else the first one there is.
        /// </summary>
        public static string GetDisplayName(LanguageSpecificStringDictionary nameDictionary)
        {
            string name;
            if (nameDictionary.TryGetValue(XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag), out name)
                || nameDictionary.TryGetValue(XmlLanguage.GetLanguage("en-us"), out name))
                return name;

            return nameDictionary.Values.FirstOrDefault() ?? string.Empty;
        }
    }
}
