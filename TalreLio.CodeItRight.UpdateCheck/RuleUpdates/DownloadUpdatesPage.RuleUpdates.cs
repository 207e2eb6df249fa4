using System.Collections;
using System.IO;
using System.Windows.Forms;
using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.CodeItRight.Sdk.Core.UpdateCheck;
using TalreLio.CodeItRight.UpdateCheck;
using TalreLio.Core.ExceptionHandling;
using TalreLio.References;

namespace RuleUpdates
{
    internal sealed partial class DownloadUpdatesPage
    {
        /// <summary>
        /// Lists the rules the downloaded rule assemblies add or change against the installed copies in
        /// the IDE folder: each rule by full name with its category, rules the installed copy lacks as
        /// New. Duplicate rule names are logged, and shown to the owner unless silent.
        /// </summary>
        internal static RuleUpdateCollection SyncRuleUpdateCollection(ArrayList ruleAssemblies, IWin32Window owner, bool silent)
        {
            RuleUpdateCollection ruleUpdates = new RuleUpdateCollection();
            if (ruleAssemblies == null || ruleAssemblies.Count == 0)
            {
                return ruleUpdates;
            }

            ArrayList oldAssemblies = new ArrayList();
            ArrayList newAssemblies = new ArrayList();
            foreach (RuleAssemblyInformation info in ruleAssemblies)
            {
                string downloaded = info.DownloadedTempFile != null ? info.DownloadedTempFile : info.File;
                if (downloaded == null || !File.Exists(downloaded))
                {
                    continue;
                }

                newAssemblies.Add(downloaded);
                string installed = Path.Combine(UpdateCheckProgram.GetIdePath(), Path.GetFileName(info.File));
                if (File.Exists(installed))
                {
                    oldAssemblies.Add(installed);
                }
            }

            // The rule base classes (TalreLio.CodeItRight.Sdk.Rules) are built into the same assembly as IRule.
            string sdk = typeof(TalreLio.CodeItRight.Sdk.Rules.TalreLioRuleBase).Assembly.Location;
            string sdkCore = typeof(IRule).Assembly.Location;
            RemoteLoader loader = new RemoteLoader();
            ArrayList duplicates;
            Hashtable installedRules = loader.FindUpdateRuleTypes(sdk, sdkCore, new ArrayList(), oldAssemblies, UnhandledExceptionManager.LogFileName, out duplicates);
            Hashtable changedRules = loader.FindUpdateRuleTypes(sdk, sdkCore, oldAssemblies, newAssemblies, UnhandledExceptionManager.LogFileName, out duplicates);

            foreach (DictionaryEntry rule in changedRules)
            {
                RuleInfo ruleInfo = new RuleInfo((string)rule.Key, (string)rule.Value);
                if (!installedRules.ContainsKey(rule.Key))
                {
                    ruleInfo.Status = ActiveStatus.New;
                }
                ruleUpdates.Add(ruleInfo);
            }

            if (duplicates.Count > 0)
            {
                string message = "Rules with the same name in more than one rule assembly: " + string.Join(", ", (string[])duplicates.ToArray(typeof(string)));
                UpdateCheckProgram.LogMessage(message);
                if (!silent)
                {
                    MessageBox.Show(owner, message, TalreLio.Core.Constants.ApplicationShortName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }

            return ruleUpdates;
        }
    }
}
