using System.Windows.Controls;
using System.Windows.Input;

namespace MIREVEX.ReportManager
{
    /// <summary>
    /// The icon in the caption of the page a report's hyperlink opened: a double click closes the page, as a
    /// window's icon does.
    /// </summary>
    public class ReportWindowIcon : Label
    {
        public ReportManager ReportManager { get; set; }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (ReportManager != null)
            {
                ReportManager.OnCloseFrame();
            }
        }
    }
}
