using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace TalreLio.LorvoLor.Gui
{
    /// <summary>
    /// Represents the event data for rule tree events.
    /// </summary>
    public class RuleTreeEventArgs
    {
        private Rule _rule;
        private RuleCategory _category;

        /// <summary>
        /// Creates a new instance of the RuleTreeEventArgs class.
        /// </summary>
        /// <param name="rule">The associated rule.</param>
        public RuleTreeEventArgs(Rule rule)
        {
            _rule = rule;
            // The category is always taken from the rule, so a null rule throws here; use the
            // category constructor when no rule applies.
            _category = rule.GetCategory();
        }

        /// <summary>
        /// Creates a new instance of the RuleTreeEventArgs class.
        /// </summary>
        /// <param name="ruleCategory">The associated category.</param>
        public RuleTreeEventArgs(RuleCategory ruleCategory)
        {
            // Rule stays null for category-only events; handlers must check Rule before using it.
            _rule = null;
            _category = ruleCategory;
        }

        /// <summary>
        /// The rule associated with the current event.
        /// </summary>
        public Rule Rule
        {
            get { return _rule; }
            set
            {
                _rule = value;
                // Assigning null keeps the previous category, so Category can still name the
                // category of a rule that was cleared.
                if (_rule != null) _category = _rule.GetCategory();
            }
        }

        /// <summary>
        /// The category associated with the current rule.
        /// </summary>
        public RuleCategory Category
        {
            // No setter: the category changes only through the constructors or by assigning a
            // non-null Rule.
            get { return _category; }
        }
    }

    /// <summary>
    /// Represents the event data for cancellable rule tree events.
    /// </summary>
    public sealed class RuleTreeCancelEventArgs : RuleTreeEventArgs
    {
        /// <summary>
        /// Starts false, so the pending action goes ahead unless a handler sets Cancel to true.
        /// </summary>
        private bool _cancel;

        /// <summary>
        /// Creates a new instance of the RuleTreeCancelEventArgs class.
        /// </summary>
        /// <param name="rule">The associated rule.</param>
        public RuleTreeCancelEventArgs(Rule rule)
            : base(rule)
        {
        }

        /// <summary>
        /// Creates a new instance of the RuleTreeCancelEventArgs class.
        /// </summary>
        /// <param name="ruleCategory">The associated category.</param>
        public RuleTreeCancelEventArgs(RuleCategory ruleCategory)
            : base(ruleCategory)
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the event should be cancelled.
        /// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }
    }
}
