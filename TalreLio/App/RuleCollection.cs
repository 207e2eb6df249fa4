namespace App
{
    /// <summary>The entries of one affix rule, in order.</summary>
    internal sealed class RuleCollection
    {
        private readonly System.Collections.Generic.List<RuleEntry> entries = new System.Collections.Generic.List<RuleEntry>();

        public int GetCount()
        {
            return entries.Count;
        }

        public RuleEntry GetItem(int index)
        {
            return entries[index];
        }
    }
}
