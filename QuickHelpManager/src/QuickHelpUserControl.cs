using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace QuickHelpManager
{
    /// <summary>
    /// Shows the quick help of a part of the program: its text from the help lookup, in a window of its own.
    /// </summary>
    public class QuickHelpUserControl : UserControl
    {
        public QuickHelpUserControl(QuickHelpSelection selection)
        {
            RichTextBox text = new RichTextBox { IsReadOnly = true, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
            TextRange range = new TextRange(text.Document.ContentStart, text.Document.ContentEnd);
            using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(QuickHelpEngine.GetContentText(selection))))
            {
                range.Load(stream, DataFormats.Rtf);
            }
            Content = text;
        }

        /// <summary>
        /// Opens a window with the quick help of the selection.
        /// </summary>
        public static void ShowQuickHelpViewer(QuickHelpSelection selection)
        {
            Window window = new Window
            {
                Title = "Quick Help",
                Width = 600,
                Height = 450,
                Content = new QuickHelpUserControl(selection),
                Owner = Application.Current != null ? Application.Current.MainWindow : null,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            window.Icon = QuickHelpEngine.FetchQuickHelpIcon(16).Source;
            window.Show();
        }
    }
}
