/*
 * A TextBlock that shows one font family by its display name, drawn in that same family. Symbol
 * fonts, and families whose symbol check throws, are shown in the system message font instead so
 * the name stays readable. Items compare by display name, ignoring case, so a list of them can be
 * sorted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace MIREVEX.Controls
{
    /// <summary>
    ///  FontFamilyListItem TextBlock representation of a FontFamily in the list.
    /// </summary>
    internal class FontFamilyListItem : System.Windows.Controls.TextBlock, System.IComparable
    {
        /// <summary>
        ///     Constructor 
        /// </summary>
        /// <param name="fontFamily">FontFamily of this item in the list</param>
        public FontFamilyListItem(System.Windows.Media.FontFamily fontFamily)
        {
            _displayName = GetDisplayName(fontFamily);

            FontFamily = fontFamily;
            Text = _displayName;
            ToolTip = _displayName;

            // Starts as true, so a family whose check throws is treated as a symbol font.
            bool isSymbol = true;
            try
            {
                isSymbol = IsSymbolFont(fontFamily);
            }
            catch (System.Exception)
            {
            }

            if (isSymbol)
            {
                // Display symbol fonts using the system message font.
                TextRange range = new TextRange(ContentStart, ContentEnd);
                // The message font is applied to the text range only, so the item's own FontFamily
                // still holds the family it represents.
                range.ApplyPropertyValue(TextBlock.FontFamilyProperty, SystemFonts.MessageFontFamily);
            }
        }

        /// <summary>
        ///     ToString override.
        /// </summary>
        public override string ToString()
        {
            return _displayName;
        }

        #region IComparable Implementation

        int System.IComparable.CompareTo(object obj)
        {
            // obj can be any object: its ToString result is compared, ignoring case, under the
            // current culture.
            return string.Compare(_displayName, obj.ToString(), true, System.Globalization.CultureInfo.CurrentCulture);
        }

        #endregion IComparable Implementation

        #region Statics
        internal static bool IsSymbolFont(System.Windows.Media.FontFamily fontFamily)
        {
            // Only the first typeface that yields a GlyphTypeface decides; a family with none
            // counts as not a symbol font.
            foreach (Typeface typeface in fontFamily.GetTypefaces())
            {
                GlyphTypeface glyphTypeface;

                if (typeface.TryGetGlyphTypeface(out glyphTypeface))
                {
                    return glyphTypeface.Symbol;
                }
            }

            return false;
        }


        internal static string GetDisplayName(System.Windows.Media.FontFamily family)
        {

            // The name NameDictionaryHelper picks from the family's FamilyNames dictionary.
            return NameDictionaryHelper.GetDisplayName(family.FamilyNames);
        }
        #endregion Statics


        string _displayName;
    }
}
