// Stand-in for the check-in policy host of Team Foundation version control (Microsoft.TeamFoundation.VersionControl.Client;
// the host supplies it, no registry serves it). Only the members the check-in policy (part 030) calls.
namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// One failure a policy reports, with its message and the policy that raised it.
    /// </summary>
    public class PolicyFailure
    {
        public PolicyFailure(string message, PolicyBase policy)
        {
            Message = message;
            Policy = policy;
        }

        public string Message { get; private set; }

        public PolicyBase Policy { get; private set; }
    }
}
