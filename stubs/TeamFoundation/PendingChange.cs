// Stand-in for the check-in policy host of Team Foundation version control (Microsoft.TeamFoundation.VersionControl.Client;
// the host supplies it, no registry serves it). Only the members the check-in policy (part 030) calls.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// One pending change of the workspace: the kind of item, whether it adds or edits it, and
    /// its local path.
    /// </summary>
    public class PendingChange
    {
        public PendingChange(ItemType itemType, bool isAdd, bool isEdit, string localItem)
        {
            ItemType = itemType;
            IsAdd = isAdd;
            IsEdit = isEdit;
            LocalItem = localItem;
        }

        public ItemType ItemType { get; private set; }

        public bool IsAdd { get; private set; }

        public bool IsEdit { get; private set; }

        public string LocalItem { get; private set; }
    }
}
