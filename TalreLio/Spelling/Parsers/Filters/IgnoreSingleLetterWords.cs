/*
 * Drops every word whose value is exactly one character long, whatever that character is, and
 * passes all others through unchanged.
 */
namespace TalreLio.Spelling.Parsers.Filters
{
    /// <summary>Ignores single-character words.</summary>
    public sealed class IgnoreSingleLetterWords : FilteringWordStream
    {
        public IgnoreSingleLetterWords()
        {
        }
        protected override global::System.Collections.Generic.IEnumerable<Word> Filter(Word fromSource)
        {
            if (fromSource.Value.Length == 1)
                yield break;

            yield return fromSource;
        }
    }
}
