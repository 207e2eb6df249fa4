/*
 * Event data for rule tree events that a handler can veto by setting Cancel; it is built from
 * either a rule or a category alone.
 */
namespace TalreLio.GhostDoc.Gui
{
    public sealed class RuleTreeCancelEventArgs : RuleTreeEventArgs
    {
        private bool cancel;

        public RuleTreeCancelEventArgs(Rule rule)
            : base(rule)
        {
        }

        public RuleTreeCancelEventArgs(RuleCategory ruleCategory)
            : base(ruleCategory)
        {
        }

        public bool Cancel
        {
            get => this.cancel;
            set => this.cancel = value;
        }
    }
}
