/*
 * Builds the texts that the modules' typed data sets give their tables for failed reads: the translated caption
 * and message, marked with the message's severity and source. The message may hold placeholders ('{0}' for the
 * table name), which are kept for the reader to fill.
 */
using DMS.ConfigTools;
using MIREVEX.Localizer;

namespace MIREVEX.BaseModule.Localization
{
    public static class Utilities
    {
        public static string CreateMessage(MSG_SEVERITY severity, MSG_SOURCE source, string caption, string message)
        {
            return string.Format("{0} ({1}, {2}): {3}", MIREVEXLocalizer.TranslateString(caption), severity, source,
                MIREVEXLocalizer.TranslateString(message));
        }
    }
}
