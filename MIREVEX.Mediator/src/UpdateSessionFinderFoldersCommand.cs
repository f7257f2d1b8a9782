/*
 * Message carrying a collection of folder paths stored by reference, so receivers see later
 * changes made by the sender.
 */
namespace MIREVEX.Mediator
{
    using System.Collections.Specialized;

    public class UpdateSessionFinderFoldersCommand : CommandObject
    {
        public StringCollection FoldersToUpdate;

        public UpdateSessionFinderFoldersCommand(StringCollection foldersToUpdate)
        {
            this.FoldersToUpdate = foldersToUpdate;
        }
    }
}
