/*
 * Shows a display name as a TextBlock and carries the DependencyProperty it stands for, so a
 * chosen item can be mapped back to that property. ToString and CompareTo both work from the
 * display name, so items sort by it.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.Controls
{
  /// <summary>
  /// Represents an item of a listbox, in which we can select the
  /// various typograhical features.
  /// </summary>
  internal class TypographicFeatureListItem : TextBlock, IComparable
  {
    /// <summary>
    /// Initializes an instance of this class.
    /// </summary>
    /// <param name="displayName">The text to display.</param>
    /// <param name="chooserProperty">The dependency property of the <see cref="TypographicChooser"/>.</param>
    public TypographicFeatureListItem(string displayName, DependencyProperty chooserProperty)
    {
      _displayName = displayName;
      _chooserProperty = chooserProperty;

      Text = displayName;
    }

    /// <summary>
    /// Gets the dependency property of the <see cref="TypographicChooser"/>
    /// represented by each item.
    /// </summary>
    public DependencyProperty ChooserProperty
    {
      get { return _chooserProperty; }
    }

    /// <summary>
    /// Returns the text to display.
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return _displayName;
    }

    #region IComparable Members

    int IComparable.CompareTo(object obj)
    {
      // Because ToString returns the display name, comparing two items compares their names
      // case-insensitively under the current culture; for example Ligatures and ligatures compare
      // as 0.
      return string.Compare(_displayName, obj.ToString(), true, CultureInfo.CurrentCulture);
    }

    #endregion

    private readonly string _displayName;
    private readonly DependencyProperty _chooserProperty;
  }
}
