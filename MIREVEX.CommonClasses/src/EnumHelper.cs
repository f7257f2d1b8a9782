using System;
using System.Reflection;

namespace MIREVEX.CommonClasses
{
    public static class EnumHelper
    {
        /// <summary>
        /// The member of the enum type that the text names (case ignored), or the default value when it names none.
        /// </summary>
        /// <param name="enumType">The enum type.</param>
        /// <param name="value">The name (or number) of the member.</param>
        /// <param name="defaultValue">What to return when the text names no member.</param>
        public static object TryParse(Type enumType, string value, object defaultValue)
        {
            if (String.IsNullOrEmpty(value))
                return defaultValue;
            try
            {
                return Enum.Parse(enumType, value, true);
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The text shown for an enum member: its FieldDisplayName, or else its name.
        /// </summary>
        public static string GetDescription(Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                var attribute = (FieldDisplayNameAttribute)Attribute.GetCustomAttribute(field, typeof(FieldDisplayNameAttribute));
                if (attribute != null)
                    return attribute.DisplayName;
            }
            return value.ToString();
        }
    }
}
