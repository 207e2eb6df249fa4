// Stand-in for the check-in policy host of Team Foundation version control (Microsoft.TeamFoundation.VersionControl.Client;
// the host supplies it, no registry serves it). Only the members the check-in policy (part 030) calls.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    public enum ItemType
    {
        Any = 0,
        Folder = 1,
        File = 2,
    }
}
