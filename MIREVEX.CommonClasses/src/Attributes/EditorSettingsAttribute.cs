using System;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// Where the editor of a list record places the field for a property: its label, the row, the
    /// position and the widths of label and field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class EditorSettingsAttribute : Attribute
    {
        #region Constructors

        public EditorSettingsAttribute(string label, int row, int x, int y, int labelWidth, int width)
        {
            Label = label;
            Row = row;
            X = x;
            Y = y;
            LabelWidth = labelWidth;
            Width = width;
        }

        #endregion

        #region Public Members

        public string Label { get; private set; }

        public int Row { get; private set; }

        public int X { get; private set; }

        public int Y { get; private set; }

        public int LabelWidth { get; private set; }

        public int Width { get; private set; }

        #endregion
    }
}
