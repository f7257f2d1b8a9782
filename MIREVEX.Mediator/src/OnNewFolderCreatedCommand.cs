/*
 * Message carrying the path of a newly created folder, stored unchanged.
 */
namespace MIREVEX.Mediator
{
    public class OnNewFolderCreatedCommand : CommandObject
    {
        public string NewFolder;

        public OnNewFolderCreatedCommand(string newFolder)
        {
            this.NewFolder = newFolder;
        }
    }
}
