/*
 * Predicts a TextBox's text after newText is typed at the caret, replacing any selected text,
 * without changing the box itself.
 */
using System.Windows.Controls;

namespace MIREVEX.Controls
{
    public static class TextBoxExtensions
    {
        public static string ProposedText(this TextBox me, string newText)
        {
            string str = me.Text ?? string.Empty;
            var selLen = me.SelectionLength;
            if (selLen > 0) // if user is selecting text
            {
                var selStart = me.SelectionStart;
                str = me.Text.Substring(0, selStart) + me.Text.Substring(selStart + selLen);
                    //Text with selection removed (ie: the text is about to be replaced)
            }
            // For example, with "abcdef", a selection starting at 2 of length 2, and "X", the
            // selection is removed to give "abef", then the insert gives "abXef".
            str = str.Insert(me.SelectionStart, newText);
            return str;
        }
    }
}
