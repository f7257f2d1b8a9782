/*
 * One-way WPF converter that presents a bound list sorted by each item's Index property, in
 * ascending order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace MIREVEX.BaseModule.Dialogs.Converters
{
	[ValueConversion( typeof( object ), typeof( ListCollectionView ) )]
	public class SortStudyConverter : IValueConverter
	{
		/// <summary>
		/// Any value that is not an IList, including null, returns null. Otherwise each call builds
		/// a new ListCollectionView over the same list, so the source is shown sorted but its own
		/// order is left unchanged.
		/// </summary>
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			ListCollectionView view = null;
			IList source = value as IList;

			if( source != null )
			{
				view = new ListCollectionView( source );
				SortDescription description = new SortDescription( "Index", ListSortDirection.Ascending );
				view.SortDescriptions.Add( description );
			}
			return view;
		}

		/// <summary>
		/// Returns null, so a binding cannot push the view back to its source.
		/// </summary>
		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return null;
		}
	}
}
