namespace CodeParsing
{
    /// <summary>
    /// One declared item of a var/let/const list.
    /// </summary>
    internal sealed class ArgumentEntry
    {
        public readonly NamedItem Argument;

        public ArgumentEntry(NamedItem argument)
        {
            Argument = argument;
        }
    }
}
