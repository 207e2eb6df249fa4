namespace App
{
    /// <summary>An affix rule: the entries RewriteRules tries in order.</summary>
    internal sealed class RewriteSpec
    {
        private readonly RuleCollection rules = new RuleCollection();

        public RuleCollection GetRules()
        {
            return rules;
        }
    }
}
