using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace MIREVEX.BaseModule
{
	/// <summary>
	/// Class used for defining a table with the CommonClasses.ValueTable class.  This class
	/// will generate the columns with the set parameters.
	/// </summary>
	public class TableColumnDefinition
	{
		/// <summary>
		/// Gets the name of the header.
		/// </summary>
		/// <value>The name of the header.</value>
		public string HeaderName { get; set; }
		/// <summary>
		/// Gets the width of the column.
		/// </summary>
		/// <value>The width.</value>
		public double Width { get; private set; }
		/// <summary>
		/// Gets the binding for the column.
		/// </summary>
		/// <value>The binding.</value>
		public Binding Binding { get; private set; }
		/// <summary>
		/// Gets the alignment of the Text within the column.
		/// </summary>
		/// <value>Default is Center.</value>
		public TableColumnAlignment Alignment { get; private set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="TableColumnDefinition"/> class.
		/// </summary>
		/// <param name="headerName">Name of the header.</param>
		/// <param name="width">The width of the column.</param>
		/// <param name="binding">The <see cref="Binding"/> for the column.</param>
		public TableColumnDefinition(string headerName, double width, Binding binding)
			: this(headerName, width, TableColumnAlignment.Center, binding) {}
		/// <summary>
		/// Initializes a new instance of the <see cref="TableColumnDefinition"/> class.
		/// </summary>
		/// <param name="headerName">Name of the header.</param>
		/// <param name="width">The width of the column.</param>
		/// <param name="alignment">The alignment of the text within the column.</param>
		/// <param name="binding">The <see cref="Binding"/> for the column.</param>
		public TableColumnDefinition(string headerName, double width, TableColumnAlignment alignment, Binding binding)
		{
			HeaderName = headerName;
			Width      = width;
			Alignment  = alignment;
			Binding    = binding;
		}
		/// <summary>
		/// Makes a GridViewColumn.
		/// </summary>
		/// <param name="ordinal">The order in which to process and sort the columns.</param>
		/// <returns>
		/// AlignableGridViewColumn
		/// </returns>
		public AlignableGridViewColumn MakeGridViewColumn(int ordinal)
		{
			HorizontalAlignment horizontal;
			switch(Alignment)
			{
				case TableColumnAlignment.Right:
					horizontal = HorizontalAlignment.Right;
					break;
				case TableColumnAlignment.Center:
					horizontal = HorizontalAlignment.Center;
					break;
				default:
					horizontal = HorizontalAlignment.Left;
					break;
			}
			var harTopFactory = new FrameworkElementFactory( typeof(TextBlock) );
			harTopFactory.SetValue(TextBlock.TextProperty, HeaderName );
			var headerTop = new DataTemplate();
			headerTop.VisualTree = new FrameworkElementFactory( typeof(Grid) );
			headerTop.VisualTree.AppendChild( harTopFactory );
            var containerStyle = new Style { TargetType = typeof( GridViewColumnHeader ) };
            containerStyle.Setters.Add( new Setter( Control.HorizontalContentAlignmentProperty, horizontal ) );
			var column = new AlignableGridViewColumn
			{
				Header               = HeaderName,
				Width                = Width,
				HeaderTemplate       = headerTop,
				HeaderContainerStyle = containerStyle,
				ColumnBinding        = Binding,
				ColumnDefinition     = this,
				Ordinal              = ordinal
			};

			var celFactory = new FrameworkElementFactory( typeof(TextBlock) );
			celFactory.SetValue( TextBlock.HorizontalAlignmentProperty, horizontal );
			celFactory.SetValue( TextBlock.MarginProperty, new Thickness( -6, 0, 0, 0 ) );
			celFactory.SetBinding( TextBlock.TextProperty, Binding );
			var cellTemplate = new DataTemplate();
            var fFactory = new FrameworkElementFactory( typeof( Grid ) );
            fFactory.AppendChild( celFactory );
            cellTemplate.VisualTree = fFactory;
			column.CellTemplate = cellTemplate;
            return column;
		}
		/// <summary>
		/// Finds the column's <see cref="Binding"/>.
		/// </summary>
		/// <param name="column">The column.</param>
		/// <returns><see cref="Binding"/></returns>
		public static Binding FindColumnBinding(GridViewColumn column)
		{
			Binding result = column.DisplayMemberBinding as Binding;
			if(result == null)
			{
				AlignableGridViewColumn dgcColumn = (AlignableGridViewColumn)column;
				result = dgcColumn.ColumnBinding;
			}
			return result;
		}
	}
    /// <summary>
    /// Class for holding information about a GridViewColumn
    /// </summary>
	public class AlignableGridViewColumn : GridViewColumn
	{
        /// <summary>
        /// The order in which to process and sort the columns.
        /// </summary>
		public int Ordinal;
        /// <summary>
        /// The column's <see cref="Binding"/>
        /// </summary>
		public Binding ColumnBinding;
        /// <summary>
        /// The column definition.
        /// </summary>
		public TableColumnDefinition ColumnDefinition;
	}
}
