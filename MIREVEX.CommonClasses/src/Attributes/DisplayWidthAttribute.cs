using System;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// The width, in pixels, of the column that shows a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DisplayWidthAttribute : Attribute
    {
        #region Constructors

        public DisplayWidthAttribute(double width)
        {
            Width = width;
        }

        #endregion

        #region Public Members

        public double Width { get; private set; }

        #endregion
    }
}
