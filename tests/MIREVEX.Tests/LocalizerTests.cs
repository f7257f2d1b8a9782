/*
 * Checks MIREVEXLocalizer's lookups: a known key gives its resource text, and an unknown key comes
 * back as itself.
 */
using MIREVEX.Localizer;
using Xunit;

namespace MIREVEX.Tests
{
    public class LocalizerTests
    {
        [Fact]
        public void KeyIsTranslatedFromTheLocalizerResources()
        {
            Assert.Equal("Send Setup", MIREVEXLocalizer.TranslateString("SendSetupTitle"));
        }

        [Fact]
        public void UnknownKeyFallsBackToItselfWithEscapedNewLinesTurnedIntoNewLines()
        {
            // TranslateString turns the two characters backslash and n into a real newline.
            Assert.Equal("No such key\nhere", MIREVEXLocalizer.TranslateString("No such key\\nhere"));
            Assert.Equal("No such key", MIREVEXLocalizer.Translate("No such key"));
        }
    }
}
