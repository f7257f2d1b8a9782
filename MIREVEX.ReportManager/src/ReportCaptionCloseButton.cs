using System.Windows;
using System.Windows.Controls;

namespace MIREVEX.ReportManager
{
    /// <summary>
    /// The close button in the caption of the page a report's hyperlink opened: closes that page.
    /// </summary>
    public class ReportCaptionCloseButton : Button
    {
        public ReportCaptionCloseButton()
        {
            Content = "X";
            Padding = new Thickness(6, 0, 6, 0);
        }

        public ReportManager ReportManager { get; set; }

        protected override void OnClick()
        {
            base.OnClick();
            if (ReportManager != null)
            {
                ReportManager.OnCloseFrame();
            }
        }
    }
}
