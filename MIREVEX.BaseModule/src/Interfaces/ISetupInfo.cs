/*
 * Contract for a setup component that provides full and quick setup panels, and loads and saves
 * profiles by path.
 */
using System.Windows.Controls;

namespace MIREVEX.BaseModule.Interfaces
{
	/// <summary>
	/// Raised with a file name and study mapping when the setup asks for a module to be created.
	/// </summary>
	public delegate void CreateModuleCallback( string fileName, StudyMapping studyMapping );

	public interface ISetupInfo
	{
		event CreateModuleCallback OnCreateModule;

		UserControl SetupPanel { get; }
		UserControl QuickSetupPanel { get; }
		string ConfigurationRootDirectoryName { get; }
		string CurrentDefaultProfile { get; set; }
		int ProfileVersion { get; }

		void ProcessSaveProfile( string pathName, System.Guid profileID );
		/// <summary>
		/// The bool result lets the caller see whether the profile at the path was loaded.
		/// </summary>
		bool ProcessLoadProfile( string pathName );
		void SetComputerProfileSelected( string pathName );
	}
}
