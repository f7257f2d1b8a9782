using System;

namespace MIREVEX.BaseModule
{
	/// <summary>
	/// Class to hold the PanelEditorState.
	/// </summary>
	public class PanelEditorState
	{
		/// <summary>
		/// Gets or sets the unique ID.
		/// </summary>
		/// <value>The unique ID.</value>
		public Guid UniqueID { get; set; }
		/// <summary>
		/// Gets a value indicating whether the data underlying this panel will be re-sorted or only
		/// repackaged.
		/// </summary>
		/// <value><c>true</c> if [will sort]; otherwise, <c>false</c>.</value>
		public bool WillSort { get; set; }
		/// <summary>
		/// Gets a value indicating whether this panel should force a total refresh.  This property is 
		/// really only for panels that are based on unsorted data.  Refreshing should be nonblocking 
		/// and certainly quite quick.
		/// </summary>
		/// <value><c>true</c> if [force refresh]; otherwise, <c>false</c>.</value>
		public bool ForceRefresh { get; set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="PanelEditorState"/> class.
		/// </summary>
		public PanelEditorState()
		{
			UniqueID = Guid.NewGuid();
			WillSort = true;
			ForceRefresh = false;
		}
	}
}
