using System.Collections.Generic;
using System.Windows.Media;

namespace MIREVEX.BaseModule
{
	/// <summary>
	/// Basically a wrapper around a List of strings that can be bound to a <see cref="CommonClasses.ValueTable" />
	/// </summary>
	public class ValuesRowInfo : List<string>
	{
		/// <summary>
		/// Row color property name.
		/// </summary>
		public const string RowColorPropertyName = "RowColor";

		/// <summary>
		/// Gets or sets the color of the row.
		/// </summary>
		/// <value>The color of the row.</value>
		public Brush RowColor { get; set; }

		/// <summary>
		/// Converts to rowdata.
		/// </summary>
		/// <returns>List&lt;System.Object&gt; row data representation</returns>
		public List<object> ToRowData() { return new List<object>(this); }
	}
}
