namespace App
{
    /// <summary>
    /// One affix rule entry: the characters stripped from the word, the characters put in their
    /// place, and the compiled conditions (a bitmask of allowed positions per character code).
    /// </summary>
    internal sealed class RuleEntry
    {
        private readonly byte[] conditions = new byte[256];
        private int conditionCount;
        private string strip = string.Empty;
        private string append = string.Empty;

        public byte[] GetConditions()
        {
            return conditions;
        }

        public int GetConditionCount()
        {
            return conditionCount;
        }

        public void SetConditionCount(int count)
        {
            conditionCount = count;
        }

        public string GetStrip()
        {
            return strip;
        }

        public string GetAppend()
        {
            return append;
        }
    }
}
