using System;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Marks a property whose value is picked from a filtered list of texts rather than typed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class FilteredStringAttribute : Attribute
    {
    }
}
