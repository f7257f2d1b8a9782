/*
 * Holds a meter's display settings (contrast, backlight, language and descriptor), with the same
 * defaults applied at construction and again on demand through SetDefaults.
 */
using System;
using MIREVEX.NoiseProModule.Communication;

namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    public class NoiseProDisplay
    {
        private int _contrast;
        private BacklightSetting _backLight;
        private LanguageType _language;
        private DescriptorType _descriptor;

        public int Contrast
        {
            get
            {
                return _contrast;
            }
            set
            {
                // Only 1 through 100 are kept; 0, negatives and values above 100 throw and leave
                // the previous value in place.
                if (value > 0 && value <= 100)
                {
                    _contrast = value;
                }
                else
                    throw new System.ArgumentOutOfRangeException("Valid values are [1-100]");
            }
        }

        public LanguageType Language
        {
            get
            {
                return _language;
            }
            set
            {
                _language = value;
            }
        }

        public BacklightSetting Backlight
        {
            get
            {
                return _backLight;
            }
            set
            {
                _backLight = value;
            }
        }

        public DescriptorType Descriptor
        {
            get
            { 
                return _descriptor; 
            }
            set
            {
                _descriptor = value;
            }
        }

        public NoiseProDisplay()
        {
            InternalInitialize();
        }

        /// <summary>
        /// Resets all four settings to the values a new instance starts with.
        /// </summary>
        public void SetDefaults()
        {
            InternalInitialize();
        }

        /// <summary>
        /// Goes through the property setters, so the default contrast of 45 passes the same range
        /// check as user input.
        /// </summary>
        private void InternalInitialize()
        {
            Contrast = Convert.ToInt32(45);
            Backlight = BacklightSetting.Off;
            Language = LanguageType.English;
            Descriptor = DescriptorType.BASIC;
        }
    }
}
