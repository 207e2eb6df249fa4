namespace CodeParsing
{
    /// <summary>
    /// One parameter of a function: the declared name and the span it stands at.
    /// </summary>
    internal sealed class ScopeContext
    {
        public readonly Variable Source;
        public readonly Bounds Context;

        public ScopeContext(Variable source, Bounds context)
        {
            Source = source;
            Context = context;
        }
    }
}
