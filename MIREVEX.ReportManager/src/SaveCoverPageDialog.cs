using System.Windows.Controls;
using MIREVEX.Localizer;

namespace MIREVEX.ReportManager
{
    /// <summary>
    /// Asks for the name a cover page is saved under.
    /// </summary>
    public class SaveCoverPageDialog : UserControl
    {
        private readonly TextBox _coverPageName = new TextBox { MinWidth = 200 };

        public SaveCoverPageDialog()
        {
            StackPanel layout = new StackPanel();
            layout.Children.Add(new Label { Content = MIREVEXLocalizer.TranslateString("Cover page name:") });
            layout.Children.Add(_coverPageName);
            Content = layout;
        }

        public string CoverPageName
        {
            get { return _coverPageName.Text; }
            set { _coverPageName.Text = value; }
        }
    }
}
