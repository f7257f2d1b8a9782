namespace MIREVEX.BaseModule
{
	/// <summary>
	/// Class used for populating the Criteria Entry combobox
	/// </summary>
	public class CriteriaEntryLookup
	{
		/// <summary>
		/// Gets or sets the index.
		/// </summary>
		/// <value>The index.</value>
		public int Index { get; set; }
		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		public string Name { get; set; }
		/// <summary>
		/// Initializes a new instance of the <see cref="T:CriteriaEntryLookup"/> class.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="name">The name.</param>
		public CriteriaEntryLookup(int index, string name)
		{
			Index = index;
			Name  = name;
		}
		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>
		/// A string that represents the current object.
		/// </returns>
		public override string ToString()
		{
			return Name;
		}
	}
}
