namespace TalreLio.Spelling.Parsers.Filters
{
    /// <summary>Ignores words that make up parts of the source code.</summary>
    public sealed class IgnoreSourceSymbols : FilteringWordStream
    {
        public IgnoreSourceSymbols()
        {
        }
        protected override global::System.Collections.Generic.IEnumerable<Word> Filter(Word fromSource)
        {
            // Words carrying the InSourceSymbol flag yield nothing; all others pass through
            // unchanged.
            if ((fromSource.Flags & ParsedWordFlags.InSourceSymbol) != 0)
                yield break;

            yield return fromSource;
        }
    }
}
