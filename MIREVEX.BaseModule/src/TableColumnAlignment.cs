/*
 * Names the left, center and right alignments for table columns.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.BaseModule
{
    public enum TableColumnAlignment
    {
        Left,
        Center,
        Right
    }
}
