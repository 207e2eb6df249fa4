using System;
using System.Text;
using TalreLio.CodeItRight.UpdateCheck.WS.Subscriptions;
using TalreLio.Core;
using TalreLio.Core.Utils;

namespace RuleUpdates
{
    internal sealed partial class UpdateCheckProgram
    {
        /// <summary>
        /// Asks the update service whether it holds updates for this installation (the sdk version, update
        /// location, serial and signature of the parameters, as the rule check sends them) and keeps the answer
        /// for the wizard pages (AreUpdatesAvailable). Publish-mode users take their updates from the shared
        /// folder, so the service is not asked for them.
        /// </summary>
        static void ProcessDatabaseUpdate(string sUpdate)
        {
            updatesAvailable = false;
            if ((!Constants.Property.IsAdmin()) || ShouldSyncUpdatesFromSharedFolder())
                return;

            try
            {
                string[] parts = sUpdate.Split('|');
                Subscriptions service = new Subscriptions();
                service.Proxy = ProxyHelper.GetProxy();
                Update update = service.CheckRuleSubscriptionUpdate(Encoding.UTF8.GetBytes(string.Join("|", parts, 1, 4)));
                updatesAvailable = (update != null) && !string.IsNullOrEmpty(update.UpdateXml);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }

            if (!updatesAvailable)
                LogMessage(NO_UPDATES_AVAILABLE);
        }
    }
}
