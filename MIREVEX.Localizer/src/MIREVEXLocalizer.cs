/*
 * Looks up localized values in a resx resource named after this class's full type name, through
 * one shared lookup object built in the static constructor. A key with no value falls back to the
 * key itself, and the string variant also turns literal backslash-n pairs into newlines.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using Infralution.Localization.Wpf;

namespace MIREVEX.Localizer
{
    public class MIREVEXLocalizer
    {
        private class Localizer : ResxExtension
        {
            public Localizer(string resXName)
            {
                this.ResxName = resXName;
            }
            
            public object Translate(string key)
            {
                // Key must be set before GetValue, since GetValue resolves whichever key was last
                // assigned to this shared instance.
                this.Key = key;
                object result = base.GetValue();
                if (result == null)
                    result = key;
                return result;
            }
            
        }
        
        private static Localizer _localizer;

        static MIREVEXLocalizer()
        {
            Type type = typeof(MIREVEXLocalizer);
            // The resource name here is MIREVEX.Localizer.MIREVEXLocalizer.
            string resXName = type.FullName;
            _localizer = new Localizer(resXName);
        }

        public static object Translate(string key)
        {
            object result = null;
            if (key != null)
            {
                result = _localizer.Translate(key);
            }
            return result;


        }

        public static string TranslateString(string key)
        {
            string result = String.Empty;
            if (key != null)
            {
                result = (string)_localizer.Translate(key);
                if (String.IsNullOrEmpty(result))
                    result = key; 
            }

            // This also runs for a null key, on the empty string; a stored "a\nb" with a literal
            // backslash becomes two lines.
            result = result.Replace("\\n", "\n");

            return result;



        }




    }
}
