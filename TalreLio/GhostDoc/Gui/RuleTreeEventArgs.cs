/*
 * Carries the rule, its category and optional template text for rule tree events. When a rule is
 * given, the category is taken from it; when only a category is known, Rule is null.
 */
namespace TalreLio.GhostDoc.Gui
{
    public class RuleTreeEventArgs
    {
        private Rule rule;
        private RuleCategory ruleCategory;
        private string templateText;

        /// <summary>
        /// The rule must not be null, since its Category is read at once.
        /// </summary>
        public RuleTreeEventArgs(Rule rule)
        {
            this.rule = rule;
            this.ruleCategory = rule.Category;
        }

        public RuleTreeEventArgs(RuleCategory ruleCategory)
        {
            this.rule = null;
            this.ruleCategory = ruleCategory;
        }

        /// <summary>
        /// Only this constructor sets TemplateText; the others leave it null.
        /// </summary>
        public RuleTreeEventArgs(Rule rule, string templateText)
        {
            this.rule = rule;
            this.ruleCategory = rule.Category;
            this.templateText = templateText;
        }

        public Rule Rule
        {
            get => this.rule;

            // Assigning null keeps the previous category, so Category stays set after the rule is
            // cleared.
            set
            {
                this.rule = value;
                if (this.rule != null)
                {
                    this.ruleCategory = this.rule.Category;
                }
            }
        }

        public string TemplateText => this.templateText;

        public RuleCategory Category => this.ruleCategory;
    }
}
