namespace TalreLio.CodeItRight.Rules.Performance
{
    using System;
    using TalreLio.CodeItRight.Sdk.Core.Rules;

    /// <summary>
    /// Checks that public classes are used.
    /// </summary>
    [Serializable]
    [ModificationDate("05/31/2011")]
    [FxCopMapping("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [Category("TalreLio.Performance")]
    public class RemoveUnusedClasses : RemoveUnusedInternalClasses
    {
        #region Constructor

        /// <summary>
        /// Reuses the whole check and correction logic of the internal class rule and differs only
        /// in title, id and scopes.
        /// </summary>
        private const string TITLE = "Remove unused public classes";
        private const SeverityLevel SEVERITY = SeverityLevel.Error;
        /// <summary>
        /// Scope is a raw combined flag value rather than named members, so it must be kept in step
        /// with the SDK's RuleScopes values.
        /// </summary>
        private const RuleScopes SCOPES = (RuleScopes)1417215;
        private const string CATEGORY = "Performance";
        private const RuleTargets AVAILABLE_TARGETS = RuleTargets.Class | RuleTargets.InternalClass;

        #endregion

        public RemoveUnusedClasses()
            : base()
        {
            this.Title = TITLE;
            this.Severity = SEVERITY;
            this.Targets = AvailableTargets;
            // The base constructor has already set these properties; they are assigned again here
            // so this rule's own title and scopes win.
            this.Scopes = SCOPES;
        }

        #region RuleBase Members

        /// <summary>
        /// The Id of this rule. No naming restrictions, though the name should be unique.
        /// </summary>
        public override string ID
        {
            get { return "PE00012"; }
        }

        /// <summary>
        /// Gets or sets the targets of the rule.
        /// </summary>
        public override RuleTargets AvailableTargets
        {
            get { return AVAILABLE_TARGETS; }
        }

        #endregion
    }
}
