namespace SessionFinderControl
{
	using MIREVEX.Localizer;
	using System.IO;
	using System.Runtime.CompilerServices;
	using System.Windows;
	using System.Windows.Automation;
	using System.Windows.Automation.Peers;
	using System.Windows.Ink;
	using System.Windows.Input;
	using System.Windows.Media.TextFormatting;
	using System.Windows.Threading;

	///<summary>
	///This class defines some commands.  These are commands independent of a particular class.
	///</summary>
	public class Commands
	{
		static Commands()
		{
			//////////////////////
			// folder commands
			DeleteFolderCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Delete\t\tDelete"), "DeleteFolder", typeof(Commands));
			DetachFolderCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Detach Folder"), "DetachFolder", typeof(Commands));
			NewFolderCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("New Folder"), "NewFolder", typeof(Commands));
			RenameFolderCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Rename\t\tF2"), "RenameFolder", typeof(Commands));
			SetAsDownloadFolderCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Set As Download Folder"), "SetAsDownloadFolder", typeof(Commands));
			//////////////////////


			//////////////////////
			// file commands
			AnalyzeFileCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Analyze"), "AnalyzeFile", typeof(Commands));
			DeleteFileCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Delete"), "DeleteFile", typeof(Commands));
			DeselectRowCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Deselect"), "DeselectRow", typeof(Commands));
			RenameFileCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Rename File\t\tF2"), "RenameFile", typeof(Commands));
			ReportFileCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Report"), "ReportFile", typeof(Commands));
			ExportDataCommand = new RoutedUICommand(MIREVEXLocalizer.TranslateString("Export to file"), "ExportSessionData", typeof(Commands));
			//////////////////////
			
			CopyToNewCombinedSessionCommand = new RoutedUICommand(string.Empty, "CopyToNewCombinedSession", typeof(Commands));
		}

		#region folder commands
		///<summary>
		///Delete folder
		///</summary>
		public static RoutedUICommand DeleteFolderCommand;
		///<summary>
		///Detach a combined folder into its constituent folders.
		///</summary>
		public static RoutedUICommand DetachFolderCommand;
		///<summary>
		///Create a new folder
		///</summary>
		public static RoutedUICommand NewFolderCommand;
		///<summary>
		///Rename a folder
		///</summary>
		public static RoutedUICommand RenameFolderCommand;
		///<summary>
		///Make a folder the download folder for the session finder.
		///</summary>
		public static RoutedUICommand SetAsDownloadFolderCommand;
		#endregion folder commands

		#region file commands
		///<summary>
		///Analyze the currently selected Session File.
		///</summary>
		public static RoutedUICommand AnalyzeFileCommand;
		///<summary>
		///Delete the currently selected Session File.
		///</summary>
		public static RoutedUICommand DeleteFileCommand;
		///<summary>
		///Deselect the currently selected Session File.
		///</summary>
		public static RoutedUICommand DeselectRowCommand;
		///<summary>
		///Rename the currently selected Session File.
		///</summary>
		public static RoutedUICommand RenameFileCommand;
		///<summary>
		///Report on the currently selected Session File.
		///</summary>
		public static RoutedUICommand ReportFileCommand;
		///<summary>
		///Copy currently selected Session File to a new combined session.
		///</summary>
		public static RoutedUICommand CopyToNewCombinedSessionCommand;
		///<summary>
		/// Export the data details (header and profile details, not raw values) of a file to a .csv file
		/// for opening in Excel.
		///</summary>
		public static RoutedUICommand ExportDataCommand;
		#endregion file commands
	}
}
