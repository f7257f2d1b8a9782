using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MIREVEX.BaseModule
{
	public static class Extensions
	{
		/// <summary>
		/// Returns the ListViewItem at the given position, or null if there is no item at that position.
		/// </summary>
		/// <param name="listView">The <see cref="ListView"/></param>
		/// <param name="clientRelativePosition">Position relative to the ListView.</param>
		/// <returns>
		/// <see cref="ListViewItem"/>
		/// </returns>
		public static ListViewItem GetItemAt(this ListView listView, Point clientRelativePosition)
		{
            HitTestResult hitTest = VisualTreeHelper.HitTest( listView, clientRelativePosition );
            if ( hitTest == null )
            {
                return null;
            }

            DependencyObject item = hitTest.VisualHit;
            while ( item != null )
            {
                if ( item is ListViewItem )
                    break;

                item = VisualTreeHelper.GetParent( item );
            }

            if ( item == null )
            {
                return null;
            }

            return (ListViewItem)item;
		}

        /// <summary>
        /// Returns the listboxitem at the given position, or null if there is no item at that position.
        /// </summary>
        /// <param name="listBox">The <see cref="ListBox"/></param>
        /// <param name="clientRelativePosition">Position relative to the ListBox.</param>
        /// <returns>
        /// <see cref="ListBoxItem"/>
        /// </returns>
        public static ContentPresenter GetItemAt(this ListBox listBox, Point clientRelativePosition)
        {
            HitTestResult hitTest = VisualTreeHelper.HitTest( listBox, clientRelativePosition );
            if ( hitTest == null )
            {
                return null;
            }

            DependencyObject item = hitTest.VisualHit;
            while ( item != null )
            {
                if ( item is ContentPresenter )
                    break;

                item = VisualTreeHelper.GetParent( item );
            }

            if ( item == null )
            {
                return null;
            }

            return (ContentPresenter)item;
        }

		/// <summary>
		/// Shortcut for formatting TimeSpans
		/// </summary>
		/// <param name="ts"></param>
		/// <param name="headerText"></param>
		/// <returns></returns>
		public static string ToFormattedString(this TimeSpan ts, string headerText)
		{
            int hours = Convert.ToInt32( Math.Floor( ts.TotalHours ) );
            int min = ts.Minutes;
            int sec = ts.Seconds;
			return String.Format("\n{0} {1}:{2}:{3}", headerText, hours.ToString("00"), min.ToString("00"), sec.ToString("00") );
		}
	}
}
