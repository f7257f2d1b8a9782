/*
 * A detector response (Fast, Slow, Impulse) that a statistics or exceedance panel shows, one at a time.
 */
using MIREVEX.BaseModule;
using MIREVEX.Localizer;

namespace MIREVEX.AcousticFamilyModule
{
    public class ResponseStorageData : MutExclusiveStorageData
    {
        public static readonly string ResponseCategoryName = "Response";

        public ResponseStorageData(int id, string name, bool isEnabled)
            : base(id, name, isEnabled, MIREVEXLocalizer.TranslateString(ResponseCategoryName))
        {
        }
    }
}
