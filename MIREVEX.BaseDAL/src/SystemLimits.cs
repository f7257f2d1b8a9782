namespace MIREVEX.BaseDAL
{
	public static class SystemLimits
	{
		/// <summary>
		/// Maximum db allowed through the system
		/// </summary>
		public static readonly double MAX_DB = 200;

		/// <summary>
		/// Regular expression for valid filenames
		/// </summary>
		public static readonly string FILENAME_REGEX = "^[^ \\\\/:*?\"<>|]+([ ]+[^ \\\\/:*?\"<>|]+)*$";
	}
}
