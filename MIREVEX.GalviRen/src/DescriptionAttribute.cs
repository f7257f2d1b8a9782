/*
 * The display text of an enum member (language, logging interval, display unit of the heat-stress
 * monitors), with a second value where the member needs one: the minutes of a logging interval or
 * the letter of a unit.
 */
using System;

namespace ALLELIN.LibraryExtension
{
    [AttributeUsage(AttributeTargets.All)]
    public class DescriptionAttribute : Attribute
    {
        public string Description { get; private set; }
        public object Value { get; private set; }

        public DescriptionAttribute(string description)
        {
            Description = description;
        }

        public DescriptionAttribute(string description, int value) : this(description)
        {
            Value = value;
        }

        public DescriptionAttribute(string description, char value) : this(description)
        {
            Value = value;
        }
    }
}
