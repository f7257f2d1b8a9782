/*
 * Supplies the option lists for NoisePro configuration controls, each a list of IntStringPair that
 * links the integer value sent to or stored for the device with the text shown to the user.
 * Enum-based lists convert each enum member to its underlying integer, while the logging interval
 * and projected time lists use plain numbers. Every call builds a new list, so a caller may change
 * the list it gets without affecting others.
 */
using System;
using System.Collections.Generic;
using MIREVEX.NoiseProModule.Communication;

namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    /// <summary>
    /// Holds the data needed to display NoisePro configuration data and return
    /// to the user selected values.
    /// </summary>
    public static class NoiseProConfigHelper
    {
        /// <summary>
        /// The data required for the backlight ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetBacklightValues()
        {
            // Convert.ToInt32 on an enum member gives its underlying integer, so the values come
            // from the enum declarations, while the order shown is the order written here.
            List<IntStringPair> cbData = new List<IntStringPair>()
            {
                new IntStringPair(Convert.ToInt32(BacklightSetting.Off), "Off"), 
                new IntStringPair(Convert.ToInt32(BacklightSetting.Auto), "Auto"), 
                new IntStringPair(Convert.ToInt32(BacklightSetting.Key), "Key")
            };

            return cbData;
        }


        /// <summary>
        /// The data required for the descriptor ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetDescriptorValues()
        {
            // Only two descriptor choices are offered, and "IEC/ISO" is the label for the IEC_ISO
            // member.
            List<IntStringPair> cbData = new List<IntStringPair>()
            {
                new IntStringPair(Convert.ToInt32(DescriptorType.BASIC), "BASIC"), 
                new IntStringPair(Convert.ToInt32(DescriptorType.IEC_ISO), "IEC/ISO")
            };

            return cbData;
        }

        /// <summary>
        /// The data required for the dosimeter settings ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetDosimeterSettingsValues()
        {
            // make a new list
            List<IntStringPair> data = new List<IntStringPair>()
                { new IntStringPair(Convert.ToInt32(DosimeterSetting.Disabled), "Disabled"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.OSHA_HC), "OSHA HC"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.OSHA_PEL), "OSHA PEL"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.MSHA_HC), "MSHA HC"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.MSHA_PEL), "MSHA PEL"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.ACGIH), "ACGIH"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.User_1), "User 1"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.User_2), "User 2"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.User_3), "User 3"),
                new IntStringPair(Convert.ToInt32(DosimeterSetting.User_4), "User 4"), };
            
            // Ten choices, with Disabled first and the four user settings last, in the order
            // written above.
            return data;
        }

        /// <summary>
        /// The data required for the language ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetLanguageValues()
        {
            // Five languages, each labelled with its English name.
            List<IntStringPair> cbData = new List<IntStringPair>()
            {
                new IntStringPair(Convert.ToInt32(LanguageType.English), "English"), 
                new IntStringPair(Convert.ToInt32(LanguageType.French), "French"),
                new IntStringPair(Convert.ToInt32(LanguageType.German), "German"), 
                new IntStringPair(Convert.ToInt32(LanguageType.Italian), "Italian"),
                new IntStringPair(Convert.ToInt32(LanguageType.Spanish), "Spanish"), 
            };

            return cbData;
        }


        /// <summary>
        /// The data required for the logging interval ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetLoggingIntervalValues(bool only1Minute)
        {
            List<IntStringPair> data = new List<IntStringPair>();

            // The values are seconds. The single-option list holds only 60, while the full list
            // runs from 1 to 3600, so "60 minutes" carries 3600.
            if (only1Minute)
            {
                data.Add(new IntStringPair(60, "1 minute"));
            }
            else
            {
                data.Add(new IntStringPair(1, "1 second"));
                data.Add(new IntStringPair(5, "5 seconds"));
                data.Add(new IntStringPair(10, "10 seconds"));
                data.Add(new IntStringPair(15, "15 seconds"));
                data.Add(new IntStringPair(30, "30 seconds"));
                data.Add(new IntStringPair(60, "1 minute"));
                data.Add(new IntStringPair(300, "5 minutes"));
                data.Add(new IntStringPair(600, "10 minutes"));
                data.Add(new IntStringPair(900, "15 minutes"));
                data.Add(new IntStringPair(1800, "30 minutes"));
                data.Add(new IntStringPair(3600, "60 minutes"));
            }

            return data;
        }


        /// <summary>
        /// The data required for the range ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetRangeValues()
        {
            // The numbers in the labels are display text only; the value is the RangeType member.
            List<IntStringPair> cbData = new List<IntStringPair>()
            {
                new IntStringPair(Convert.ToInt32(RangeType.High), "High 70-140"), 
                new IntStringPair(Convert.ToInt32(RangeType.Low), "Low 40-110")
            };

            return cbData;
        }


        /// <summary>
        /// The data required for the response type ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetResponseValues()
        {
            List<IntStringPair> cbData = new List<IntStringPair>()
            {
                new IntStringPair(Convert.ToInt32(ResponseType.Fast), "Fast"), 
                new IntStringPair(Convert.ToInt32(ResponseType.Slow), "Slow"), 
                new IntStringPair(Convert.ToInt32(ResponseType.Impulse), "Impulse")
            };

            return cbData;
        }


        /// <summary>
        /// The data required for the rms weighting ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetRMSWeightingValues()
        {
            List<IntStringPair> cbData = new List<IntStringPair>()
            {
                new IntStringPair(Convert.ToInt32(RMSWeightingType.A), "A"), 
                new IntStringPair(Convert.ToInt32(RMSWeightingType.C), "C")
            };

            return cbData;
        }


        /// <summary>
        /// The data required for the peak weighting ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetPeakWeightingValues()
        {
            // Peak weighting adds Z, which the RMS weighting list does not offer.
            List<IntStringPair> cbData = new List<IntStringPair>()
            {
                new IntStringPair(Convert.ToInt32(PeakWeightingType.A), "A"), 
                new IntStringPair(Convert.ToInt32(PeakWeightingType.C), "C"),
                new IntStringPair(Convert.ToInt32(PeakWeightingType.Z), "Z")
            };

            return cbData;
        }


        /// <summary>
        /// The data required for the projected time ComboBox
        /// </summary>
        /// <returns></returns>
        public static List<IntStringPair> GetProjectedTimeValues()
        {
            List<IntStringPair> data = new List<IntStringPair>();
            // Values run from 1 to 18, and each label is the value followed by ":00", so 8 gives
            // "8:00".
            for (int i = 1; i <= 18; i++)
            {
                data.Add(new IntStringPair(i, String.Format("{0}:00", i)));
            }

            return data;
        }
    }


    /// <summary>
    /// Holds the paired display value and the actual wire/storage value
    /// </summary>
    public class IntStringPair
    {
        /// <summary>
        /// ValueMember cannot change after construction, while the display text can also be read
        /// and written through the public _displayMember field.
        /// </summary>
        private int _valueMember;
        public string _displayMember;


        /// <summary>
        /// The int value to be returned to NoisePro
        /// </summary>
        public int ValueMember
        {
            get { return _valueMember; }
        }


        /// <summary>
        /// The display value
        /// </summary>
        public string DisplayMember
        {
            get { return _displayMember; }
        }


        /// <summary>
        /// Performs no checks, so a null displayMember is stored as given.
        /// </summary>
        public IntStringPair(int valueMember, string displayMember)
        {
            _valueMember = valueMember;
            _displayMember = displayMember;
        }
    }
}
