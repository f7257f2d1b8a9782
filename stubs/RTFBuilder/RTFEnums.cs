// Stand-in for the RTF builder source library (not served by any registry): the fonts, alignments and border
// sides that its callers name.
namespace RTF
{
    /// <summary>The fonts of the document's font table.</summary>
    public enum RTFFont
    {
        Arial
    }

    /// <summary>Where a table cell's text sits: vertically (top, middle) and horizontally (left, center, right).</summary>
    public enum RTFAlignment
    {
        TopLeft,
        MiddleLeft,
        MiddleCenter,
        MiddleRight
    }

    /// <summary>The sides of a row or cell that get a border.</summary>
    public enum RTFBorderSide
    {
        None,
        All
    }
}
