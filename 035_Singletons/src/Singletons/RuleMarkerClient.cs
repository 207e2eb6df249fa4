/*
 * Gives ViolationMarkerClient a sealed, concrete subclass built from one rule; it adds no members
 * beyond a constructor.
 */
using System.Security.Permissions;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;



using TalreLio.CodeItRight.Sdk.Core.Rules;
using TalreLio.Core.Services;


namespace Singletons
{
    sealed class RuleMarkerClient : ViolationMarkerClient
    {
        /// <summary>
        /// Passes the rule unchanged to the base constructor and stores nothing of its own.
        /// </summary>
        public RuleMarkerClient(IRule rule) : base(rule)
        {
        }
    }
}
