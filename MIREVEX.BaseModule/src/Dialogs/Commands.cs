/*
 * Declares the routed UI commands that the study dialogs bind to, as shared static instances.
 */
using System.Windows.Input;

namespace MIREVEX.BaseModule.Dialogs
{
	public class Commands
	{
		/// <summary>
		/// The text after the tab is shown as the menu label's shortcut column. No input gestures
		/// are passed to these constructors, so that shortcut is only label text here.
		/// </summary>
		public static RoutedUICommand AddSessionCommand = 
			new RoutedUICommand("Add Session\tAlt+Keypad Plus", "AddSession", typeof(Commands));

		public static RoutedUICommand DeleteCommand =
			new RoutedUICommand("Delete\t\tDelete", "Delete", typeof(Commands));

		public static RoutedUICommand MoveStudyDownCommand =
			new RoutedUICommand("Move Study Down\tAlt+Down-arrow", "MoveStudyDown", typeof(Commands));

		public static RoutedUICommand MoveStudyUpCommand =
			new RoutedUICommand("Move Study Up\tAlt+Up-arrow", "MoveStudyUp", typeof(Commands));
	}
}
