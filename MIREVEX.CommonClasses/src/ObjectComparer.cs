using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Compares two values of any type, for sorting lists and for evaluating queries. The result is
    /// always -1, 0 or 1. A text compared with a value of another type (a query's value against a
    /// stored value) is first read as that type; texts compare without regard to case.
    /// </summary>
    public class ObjectComparer
    {
        #region Public Methods

        /// <summary>
        /// -1 when <paramref name="x"/> comes before <paramref name="y"/>, 1 when after, 0 when equal.
        /// A missing value (null or DBNull) comes before any other.
        /// </summary>
        public static int Compare(object x, object y)
        {
            if (IsNull(x))
                return IsNull(y) ? 0 : -1;
            if (IsNull(y))
                return 1;

            if (x is string && !(y is string))
                x = ConvertTo((string)x, y.GetType()) ?? x;
            else if (y is string && !(x is string))
                y = ConvertTo((string)y, x.GetType()) ?? y;

            int result;
            if (x is string && y is string)
                result = String.Compare((string)x, (string)y, StringComparison.CurrentCultureIgnoreCase);
            else if (x.GetType() == y.GetType() && x is IComparable)
                result = ((IComparable)x).CompareTo(y);
            else if (IsNumber(x) && IsNumber(y))
                result = Convert.ToDouble(x).CompareTo(Convert.ToDouble(y));
            else
                result = String.Compare(x.ToString(), y.ToString(), StringComparison.CurrentCultureIgnoreCase);
            return Math.Sign(result);
        }

        /// <summary>
        /// 0 when the text of <paramref name="value"/> matches <paramref name="pattern"/>, in which '%' or
        /// '*' stands for any run of characters and '_' for one character (case ignored); otherwise -1 or 1
        /// as the texts compare.
        /// </summary>
        public static int CompareForLike(object value, object pattern)
        {
            if (IsNull(value) || IsNull(pattern))
                return Compare(value, pattern);

            string text = value.ToString();
            string expression = "^" + Regex.Escape(pattern.ToString()).Replace("%", ".*").Replace(@"\*", ".*").Replace("_", ".") + "$";
            if (Regex.IsMatch(text, expression, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                return 0;
            int result = String.Compare(text, pattern.ToString(), StringComparison.CurrentCultureIgnoreCase);
            return result < 0 ? -1 : 1;
        }

        #endregion

        #region Private Methods

        private static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }

        private static bool IsNumber(object value)
        {
            return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint ||
                value is long || value is ulong || value is float || value is double || value is decimal;
        }

        /// <summary>
        /// The text read as a value of <paramref name="type"/> (in the user's culture), or null when it can't be.
        /// </summary>
        private static object ConvertTo(string text, Type type)
        {
            try
            {
                if (type == typeof(DateTime))
                    return DateTime.Parse(text, CultureInfo.CurrentCulture);
                if (type == typeof(TimeSpan))
                    return TimeSpan.Parse(text, CultureInfo.CurrentCulture);
                if (type == typeof(Guid))
                    return new Guid(text);
                if (type.IsEnum)
                    return Enum.Parse(type, text, true);
                return Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion
    }
}
