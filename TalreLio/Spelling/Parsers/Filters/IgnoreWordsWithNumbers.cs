namespace TalreLio.Spelling.Parsers.Filters
{
    using System.Collections.Generic;

    /// <summary>
    /// Prevents words that contain digits from being returned.
    /// </summary>
    public sealed class IgnoreWordsWithNumbers : FilteringWordStream
    {
        /// <summary>
        /// Obtains an enumerator that filters words containing numbers.
        /// </summary>
        /// <param name="fromSource">The word obtained from our source word stream.</param>
        /// <returns>An enumerator that filters words containing numbers.</returns>
        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            var value = fromSource.Value;

            for (var i = 0; i < value.Length; ++i)
            {
                // char.IsNumber also matches Unicode numerals beyond 0-9, such as superscript
                // digits, so those words are dropped as well.
                if (char.IsNumber(value[i]))
                    yield break;
            }

            // An empty word has no digits and passes.
            yield return fromSource;
        }
    }
}
