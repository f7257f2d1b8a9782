namespace MIREVEX.ReportManager
{
    /// <summary>
    /// The modal window that asks for the name a cover page is saved under.
    /// </summary>
    public class SaveCoverPageDialogHost : ReportCustomizationsDialogHost
    {
        public SaveCoverPageDialogHost()
            : base(null)
        {
        }
    }
}
