// Stand-in for the check-in policy host of Team Foundation version control (Microsoft.TeamFoundation.VersionControl.Client;
// the host supplies it, no registry serves it). Only the members the check-in policy (part 030) calls.
using System;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// Base of a check-in policy: the host hands it the pending check-in, asks it to evaluate and
    /// to activate one of the failures it reported.
    /// </summary>
    [Serializable]
    public abstract class PolicyBase
    {
        [NonSerialized]
        private IPendingCheckin pendingCheckin;

        public abstract string Type { get; }

        public abstract string TypeDescription { get; }

        public abstract string Description { get; }

        public abstract bool CanEdit { get; }

        public virtual string InstallationInstructions
        {
            get { return null; }
        }

        public IPendingCheckin PendingCheckin
        {
            get { return pendingCheckin; }
        }

        public virtual void Initialize(IPendingCheckin pendingCheckin)
        {
            this.pendingCheckin = pendingCheckin;
        }

        public virtual void Activate(PolicyFailure failure)
        {
        }

        public abstract bool Edit(IPolicyEditArgs policyEditArgs);

        public abstract PolicyFailure[] Evaluate();
    }
}
