/*
 * Message carrying the previous and new language strings; the constructor arguments replace the
 * empty initial values, even when they are null.
 */
namespace MIREVEX.Mediator
{
    public class LanguageChangedCommand : CommandObject
    {
        public string OldLanguage = string.Empty;
        public string NewLanguage = string.Empty;

        public LanguageChangedCommand(string oldLanguage, string newLanguage)
        {
            this.OldLanguage = oldLanguage;
            this.NewLanguage = newLanguage;
        }
    }
}
