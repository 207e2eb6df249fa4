// Stand-in for the pending check-in that Team Foundation's check-in window hands a check-in policy (the host's
// IPendingCheckin; no registry serves it): the changes checked for the check-in, and the IDE's DTE, which the host
// offers through the check-in as a service provider. Only the members the check-in policy (part 030) calls.
using System;
using Microsoft.TeamFoundation.VersionControl.Client;

namespace TeamFoundation.StandIn
{
    public class StandInPendingCheckin : IPendingCheckin, IPendingCheckinPendingChanges, IServiceProvider
    {
        private readonly EnvDTE._DTE dte;

        public StandInPendingCheckin(EnvDTE._DTE dte, params PendingChange[] checkedPendingChanges)
        {
            this.dte = dte;
            CheckedPendingChanges = checkedPendingChanges;
        }

        public IPendingCheckinPendingChanges PendingChanges { get { return this; } }

        public PendingChange[] CheckedPendingChanges { get; private set; }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(EnvDTE._DTE) ? dte : null;
        }
    }
}
