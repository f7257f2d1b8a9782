/*
 * Defines the routed commands for the report view's menu and buttons as shared static instances,
 * each with display text, a name and MyAppCommands as its owner type. The Undo and Redo key
 * gestures are separate fields and are not passed to their commands, so a view must bind them
 * itself, for example with input bindings.
 */
using System.Windows.Input;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// The commands of the report view's menu and buttons, with the key gestures of Undo and Redo.
    /// </summary>
    public static class MyAppCommands
    {
        /// <summary>
        /// The first argument is the text shown; the second is the command's name.
        /// </summary>
        public static readonly RoutedUICommand RoutedCommandOpen = new RoutedUICommand("Open", "Open", typeof(MyAppCommands));
        public static readonly RoutedUICommand RoutedCommandClose = new RoutedUICommand("Close", "Close", typeof(MyAppCommands));
        public static readonly RoutedUICommand RoutedCommandPrint = new RoutedUICommand("Print", "Print", typeof(MyAppCommands));
        public static readonly RoutedUICommand RoutedCommandSaveAs = new RoutedUICommand("Save As", "SaveAs", typeof(MyAppCommands));
        public static readonly RoutedUICommand RoutedCommandCustomize = new RoutedUICommand("Customize", "Customize", typeof(MyAppCommands));
        public static readonly RoutedUICommand RoutedCommandUndo = new RoutedUICommand("Undo", "Undo", typeof(MyAppCommands));
        public static readonly RoutedUICommand RoutedCommandRedo = new RoutedUICommand("Redo", "Redo", typeof(MyAppCommands));
        public static readonly RoutedUICommand RoutedCommandHelp = new RoutedUICommand("Help", "Help", typeof(MyAppCommands));

        /// <summary>
        /// Ctrl+Z, meant for RoutedCommandUndo; Ctrl+Y below is meant for RoutedCommandRedo.
        /// </summary>
        public static readonly KeyGesture KeyGestureUndo = new KeyGesture(Key.Z, ModifierKeys.Control);
        public static readonly KeyGesture KeyGestureRedo = new KeyGesture(Key.Y, ModifierKeys.Control);
    }
}
