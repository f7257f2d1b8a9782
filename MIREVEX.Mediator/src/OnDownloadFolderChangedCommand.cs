/*
 * Message carrying the previous and new download folder paths exactly as passed to the
 * constructor, with no validation or normalisation.
 */
namespace MIREVEX.Mediator
{
    public class OnDownloadFolderChangedCommand : CommandObject
    {
        public string OldDownloadFolder;
        public string NewDownloadFolder;

        public OnDownloadFolderChangedCommand(string oldDownloadFolder, string newDownloadFolder)
        {
            this.OldDownloadFolder = oldDownloadFolder;
            this.NewDownloadFolder = newDownloadFolder;
        }
    }
}
