using System;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Marks a property that is not shown as a column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NotShownAttribute : Attribute
    {
    }
}
