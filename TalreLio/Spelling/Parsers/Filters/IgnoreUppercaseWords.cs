namespace TalreLio.Spelling.Parsers.Filters
{
    using System.Collections.Generic;

    /// <summary>
    /// Prevents words that consist of all uppercase letters from showing up in the stream.
    /// </summary>
    public sealed class IgnoreUppercaseWords : FilteringWordStream
    {
        /// <summary>
        /// Obtains an enumerator that filters words consisting of all uppercase letters.
        /// </summary>
        /// <param name="fromSource">The word obtained from our source word stream.</param>
        /// <returns>An enumerator that filters words consisting of all uppercase letters.</returns>
        protected override IEnumerable<Word> Filter(Word fromSource)
        {
            var value = fromSource.Value;

            // An empty value never enters the loop and yields nothing, so empty words are dropped
            // too.
            for (var i = 0; i < value.Length; ++i)
            {
                // Digits count as not uppercase: "HTML" is dropped, while "HTML5" passes at index
                // 4.
                if (!char.IsUpper(value[i]))
                {
                    yield return fromSource;
                    yield break;
                }
            }
        }
    }
}
