/*
 * The display menu state as the dosimeter stores it: backlight (BacklightSetting), language (a
 * LanguageFlag, which the Language property turns into the LanguageType of the same language)
 * and descriptor (DescriptorType).
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    /// <summary>
    /// Holds the dosimeter's display menu state as an 8-byte packed record: three setting bytes,
    /// then five padding bytes, with properties that convert the raw bytes to and from their enums.
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public unsafe struct MenuState
    {
        public byte backlight;
        public byte language;
        public byte descriptor;
        /// <summary>
        /// Pads the record to eight bytes; no property reads or writes these.
        /// </summary>
        public fixed byte unused[5];

        public BacklightSetting Backlight
        {
            // A plain cast does no range check, so a byte matching no BacklightSetting member
            // comes back as that raw number.
            get { return (BacklightSetting)backlight; }
            set { backlight = (byte)value; }
        }

        public LanguageType Language
        {
            get
            {
                // Any byte matching none of the four listed flags, unknown device values included,
                // reads as English.
                switch ((LanguageFlag)language)
                {
                    case LanguageFlag.Frensh: return LanguageType.French;
                    case LanguageFlag.Spanish: return LanguageType.Spanish;
                    case LanguageFlag.Italian: return LanguageType.Italian;
                    case LanguageFlag.German: return LanguageType.German;
                    default: return LanguageType.English;
                }
            }
            set
            {
                switch (value)
                {
                    case LanguageType.French: language = (byte)LanguageFlag.Frensh; break;
                    case LanguageType.Spanish: language = (byte)LanguageFlag.Spanish; break;
                    case LanguageType.Italian: language = (byte)LanguageFlag.Italian; break;
                    case LanguageType.German: language = (byte)LanguageFlag.German; break;
                    // Every other LanguageType, English included, is stored as the English flag.
                    default: language = (byte)LanguageFlag.English; break;
                }
            }
        }

        public DescriptorType Descriptor
        {
            get { return (DescriptorType)descriptor; }
            set { descriptor = (byte)value; }
        }
    }
}
