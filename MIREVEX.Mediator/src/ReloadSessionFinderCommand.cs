/*
 * Message carrying an optional collection of folders; the parameterless constructor leaves
 * RebuildFolders null, so receivers must check for null.
 */
namespace MIREVEX.Mediator
{
    using System.Collections.Specialized;

    public class ReloadSessionFinderCommand : CommandObject
    {
        public StringCollection RebuildFolders;

        public ReloadSessionFinderCommand()
            : this(null)
        {
        }

        public ReloadSessionFinderCommand(StringCollection rebuildFolders)
        {
            this.RebuildFolders = rebuildFolders;
        }
    }
}
